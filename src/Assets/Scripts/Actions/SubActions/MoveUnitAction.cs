/*
 * Moves one unit along a path toward a target hex and applies what follows from it: mp, fuel
 * efficiency, map-slot occupancy, territory capture, line of sight and a possible reaction from
 * units that cut the path. Pathfinding supplies the traveled path, and its last hex, not the
 * target, becomes the unit's hex. Simulated states skip all UI, animation and trigger calls and
 * update AI capture-point bookkeeping instead. Perform returns whether the visibility alliance
 * could see the unit anywhere on the path.
 */
using System.Collections.Generic;
using ActionsNamespace;
using ReactionNamespace;
using UnityEngine;

namespace ActionsNamespace
{
    public class MoveUnitAction : AbstractSingleUnitPathMove
    {
        public MoveUnitAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_move)
        {
            delay = 2;
        }

        /// <summary>
        /// The unit is resolved in the actual game state, not a simulated one.
        /// </summary>
        public MoveUnitAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
        {
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>();
            result.Add(0);
            result.Add(unit.id);
            result.Add(hex.id);
            return result;
        }

        /// <summary>
        /// Only the hex list from GeneratePath is kept; the cost, cut units, abandoned hex and fuel
        /// it returns are discarded.
        /// </summary>
        public override List<Hex> GetPath(GameState gameState)
        {
            int mpCost;
            List<Unit> cutUnits;

            int auxFuelConsumed;
            Hex abandonedHex;

            var hexes = GeneratePath(gameState, out mpCost, out cutUnits, out abandonedHex, out auxFuelConsumed);
            return hexes;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            // All later writes go through the state object that SetState returns for this game
            // state.
            UnitState unitState = (UnitState)unit.SetState(gameState);

            if(gameState.IsSimulated())
                ((SimulatedGameState)gameState).InitialiseHexStateDictionary(20);

            // This records whether the unit starts on a capture point. The origin hex is kept only
            // in simulated states, where the AI block below needs it.
            bool hasCapturedHex = unitState.hex.capturePoint != null;
            Hex originHex = null;
            // This is the controller of the target hex before any capture; it is compared after
            // the move.
            int originalHexController = hex.State(gameState).faction.id;

            if (hasCapturedHex && gameState.IsSimulated())
                originHex = unitState.hex;

            bool isVisibleToDefender = false;
            int mapField = unitState.unitType.field;

            int mpCost;
            List<Unit> cutUnits;

            int auxFuelConsumed;
            Hex abandonedHex;

            // The path may end before the target, and the code treats its last hex as where the
            // unit ends up. cutUnits drives the reaction below.
            var hexes = Pathfinding.TraveledPath(unit, unitState.hex, hex, out mpCost, gameState, out cutUnits, out abandonedHex, out auxFuelConsumed);
            if(gameState.IsSimulated())
                CheckForCutSupplyPaths((SimulatedGameState)gameState, hexes);

            // Entrenchment on the hex being left is cleared only for units whose category id is 0.
            if (unitState.unitType.category.id == 0)
                unitState.hex.SetState(gameState).entrenchment = 0;
            
            // The mpCost from the path search becomes the unit's mp. A positive value later costs
            // one step, while zero wipes all steps.
            unitState.mp = mpCost;

            // Efficiency before fuel use is kept so the UI can be given oldEfficiency minus the
            // fuel consumed.
            int oldEfficiency = unitState.efficiency;
            unit.SetEfficiency(auxFuelConsumed, gameState);

            // Order matters here. prevHex must be recorded before hex is overwritten, and the old
            // slot must be cleared before the new one is filled. That way a one-hex path, where
            // both are the same hex, still leaves the unit in place.
            unitState.SetPrevHex(unitState.hex, gameState);
            unitState.hex = hexes[hexes.Count - 1];
            unitState.prevHex.SetState(gameState).units[mapField] = null;
            unitState.hex.SetState(gameState).units[mapField] = unit;

            //capturing hexes
            if (unit.CanCaptureHexes(gameState))
                GameTerritory.CaptureHexes(unit.faction, hexes, gameState);

            // In simulated AI moves, leaving a capture point marks it abandoned. Ending on a
            // capture point while the target hex keeps its pre-move controller clears that mark on
            // the end hex.
            if (gameState.IsSimulated() && unit.faction.alliance.id == AI.AIAlliance.id)
            {
                if (hasCapturedHex)
                {
                    originHex.SetState(gameState).wasAbandoned = true;
                }

                if (unitState.hex.capturePoint != null && originalHexController == hex.State(gameState).faction.id)
                {
                    unitState.hex.SetState(gameState).wasAbandoned = false;
                }
            }

            //visibility recalculation
            GameLOS.LoSAlongPath(hexes, unit, unitState.unitType, unitState.unitType, gameState);
            // Radar and ordinary sighting are both refreshed after the path LOS pass.
            GameRadarLOS.UpdateUnitVisibility(unit, gameState);
            GameLOS.UpdateUnitVisibility(unit, gameState);

            //various states refreshing
            if (unitState.mp > 0)
                unitState.steps--;
            else
                unitState.steps = 0;
            // Static-fire types lose all their ap once they move.
            if (unitState.unitType.staticFire)
                unitState.ap = 0;

            // The move counts as visible if the alliance could see the unit on any path hex by LOS
            // or by radar. The loop stops at the first such hex.
            if (checkVisibility)
            {
                for (var i = 0; i < hexes.Count; i++)
                {
                    if (GameLOS.CanUnitBeSeenOnHex(unit, hexes[i], visibilityAlliance, gameState) ||
                        GameRadarLOS.CanUnitBeSeenOnHex(unit, hexes[i], visibilityAlliance, gameState))
                    {
                        isVisibleToDefender = true;
                        break;
                    }
                }
            }

            unit.SetLastActionPhase(gameState);
            // Reactions are cleared before this move's own reaction may be added below.
            GameReactions.ClearReaction(gameState);
            
            List<List<int>> attackResult = null;

            Hex defendersHex = null;

            //reaction
            if (cutUnits.Count != 0)
            {
                // Only the first cut unit reacts. Its hex is kept so that a stationary unit can
                // rotate toward it.
                defendersHex = cutUnits[0].State(gameState).hex;
                // A hidden submerged unit that the mover has a weapon against yields an asw
                // reaction hex instead of combat. Otherwise the cut unit fires if it can target
                // the mover.
                if (cutUnits[0].State(gameState).unitType.submerged && !GameLOS.IsUnitVisible(cutUnits[0], unit.faction.alliance, gameState) && GameTargetting.HasWeaponAgainstTarget(unit.State(gameState).unitType, cutUnits[0].State(gameState).unitType))
                    GameReactions.AddReactionHex(type.asw, unit, cutUnits[0].State(gameState).hex, gameState);
                else if (GameTargetting.CanUnitAttackTargetOnHex(cutUnits[0], unit, cutUnits[0].State(gameState).hex, gameState))
                {
                    // The abandoned hex from the path search is passed to combat, and afterwards
                    // both sides lose all ap.
                    attackResult = Combat.ResolveCombat(cutUnits[0], unit, cutUnits[0].State(gameState).hex, abandonedHex, true, 0, gameState);
                    cutUnits[0].SetState(gameState).ap = 0;
                    unitState.ap = 0;

                    // In simulated states the mover is told to ignore the damage value found at
                    // attackResult[1][4].
                    if (gameState.IsSimulated())
                    {
                        ((SimulatedGameState)gameState).IgnoreDamage(unit, attackResult[1][4]);
                    }
                }
                // Every cut unit is revealed to the mover's alliance, whether or not combat took
                // place.
                for (var i = 0; i < cutUnits.Count; i++)
                    GameLOS.RevealUnit(cutUnits[i], unit.faction.alliance, gameState);
            }
            
            //animation
            if (!gameState.IsSimulated())
            {
                // hexes[0] is passed as the start hex, and the UI receives the efficiency left
                // after fuel.
                GeneralUI.gameUI.OnUnitMove(unit, hexes[0], hexes, cutUnits, oldEfficiency - auxFuelConsumed, isVisibleToDefender);
                
                if(attackResult != null)
                    GeneralUI.gameUI.OnUnitAttack(attackResult, false, true);

                AnimationSequence sequence = null;
                //displayer the animation.
                if (hexes.Count > 1)
                {
                    // A move animation takes the unit id followed by every path hex id. fixedBase
                    // types use warp instead of move.
                    var parameters = new List<List<int>>();
                    parameters.Add(new List<int>());
                    parameters[0].Add(unit.id);

                    for (var i = 0; i < hexes.Count; i++)
                        parameters[0].Add(hexes[i].id);

                    if (unitState.unitType.fixedBase)
                        sequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !isVisibleToDefender, parameters);
                    else
                        sequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !isVisibleToDefender, parameters);


                    // The delay is recomputed only for moves the defender can see; hidden moves
                    // keep the current delay.
                    if(isVisibleToDefender)
                        SetDelay(hexes);
                }
                else //rotation if the unit just stays.
                {
                    // With a one-hex path the unit only rotates, from prevHex toward the first cut
                    // unit's hex or, if there is none, toward the target hex.
                    var parameters = new List<List<int>>();
                    parameters.Add(new List<int>());
                    parameters[0].Add(unitState.prevHex.id);
                    //Rotation might be wrong as cutUnits might have more than one element, not always coming from the path unit.
                    if (defendersHex != null)
                        parameters[0].Add(defendersHex.id);
                    else
                        parameters[0].Add(hex.id);

                    sequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.rotate, !isVisibleToDefender, unit, parameters);
                }

                if (attackResult != null)
                {
                    // The attack animation is chained after the move or rotate sequence.
                    Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.attack, !isVisibleToDefender, attackResult, sequence);
                }
                
                // Triggers fire only in a real game; simulated moves never check them here.
                GameTriggers.CheckTriggers(gameState, Trigger.events.move);
                if (attackResult != null)
                    GameTriggers.CheckTriggers(gameState, Trigger.events.combat, attackResult);
            }

            return isVisibleToDefender;
        }

        private void SetDelay(List<Hex> path)
        {
            if (Settings.enableCounters)
            {
                // With counters, the delay is the number of hex steps divided by move speed. For
                // example, 5 hexes at speed 2 give 4 / 2 = 2.
                delay = (int)((path.Count - 1) / AnimationControl.GetAnimMoveSpeed());
            }
            else
            {
                // path[1] exists because SetDelay is called only when the path has more than one
                // hex.
                var currentRotation = unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y;
                var desiredRotation = Quaternion.LookRotation(path[1].position - unit.visuals.transform.position).eulerAngles.y;
                // This gives the smallest yaw difference, in the range 0..180. For example,
                // current 350 and desired 10 give |520 % 360 - 180| = 20.
                float angle = Mathf.Abs(Mathf.Abs(currentRotation - desiredRotation + 180) % 360 - 180);

                angle /= AnimationControl.GetAnimRotationSpeed() * unit.visuals.models.rotateBonus;

                // Rotation time is added to move time scaled by the model's speedBonus, plus a
                // fixed term that shrinks as unit animation speed rises.
                angle += ((path.Count - 1) / unit.visuals.models.speedBonus) / AnimationControl.GetAnimMoveSpeed() + 3.0f / (Settings.GetUnitAnimSpeed() + 0.5f);

                delay = (int)angle;
            }
        }
    }
}
