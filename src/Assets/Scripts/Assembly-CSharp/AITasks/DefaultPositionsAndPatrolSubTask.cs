/*
 * Keeps each team unit moving to its assigned default position, as the base task does, but makes
 * naval units that can use sonar patrol instead. Each time the task initialises, their target hex
 * is moved a small random step from its original value. When such a unit is already near its post,
 * it only gets positioning actions on even turns. The original positions are kept in
 * unitPositionsCopy so that the offsets from earlier initialisations never pile up.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    /// <summary>
    /// Have units that aren't constantly near enemy units patrol a ward.
    /// </summary>
    public class DefaultPositionsAndPatrolWhenFarFromEnemy : DefaultPositionsWhenFarFromEnemy
    {
        public DefaultPositionsAndPatrolWhenFarFromEnemy(double weight, Hex centreHex, List<Hex> defaultPositions,
            Dictionary<int, Hex> positions, int range) :
            base(weight, centreHex, defaultPositions, positions, range)
        {
        }

        public override void Initialise(GameState gameState)
        {
            // base.Initialise runs first, and everything below works on unitPositions as it stands
            // after that call.
            base.Initialise(gameState);
            // On the first call there is no copy yet, so the positions are kept as given. On later
            // calls the working dictionary is replaced by the saved copy, which undoes the
            // previous random offsets.
            if (unitPositionsCopy != null)
            {
                unitPositions = unitPositionsCopy;
            }
            // A fresh copy is taken before any offset is applied, so it always holds the unshifted
            // positions for the next call.
            unitPositionsCopy = new Dictionary<int, Hex>(unitPositions);
            var units = team.State(gameState).units;
            if (units.Count > 0)
            {
                // The seed comes from the turn and the first unit's id, so repeated calls in the
                // same turn with the same first unit pick the same offsets. An empty team never
                // reaches this line.
                var rand = new System.Random(
                    App.game.scenario.State(gameState).turn.GetHashCode() + units[0].id.GetHashCode());
                for (int ii = 0; ii < units.Count; ++ii)
                {
                    // Only naval units that can use sonar get a shifted target, and every other
                    // unit keeps its hex.
                    if (units[ii].State(gameState).unitType.category.IsCategory(App.categories.naval) &&
                        AbilitySonar.CanUnitSonar(units[ii], gameState))
                    {
                        Hex baseHex;
                        // A unit with no assigned hex is left without one.
                        if (unitPositions.TryGetValue(units[ii].id, out baseHex))
                        {
                            // Each coordinate gets a random offset and is clamped to lie between 1
                            // and the map width or height minus one.
                            int x = Math.Min(App.map.mapHexWidth - 1, Math.Max(1, baseHex.x + rand.Next(-1, 1)));
                            int y = Math.Min(App.map.mapHexHeight - 1, Math.Max(1, baseHex.y + rand.Next(-1, 1)));
                            var targetHex = Map.GetHex(x, y);
                            // If no hex exists at the clamped coordinates, the previous target is
                            // kept.
                            if (targetHex != null)
                            {
                                unitPositions[units[ii].id] = targetHex;
                            }
                        }
                    }
                }
            }
        }

        public override void PreparePossibleActions(List<ActionsNamespace.Action> actions, GameState gameState, Unit unit)
        {
            Hex hex;
            // A unit without an assigned hex, or with no previous hex, gets the base actions
            // unchanged.
            if (unitPositions.TryGetValue(unit.id, out hex) && unit.State(gameState).prevHex != null)
            {
                if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval))
                {
                    // A sonar unit within 7 hexes of its target gets the base positioning actions
                    // only on even turns, and on odd turns this task adds none. Naval units
                    // without sonar, or farther away, get them every turn.
                    if (AbilitySonar.CanUnitSonar(unit, gameState) && Map.GetHexDistance(unit.State(gameState).hex, hex) < 8)
                    {
                        if (App.game.scenario.State(gameState).turn % 2 == 0)
                        {
                            base.PreparePossibleActions(actions, gameState, unit);
                        }
                    }
                    else
                    {
                        base.PreparePossibleActions(actions, gameState, unit);
                    }
                }
                else
                {
                    base.PreparePossibleActions(actions, gameState, unit);
                }
            }
            else
            {
                base.PreparePossibleActions(actions, gameState, unit);
            }
        }

        /// <summary>
        /// Holds the positions as they were before any random offset, and Initialise restores them
        /// on each call after the first.
        /// </summary>
        private Dictionary<int, Hex> unitPositionsCopy;
    }
}
