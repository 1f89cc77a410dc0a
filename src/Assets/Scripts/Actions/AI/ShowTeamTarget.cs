/*
 * On live states, visualizes a team's current AI task, and only when at least one team unit is
 * deployed. A task that is an IMoveToTask gets a camera move and an arrow from the team centre to
 * the move target. A DefendHexTask gets an objective marker and a label on the defended hex, plus
 * a marker and an arrow from each deployed unit to its own defensive position. Only the move
 * branch returns true; the defend branch draws and still returns false.
 */
using System.Collections.Generic;
using AITasks;
using UnityEngine;

namespace ActionsNamespace
{
    public class ShowTeamTarget : Action, IAiDebugAction
    {
        private readonly AITeam team;

        public ShowTeamTarget(AITeam team) : base(ActionIds.ai_debug_show_team_target)
        {
            delay = 1f;
            this.team = team;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var showTeamTargetAction = otherAction as ShowTeamTarget;
            if (showTeamTargetAction == null)
            {
                return false;
            }

            return base.EquivalentTo(showTeamTargetAction) && Equals(team, showTeamTargetAction.team);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * 397 ^ (team != null ? team.GetHashCode() : 0);
            return hashCode;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            if (gameState.IsSimulated())
            {
                return false;
            }
            if (team == null)
            {
                Debug.Log("No team specified in HighlightTeamUnits");
                return false;
            }

            IReadOnlyAITeamState teamState = team.State(gameState);
            // The scan stops at the first deployed unit, because it only decides whether anything
            // should be drawn at all.
            bool anyDeployed = false;
            for (int i = 0; i < teamState.units.Count; ++i)
            {
                if (teamState.units[i].IsDeployed(gameState))
                {
                    anyDeployed = true;
                    break;
                }
            }
            if (!anyDeployed)
            {
                return false;
            }

            // The move-task branch is tested first and returns on its own, so the defend branch is
            // reached only when the task isn't an IMoveToTask.
            IMoveToTask moveToTask = teamState.task as IMoveToTask;
            if (moveToTask != null)
            {
                Hex thisTarget = GoToHex.GetTeamCentre(team, gameState);

                Hex moveToTarget = moveToTask.GetTarget();

                App.map.cameraControl.LookAt(moveToTarget);

                // The arrow starts at the team centre rather than at any one unit, and ends at the
                // task's target.
                App.map.effectManager.DrawActionArrow(thisTarget, moveToTask.GetTarget());
                return true;
            }

            DefendHexTask defendHexTask = teamState.task as DefendHexTask;
            // Any other task type, or a defend task with no target hex, yields false with nothing
            // drawn.
            if (defendHexTask == null || defendHexTask.GetTarget() == null)
            {
                return false;
            }

            Hex defendedHex = defendHexTask.GetTarget();

            App.map.cameraControl.LookAt(defendedHex);
            // Existing markers are cleared before the new ones are added, so markers from an
            // earlier call don't pile up.
            GeneralUI.gameUI.ClearMarkers();
            GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.hexMarkerPrefab, HexActionMarker.Types.objective, defendedHex);

            App.map.effectManager.PlayValueText(2, defendedHex.position + new Vector3(0.0f, 0.5f, 0.0f), Quaternion.identity, "aaa");

            for (int i = 0; i < teamState.units.Count; ++i)
            {
                if (teamState.units[i].IsDeployed(gameState))
                {
                    // The dictionary maps unit id to hex. An empty dictionary skips the unit
                    // silently, while a unit missing from a non-empty dictionary logs an error.
                    Dictionary<int, Hex> defensivePositions = defendHexTask.GetDefensivePositions();
                    if (defensivePositions.Count <= 0)
                    {
                        continue;
                    }

                    Hex hex;
                    if (defensivePositions.TryGetValue(teamState.units[i].id, out hex))
                    {
                        GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.deployRedMarker, HexActionMarker.Types.objective, hex);
                        // The arrow runs from the unit's current hex to its assigned defensive
                        // hex.
                        App.map.effectManager.DrawActionArrow(teamState.units[i].State(gameState).hex, hex);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Could not get defensive position for unit {0}", teamState.units[i].id));
                    }
                }
            }

            // The defend branch ends here with false even after drawing markers.
            return false;
        }

        public override List<int> ToIntList()
        {
            var list = new List<int>();
            // ReSharper disable once RedundantCast
            list.Add((int)id);
            // The serialized form is the action id followed by the team id.
            list.Add(team.id);

            return list;
        }
    }
}
