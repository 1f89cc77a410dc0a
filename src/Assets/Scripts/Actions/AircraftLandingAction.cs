/*
 * Lands a unit on a hex as a recorded game action that can be serialized to an int list and
 * compared by unit and hex. Perform branches on whether the unit's class is a transport. A
 * transport moves into the requested hex, or else the first neighbour, whose slot 0 is empty, and
 * occupants it runs into are revealed on the way. Any other unit is loaded as cargo into the hex's
 * slot 0 unit, or into a newly created "hangar" unit, and is then undeployed. The returned
 * visibility flag is taken before the unit changes position.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{

    public class AircraftLandingAction : Action, ISingleUnitAction, IActionAffectsLastAction
    {
        private readonly Hex hex;
        private readonly Unit unit;

        /// <summary>
        /// Shared by the public constructors, so every instance carries the landing action id and a
        /// delay of 1.
        /// </summary>
        AircraftLandingAction():base(ActionIds.action_carrierLand)
        {
            delay = 1f;
        }

        /// <summary>
        /// Resolves the ids against the actual game state, in the same order ToIntList writes them.
        /// </summary>
        public AircraftLandingAction(int unitId, int hexId)
            : this(App.game.scenario.GetUnitById(unitId,App.game.actualGameState),
                Map.GetHexById(hexId))
        {
        }

        public AircraftLandingAction(Unit unit, Hex hex):
            this()
        {
            this.unit = unit;
            this.hex = hex;
        }

        /// <summary>
        /// Ignores gameState; the unit is fixed at construction.
        /// </summary>
        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        /// <summary>
        /// Produces [action id, unit id, hex id]; for example, unit 12 landing on hex 40 gives
        /// [action_carrierLand, 12, 40].
        /// </summary>
        public override List<int> ToIntList()
        {
            var list = new List<int>(3);
            list.Add((int)ActionIds.action_carrierLand);
            list.Add(unit.id);
            list.Add(hex.id);
            return list;
        }


        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            Unit carrier = null;
            bool isVisible = false;

            // True only when checking is on, the unit is deployed and its current hex is visible
            // to visibilityAlliance; it is not recomputed after the move.
            if (checkVisibility && unit.IsDeployed(gameState))
            {
                if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
                    isVisible = true;
            }

            if (unit.State(gameState).unitType.uClass.transport)
            {
                Hex target = null;
                // The requested hex is used when its slot 0 is empty; otherwise neighbours are
                // tried in array order and the first with an empty slot 0 wins.
                if (hex.State(gameState).units[0] == null)
                {
                    target = hex;
                }
                else
                {
                    // Occupants that block the landing are revealed to the unit's alliance if they
                    // could not already be seen.
                    if (!GameLOS.CanUnitBeSeen(hex.State(gameState).units[0], unit.faction.alliance, gameState))
                        GameLOS.RevealUnit(hex.State(gameState).units[0], unit.faction.alliance, gameState);

                    Hex[] neighbours = hex.GetNeighboursArray();

                    for (int i = 0; i < neighbours.Length; i++)
                    {
                        if (neighbours[i].State(gameState).units[0] == null)
                        {
                            target = neighbours[i];
                            break;
                        }
                        if (!GameLOS.CanUnitBeSeen(neighbours[i].State(gameState).units[0], unit.faction.alliance, gameState))
                            GameLOS.RevealUnit(neighbours[i].State(gameState).units[0], unit.faction.alliance, gameState);
                    }
                }

                // With no free slot the landing fails: the unit loses all steps and action points
                // and stays where it is.
                if (target == null)
                {
                    unit.SetState(gameState).steps = 0;
                    unit.SetState(gameState).ap = 0;

                    if (!gameState.IsSimulated())
                    {
                        GeneralUI.gameUI.OnActionFailed(unit,hex);
                    }

                    return isVisible;
                }

                // Fog of war is updated while the old hex is still the unit's hex, so both calls
                // must run before the position changes.
                GameLOS.FoWChange(target, unit.State(gameState).hex, unit, unit.State(gameState).originalType, unit.State(gameState).unitType,
                    unit.alliance, gameState);
                GameRadarLOS.FoWChange(target, unit.State(gameState).hex, unit, unit.State(gameState).originalType, unit.State(gameState).unitType,
                    unit.alliance, gameState);
                unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
                unit.SetState(gameState).hex = target;
                // The unit leaves slot 1 of its previous hex, takes slot 0 of the target, then
                // reverts to its original type.
                unit.State(gameState).prevHex.SetState(gameState).units[1] = null;
                unit.State(gameState).hex.SetState(gameState).units[0] = unit;
                unit.SwitchTo(unit.State(gameState).originalType, gameState);
                // During the deploy phase steps and action points are kept.
                if (!App.game.scenario.State(gameState).deployPhase)
                {
                    unit.SetState(gameState).steps = 0;
                    unit.SetState(gameState).ap = 0;
                }
                unit.SetLastActionPhase(gameState);
            }
            else
            {
                if (hex.State(gameState).units[0] != null)
                {
                    carrier = hex.State(gameState).units[0];
                }
                else
                {
                    // With no unit in slot 0, a "hangar" unit of the same faction is created on
                    // the hex to act as the carrier.
                    UnitType carrierType = App.GetUnitTypeByName("hangar");
                    carrier = App.game.CreateUnit(unit.faction, carrierType, hex, 0, 0, -1, gameState, false);
                }
                // Command cost is subtracted from command[2] only when the unit is not deployed
                // and is either not carried or carried by a unit that is not deployed.
                if (!unit.IsDeployed(gameState))
                {
                    if (unit.State(gameState).carriedBy == null || !unit.State(gameState).carriedBy.IsDeployed(gameState))
                    {
                        unit.faction.SetState(gameState).command[2] = unit.faction.State(gameState).command[2] - unit.GetCommandCost(gameState);
                    }
                }
                unit.SetState(gameState).carriedBy = carrier;
                carrier.SetState(gameState).cargo.Add(unit);
                AbilityStorage.UpdateContainer(carrier, gameState);
                // Checked before Undeploy, so outside the deploy phase only a unit that was
                // deployed when landing loses its steps and action points.
                if (!App.game.scenario.State(gameState).deployPhase)
                {
                    if (unit.IsDeployed(gameState))
                    {
                        unit.SetState(gameState).steps = 0;
                        unit.SetState(gameState).ap = 0;
                    }
                }

                unit.Undeploy(gameState);
            }

            // Runs after both successful branches; the failure return above skips this, the
            // landing notifications and the move triggers.
            GameReactions.ClearReaction(gameState);

            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitLanding(unit, carrier);
                GeneralUI.gameUI.OnCommandPointsChange(unit.faction, 0);
            }
            
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            return isVisible;
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        /// <summary>
        /// Reads slot 0 of the hex in the given state, so it returns a carrier only when one
        /// occupies that slot.
        /// </summary>
        public Unit GetCarrier(GameState gameState)
        {
            return hex.State(gameState).units[0];
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var aircraftLandingAction = otherAction as AircraftLandingAction;
            if (aircraftLandingAction == null)
            {
                return false;
            }

            // Unit and hex are compared with object.Equals, matching the fields mixed into
            // GetHashCode.
            return base.EquivalentTo(aircraftLandingAction) && Equals(unit, aircraftLandingAction.unit) && Equals(hex, aircraftLandingAction.hex);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Combines values by multiplying by 397 and then XOR-ing; a null field contributes 0.
            hashCode = hashCode*397 ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = hashCode*397 ^ (hex != null ? hex.GetHashCode() : 0);
            return hashCode;
        }
    }
}
