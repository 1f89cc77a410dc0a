/*
 * Counts units chosen by owner, status, team and unit-type filters, compares the count with a
 * target, and writes the count and a target text to any linked objective. The ints list has two
 * layouts: the current one, marked by -9999 in ints[0], and an older one without the marker, which
 * IsValid still reads directly. LegacyFix rewrites the older layout into the current one in place.
 * It runs before the editor UI and the AI team removal handler, so both of those always index the
 * current layout. The removal handlers reset the id of a deleted faction or AI team to -1, meaning
 * no filter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

#region TC_UnitCount
public class TC_UnitCount : TriggerCondition
{
    public TC_UnitCount(List<int> ints)
    {
        type = 5;
        this.ints = ints;
    }
    public override TriggerCondition Clone()
    {
        TriggerCondition thisClone = new TC_UnitCount(new List<int>(ints));
        thisClone.objective = objective;
        return thisClone;
    }
    public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
    {
        List<Unit> consideredUnits = new List<Unit>();

        //extract all units to consider
        if(ints[0] == -9999)
        {
            // In the current layout ints[1] is the team, ints[2] the alliance, ints[3] the
            // faction, ints[4] the comparison mode, ints[5] the target and ints[6] the team
            // filter. ints[7] is the unit status and ints[8] the specification count n. Then come
            // n (kind, id) pairs from ints[9], followed by the only-cores flag at ints[9 + 2n].
            // The owner ids are tried in the order team, alliance, faction; the first one that is
            // not -1 decides which units are gathered, and if all three are -1 every scenario unit
            // is gathered.
            if(ints[1] != -1)//team
            {
                Team team = TeamManager.GetTeamById(App.game, ints[1]);
                foreach(Alliance alliance in team.alliances)
                    foreach(Faction faction in alliance.factions)
                        foreach(Unit unit in faction.State(gameState).units)
                        {
                            // Status values for ints[7]: 0 alive, 1 deployed, 2 reserve, 3 exited,
                            // 4 dead, 5 deployed or reserve, 6 dead or exited, 7 imported. Any
                            // other value gathers no units, so the count is 0.
                            if(ints[7] == 0 && unit.IsAlive(gameState))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 1 && unit.IsDeployed(gameState))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 2 && unit.IsReserve(gameState))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 3 && unit.IsExited(gameState))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 4 && unit.IsDead(gameState))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 5 && (unit.IsDeployed(gameState) || unit.IsReserve(gameState)))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 6 && (unit.IsDead(gameState) || unit.IsExited(gameState)))
                                consideredUnits.Add(unit);
                            else if(ints[7] == 7 && unit.IsImported(gameState))
                                consideredUnits.Add(unit);
                        }
            }
            else if(ints[2] != -1)//alliance
            {
                Alliance alliance = App.game.scenario.GetAllianceById(ints[2]);
                foreach(Faction faction in alliance.factions)
                    foreach(Unit unit in faction.State(gameState).units)
                    {
                        if(ints[7] == 0 && unit.IsAlive(gameState))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 1 && unit.IsDeployed(gameState))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 2 && unit.IsReserve(gameState))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 3 && unit.IsExited(gameState))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 4 && unit.IsDead(gameState))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 5 && (unit.IsDeployed(gameState) || unit.IsReserve(gameState)))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 6 && (unit.IsDead(gameState) || unit.IsExited(gameState)))
                            consideredUnits.Add(unit);
                        else if(ints[7] == 7 && unit.IsImported(gameState))
                            consideredUnits.Add(unit);
                    }
            }
            else if(ints[3] != -1)//faction
            {
                Faction faction = App.game.scenario.GetFactionById(ints[3]);
                foreach(Unit unit in faction.State(gameState).units)
                {
                    if(ints[7] == 0 && unit.IsAlive(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 1 && unit.IsDeployed(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 2 && unit.IsReserve(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 3 && unit.IsExited(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 4 && unit.IsDead(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 5 && (unit.IsDeployed(gameState) || unit.IsReserve(gameState)))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 6 && (unit.IsDead(gameState) || unit.IsExited(gameState)))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 7 && unit.IsImported(gameState))
                        consideredUnits.Add(unit);
                }
            }
            else//any unit
            {
                foreach(Unit unit in App.game.scenario.State(gameState).units)
                {
                    if(ints[7] == 0 && unit.IsAlive(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 1 && unit.IsDeployed(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 2 && unit.IsReserve(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 3 && unit.IsExited(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 4 && unit.IsDead(gameState))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 5 && (unit.IsDeployed(gameState) || unit.IsReserve(gameState)))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 6 && (unit.IsDead(gameState) || unit.IsExited(gameState)))
                        consideredUnits.Add(unit);
                    else if(ints[7] == 7 && unit.IsImported(gameState))
                        consideredUnits.Add(unit);
                }
            }
            
            //calculate the amount to compare
            int amountToCompare = 0;
            // With n = 2 specifications the pairs sit at ints[9..12] and the only-cores flag at
            // ints[13]. A list too short to hold the flag is read as not only-cores.
            int specificationsCount = ints[8];
            bool onlyCores = false;
            if(ints.Count > 9 + specificationsCount * 2)
                onlyCores = ints[9 + specificationsCount * 2] == 1;
            if(specificationsCount > 0)//consider only units that match criteria
            {
                // Each unit adds at most one to the count, because the first specification it
                // matches breaks out of the loop. A unit that fails the team or core filter just
                // moves on to the next specification, so such a unit never counts.
                foreach(Unit unit in consideredUnits)
                {
                    //single specification per loop
                    for(int i = 0; i < specificationsCount; i++)
                    {
                        //generic (in)validation for the specification
                        if(ints[6] != -1)//team
                        {
                            // A living unit with a team is compared by its current team id;
                            // otherwise teamOnDeath is compared instead.
                            int presetTeam = -1;
                            if(unit.IsAlive(gameState) && unit.State(gameState).team != null)
                                presetTeam = unit.State(gameState).team.id;
                            else
                                presetTeam = unit.teamOnDeath;
                            if(presetTeam != ints[6])
                                continue;
                        }
                        // After the team and core filters, kind 0 matches the unit type id, kind 1
                        // the class id and kind 2 the category id, all read from the unit's state
                        // in this game state.
                        if(onlyCores && unit.core == -1)
                            continue;
                        //specific (in)validation for the specification
                        if(ints[9 + i * 2] == 0 && unit.State(gameState).unitType.id == ints[10 + i * 2])//looking for that unit type
                        {
                            amountToCompare++;
                            break;
                        }
                        if(ints[9 + i * 2] == 1 && unit.State(gameState).unitType.uClass.id == ints[10 + i * 2])//looking for that unit class
                        {
                            amountToCompare++;
                            break;
                        }
                        if(ints[9 + i * 2] == 2 && unit.State(gameState).unitType.category.id == ints[10 + i * 2])//looking for that unit category
                        {
                            amountToCompare++;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without specifications, every gathered unit that passes the core and team
                // filters counts once.
                foreach(Unit unit in consideredUnits)
                {
                    if(onlyCores && unit.core == -1)
                        continue;
                    if(ints[6] != -1)//team
                    {
                        int presetTeam = -1;
                        if(unit.IsAlive(gameState) && unit.State(gameState).team != null)
                            presetTeam = unit.State(gameState).team.id;
                        else
                            presetTeam = unit.teamOnDeath;
                        if(presetTeam != ints[6])
                            continue;
                    }
                    amountToCompare++;
                }
            }

            //if objective exists update its progress and requirement texts
            if(objective != null)
            {
                objective.status = amountToCompare;
                // The requirement text shows the boundary count that satisfies the comparison: for
                // "less than 5" it is 4, and for "more than 5" it is 6. An equality target of 0
                // shows a localized text instead of a number.
                if(ints[4] == 0)
                {
                    if(ints[5] == 0)
                        objective.requirement = Localisation.GetLocalText("stats_tab_units");
                    else
                        objective.requirement = ints[5].ToString();
                }
                else if(ints[4] == 1)
                    objective.requirement = (ints[5] - 1).ToString();
                else if(ints[4] == 2)
                    objective.requirement = (ints[5] + 1).ToString();
                else if(ints[4] == 3)
                    objective.requirement = ints[5].ToString();
            }

            //finally evaluate the condition
            if(ints[4] == 0)//should be equal
            {
                // A comparison mode outside 0 to 3 skips every test, so the condition stays true
                // whatever the count.
                if(amountToCompare != ints[5])
                    return false;
            }
            else if(ints[4] == 1)//should be less than
            {
                if(amountToCompare >= ints[5])
                    return false;
            }
            else if(ints[4] == 2)//should be more than
            {
                if(amountToCompare <= ints[5])
                    return false;
            }
            else if(ints[4] == 3)//should not be equal
            {
                if(amountToCompare == ints[5])
                    return false;
            }
        }
        else
        {
            //extract all units to consider
            if(ints[0] != -1)//team
            {
                // In the older layout ints[0] (team), ints[1] (alliance) and ints[2] (faction) are
                // tried in that order. Only units that are neither dead nor exited are kept, and
                // those checks are made without the game state.
                Team team = TeamManager.GetTeamById(App.game, ints[0]);
                foreach(Alliance alliance in team.alliances)
                    foreach(Faction faction in alliance.factions)
                        foreach(Unit unit in faction.State(gameState).units)
                            if(!unit.IsDead() && !unit.IsExited())
                                consideredUnits.Add(unit);
            }
            else if(ints[1] != -1)//alliance
            {
                Alliance alliance = App.game.scenario.GetAllianceById(ints[1]);
                foreach(Faction faction in alliance.factions)
                    foreach(Unit unit in faction.State(gameState).units)
                        if(!unit.IsDead() && !unit.IsExited())
                            consideredUnits.Add(unit);
            }
            else if(ints[2] != -1)//faction
            {
                Faction faction = App.game.scenario.GetFactionById(ints[2]);
                foreach(Unit unit in faction.State(gameState).units)
                    if(!unit.IsDead() && !unit.IsExited())
                        consideredUnits.Add(unit);
            }
            else//any unit
            {
                foreach(Unit unit in App.game.scenario.State(gameState).units)
                    if(!unit.IsDead() && !unit.IsExited())
                        consideredUnits.Add(unit);
            }

            //calculate the amount to compare
            int amountToCompare = 0;
            // In the older layout the (kind, id) pairs start at ints[6]; ints[3] is the comparison
            // mode, ints[4] the target and ints[5] the team filter.
            int specsStartAt = 6;
            // With no pairs and no team filter, the count is simply the number of gathered units.
            if(ints.Count == specsStartAt)
            {
                if(ints[5] == -1)
                    amountToCompare = consideredUnits.Count;
                else
                {
                    foreach(Unit unit in consideredUnits)
                    {
                        int presetTeam = -1;
                        if(unit.IsAlive(gameState) && unit.State(gameState).team != null)
                            presetTeam = unit.State(gameState).team.id;
                        else
                            presetTeam = unit.teamOnDeath;
                        if(presetTeam == ints[5])
                            amountToCompare++;
                    }
                }
            }
            else
                foreach(Unit unit in consideredUnits)
                {
                    // Here a match continues to the next specification instead of breaking. A unit
                    // that matches several pairs is therefore counted once per match.
                    for(int i = 0; i < (ints.Count - specsStartAt) / 2; i++)
                    {
                        if(ints[5] != -1)//team
                        {
                            int presetTeam = -1;
                            if(unit.IsAlive(gameState) && unit.State(gameState).team != null)
                                presetTeam = unit.State(gameState).team.id;
                            else
                                presetTeam = unit.teamOnDeath;
                            if(presetTeam != ints[5])
                                continue;
                        }
                        // Matching uses the unit's non-transport type, not the type in its state.
                        UnitType type = unit.GetNonTransportType(gameState);
                        if(ints[specsStartAt + i * 2] == 0 && type.id == ints[specsStartAt + 1 + i * 2])//looking for that unit type
                        {
                            amountToCompare++;
                            continue;
                        }
                        if(ints[specsStartAt + i * 2] == 1 && type.uClass.id == ints[specsStartAt + 1 + i * 2])//looking for that unit class
                        {
                            amountToCompare++;
                            continue;
                        }
                        if(ints[specsStartAt + i * 2] == 2 && type.category.id == ints[specsStartAt + 1 + i * 2])//looking for that unit category
                        {
                            amountToCompare++;
                            continue;
                        }
                    }
                }

            //if objective exists update its progress
            if(objective != null)
            {
                // Only the raw target is shown here, whatever the comparison mode.
                objective.status = amountToCompare;
                objective.requirement = ints[4].ToString();
            }

            //finally evaluate the conditions
            if(ints[3] == 0)
            {
                if(amountToCompare != ints[4])
                    return false;
            }
            else if(ints[3] == 1)
            {
                if(amountToCompare >= ints[4])
                    return false;
            }
            else if(ints[3] == 2)
            {
                if(amountToCompare <= ints[4])
                    return false;
            }
            else if(ints[3] == 3)
            {
                if(amountToCompare == ints[4])
                    return false;
            }
        }
        return true;
    }
    public override void OnAllianceRemovedFixData(Alliance alliance)
    {
        if(ints[2] == alliance.id)
            ints[2] = -1;
    }
    public override void OnFactionRemoved(Faction faction)
    {
        // The faction id sits at ints[3] in the current layout and at ints[2] in the older one.
        if(ints[0] == -9999)
        {
            if(ints[3] == faction.id)
                ints[3] = -1;
        }
        else
        {
            if(ints[2] == faction.id)
                ints[2] = -1;
        }
    }
    public override void OnAITeamRemoved(AITeam team)
    {
        // Converting first makes sure ints[6] is the team filter before it is compared and
        // cleared.
        LegacyFix();
        if(ints[6] == team.id)
            ints[6] = -1;
    }
    /// <summary>
    /// Three slots are appended and the pairs move up three places to start at ints[9]. ints[8]
    /// receives the pair count and ints[7] receives status 5. The first six values then move up one
    /// place and ints[0] becomes -9999. Example: [-1,-1,4,2,3,-1,0,12] becomes
    /// [-9999,-1,-1,4,2,3,-1,5,1,0,12], and then a 0 only-cores flag is appended.
    /// </summary>
    private void LegacyFix()//previous triggers wont have an ai team
    {
        if(ints[0] != -9999)
        {
            ints.Add(0);//AI team
            ints.Add(0);//status
            ints.Add(0);//specifications count
            for(int i = ints.Count - 1; i >= 8; i--)
                ints[i] = ints[i - 3];
            ints[8] = (ints.Count - 6 - 3) / 2;
            ints[7] = 5;
            for(int i = 5; i >= 0; i--)
                ints[i + 1] = ints[i];
            ints[0] = -9999;
        }
        // Adds the only-cores flag when the list ends right after the pairs, so ints[9 + 2n] can
        // be read and edited.
        if(ints.Count <= 9 + ints[8] * 2)
            ints.Add(0);//only cores
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        // Conversion is attempted on every draw; once the layout is current, it only checks the
        // marker and the flag slot.
        LegacyFix();

        // The scroll bar uses conditionContentHeight as the previous draw left it, because the
        // height is rebuilt below as each block is laid out.
        panel.scrollPosCS = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, panel.conditionContentHeight, panel.scrollPosCS, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330), new Vector2(0, panel.scrollPosCS), new Rect(0, 0, 240, panel.conditionContentHeight), GUIStyle.none, GUIStyle.none);

        GUI.Label(new Rect(0, 0, 240, 30), Localisation.GetLocalText("editor_owner"), GeneralUI.editorUI.settingsPanel.textStyle);
        // The height returned by OwnerSelect restarts the running total for this draw.
        panel.conditionContentHeight = panel.OwnerSelect(0, 30, this, 1) + 60;
        GUI.Label(new Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_status"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.UnitStatus(0, panel.conditionContentHeight + 30, this, 7);
        panel.conditionContentHeight += 90;

        panel.AITeamSelect(0, panel.conditionContentHeight, this, 6);
        panel.conditionContentHeight += 90;
        GUI.Label(new Rect(0, panel.conditionContentHeight, 210, 30), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.Comparison(this, 120, panel.conditionContentHeight, 4);
        EditBox.EditIntButton(new Rect(190, panel.conditionContentHeight, 50, 24), ints[5], (i) =>
        {
            ints[5] = i;
        });
        panel.conditionContentHeight += 60;

        // The core checkbox index uses the specification count from before the list below updates
        // ints[8].
        panel.CheckBox(0, panel.conditionContentHeight, this, 9 + ints[8] * 2, Localisation.GetLocalText("editor_core_units"));
        panel.conditionContentHeight += 60;
        GUI.Label(new Rect(0, panel.conditionContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
        // The returned specification count is stored in ints[8] and also decides how far the
        // following blocks are pushed down.
        ints[8] = panel.UnitSpecificationsList(0, panel.conditionContentHeight + 30, this, 9, ints[8]);
        panel.conditionContentHeight += ints[8] * 30 + 60;

        panel.ObjectiveLinkUI(0, panel.conditionContentHeight, this);
        panel.conditionContentHeight += 60;

        GUI.EndScrollView();
    }
}
#endregion
