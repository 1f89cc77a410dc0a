/*
 * Moves a unit from its current hex onto the target hex as a transport. Perform first records
 * whether the move is visible to the given alliance. It then looks for a launch point among the
 * hexes that both hexes share: a port, or failing that, the hex of an allied naval evacuation unit
 * on unfrozen water. A non-allied unit in the chosen port aborts the move. Otherwise the unit
 * switches type, moves, gets its movement points recomputed along the traveled path, and fog,
 * reactions, UI animation and move triggers are updated.
 */
using System.Collections.Generic;

namespace ActionsNamespace {
    public class EmbarkUnitAction : AbstractSingleUnitMove {
        public EmbarkUnitAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_embark) {
            delay = 2.0f;
        }

        /// <summary>
        /// Rebuilds the action from the ids written by ToIntList, resolving the unit against the
        /// actual game state.
        /// </summary>
        public EmbarkUnitAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId)) {
        }

        /// <summary>
        /// The list holds a fixed leading code, then the unit id, then the hex id, in the order the
        /// int constructor reads them back.
        /// </summary>
        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(5);
            list.Add(unit.id);
            list.Add(hex.id);
            return list;
        }

        public override bool canCaptureTerritory() {
            return false;
        }

        /// <summary>
        /// Returns whether the move was visible to visibilityAlliance, judged from the hexes before
        /// the unit moves; without checkVisibility the result stays false.
        /// </summary>
        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            bool visible = false;
            if (checkVisibility) {
                if (hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                } else if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                }
            }
            // The hex being left loses its entrenchment.
            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            // Candidates are hexes adjacent to the unit's hex that are also the target or adjacent
            // to it; the inner loop only tests membership and breaks on the first match.
            Hex[] neighboursShip = unit.State(gameState).hex.GetNeighboursArray();
            Hex[] neighboursPlusTarget = hex.GetNeighboursPlusSelfArray();
            Hex disembarkHex = null;
            Unit navalEvacuationUnit = null;
            for (var i = 0; i < neighboursShip.Length; i++) {
                for (var j = 0; j < neighboursPlusTarget.Length; j++) {
                    if (neighboursPlusTarget[j] == neighboursShip[i]) {
                        if (neighboursShip[i].GetTerrainTypeStats(gameState).port) {
                            // A later port replaces an earlier one only when it is empty or its
                            // occupant is not visible to the unit's alliance. Example: port A
                            // holding a visible enemy, then an empty port B, gives B; an empty A
                            // followed by B with a visible enemy keeps A.
                            if (disembarkHex == null || neighboursShip[i].State(gameState).units[0] == null ||
                                !GameLOS.IsUnitVisible(neighboursShip[i].State(gameState).units[0], unit.faction.alliance, gameState)) {
                                disembarkHex = neighboursShip[i];
                            }

                        }

                        // Only the first suitable water hex is kept; when its occupant is missing,
                        // not allied or lacks naval evacuation, the variable returns to null so
                        // later candidates are still tried.
                        if (navalEvacuationUnit == null) {
                            if (neighboursShip[i].GetTerrainType().IsUnfrozenWater(gameState)) {
                                //check if the target hex has a unit that has the naval evacuation ability
                                navalEvacuationUnit = neighboursShip[i].State(gameState).units[0];
                                if (navalEvacuationUnit != null) {
                                    if (!navalEvacuationUnit.faction.alliance.IsAlliedToAlliance(unit.faction.alliance)
                                        || !navalEvacuationUnit.State(gameState).unitType.uClass.navalEvacuation) {
                                        navalEvacuationUnit = null;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }

            // With no port found, the launch point is the hex of the naval evacuation unit found
            // above.
            if (disembarkHex == null) {
                disembarkHex = navalEvacuationUnit.State(gameState).hex;

            } else if (disembarkHex.State(gameState).units[0] != null && !disembarkHex.State(gameState).units[0].faction.alliance.IsAlliedToAlliance(unit.faction.alliance)) {
                // A port held by a non-allied unit blocks the move: the port and that unit are
                // revealed to the mover's alliance, and the mover loses all steps and action
                // points without moving.
                GameLOS.RevealHex(disembarkHex, unit.faction.alliance, gameState);
                GameLOS.RevealUnit(disembarkHex.State(gameState).units[0], unit.faction.alliance, gameState);
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
                if (!gameState.IsSimulated()) {
                    GeneralUI.gameUI.OnActionFailed(unit, disembarkHex);
                }

                return visible;
            }

            // The default naval transport is used unless the faction has the landing craft
            // specialisation, which derives the transport type from the unit.
            UnitType toType = App.defaultTransportNaval;
            if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.landing_craft_infantry)) {
                toType = GameEmbark.GetUnitTransportType(unit, gameState);
            }
            unit.SetState(gameState).supply = 100;
            // fromType is captured before SwitchTo because FoWChange below needs both the old and
            // the new type.
            UnitType fromType = unit.State(gameState).unitType;
            unit.SwitchTo(toType, gameState);

            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = hex;


            // Movement points are set to 100 and then overwritten with the value TraveledPath
            // reports for the route from the launch point to the target; the other out values are
            // not used.
            unit.SetState(gameState).mp = 100;
            //find out the number of movement points spent

            int tempMP;
            List<Unit> joinVehicles;
            Hex tempDropPath;
            int tempSupplyUsed;

            var tempPath = Pathfinding.TraveledPath(unit, disembarkHex, hex, out tempMP, gameState, out joinVehicles, out tempDropPath, out tempSupplyUsed);
            unit.SetState(gameState).mp = tempMP;


            // Embarking ends the unit's activity, so steps and action points drop to zero.
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;

            // The slot index comes from the transport type's field, so the unit is removed from
            // and placed into the layer that matches its new type.
            unit.State(gameState).prevHex.SetState(gameState).units[toType.field] = null;
            hex.SetState(gameState).units[toType.field] = unit;

            GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, toType, fromType, unit.alliance, gameState);
            GameReactions.ClearReaction(gameState);

            if (!gameState.IsSimulated()) {
                GeneralUI.gameUI.OnUnitEmbark(unit, unit.state.prevHex, hex);

                // The animation data is one list: unit id, the hex it left, then the ids of the
                // traveled path.
                var pathForAnim = new List<List<int>>();
                pathForAnim.Add(new List<int>());
                pathForAnim[0].Add(unit.id);
                pathForAnim[0].Add(unit.state.prevHex.id);
                for (var i = 0; i < tempPath.Count; i++) {
                    pathForAnim[0].Add(tempPath[i].id);
                }

                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.embark, !visible, pathForAnim);
            }

            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            return visible;
        }
    }
}
