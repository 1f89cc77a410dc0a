/*
 * Outside simulation, points the camera at a team's centre hex and floats a text label above each
 * of the team's deployed units, as an AI debug aid. Perform refuses simulated states and hands
 * live states to PerformEvenIfSimulated, which does the work. The result is false only when the
 * team is null or when it has units but none is deployed. Serialization, equivalence and hashing
 * all use the action id together with the team.
 */
using System.Collections.Generic;
using AITasks;
using UnityEngine;

namespace ActionsNamespace
{
    public class HighlightTeamUnits : Action, IAiDebugAction
    {
        private readonly AITeam team;

        public HighlightTeamUnits(AITeam team) : base(ActionIds.ai_debug_highlight_team)
        {
            this.team = team;
            delay = 1f;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            // The && short-circuits, so on a simulated state PerformEvenIfSimulated is never
            // reached and no camera or effect call happens.
            return !gameState.IsSimulated() && PerformEvenIfSimulated(gameState);
        }

        public bool PerformEvenIfSimulated(GameState gameState)
        {
            if (team == null)
            {
                Debug.LogException(new System.NullReferenceException("No team specified in HighlightTeamUnits"));
                return false;
            }

            // The camera moves before the unit checks, so it turns to the team centre even when
            // the team has no units or none deployed.
            Hex target = GoToHex.GetTeamCentre(team, gameState);

            App.map.cameraControl.LookAt(target);

            IReadOnlyAITeamState teamState = team.State(gameState);
            // An empty team only logs a warning and then falls through to return true.
            if (teamState.units.Count == 0)
            {
                Debug.LogWarning(string.Format("Team with no units! Team: ({0}, {1}).", team.id, team.name));
            }
            else
            {
                bool anyVisible = false;
                // Every deployed unit gets the same label: team id 7 gives "M7M".
                string str = "M" + team.id + "M";

                for (int i = 0; i < teamState.units.Count; ++i)
                {
                    if (teamState.units[i].IsDeployed(gameState))
                    {
                        anyVisible = true;
                        // The label sits half a unit above the unit's current hex position.
                        App.map.effectManager.PlayValueText(2, teamState.units[i].State(gameState).hex.position + new Vector3(0.0f, 0.5f, 0.0f), Quaternion.identity, str);
                    }
                }

                // This case differs from the empty-team case: the team has units but none is on
                // the map, so the result is false.
                if (!anyVisible)
                {
                    Debug.LogWarning(string.Format("Team with no units deployed. Team: ({0}, {1}). Unit count: {2}", team.id, team.name, teamState.units.Count));
                    return false;
                }
            }

            return true;
        }

        public override List<int> ToIntList()
        {
            var list = new List<int>();
            // ReSharper disable RedundantCast
            list.Add((int) id);
            // ReSharper enable RedundantCast
            list.Add(team.id);
            return list;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var highlightTeamUnits = otherAction as HighlightTeamUnits;
            if (highlightTeamUnits == null)
            {
                return false;
            }

            // The static object.Equals is used, so two actions with null teams still compare
            // equal.
            return base.EquivalentTo(highlightTeamUnits) && Equals(team, highlightTeamUnits.team);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Base hash times 397, XORed with the team hash, where a null team adds 0. For
            // example, a base of 5 and a team hash of 2 give 1985 ^ 2 = 1987.
            hashCode = hashCode * 397 ^ (team != null ? team.GetHashCode() : 0);
            return hashCode;
        }
    }
}
