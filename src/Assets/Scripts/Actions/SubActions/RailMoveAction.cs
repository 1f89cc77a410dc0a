/*
 * Moves a unit by rail. The unit is switched to the default rail transport type and given that
 * type's mp before the path is generated. It is then placed on the path's last hex, with map
 * slots, territory, LOS and a possible reaction updated. Unlike MoveUnitAction, it always clears
 * entrenchment, zeroes steps and ap, has no asw reaction or AI capture bookkeeping, and checks
 * visibility per hex. It also checks the move trigger in simulated states.
 */
using System.Collections.Generic;
using ActionsNamespace;
using ReactionNamespace;
using UnityEngine;

namespace ActionsNamespace
{
    public class RailMoveAction : AbstractSingleUnitPathMove
    {
        public RailMoveAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_railmove)
        {
            delay = 2;
        }

        public RailMoveAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
        {
        }

        public override List<int> ToIntList()
        {
            var result = new List<int>();
            result.Add(22);
            result.Add(unit.id);
            result.Add(hex.id);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            // The original type is kept because the LOS pass receives both the new and the old
            // type.
            var oldType = unit.State(gameState).unitType;
            var newType = App.defaultTransportRail;
            var isVisibleToDefender = false;
            // The switch comes first, so the map field, mp and path below all use the rail type.
            unit.SwitchTo(newType, gameState);

            var mapField = unit.State(gameState).unitType.field;

            // Entrenchment on the departure hex is cleared for every unit, not by category.
            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;

            // prevHex is recorded before the path is generated and before hex is overwritten.
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            // Full rail mp is set before GeneratePath runs, and the mpCost it returns then
            // replaces that value.
            unit.SetState(gameState).mp = newType.stats.mp;

            int mpCost;
            int auxFuelConsumed;
            List<Unit> cutUnits;
            Hex abandonedHex;
            var hexes = GeneratePath(gameState, out mpCost, out cutUnits, out abandonedHex, out auxFuelConsumed);
            if (gameState.IsSimulated())
                CheckForCutSupplyPaths((SimulatedGameState) gameState, hexes);

            unit.SetState(gameState).mp = mpCost;

            int oldEfficiency = unit.State(gameState).efficiency;
            unit.SetEfficiency(auxFuelConsumed, gameState);

            unit.SetState(gameState).hex = hexes[hexes.Count - 1];
            // The old slot is cleared before the new one is set, so a path that stays on the same
            // hex keeps the unit there.
            unit.State(gameState).prevHex.SetState(gameState).units[mapField] = null;
            unit.State(gameState).hex.SetState(gameState).units[mapField] = unit;

            //capturing hexes
            if (unit.CanCaptureHexes(gameState))
                GameTerritory.CaptureHexes(unit.faction, hexes, gameState);

            GameLOS.LoSAlongPath(hexes, unit, newType, oldType, gameState);
            GameLOS.UpdateUnitVisibility(unit, gameState);
            GameRadarLOS.UpdateUnitVisibility(unit, gameState);

            // Steps and ap are both zeroed after a rail move, whatever mp remains.
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;
            List<List<int>> attackResult = null;
            if (cutUnits.Count != 0)
            {
                // All cut units are revealed before the first one's attack is tried, and no asw
                // reaction is considered here.
                for (var i = 0; i < cutUnits.Count; i++)
                    GameLOS.RevealUnit(cutUnits[i], unit.faction.alliance, gameState);
                if (GameTargetting.CanUnitAttackTargetOnHex(cutUnits[0], unit, cutUnits[0].State(gameState).hex,
                    gameState))
                {
                    // This combat overload takes no abandoned hex, and simulated states get no
                    // IgnoreDamage step.
                    attackResult = Combat.ResolveCombat(cutUnits[0], unit,
                        cutUnits[0].State(gameState).hex, true, gameState);
                    cutUnits[0].SetState(gameState).ap = 0;
                    unit.SetState(gameState).ap = 0;
                }
            }

            unit.SetLastActionPhase(gameState);
            GameReactions.ClearReaction(gameState);

            //Triggers need to be called as often as possible
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            if (checkVisibility)
            {
                for (var i = 0; i < hexes.Count; i++)
                {
                    // The move counts as visible if any path hex is visible to the alliance,
                    // regardless of whether the unit itself could be seen there.
                    if (hexes[i].State(gameState).IsVisible(visibilityAlliance))
                    {
                        isVisibleToDefender = true;
                        break;
                    }
                }
            }

            if (!gameState.IsSimulated())
            {
                // unit.state.prevHex is passed as the start hex, and the UI receives the
                // efficiency left after fuel.
                GeneralUI.gameUI.OnUnitMove(unit, unit.state.prevHex, hexes, cutUnits, oldEfficiency - auxFuelConsumed,
                    isVisibleToDefender);

                if(attackResult != null)
                    GeneralUI.gameUI.OnUnitAttack(attackResult, false, true);

                AnimationSequence sequence = null;
                //displayer the animation.
                if (hexes.Count > 1)
                {
                    var parameters = new List<List<int>>();
                    parameters.Add(new List<int>());
                    parameters[0].Add(unit.id);
                    for (var i = 0; i < hexes.Count; i++)
                    {
                        parameters[0].Add(hexes[i].id);
                    }
                    sequence = Map.GetAnimationControl().
                        SetAnimationSequence(AnimationControl.Types.move, !isVisibleToDefender, parameters);
                    if (isVisibleToDefender)
                        SetDelay(hexes);
                }
                else //rotation if the unit just stays.
                {
                    // The rotate parameters begin with the unit id, followed by prevHex and the
                    // target hex. Cut units do not affect the facing.
                    var parameters = new List<List<int>>();
                    parameters.Add(new List<int>());
                    parameters[0].Add(unit.id);
                    parameters[0].Add(unit.state.prevHex.id);
                    parameters[0].Add(hex.id);

                    Map.GetAnimationControl().
                        SetAnimationSequence(AnimationControl.Types.rotate, !isVisibleToDefender, parameters);
                }

                if (attackResult != null)
                {
                    sequence = Map.GetAnimationControl()
                        .SetAnimationSequence(AnimationControl.Types.attack, !isVisibleToDefender, attackResult,
                            sequence);
                }
            }

            return isVisibleToDefender;
        }

        private void SetDelay(List<Hex> path)
        {
            if (Settings.enableCounters)
            {
                delay = (int) ((path.Count - 1)/AnimationControl.GetAnimMoveSpeed());
            }
            else
            {
                // path[1] exists because SetDelay is called only for paths longer than one hex.
                var currentRotation = unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y;
                var desiredRotation =
                    Quaternion.LookRotation(path[1].position - unit.visuals.transform.position).eulerAngles.y;
                float angle = Mathf.Abs(Mathf.Abs(currentRotation - desiredRotation + 180) % 360 - 180);

                angle /= AnimationControl.GetAnimRotationSpeed()*unit.visuals.models.rotateBonus;

                // This uses the same rotation-plus-move timing as MoveUnitAction, but the last
                // term is a flat 3.0 that does not depend on unit animation speed.
                angle += ((path.Count - 1)/unit.visuals.models.speedBonus)/
                         AnimationControl.GetAnimMoveSpeed() + 3.0f;

                delay = (int) angle;
            }
        }
    }
}
