/*
 * Rewards a team for keeping its deployed units near the team centre, and never proposes actions.
 * Initialise, or CopyInitialisation for a local copy, stores the centre at the start of the turn.
 * EvaluateStateValue compares each unit's starting distance from that centre with its final
 * distance from the centre of the final state.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    public class StayTogether : SubTask
    {
        private readonly double cohesiveness;
        private Hex startingCentreHex;

        public StayTogether(double weight, double cohesiveness)
            : base(weight)
        {
            this.cohesiveness = cohesiveness;
        }

        public void CopyInitialisation(Hex target)
        {
            startingCentreHex = target;
        }

        public override SubTask GetLocalCopy()
        {
            var copy = new StayTogether(weight, cohesiveness);
            copy.SetTeam(team);
            // The copy needs the starting centre, because Initialise is not run on it.
            copy.CopyInitialisation(startingCentreHex);
            return copy;
        }

        public override void Initialise(GameState gameState)
        {
            startingCentreHex = GoToHex.GetTeamCentre(team, gameState);
        }

        public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
        }

        public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            return false;
        }

        public override double EvaluateStateValue(GameState state, GameState startingState)
        {
            var centreHex = GoToHex.GetTeamCentre(team, state);
            var score = 0.0;
            var units = team.State(startingState).units;
            for (var i = 0; i < units.Count; i++)
                if (units[i].IsDeployed(state))
                {
                    score += GetMoveScoreImprovement(units[i].State(startingState).hex, units[i].State(state).hex,
                        centreHex);
                }

            return score;
        }

        private double GetMoveScoreImprovement(Hex startHex, Hex endHex, Hex centreHex)
        {
            // A unit 7 hexes from the start centre and 5 from the new one scores (3 − 1) × weight
            // = 2 × weight.
            return (GetDistanceFromTeam(startHex, startingCentreHex) - GetDistanceFromTeam(endHex, centreHex)) *
                   weight;
        }

        private int GetDistanceFromTeam(Hex hex, Hex centre)
        {
            // Distances of up to 4 hexes count as 0, so units already close neither gain nor lose.
            return System.Math.Max(0, Map.GetHexDistance(hex, centre) - 4);
        }
    } // class StayTogether
} // namespace AITasks
