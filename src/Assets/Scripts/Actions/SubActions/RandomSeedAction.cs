/*
 * Carries a random seed as an action so it can be flattened to ints, and applies that seed to the
 * game state when performed.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class RandomSeedAction : Action
    {
        private readonly int seed;

        /// <summary>
        /// Without an argument, the seed comes from the current clock ticks narrowed to int.
        /// </summary>
        public RandomSeedAction() : base(ActionIds.action_seed)
        {
            delay = 0;
            seed = (int)DateTime.Now.Ticks;
        }

        /// <summary>
        /// This chains to the parameterless constructor, which first sets a clock seed; this
        /// assignment then replaces it.
        /// </summary>
        public RandomSeedAction(int seed) : this()
        {
            this.seed = seed;
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>();
            // There are two entries: the fixed leading value 255, then the seed.
            result.Add(255);
            result.Add(seed);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            // Only a real game logs the seed and keeps it in App.tempStoreSeed, but every state,
            // simulated or not, gets the seed set below.
            if (!gameState.IsSimulated())
            {
                UnityEngine.Debug.Log("Set random seed: " + seed);
                App.tempStoreSeed = seed;
            }

            App.game.SetState(gameState).SetRandomSeed(seed);
            return false;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var otherSeed = otherAction as RandomSeedAction;
            if (otherSeed == null)
                return false;

            return base.EquivalentTo(otherSeed) &&
                   seed == otherSeed.seed;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode*397) ^ seed;
            return hashCode;
        }
    }
}
