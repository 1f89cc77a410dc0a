/*
 * Takes units out of play when a trigger fires, either by killing them, removing them, undeploying
 * them or sending them off the map. The effect also holds the editor UI that sets it up. It can
 * target one chosen unit, or a group built from the units near a hex or from every scenario unit.
 * That group is then narrowed by owner and by unit specifications. All parameters live in one
 * integer list, which LegacyFix brings to the current layout before any method indexes into it.
 * The editor UI, Execute, and the map-crop and alliance/faction removal hooks all share and
 * rewrite that list.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TE_RemoveUnits : TriggerEffect
{
    public TE_RemoveUnits(int id, List<int> ints)
    {
        this.id = id;
        type = 11;
        this.ints = ints;
        ignoreAITurn = true;
    }

    public override TriggerEffect Clone()
    {
        TriggerEffect triggerEffect = new TE_RemoveUnits(GetNextId(), new List<int>(ints));
        return triggerEffect;
    }

    public override void Execute(Trigger parent)
    {
        // The layout reached after LegacyFix is [-9999, unit id, mode, hex id, range, team,
        // alliance, faction, core-only flag, spec count, then kind/id pairs].
        LegacyFix();
        GameState currentState = App.game.actualGameState;

        List<Unit> units = new List<Unit>();
        // A chosen unit bypasses the hex, owner and specification filters. If it is missing or not
        // deployed, nothing happens at all.
        if (ints[1] != -1 || ints.Count == 2)
        {
            Unit unit = App.game.scenario.GetUnitById(ints[1], currentState);

            // if there's no unit or it's not deployed, return
            if (unit == null || !unit.IsDeployed(currentState))
            {
                return;
            }

            units.Add(unit);
        }
        else
        {
            if (ints[3] != -1)
            {
                Hex hex = Map.GetHexById(ints[3]);
                List<Hex> hexes = Map.GetHexesInRange(hex, ints[4]);

                foreach (Hex hexInRange in hexes)
                {
                    // Each hex state holds two unit slots. Units carried as cargo are gathered as
                    // well, so a transport and its load are affected together.
                    for (int i = 0; i < 2; i++)
                    {
                        if (hexInRange.State(currentState).units[i] != null)
                        {
                            units.Add(hexInRange.State(currentState).units[i]);

                            if (hexInRange.State(currentState).units[i].State(currentState).cargo.Count > 0)
                            {
                                foreach (Unit unitCarried in hexInRange.State(currentState).units[i].State(currentState).cargo)
                                {
                                    units.Add(unitCarried);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // it has no target
                App.game.scenario.State(currentState).rwl.AcquireReaderLock(-1);
                // The finally block releases the reader lock even if collecting the units throws.
                try
                {
                    for (int i = 0; i < App.game.scenario.State(currentState).units.Count; i++)
                    {
                        units.Add(App.game.scenario.State(currentState).units[i]);
                    }
                }
                finally
                {
                    App.game.scenario.State(currentState).rwl.ReleaseReaderLock();
                }
            }

            List<Unit> unitInScopeList = new List<Unit>();

            // Only the first owner filter that is set applies, in this order: team, then alliance,
            // then faction. Later ones are ignored.
            if (ints[5] != -1)
            {
                Team team = TeamManager.GetTeamById(App.game, ints[5]);

                foreach (Unit unit in units)
                {
                    if (unit.faction.alliance.team.id == team.id)
                    {
                        unitInScopeList.Add(unit);
                    }
                }
            }
            else if (ints[6] != -1)
            {
                Alliance alliance = App.game.scenario.GetAllianceById(ints[6]);

                foreach (Unit unit in units)
                {
                    if (unit.faction.alliance.id == alliance.id)
                    {
                        unitInScopeList.Add(unit);
                    }
                }
            }
            else if (ints[7] != -1)
            {
                Faction faction = App.game.scenario.GetFactionById(ints[7]);

                foreach (Unit unit in units)
                {
                    if (unit.faction.id == faction.id)
                    {
                        unitInScopeList.Add(unit);
                    }
                }
            }
            else
            {
                foreach (Unit unit in units)
                {
                    unitInScopeList.Add(unit);
                }
            }

            units.Clear();

            int numSpcs = ints[9];

            // A spec count of zero keeps the whole scoped group.
            if (numSpcs == 0)
            {
                foreach (Unit unit in unitInScopeList)
                {
                    units.Add(unit);
                }
            }
            else
            {
                foreach (Unit unit in unitInScopeList)
                {
                    for (int spcIt = 0; spcIt < numSpcs; spcIt++)
                    {
                        // Each specification is a pair at 10+2k and 11+2k. Kind 0 matches the unit
                        // type id, kind 1 the class id and kind 2 the category id. For example,
                        // spec count 2 reads slots 10 to 13.
                        if (ints[10 + spcIt * 2] == 0 && unit.State(currentState).unitType.id == ints[11 + spcIt * 2])
                        {
                            units.Add(unit);
                        }
                        else if (ints[10 + spcIt * 2] == 1 && unit.State(currentState).unitType.uClass.id == ints[11 + spcIt * 2])
                        {
                            units.Add(unit);
                        }
                        else if (ints[10 + spcIt * 2] == 2 && unit.State(currentState).unitType.category.id == ints[11 + spcIt * 2])
                        {
                            units.Add(unit);
                        }
                    }
                }
            }
        }


        bool playerUnitRemoved = false;

        foreach (Unit unit in units)
        {
            // With the core-only flag set, units whose core value is -1 are skipped.
            if (ints[8] == 1 && unit.core == -1)
            {
                continue;
            }

            if (unit.faction.alliance.IsPlayerAlliance())
            {
                playerUnitRemoved = true;
            }

            // Mode 0 kills only living units.
            if (ints[2] == 0)
            {
                if (unit.IsAlive(currentState))
                {
                    // Deployment is read before Die is called, so the death animation is decided
                    // from the unit's state beforehand.
                    bool wasDeployed = unit.IsDeployed(currentState);
                    unit.Die(currentState);
                    // History and animation run only outside simulated game states. The date is
                    // written as day/month/year with the day floored.
                    if (!currentState.IsSimulated())
                    {
                        unit.history.AddHistory(new List<string>()
                        {
                            "destroyed",
                            "",
                            Localisation.GetLocalScenarioText("scenario_name"),
                            Mathf.Floor(App.game.scenario.State(currentState).date.day).ToString() + "/" + App.game.scenario.State(currentState).date.month + "/" + App.game.scenario.State(currentState).date.year
                        });

                        if (wasDeployed)
                        {
                            if (App.scenarioController.ready)
                            {
                                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.die, !unit.state.hex.state.IsVisible(App.game.scenario.playerAlliance), unit, null, Map.GetAnimationControl().currentSequence);
                                GeneralUI.gameUI.OnUnitDeath(unit, unit.State(currentState).carriedBy, unit.State(currentState).hex);
                            }
                            else
                            {
                                unit.visuals.UpdateViewMode(true);
                                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.die, false, unit, null, Map.GetAnimationControl().currentSequence);
                            }
                        }
                    }
                }
            }
            else if (ints[2] == 1)
            {
                // Mode 1 is honoured only for trigger event 5 or during the deployment phase.
                // Otherwise the designer gets a warning and the unit stays.
                if (parent.triggerEvent == 5 || App.game.scenario.State(currentState).deployPhase)
                {
                    unit.Remove(currentState);
                }
                else
                {
                    GeneralUI.popupDialog.Show("WARNING", "Trigger " + parent.name + " is trying to REMOVE a unit during the scenario. The REMOVE setting is only allowed with the 'scenario start' event type OR during the deployment phase. Try changing it to EXIT or UNDEPLOY?");
                }
            }
            else if (ints[2] == 2)
            {
                // Modes 2 and 3 act only on units that are on the map or inside a carrier.
                if (unit.IsDeployed(currentState) || unit.State(currentState).carriedBy != null)
                {
                    unit.Undeploy(currentState);
                }
            }
            else if (ints[2] == 3)
            {
                if (unit.IsDeployed(currentState) || unit.State(currentState).carriedBy != null)
                {
                    unit.Exit(currentState);
                }
            }
        }

        // The current selection is set again so the selection UI reflects any unit that has just
        // left play.
        if (GeneralUI.gameUI.selectedUnit != null)
        {
            CursorActions.SetSelectedUnit(GeneralUI.gameUI.selectedUnit);
        }

        // The unit queue is rebuilt only when a player-alliance unit was touched and the queue is
        // on screen.
        if (playerUnitRemoved && GeneralUI.gameUI.UItemplate.IsQueueVisible())
        {
            GeneralUI.gameUI.UItemplate.UnitQueueRefresh(-1, App.game.scenario.playerAlliance, false);
        }
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        LegacyFix();
        // Maps the stored target hex id onto the cropped map's numbering.
        ints[3] = CropMap.GetHexIdAfterCrops(ints[3], newWidth, newHeight, offsetX, offsetY);
    }

    public override void OnAllianceRemoved(Alliance alliance)
    {
        LegacyFix();
        // A reference to the removed alliance is replaced with the alliance id 2.
        if (ints[6] == alliance.id)
        {
            ints[6] = 2;
        }
    }

    public override void OnFactionRemoved(Faction faction)
    {
        LegacyFix();
        // Falls back to the faction found for App.noMansLand.
        if (ints[7] == faction.id)
        {
            ints[7] = App.game.scenario.GetFactionByType(App.noMansLand).id;
        }
    }

    // legacy function to patch up the ints of legacy triggers
    private void LegacyFix()
    {
        // Short lists are padded with -1 so the first seven slots can be read.
        while (ints.Count < 7)
        {
            ints.Add(-1);
        }
        // -9999 in slot 0 marks the current layout, so the conversion runs once. The old slots 0
        // to 6 shift to 1 to 7, slot 8 gets a core flag of 0, and slot 9 gets the pair count. For
        // example, [5,0,-1,-1,-1,-1,-1] becomes [-9999,5,0,-1,-1,-1,-1,-1,0,0].
        if (ints[0] != -9999)
        {
            List<int> newList = new List<int>(ints.Count + 2);
            newList.Add(-9999);
            for (int i = 0; i < 7; i++)
            {
                newList.Add(ints[i]);
            }
            newList.Add(0);
            int unitSpecCount = (ints.Count - 7) / 2;
            newList.Add(unitSpecCount);
            for (int i = 7; i < ints.Count; i++)
            {
                newList.Add(ints[i]);
            }
            ints = newList;
            ints = newList;
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        // The conversion runs first so every index below refers to the current layout.
        LegacyFix();
        panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.effectContentHeight, panel.scrollPosES, 330);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosES), new Rect(0, 0, 240, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);

        GUI.Label(new Rect(0, 0, 240, 30), Localisation.GetLocalText("editor_remove_type"), GeneralUI.editorUI.settingsPanel.textStyle);
        ints[2] = GUI.SelectionGrid(new Rect(0, 30, 240, 60), ints[2], panel.removeTypes, 2, GeneralUI.instance.panelButton);

        // effectContentHeight is rebuilt every frame from the controls drawn. It also sets the
        // scrollable height used by the next frame's scroll view.
        panel.effectContentHeight = 120;
        panel.UnitSelect(0, panel.effectContentHeight, this, 1);

        // With a specific unit chosen, the hex, range, owner and specification controls are
        // hidden, matching Execute, which ignores them in that case.
        if (ints[1] != -1)
        {
            panel.effectContentHeight += 60;
        }
        else
        {
            panel.effectContentHeight += 60;

            if (GUI.Button(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
            {
                // The settings panel hides while a hex is picked on the map, and the callback
                // shows it again once a hex is chosen.
                GeneralUI.editorUI.settingsPanel.Hide();
                List<Hex> actHex = new List<Hex>();
                if (ints[3] != -1)
                {
                    actHex.Add(Map.GetHexById(ints[3]));
                }
                GeneralUI.editorUI.tools.SetHexSelectFunc(delegate (Hex hex) {
                    ints[3] = hex.id;
                    GeneralUI.editorUI.settingsPanel.Show();
                }, actHex);
            }

            panel.effectContentHeight += 30;

            GUI.Label(new Rect(0, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
            EditBox.EditIntButton(new Rect(120, panel.effectContentHeight, 120, 23), ints[4], delegate (int i) {
                ints[4] = i;
            });

            panel.effectContentHeight += 60;

            // Unit Scope
            GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
            // OwnerSelect starts at slot 5, the first of the team, alliance and faction slots
            // Execute reads. Its returned height is added to the layout.
            panel.effectContentHeight += panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 5) + 60;

            panel.CheckBox(0, panel.effectContentHeight, this, 8, Localisation.GetLocalText("editor_core_units"));

            panel.effectContentHeight += 60;

            GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
            // The returned value becomes the spec count in slot 9, and each pair adds one 30-pixel
            // row.
            ints[9] = panel.UnitSpecificationsList(0, panel.effectContentHeight + 30, this, 10, ints[9]);

            panel.effectContentHeight += ints[9] * 30 + 30;
        }

        GUI.EndScrollView();
    }

}
