/*
 * Counts deployed units within a given hex distance of a target hex and compares the count to a
 * threshold; when a single unit id is set, it only checks that unit's position instead. All
 * settings live in the flat integer list ints. Every entry point first calls LegacyFix, which
 * converts older lists to the current layout so the later indices exist. IsValid gathers
 * candidates by owner, filters them by team, counts them with optional type, class or category
 * specifications, and reports the count to a linked objective. EditorUI edits the same indices,
 * and the crop and removal handlers keep stored ids consistent.
 */
using System.Collections.Generic;

/// <summary>
/// [0] = type
/// [1] = -1 is any, otherwise team id
/// [2] = -1 is any, otherwise alliance id
/// [3] = -1 is any, otherwise faction id
/// [4] = integer for method of lower amount required to continue.
/// [5] = 0 = '=', 1 = '<', 2 '>', 3 = '!='
/// [6] = Hex id of target
/// [7] = Distance from hex
/// [8] = unit id - if anything but -1, nothing else used
/// [9] = filter by team id
/// [10] = 0 = any specification, >0 = amount of specifications listed
/// Per specification:
/// [11] = 0 = subject type, 1 = subject class, 2 = subject category
/// [12] = subject reference id
/// </summary>
public class TC_UnitsNearHex : TriggerCondition
{
    /// <summary>
    /// Stores the given list itself rather than a copy, so the caller and this condition share
    /// later edits.
    /// </summary>
    public TC_UnitsNearHex(List<int> ints)
    {
        type = TriggerConditionType.UnitsNearHex;
        this.ints = ints;
    }

    public override TriggerCondition Clone()
    {
        // The list is copied so edits to the clone do not change this condition, but the objective
        // reference is shared between both.
        TriggerCondition trigCon = new TC_UnitsNearHex(new List<int>(ints));
        trigCon.objective = objective;
        return trigCon;
    }

    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        // Must run before any indexing, because older lists lack the team filter at 9 and the
        // specification count at 10.
        LegacyFix();
        if (ints[6] == -1)
                return false;

        Hex hex = Map.GetHexById(ints[6]);
        int distance = ints[7];
        // Single-unit mode: owner, team filter, specifications, comparison and threshold are all
        // ignored, and the objective is not updated.
        if (ints[8] != -1)
        { 
            Unit unit = App.game.scenario.GetUnitById(ints[8], gameState);
            if (unit == null || !unit.IsDeployed(gameState) || Map.GetHexDistance(unit.State(gameState).hex, hex) > distance)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // Candidates come from the first owner field that is not -1, checked in the order team,
        // alliance, faction. If all three are -1, every scenario unit is used. Only deployed units
        // are kept.
        List<Unit> unitList = new List<Unit>();
        // start by filling unitList with possibles based on owner id
        if (ints[1] != -1) // team
        {
            Team team = TeamManager.GetTeamById(App.game, ints[1]);
            foreach (Alliance alliance in team.alliances)
            {
                foreach (Faction faction in alliance.factions)
                {
                    foreach (Unit unit in faction.State(gameState).units)
                    {
                        if (unit.IsDeployed(gameState))
                            unitList.Add(unit);
                    }
                }
            }
        }
        else if (ints[2] != -1) // alliances
        {
            Alliance alliance = App.game.scenario.GetAllianceById(ints[2]);
            foreach (Faction faction in alliance.factions)
            {
                foreach (Unit unit in faction.State(gameState).units)
                {
                    if (unit.IsDeployed(gameState))
                        unitList.Add(unit);
                }
            }
        }
        else if (ints[3] != -1) // faction
        {
            Faction faction = App.game.scenario.GetFactionById(ints[3]);
            foreach (Unit unit in faction.State(gameState).units)
            {
                if (unit.IsDeployed(gameState))
                    unitList.Add(unit);
            }
        }
        else // All
        {
            foreach (Unit unit in App.game.scenario.State(gameState).units)
            {
                if (unit.IsDeployed(gameState))
                    unitList.Add(unit);
            }
        }

        // filtering by team instead
        if (ints[9] != -1)
        {
           
            // Living units with a current team are matched on that team. Dead or teamless units
            // fall back to teamOnDeath. After RemoveAt, i-- makes the loop re-check the element
            // that shifted into slot i.
            for (int i = 0; i < unitList.Count; i++)
            {
                Unit unit = unitList[i];
                int teamId = -1;
                if (unit.IsAlive(gameState) && unit.State(gameState).team != null)
                {
                    teamId = unit.State(gameState).team.id;
                }
                else
                {
                    teamId = unit.teamOnDeath;
                }
                if (teamId != ints[9])
                {
                    unitList.RemoveAt(i);
                    i--;
                }
            }
    
        }

        // Specifications are stored as pairs from index 11: ints[11 + 2i] is the kind (0 type, 1
        // class, 2 category) and ints[12 + 2i] is the id to match.
        int counter = 0;
        int subjectAmount = ints[10];
        // no subject specifics
        if (subjectAmount == 0)
        {
            // Without specifications, a container in range adds its cargo count rather than 1. An
            // empty container therefore adds nothing, and a container carrying 3 units adds 3.
            foreach (Unit unit in unitList)
            {
                if (Map.GetHexDistance(unit.State(gameState).hex, hex) <= distance)
                {
                    if (unit.State(gameState).unitType.container)
                    {
                        counter += unit.State(gameState).cargo.Count;
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
        }
        else // subject specifics
        {
            // One unit can satisfy multiple specifications, as long as it's different from each other
            foreach (Unit unit in unitList)
            {
                // Each specification is tested separately, so one unit can add more than once. For
                // example, specs [type 5, class 2] and an in-range unit of type 5 and class 2 add
                // 2.
                for (int i = 0; i < subjectAmount; i++)
                {
                    
                    // A container's own type is matched only for kind 0. If that matches, it
                    // counts once and its cargo is skipped for this specification. Otherwise each
                    // matching cargo unit adds 1, and continue only moves to the next cargo item.
                    if (unit.State(gameState).unitType.container)
                    {
                        if (Map.GetHexDistance(unit.State(gameState).hex, hex) > distance)
                            continue;

                        // go over whole contents of container for this entire section
                        if (ints[11 + (i * 2)] == 0 && unit.State(gameState).unitType.id == ints[12 + (i * 2)])
                        {
                            counter++;
                            continue;
                        }
                        for (int j = 0; j < unit.State(gameState).cargo.Count; j++)
                        {
                            if (ints[11 + (i * 2)] == 0 && unit.State(gameState).cargo[j].State(gameState).unitType.id == ints[12 + (i * 2)])
                            {
                                counter++;
                                continue;
                            }
                            else if (ints[11 + (i * 2)] == 1 && unit.State(gameState).cargo[j].State(gameState).unitType.uClass.id == ints[12 + (i * 2)])
                            {
                                counter++;
                                continue;
                            }
                            else if (ints[11 + (i * 2)] == 2 && unit.State(gameState).cargo[j].State(gameState).unitType.category.id == ints[12 + (i * 2)])
                            {
                                counter++;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // A non-container is counted for a matching specification only when it
                        // lies within the distance. Either way, the remaining branches for this
                        // specification are skipped.
                        if (ints[11 + (i * 2)] == 0 && unit.State(gameState).unitType.id == ints[12 + (i * 2)])
                        {
                            if (Map.GetHexDistance(unit.State(gameState).hex, hex) <= distance)
                                counter++;
                            continue;
                        }
                        else if (ints[11 + (i * 2)] == 1 && unit.State(gameState).unitType.uClass.id == ints[12 + (i * 2)])
                        {
                            if (Map.GetHexDistance(unit.State(gameState).hex, hex) <= distance)
                                counter++;
                            continue;
                        }
                        else if (ints[11 + (i * 2)] == 2 && unit.State(gameState).unitType.category.id == ints[12 + (i * 2)])
                        {
                            if (Map.GetHexDistance(unit.State(gameState).hex, hex) <= distance)
                                counter++;
                            continue;
                        }
                    }
                }
            }
        }
            
        // The objective shows the count. Its requirement is the localized units label when the
        // test is "equal to zero", and the threshold number otherwise.
        int lowerBound = ints[4];
        if (objective != null)
        {
            objective.status = counter;
            if (ints[5] == 0 && lowerBound == 0)
            {
                objective.requirement = Localisation.GetLocalText("stats_tab_units");
            }
            else
            {
                objective.requirement = lowerBound.ToString();
            }
        }

        // Comparison codes are 0 equal, 1 less than, 2 greater than, 3 not equal. Any other code
        // passes. Example: code 2, threshold 3, counter 4: 4 <= 3 is false, so the condition
        // holds.
        if (ints[5] == 0)
        {
            if (counter != lowerBound)
                return false;
        }
        else if (ints[5] == 1)
        {
            if (counter >= lowerBound)
                return false;
        }
        else if (ints[5] == 2)
        {
            if (counter <= lowerBound)
                return false;
        }
        else if (ints[5] == 3)
        {
            if (counter == lowerBound)
                return false;
        }

        return true;
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        LegacyFix();
        // Remaps the stored target hex id to its id on the cropped map.
        ints[6] = CropMap.GetHexIdAfterCrops(ints[6], newWidth, newHeight, offsetX, offsetY);
    }

    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        LegacyFix();
        // A removed alliance falls back to -1, so selection moves on to the faction or all units.
        if (ints[2] == alliance.id)
        {
            ints[2] = -1;
        }
    }

    public override void OnFactionRemoved(Faction faction)
    {
        LegacyFix();
        if (ints[3] == faction.id)
        {
            ints[3] = -1;
        }
    }
    public override void OnAITeamRemoved(AITeam team)
    {
        LegacyFix();
        // Clears the team filter when its AI team is removed, so units are no longer filtered by
        // team.
        if (ints[9] == team.id)
        {
            ints[9] = -1;
        }
    }

    /// <summary>
    /// Converts to new int format
    /// </summary>
    private void LegacyFix()
    {
        // -9999 at index 0 marks an already converted list, which keeps the conversion from
        // running twice.
        if (ints[0] != -9999)
        {
            // Old entries 0 to 7 shift up one place behind the marker. Then a team filter of -1
            // and a specification count are inserted, and the old trailing pairs follow from index
            // 11. Example: an old list of 12 ints gives count (12 - 8) / 2 = 2 and a new list of
            // 15.
            List<int> newInts = new List<int>(ints.Count + 2);
            newInts.Add(-9999);
            for (int i = 0; i < 8; i++)
            {
                newInts.Add(ints[i]);
            }
            newInts.Add(-1);
            int amount = (ints.Count - 8) / 2;
            newInts.Add(amount);
            for (int i = 8; i< ints.Count; i++)
            {
                newInts.Add(ints[i]);
            }
            ints = newInts;
            ints = newInts;
        }
        
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        LegacyFix();
        // The scroll range uses conditionContentHeight as measured on the previous draw, because
        // the height is rebuilt below on every call.
        panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.conditionContentHeight, panel.scrollPosCS, 330, 5);
        UnityEngine.GUI.BeginScrollView(new UnityEngine.Rect(posX, posY, 240, 330), new UnityEngine.Vector2(0, panel.scrollPosCS), new UnityEngine.Rect(0, 0, 240, panel.conditionContentHeight), UnityEngine.GUIStyle.none, UnityEngine.GUIStyle.none);

        panel.HexSelect(0, 0, this, 6);
        panel.conditionContentHeight = 30;
        panel.UnitSelect(0, panel.conditionContentHeight, this, 8);
        panel.conditionContentHeight += 30;
        // Amount, comparison, owner, team filter, specifications and the objective link only apply
        // when no single unit is chosen, so they are hidden otherwise.
        if (ints[8] == -1)
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(0, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
            panel.Comparison(this, 120, panel.conditionContentHeight, 5);
            EditBox.EditIntButton(new UnityEngine.Rect(190, panel.conditionContentHeight, 50, 24), ints[4], delegate(int i)
            {
                ints[4] = i;
            });
            panel.conditionContentHeight += 60;
        }
        else
        {
            panel.conditionContentHeight += 30;
        }
        UnityEngine.GUI.Label(new UnityEngine.Rect(0, panel.conditionContentHeight, 120, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new UnityEngine.Rect(120, panel.conditionContentHeight, 120, 23), ints[7], delegate (int i)
        {
            ints[7] = i;
        });
        panel.conditionContentHeight += 60;

        if (ints[8] == -1)
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
            // OwnerSelect edits the owner fields starting at index 1 and returns the height it
            // used, which is added to the running layout height.
            panel.conditionContentHeight = panel.conditionContentHeight + panel.OwnerSelect(0, panel.conditionContentHeight + 30, this, 1) + 60;

            panel.AITeamSelect(0, panel.conditionContentHeight, this, 9);
            panel.conditionContentHeight += 90;
            UnityEngine.GUI.Label(new UnityEngine.Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
            // Returns the possibly changed number of specification pairs stored from index 11.
            // Each pair adds 30 to the content height.
            ints[10] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 11, ints[10]);
            panel.conditionContentHeight += 60 + ints[10] * 30;
            panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
            panel.conditionContentHeight += 60;
        }
        

        // Closes the scroll view opened above; the two calls must stay paired.
        UnityEngine.GUI.EndScrollView();
    }

}
