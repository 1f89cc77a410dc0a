/*
 * Trigger condition that sums the damage recorded in unit histories for a chosen set of units and
 * compares the total against a threshold. ints is a packed layout: ints[0] unit id, ints[1] team,
 * ints[2] alliance, ints[3] faction (-1 means unset), ints[4] comparison code, ints[5] threshold,
 * ints[6] count C of unit class entries, ints[7] count S of unit specifications, then C class
 * indexes from ints[8], then S (kind, id) pairs. IsValid picks units, filters them by the pairs,
 * totals damage over the listed classes and updates the linked objective. EditorUI edits this
 * layout and must keep C and S in step with the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TC_DamageDone : TriggerCondition
{
    public TC_DamageDone(List<int> ints)
    {
        type = 15;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        TC_DamageDone clone = new TC_DamageDone(new List<int>(ints));
        clone.objective = objective;
        return clone;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        List<Unit> units = new List<Unit>();

        // Sources are tried in the order unit, faction, alliance, team, and the first one that is
        // not -1 wins; if all are -1 the list stays empty and damage is 0.
        if (ints[0] != -1)
        {
            Unit unit = App.game.scenario.GetUnitById(ints[0], gameState);
            if (unit != null)
            {
                units.Add(unit);
            }
            else
            {
                // A unit id that no longer resolves makes the condition pass outright.
                return true;
            }
        }
        else if (ints[3] != -1)
        {
            Faction faction = App.game.scenario.GetFactionById(ints[3]);
            foreach (Unit unit in faction.State(gameState).units)
            {
                // Units with status 6 are left out of group selections, but a single chosen unit
                // is kept regardless.
                if (unit.State(gameState).status != 6)
                {
                    units.Add(unit);
                }
            }
        }
        else if (ints[2] != -1)
        {
            Alliance alliance = App.game.scenario.GetAllianceById(ints[2]);
            foreach (Faction faction in alliance.factions)
            {
                foreach (Unit unit in faction.State(gameState).units)
                {
                    if (unit.State(gameState).status != 6)
                    {
                        units.Add(unit);
                    }
                }
            }
        }
        else if (ints[1] != -1)
        {
            Team team = TeamManager.GetTeamById(App.game, ints[1]);
            foreach (Alliance alliance in team.alliances)
            {
                foreach (Faction faction in alliance.factions)
                {
                    foreach (Unit unit in faction.State(gameState).units)
                    {
                        if (unit.State(gameState).status != 6)
                        {
                            units.Add(unit);
                        }
                    }
                }
            }
        }

        int numberOfUnitSpecs = ints[7];
        int numberOfUnitClassSpecs = ints[6];
        if (numberOfUnitSpecs > 0)
        {
            List<Unit> filteredUnits = new List<Unit>();
            foreach (Unit unit in units)
            {
                // Each pair starts at 8 + C: with C = 1 the first pair is ints[9], ints[10] and
                // the second is ints[11], ints[12]. Kind 0 matches the unit type id, 1 the unit
                // class id and 2 the category id; a unit is kept if any pair matches.
                for (int i = 0; i < numberOfUnitSpecs; i++)
                {
                    if (ints[8 + numberOfUnitClassSpecs + i * 2] == 0 && unit.State(gameState).unitType.id == ints[9 + numberOfUnitClassSpecs + i * 2])
                    {
                        filteredUnits.Add(unit);
                        break;
                    }
                    if (ints[8 + numberOfUnitClassSpecs + i * 2] == 1 && unit.State(gameState).unitType.uClass.id == ints[9 + numberOfUnitClassSpecs + i * 2])
                    {
                        filteredUnits.Add(unit);
                        break;
                    }
                    if (ints[8 + numberOfUnitClassSpecs + i * 2] == 2 && unit.State(gameState).unitType.category.id == ints[9 + numberOfUnitClassSpecs + i * 2])
                    {
                        filteredUnits.Add(unit);
                        break;
                    }
                }
            }
            units = filteredUnits;
        }

        int damage = 0;
        foreach (Unit unit in units)
        {
            // With no class entries, every unit class column of the damage history is added.
            if (numberOfUnitClassSpecs == 0)
            {
                for (int i = 0; i < App.unitClasses.Count; i++)
                {
                    damage += unit.history.damage[i];
                }
            }
            else
            {
                // Tracks class indexes already counted, so a repeated entry such as [2, 2] adds
                // damage[2] only once per unit.
                bool[] unitClassFound = new bool[App.unitClasses.Count];
                for (int i = 0; i < numberOfUnitClassSpecs; i++)
                {
                    if (!unitClassFound[ints[8 + i]])
                    {
                        damage += unit.history.damage[ints[8 + i]];
                    }
                    unitClassFound[ints[8 + i]] = true;
                }
            }
        }

        if (objective != null)
        {
            objective.status = damage;
            // The requirement shown is the nearest passing integer: less than 10 displays 9,
            // greater than 10 displays 11, and equal or not equal display 10.
            if (ints[4] == 0)
            {
                objective.requirement = ints[5].ToString();
            }
            if (ints[4] == 1)
            {
                objective.requirement = (ints[5] - 1).ToString();
            }
            if (ints[4] == 2)
            {
                objective.requirement = (ints[5] + 1).ToString();
            }
            if (ints[4] == 3)
            {
                objective.requirement = ints[5].ToString();
            }
        }

        // The comparison codes are the same as for the requirement text; an unknown code lets the
        // condition pass.
        if (ints[4] == 0)
        {
            if (damage != ints[5])
                return false;
        }
        else if (ints[4] == 1)
        {
            if (damage >= ints[5])
                return false;
        }
        else if (ints[4] == 2)
        {
            if (damage <= ints[5])
                return false;
        }
        else if (ints[4] == 3)
        {
            if (damage == ints[5])
                return false;
        }

        return true;
    }

    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        if (ints[2] == alliance.id)
        {
            ints[2] = -1;
        }
    }

    public override void OnFactionRemoved(Faction faction)
    {
        if (ints[3] == faction.id)
        {
            ints[3] = -1;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        // The scroll bar and view use the content height measured on the previous GUI pass, which
        // is then reset and rebuilt below.
        panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.conditionContentHeight, panel.scrollPosCS, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosCS), new Rect(0, 0, 240, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);
        panel.conditionContentHeight = 0;

        int unitClassSpecs = ints[6];

        GUI.Label(new Rect(0, 0, 210, 30), Localisation.GetLocalText("editor_killer"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.UnitSelect(0, 30, this, 0);
        // Picking a single unit hides the owner and unit specification controls.
        if (ints[0] != -1)
        {
            panel.conditionContentHeight = 60;
        }
        else
        {
            panel.conditionContentHeight += panel.OwnerSelect(0, 60, this, 1);

            GUI.Label(new Rect(0, panel.conditionContentHeight + 90, 210, 30), Localisation.GetLocalText("unit_definitions"), GeneralUI.editorUI.settingsPanel.textStyle);

            // Unit specifications are edited from index 8 + C, and the returned count is written
            // back to ints[7].
            ints[7] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 120, this, 8 + unitClassSpecs, ints[7]);
            // Adds 120 plus 30 per row: the entries past the class indexes number 2 + 2S, so
            // (Count - 6 - C) / 2 gives S + 1 rows.
            panel.conditionContentHeight += 120 + (ints.Count - 6 - unitClassSpecs) / 2 * 30;
        }

        GUI.Label(new Rect(0, panel.conditionContentHeight, 210, 30), Localisation.GetLocalText("damage"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.Comparison(this, 120, panel.conditionContentHeight, 4);
        EditBox.EditIntButton(new Rect(190, panel.conditionContentHeight, 50, 24), ints[5], delegate (int i)
        {
            ints[5] = i;
        });

        GUI.Label(new Rect(0, panel.conditionContentHeight + 60, 210, 30), Localisation.GetLocalText("editor_target"), GeneralUI.editorUI.settingsPanel.textStyle);
        // Adding a class entry raises ints[6] first, then rebuilds the list with a 0 at index 8 +
        // the old count, the end of the class indexes. With no entries it lands at ints[8] and the
        // (kind, id) pairs shift up by one. ints is replaced by the new list.
        if (GUI.Button(new Rect(210, panel.conditionContentHeight + 60, 30, 30), new GUIContent("+", "tooltip_add"), GeneralUI.instance.panelButton))
        {
            List<int> intList = new List<int>();
            unitClassSpecs++;
            ints[6] = unitClassSpecs;
            for (int i = 0; i < ints.Count; i++)
            {
                intList.Add(ints[i]);
                if (i == 6 + unitClassSpecs)
                {
                    intList.Add(0);
                }
            }
            ints = intList;
        }

        for (int index = 0; index < unitClassSpecs; index++)
        {
            // The arrows cycle the class index through 0 to App.unitClasses.Count - 1, wrapping at
            // both ends.
            if (GUI.Button(new Rect(0, panel.conditionContentHeight + 90 + index * 30, 30, 30), "<", GeneralUI.instance.panelButton))
            {
                ints[8 + index]--;
                if (ints[8 + index] < 0)
                {
                    ints[8 + index] = App.unitClasses.Count - 1;
                }
            }
            if (GUI.Button(new Rect(180, panel.conditionContentHeight + 90 + index * 30, 30, 30), ">", GeneralUI.instance.panelButton))
            {
                ints[8 + index]++;
                if (ints[8 + index] > App.unitClasses.Count - 1)
                {
                    ints[8 + index] = 0;
                }
            }
            GUI.Label(new Rect(30, panel.conditionContentHeight + 90 + index * 30, 150, 30), Localisation.GetLocalText("unitclass_" + App.GetClassById(ints[8 + index]).name), GeneralUI.editorUI.settingsPanel.textCenterStyle);
            // Removing drops entry 8 + index and lowers ints[6]; the loop stops because later
            // indexes now point one slot off.
            if (GUI.Button(new Rect(210, panel.conditionContentHeight + 90 + index * 30, 30, 30), new GUIContent("-", "tooltip_remove"), GeneralUI.instance.panelButton))
            {
                List<int> intList = new List<int>();
                unitClassSpecs--;
                ints[6] = unitClassSpecs;
                for (int i = 0; i < ints.Count; i++)
                {
                    if (i != 8 + index)
                    {
                        intList.Add(ints[i]);
                    }
                }
                ints = intList;
                break;
            }
        }

        // Reserves space for the damage row, the target label and 30 per class entry before the
        // objective link.
        panel.conditionContentHeight += 120 + unitClassSpecs * 30;

        panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
        panel.conditionContentHeight += 90;

        GUI.EndScrollView();
    }
}
