/*
 * Moves AI-controlled units into an AI team when the trigger fires. The units are either one named
 * unit, or every unit owned by a team, alliance, faction or the whole scenario, optionally
 * narrowed by distance from a hex and by type, class or category pairs. All settings live in the
 * flat ints list, which Execute reads, the removal callbacks clear and EditorUI writes through the
 * panel's selectors. Older data holds only two ints, so every entry point first calls LegacyFix to
 * pad the list before indexing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TE_UnitAITeam : TriggerEffect
{
    /// <summary>
    /// The list is stored as given; a two-entry list from older data is padded later by LegacyFix
    /// rather than here.
    /// </summary>
    public TE_UnitAITeam(int id, List<int> ints)
    {
        this.id = id;
        this.type = TriggerEffectType.UnitAITeam;
        this.ints = ints;
    }

    public override TriggerEffect Clone()
    {
        // Copies the settings list so editing the clone leaves this effect's ints untouched, and
        // takes a fresh id instead of sharing this one.
        TriggerEffect newObj = new TE_UnitAITeam(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return newObj;
    }

    public override void Execute(Trigger parent)
    {
        // unit, ai team, source ai team, team, alliance, faction, hex, radius, unit filters
        LegacyFix();

        GameState gameState = App.game.actualGameState;

        // An id outside 0 to AI.teams.Count - 1, including the -1 set by OnAITeamRemoved, leaves
        // recipientTeam null, so units are still gathered but none are moved at the end.
        AITeam recipientTeam = null;
        if (this.ints[1] > -1 && this.ints[1] < AI.teams.Count)
        {
            recipientTeam = AI.GetAiTeamById(this.ints[1]);
        }

        Hex center = null;
        int radius = 0;
        // The Count check guards lists shorter than eight entries; with no hex (-1), center stays
        // null, radius is ignored and every later distance test passes.
        if (this.ints.Count > 7 && this.ints[6] != -1)
        {
            radius = this.ints[7];
            center = Map.GetHexById(this.ints[6]);
        }

        List<Unit> units = new List<Unit>();

        if(this.ints[0] != -1)
        {
            Unit target = App.game.scenario.GetUnitById(this.ints[0], gameState);
            if(target != null)
            {
                // With a hex set, an undeployed unit has no hex to measure and is excluded; the
                // distance test is inclusive, so with radius 2 a unit two hexes away is kept and
                // one three away is dropped.
                if (center == null || ( target.IsDeployed(gameState) &&
                    Map.GetHexDistance(target.State(gameState).hex, center) <= radius ) )
                {
                    units.Add(target);
                }
            }
            else
            {
                // A named unit that no longer exists ends the effect outright instead of falling
                // back to the owner filters.
                return;
            }
        }
        else
        {
            List<Unit> unitBase = new List<Unit>();
            // Owner filters are checked in the order team, alliance, faction, so only the first
            // one not equal to -1 is used; with all three unset, every scenario unit is a
            // candidate.
            if (this.ints[3] != -1)
            {
                Team team = TeamManager.GetTeamById(App.game, this.ints[3]);
                foreach(Alliance alliance in team.alliances)
                {
                    foreach(Faction faction in alliance.factions)
                    {
                        foreach(Unit unit in faction.State(gameState).units)
                        {
                            unitBase.Add(unit);
                        }
                    }
                }
            }
            else if (this.ints[4] != -1)
            {
                Alliance alliance = App.game.scenario.GetAllianceById(this.ints[4]);
                foreach (Faction faction in alliance.factions)
                {
                    foreach (Unit unit in faction.State(gameState).units)
                    {
                        unitBase.Add(unit);
                    }
                }
            }
            else if (this.ints[5] != -1)
            {
                Faction faction = App.game.scenario.GetFactionById(this.ints[5]);
                foreach (Unit unit in faction.State(gameState).units)
                {
                    unitBase.Add(unit);
                }
            }
            else
            {
                foreach(Unit unit in App.game.scenario.State(gameState).units)
                {
                    unitBase.Add(unit);
                }
            }

            // Filter by specification
            // mode
            if(this.ints[8] == 0)
            {
                // A specification count of zero means no type filter, so every candidate within
                // range is taken.
                foreach (Unit unit in unitBase)
                {
                    if (center == null || (unit.IsDeployed(gameState) &&
                    Map.GetHexDistance(unit.State(gameState).hex, center) <= radius))
                    {
                        units.Add(unit);
                    }
                }
            }
            else
            {
                // Each specification is a pair starting at index 9, a kind (0 unit type, 1 class,
                // 2 category) followed by an id; with ints[8] = 2 the pairs sit at 9,10 and 11,12,
                // so i = 1 reads the kind from 11 and the id from 12. A unit matching several
                // pairs is added once per match.
                foreach (Unit unit in unitBase)
                {
                    for (int i = 0; i < this.ints[8]; i++)
                    {
                        if (center == null || (unit.IsDeployed(gameState) &&
                    Map.GetHexDistance(unit.State(gameState).hex, center) <= radius))
                        {
                            // type
                            if (this.ints[9 + (i * 2)] == 0 && unit.State(gameState).unitType.id == this.ints[10 + (i * 2)])
                            {
                                units.Add(unit);
                            }
                            // class
                            else if (this.ints[9 + (i * 2)] == 1 && unit.State(gameState).unitType.uClass.id == this.ints[10 + (i * 2)])
                            {
                                units.Add(unit);
                            }
                            // category
                            else if (this.ints[9 + (i * 2)] == 2 && unit.State(gameState).unitType.category.id == this.ints[10 + (i * 2)])
                            {
                                units.Add(unit);
                            }
                        }
                    }
                }
            }
        }

        AITeam sourceTeam = null;
        // A source id outside the AI team range leaves sourceTeam null, which lifts the source
        // restriction below.
        if(this.ints.Count > 2 && this.ints[2] > -1 && this.ints[2] < AI.teams.Count)
        {
            sourceTeam = AI.GetAiTeamById(this.ints[2]);
        }

        if(recipientTeam != null)
        {
            foreach(Unit unit in units)
            {
                // With a source team set, only units currently in that team move, and nothing
                // moves when source and recipient are the same team.
                if (sourceTeam == null || (recipientTeam != sourceTeam && unit.State(gameState).team == sourceTeam))
                {
                    // Only units of AI-controlled alliances can join, and a recipient team bound
                    // to an alliance accepts only units of that alliance.
                    if(unit.alliance.control == AllianceControl.type.ai)
                    {
                        if (recipientTeam.alliance == null || recipientTeam.alliance.id == unit.alliance.id)
                        {
                            recipientTeam.AddUnit(unit);
                        }
                    }
                }
            }
        }
    }

    public override void OnFactionRemoved(Faction faction)
    {
        LegacyFix();
        if (this.ints[5] == faction.id)
        {
            // Resetting to -1 makes Execute fall through to the scenario-wide unit list unless a
            // team or alliance is also set.
            this.ints[5] = -1;
        }
    }

    public override void OnAITeamRemoved(AITeam team)
    {
        LegacyFix();

        // receiving team
        if (this.ints[1] == team.id)
        {
            // Both slots are checked separately, since the same team may be chosen as both
            // recipient and source.
            this.ints[1] = -1;
        }
        // shedding team
        if (this.ints[2] == team.id)
        {
            this.ints[2] = -1;
        }
    }

    void LegacyFix()
    {
        // Older data holds only the unit and the recipient team; padding to nine entries keeps
        // indices 2 through 8 valid, with -1 meaning unset for the ids and 0 for the radius and
        // the specification count. Lists of any other length are left alone.
        if (this.ints.Count == 2)
        {
            // add source team, team, alliance, faction, hex, radius, unit filter count
            this.ints.Add(-1);
            this.ints.Add(-1);
            this.ints.Add(-1);
            this.ints.Add(-1);
            this.ints.Add(-1);
            this.ints.Add(0);
            this.ints.Add(0);
        }
    }

    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        LegacyFix();

        // The scrollbar is sized from effectContentHeight as left by the previous draw, since the
        // height is rebuilt from 60 further down on each call.
        panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0, (float)panel.effectContentHeight, panel.scrollPosES, 330, 5);
        GUI.BeginScrollView(new Rect(posX, posY, 240, 330),
            new Vector2(0, panel.scrollPosES), new Rect(0, 0, 240, panel.effectContentHeight), GUIStyle.none, GUIStyle.none);

        panel.UnitSelect(0, 0, this, 0);
        panel.effectContentHeight = 60;

        // receiving ai team
        GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_dest_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        panel.AITeamSelect(0, panel.effectContentHeight, this, 1);
        panel.effectContentHeight += 90;
        // shedding ai team
        GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_source_team"), GeneralUI.editorUI.settingsPanel.textCenterStyle);
        panel.AITeamSelect(0, panel.effectContentHeight, this, 2);
        panel.effectContentHeight += 90;

        // OwnerSelect edits the team, alliance and faction slots starting at index 3 and returns
        // the height it used.
        panel.effectContentHeight += panel.OwnerSelect(0, panel.effectContentHeight, this, 3, true, 3) + 30;
        panel.HexSelect(0, panel.effectContentHeight, this, 6);
        panel.effectContentHeight += 30;
        GUI.Label(new Rect(0, panel.effectContentHeight, 120, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        // The radius is written straight into ints[7] through the callback and is only used when a
        // hex is chosen.
        EditBox.EditIntButton(new Rect(120, panel.effectContentHeight, 120, 30), this.ints[7], delegate (int i) { this.ints[7] = i; });
        panel.effectContentHeight += 60;

        // Unit specifications
        GUI.Label(new Rect(0, panel.effectContentHeight, 240, 30), Localisation.GetLocalText("editor_unit_definition"), GeneralUI.editorUI.settingsPanel.textStyle);
        // The specifications list writes its pairs from index 9 and returns the new count, which
        // is stored in ints[8] so Execute knows how many pairs to read; each row adds 30 to the
        // content height.
        this.ints[8] = panel.UnitSpecificationsList(0, panel.effectContentHeight + 30, this, 9, this.ints[8]);
        panel.effectContentHeight += this.ints[8] * 30 + 30;

        GUI.EndScrollView();
    }
}
