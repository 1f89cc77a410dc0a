/*
 * Drives the campaign editor's branch tab, drawn with Unity's immediate-mode GUI, where branches
 * are listed, selected and removed, and the selected branch's events, scenarios, name and date are
 * edited. Init must run first to pick the first branch and load the localised labels; Display then
 * redraws everything on each GUI pass. Update follows the left mouse button and turns a press, a
 * move of more than 20 pixels and a release into a one-frame "dropped" signal.
 * DisplayBranchContent records which scenario outcome slot the drag began on, and the branch list
 * in Display writes the branch under the drop point into that slot. The selection and the
 * add-scenario mode are shared across all of these methods, and SelectBranch resets them together.
 */
using UnityEngine;

public class CampaignEditorBranchesPanel : MonoBehaviour
{
    /// <summary>
    /// Number of branch rows drawn at once; the scrollbar's visible span and the list height (8 ×
    /// 64 = 512 px) both come from it.
    /// </summary>
    const int MAXBRANCHES = 8;

    /// <summary>
    /// Index of the first branch shown, taken as the floor of scrollPos each frame, so a scrollPos
    /// of 2.7 starts the list at branch 2.
    /// </summary>
    int slotPos = 0;
    float scrollPos = 0f;

    public CampaignEditorSettingsPanel parent;

    CampaignBranch selectedBranch;
    CampaignEvent selectedEvent;

    string textAddBranch;
    string textAddScenario;
    string textAddEvent;
    string textCancel;
    string tooltipSetOutcome;
    string imageExtension;
    string textDate;
    string textName;

    GUIContent tooltipStartingBranch;
    GUIContent tooltipRemoveBranch;
    GUIContent tooltipAddBranch;
    GUIContent tooltipRemoveEvent;
    GUIContent tooltipRemoveScenario;

    // Set at runtime

    bool dragging = false;
    bool dropped = false;

    Vector2 dragPoint = Vector2.zero;
    Vector2 dropPoint = Vector2.zero;

    /// <summary>
    /// Pair of (scenario id, index into that scenario's result) for the outcome slot a drag began
    /// on; null when no drag is pending.
    /// </summary>
    int[] selectedOutcome = null;

    /// <summary>
    /// When true, the scenario column lists the definition's scenarios to pick from instead of the
    /// selected branch's own scenarios.
    /// </summary>
    bool addScenarioMode = false;

    /// <summary>
    /// Reads branches[0], so the definition must hold at least one branch before this is called.
    /// </summary>
    public void Init()
    {
        selectedBranch = parent.definition.branches[0];
        textAddBranch = Localisation.GetLocalText("add_campaign_branch");
        textAddScenario = Localisation.GetLocalText("add_branch_scenario");
        textAddEvent = Localisation.GetLocalText("add_campaign_event");
        textCancel = Localisation.GetLocalText("cancel");
        textDate = Localisation.GetLocalText("date");
        textName = Localisation.GetLocalText("name");
        tooltipStartingBranch = new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_starting_branch"));
        tooltipRemoveBranch = new GUIContent(GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText("tooltip_remove_campaign_branch"));
        tooltipAddBranch = new GUIContent(GeneralUI.emptyString, Localisation.GetLocalText("tooltip_add_campaign_branch"));
        tooltipRemoveEvent = new GUIContent(GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText("tooltip_remove_branch_event"));
        tooltipRemoveScenario = new GUIContent(GeneralUI.campaignEditorUI.uncheck, Localisation.GetLocalText("tooltip_remove_branch_scenario"));
        tooltipSetOutcome = Localisation.GetLocalText("tooltip_set_outcome");
        imageExtension = ".png";
    }

    void Update()
    {
        // The drop flag stays up for exactly one Update cycle so that the Display pass in between
        // can act on it; after that the pending outcome is cleared as well.
        if (dropped)
        {
            dropped = false;
            selectedOutcome = null;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Records where the press began; later steps measure the drag distance from here.
            dragPoint = new Vector2(GeneralUI.mouseX, GeneralUI.mouseY);
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release only counts as a drop if the pointer moved far enough to start a drag; a
            // plain click leaves dropped false.
            if (dragging)
            {
                dropped = true;
                dropPoint = new Vector2(GeneralUI.mouseX, GeneralUI.mouseY);
            }

            dragging = false;
            dragPoint = Vector2.zero;
        }

        if (Input.GetMouseButton(0))
        {
            // Uses a 20-pixel threshold so a small jitter on a click is not taken as a drag.
            if (Vector2.Distance(dragPoint, new Vector2(GeneralUI.mouseX, GeneralUI.mouseY)) > 20f)
            {
                dragging = true;
            }
        }
    }

    public void Display(int posX, int posY)
    {
        slotPos = (int)Mathf.Floor(scrollPos);

        // The bound is re-evaluated after each removal, so the list shrinks in the same frame.
        // With 10 branches and slotPos 5, only min(8, 5) = 5 rows are drawn.
        for (int i = 0; i < Mathf.Min(MAXBRANCHES, parent.definition.branches.Count - slotPos); i++)
        {
            // Main branches

            CampaignBranch branch = parent.definition.branches[slotPos + i];
            int optionPosX = posX + 50;
            int optionPosY = posY + 100 + (i * 64);
            bool isStartingBranch = (parent.definition.startingBranch == branch);
            // CheckBox updates the local copy through ref; the next test compares it with the
            // stored state to notice a fresh tick.
            GeneralUI.CheckBox(new Rect(optionPosX, optionPosY, 30, 30), ref isStartingBranch, tooltipStartingBranch);

            // Only a change from unticked to ticked is applied. Unticking the current starting
            // branch does nothing, because the box is rebuilt from startingBranch on the next
            // frame, so one branch always stays the starting one.
            if (isStartingBranch && isStartingBranch != (parent.definition.startingBranch == branch))
            {
                parent.definition.startingBranch = branch;
            }

            // The remove button appears only while more than one branch exists, which keeps
            // branches[0] valid for the fallback selection below.
            if (parent.definition.branches.Count > 1 && GUI.Button(new Rect(optionPosX + 75, optionPosY + 5, 20, 20), tooltipRemoveBranch, GeneralUI.instance.emptyStyle))
            {
                parent.definition.branches.RemoveAt(slotPos + i);

                if (selectedBranch == branch)
                {
                    SelectBranch(parent.definition.branches[0]);
                }

                // Stepping i back redraws the same row with the branch that moved up into it.
                --i;
            }
            else
            {
                if (selectedBranch != branch)
                {
                    if (GUI.Button(new Rect(optionPosX, optionPosY, 100, 64), branch.name, GeneralUI.instance.panelButton))
                    {
                        SelectBranch(branch);
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(optionPosX, optionPosY, 100, 64), branch.name, GeneralUI.instance.panelButtonActive))
                    {
                        SelectBranch(branch);
                    }
                }

                GUI.Label(new Rect(optionPosX, optionPosY, 100, 94), "(ID " + branch.id + ")", GeneralUI.instance.textCenterStyle);

                if (dropped)
                {
                    // On the drop frame, each visible branch button tests the release point. The
                    // branch that contains it becomes the outcome stored in selectedOutcome.
                    if (new Rect(optionPosX, optionPosY, 100, 64).Contains(dropPoint))
                    {
                        if (selectedOutcome != null)
                        {
                            // Looks up the scenario by its id rather than its position, then
                            // overwrites the result entry chosen when the drag began.
                            parent.definition.GetScenarioById(selectedOutcome[0]).result[selectedOutcome[1]] = branch;
                        }
                    }
                }
            }
        }

        // Total range is the branch count and the visible span is at most MAXBRANCHES, so the
        // returned value stays within what slotPos can index.
        scrollPos = GeneralUI.scrollBarDefault.Vertical(posX + 150, posY + 100, 107, MAXBRANCHES * 64, 0f, parent.definition.branches.Count, scrollPos, Mathf.Min(MAXBRANCHES, parent.definition.branches.Count));

        if (GUI.Button(new Rect(posX + 50, posY + 620, 42, 46), tooltipAddBranch, parent.addButton))
        {
            App.campaignController.actions.AddBranch();
        }


        // Events

        int events_height = 0;
        // With no event list, only the add-event button is drawn, and it sits at the top of the
        // column.
        if (selectedBranch.events != null)
        {
            events_height = (selectedBranch.events.Count * 64);

            for (int i = 0; i < selectedBranch.events.Count; ++i)
            {
                int optionPosX = posX + 190;
                int optionPosY = posY + 100 + (i * 64);

                // Removing the selected event first clears selectedEvent, so the text editors
                // below fall back to the branch name and date.
                if (GUI.Button(new Rect(optionPosX + 75, optionPosY + 5, 20, 20), tooltipRemoveEvent, GeneralUI.instance.emptyStyle))
                {
                    if (selectedEvent == selectedBranch.events[i])
                    {
                        selectedEvent = null;
                    }

                    selectedBranch.events.RemoveAt(i);
                    --i;
                }
                else
                {
                    if (selectedEvent != selectedBranch.events[i])
                    {
                        if (GUI.Button(new Rect(optionPosX, optionPosY, 100, 64), selectedBranch.events[i].title, GeneralUI.instance.panelButton))
                        {
                            selectedEvent = selectedBranch.events[i];
                        }
                    }
                    else
                    {
                        GUI.Button(new Rect(optionPosX, optionPosY, 100, 64), selectedEvent.title, GeneralUI.instance.panelButtonActive);
                    }
                }
            }
        }

        // Sits directly below the last event, so its y position grows by 64 per event.
        if (GUI.Button(new Rect(posX + 190, posY + 100 + events_height, 100, 64), textAddEvent, GeneralUI.instance.panelButton))
        {
            CampaignEvent e = selectedBranch.AddEvent("event_picture");
            e.title = Localisation.GetLocalText("new_event_title");
            selectedEvent = e;
            // Leaves scenario-picking mode so the new event's fields show at once.
            addScenarioMode = false;
        }


        // The add-scenario picker takes the place of the branch's scenario and outcome column
        // while it is active.
        if (addScenarioMode)
        {
            DisplayScenarios(selectedBranch, posX, posY);
        }
        else
        {
            DisplayBranchContent(selectedBranch, posX, posY);
        }


        // Text

        if (!addScenarioMode)
        {
            // The bottom area edits the selected event's title, text and image name, or, with no
            // event selected, the branch name and date.
            if (selectedEvent != null)
            {
                selectedEvent.title = GUI.TextField(new Rect(posX + 190, posY + 480, 150, 30), selectedEvent.title, GeneralUI.instance.editStyle);
                selectedEvent.text = GUI.TextArea(new Rect(posX + 190, posY + 520, 500, 90), selectedEvent.text, GeneralUI.instance.editLargeStyle);
                selectedEvent.image = GUI.TextField(new Rect(posX + 460, posY + 480, 200, 30), selectedEvent.image, GeneralUI.instance.editStyle);
                GUI.Label(new Rect(posX + 660, posY + 489, 30, 30), imageExtension, GeneralUI.instance.textStyle);
            }
            else
            {
                GUI.Label(new Rect(posX + 190, posY + 480, 150, 30), textName, GeneralUI.instance.textStyle);
                selectedBranch.name = GUI.TextField(new Rect(posX + 290, posY + 478, 200, 23), selectedBranch.name, GeneralUI.instance.editStyle);
                GUI.Label(new Rect(posX + 190, posY + 510, 150, 30), textDate, GeneralUI.instance.textStyle);

                // Edits are clamped when applied: a day of 0 becomes 1 and 45 becomes 31. Month
                // clamps to 1–12, and the year is stored as typed.
                EditBox.EditIntButton(new Rect(posX + 290, posY + 508, 30, 23), selectedBranch.date.day, delegate(int i)
                {
                    i = Mathf.Max(1, Mathf.Min(i, 31));
                    selectedBranch.date.day = i;
                });

                EditBox.EditIntButton(new Rect(posX + 320, posY + 508, 30, 23), selectedBranch.date.month, delegate(int i)
                {
                    i = Mathf.Max(1, Mathf.Min(i, 12));
                    selectedBranch.date.month = i;
                });

                EditBox.EditIntButton(new Rect(posX + 350, posY + 508, 50, 23), selectedBranch.date.year, delegate(int i)
                {
                    selectedBranch.date.year = i;
                });
            }
        }
    }

    /// <summary>
    /// Draws each scenario of the branch with its outcome branches to the right, and the button
    /// that switches to the scenario picker.
    /// </summary>
    private void DisplayBranchContent(CampaignBranch branch, int posX, int posY)
    {
        int scenariosHeight = 0;

        if (branch.scenarios != null)
        {
            scenariosHeight = (branch.scenarios.Count * 64);

            for (int i = 0; i < branch.scenarios.Count; ++i)
            {
                CampaignScenario scenario = branch.scenarios[i];

                // Check for scenario delete

                int optionPosX = posX + 330;
                int optionPosY = posY + 100 + (i * 64);

                if (GUI.Button(new Rect(optionPosX + 75, optionPosY + 5, 20, 20), tooltipRemoveScenario, GeneralUI.instance.emptyStyle))
                {
                    // The scenario is dropped from this branch only; i steps back so the next
                    // scenario takes this row.
                    branch.scenarios.RemoveAt(i);
                    --i;
                }
                else
                {
                    // Draw scenario

                    if (GUI.Button(new Rect(optionPosX, optionPosY, 100, 64), scenario.name, GeneralUI.instance.panelButton))
                    {
                    }

                    // Draw destination

                    for (int r = 0; r < 5; ++r)
                    {
                        CampaignBranch rb = scenario.result[r];
                        Rect rect = new Rect(optionPosX + 120 + (r * 100), optionPosY, 100, 64);
                        GUI.Button(rect, new GUIContent(rb.name, tooltipSetOutcome), GeneralUI.instance.panelButton);

                        // Checked against where the press began, so a drag that starts on a slot
                        // marks it as the source however far the mouse then moves.
                        if (dragging && rect.Contains(dragPoint))
                        {
                            selectedOutcome = new int[] {scenario.id, r};
                        }
                    }
                }
            }
        }

        if (GUI.Button(new Rect(posX + 330, posY + 100 + scenariosHeight, 100, 64), textAddScenario, GeneralUI.instance.panelButton))
        {
            addScenarioMode = true;
        }
    }

    /// <summary>
    /// Lists the definition's scenarios in columns of six below a Cancel button. Index 7 lands in
    /// column 1, row 1, at x + 430 and y + 228.
    /// </summary>
    private void DisplayScenarios(CampaignBranch branch, int posX, int posY)
    {
        for (int i = 0; i < parent.definition.scenarios.Count; ++i)
        {
            CampaignScenario scenario = parent.definition.scenarios[i];

            int xpos = posX + 330 + ((i / 6) * 100);
            int ypos = posY + 164 + ((i % 6) * 64);

            if (GUI.Button(new Rect(xpos, ypos, 100, 64), scenario.name, GeneralUI.instance.panelButton))
            {
                // Choosing a scenario adds it to the branch and closes the picker in the same
                // click.
                branch.AddScenario(scenario);
                addScenarioMode = false;
            }
        }

        if (GUI.Button(new Rect(posX + 330, posY + 100, 100, 64), textCancel, GeneralUI.instance.panelButton))
        {
            addScenarioMode = false;
        }
    }

    /// <summary>
    /// Clearing the event and leaving picker mode stops edits from carrying over to a branch the
    /// event does not belong to.
    /// </summary>
    private void SelectBranch(CampaignBranch branch)
    {
        selectedBranch = branch;
        selectedEvent = null;
        addScenarioMode = false;
    }
}
