/*
 * Base class for one weighted goal of an AI team. A task receives its team through SetTeam and may
 * prepare itself in Initialise. The virtual defaults propose, constrain and add nothing. Each
 * subclass must score a simulated state against the starting state through EvaluateStateValue.
 */
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

namespace AITasks
{
    public abstract class SubTask
    {
        protected AITeam team;
        protected double weight;

        public SubTask(double weight)
        {
            this.weight = weight;
        }

        public void SetTeam(AITeam team)
        {
            this.team = team;
        }

        public virtual void Initialise(GameState gameState)
        {
        }

        public virtual List<Action> GetPreliminaryActions(GameState gameState, Unit unit)
        {
            return null;
        }

        public virtual List<Action> GetClosingActions(GameState gameState, Unit unit)
        {
            return null;
        }

        public virtual bool IsConstrainedAction(Action action, GameState gameState)
        {
            return false;
        }

        public virtual void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit)
        {
        }

        public virtual bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
        {
            heuristic = 0.0;
            return false;
        }

        /// <summary>
        /// Defaults to the three-argument overload with no replacement actions, so a subclass
        /// overrides this one only when it substitutes actions.
        /// </summary>
        public virtual bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement)
        {
            replacement = null;
            return IsPossibleAction(action, gameState, out heuristic);
        }

        public SubTask GetAndCheckLocalCopy()
        {
            var copy = GetLocalCopy();
            // The default copy returns this, so a type mismatch means a parent's override built
            // its own type. The error is logged and that copy is still returned.
            if (copy.GetType() != GetType())
                Debug.LogError("GetLocalCopy must return an object of type "+GetType());
            return copy;
        }

        public virtual SubTask GetLocalCopy()
        {
            // Returns the shared instance; tasks with per-copy state override this.
            return this;
        }

        public virtual void SetWeight(double weight)
        {
            this.weight = weight;
        }

        public abstract double EvaluateStateValue(GameState state, GameState startingState);
    }
} // namespace AITasks
