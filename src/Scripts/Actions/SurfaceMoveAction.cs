/*
 * Surfaces a unit and moves it along a path in one action. Perform switches the unit to the type
 * listed under the surface entry of its switch types. It then asks GeneratePath for the path, the
 * MP spent, any defenders met and the efficiency to restore, and places the unit on the last hex
 * of the path. Territory capture and line of sight follow. The first defender may strike back in
 * an ambush. Outside simulation the move, rotate and attack animations are queued, and the delay
 * is set from the path length.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace ActionsNamespace
{
    public class SurfaceMoveAction : AbstractSingleUnitPathMove
    {
        public SurfaceMoveAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_surfaceMove)
        {
            // A base delay of 2, replaced by SetDelay when the path has more than one hex and the
            // state is not simulated.
            delay = 2f;
        }

        public SurfaceMoveAction(int unitId, int hexId)
            : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
        {
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>();
            // Layout is tag 23, unit id, target hex id, matching the int constructor.
            values.Add(23);
            values.Add(unit.id);
            values.Add(hex.id);
            return values;
        }

        public override bool canCaptureTerritory()
        {
            return false;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            UnitType fromUnitType = unit.State(gameState).unitType;
            // The target type comes from the current type's surface switch entry, so that entry
            // must exist.
            UnitType toUnitType = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.surface].unitType;
            bool returnValue = false;
            unit.SwitchTo(toUnitType, gameState);
            // The field is read after SwitchTo, so the map layer is the surfaced type's.
            int field = unit.State(gameState).unitType.field;
            // MP is refilled from the surfaced type before the path is generated, then replaced
            // with the value GeneratePath returns.
            unit.SetState(gameState).mp = unit.State(gameState).unitType.stats.mp;

            // prevHex records the start hex; it is used below to clear the old slot and to drive
            // the animations.
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);

            int mpSpent;
            List<Unit> defenders;
            Hex targetHex;
            int originalEfficiency;
            List<Hex> path = GeneratePath(gameState, out mpSpent, out defenders, out targetHex, out originalEfficiency);
            unit.SetState(gameState).mp = mpSpent;
            // The efficiency after pathing is kept for the UI, then the unit is reset to
            // originalEfficiency. For example, 80 before and 70 after pathing leaves the unit at
            // 80 and reports a loss of 10.
            int efficiency = unit.State(gameState).efficiency;
            unit.SetEfficiency(originalEfficiency, gameState);

            // The destination is the last path hex, so the path must hold at least one hex.
            unit.SetState(gameState).hex = path[path.Count - 1];
            // The old slot is cleared before the new one is filled; if the path ends on the start
            // hex, that hex ends up holding the unit.
            unit.State(gameState).prevHex.SetState(gameState).units[field] = null;
            unit.State(gameState).hex.SetState(gameState).units[field] = unit;

            if (unit.CanCaptureHexes(gameState)) GameTerritory.CaptureHexes(unit.faction, path, gameState);
            GameLOS.LoSAlongPath(path, unit, toUnitType, fromUnitType, gameState);
            unit.SetState(gameState).steps = unit.State(gameState).steps - 1;

            // Static-fire types, or types whose class is static-fire, cannot act after moving;
            // others get the surfaced type's full AP.
            if (toUnitType.uClass.staticFire || toUnitType.staticFire)
            {
                unit.SetState(gameState).ap = 0;
            }
            else
            {
                unit.SetState(gameState).ap = toUnitType.stats.ap;
            }

            List<List<int>> defendResults = null;
            Hex defenderHex = null;
            // Every defender is revealed, but only the first one may fire, with the ambush flag
            // set. That combat then costs both units all their AP.
            if (defenders.Count != 0)
            {
                defenderHex = defenders[0].State(gameState).hex;
                for (int i = 0; i < defenders.Count; i++) GameLOS.RevealUnit(defenders[i], unit.faction.alliance, gameState);
                if (GameTargetting.CanUnitAttackTargetOnHex(defenders[0], unit, defenders[0].State(gameState).hex, gameState))
                {
                    defendResults = Combat.ResolveCombat(defenders[0], unit, defenders[0].State(gameState).hex, true, gameState);
                    defenders[0].SetState(gameState).ap = 0;
                    unit.SetState(gameState).ap = 0;
                }
            }

            unit.SetLastActionPhase(gameState);
            GameReactions.ClearReaction(gameState);

            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            // The move counts as seen only if the unit ends visible and at least one hex on its
            // path is visible to the alliance.
            if (checkVisibility && GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState))
            {
                for (int i = 0; i < path.Count; i++)
                {
                    if (path[i].State(gameState).IsVisible(visibilityAlliance))
                    {
                        returnValue = true;
                        break;
                    }
                }
            }

            if (!gameState.IsSimulated())
            {
                AnimationSequence moveSequence = null;
                // A path with more than one hex animates as a move, or as a warp for fixed-base
                // types. Otherwise the unit only rotates from its previous hex toward the
                // defender's hex.
                if (path.Count > 1)
                {
                    var sequences = new List<List<int>>();
                    sequences.Add(new List<int>());
                    sequences[0].Add(unit.id);
                    // The sequence row is the unit id followed by every path hex id in order.
                    for (int i = 0; i < path.Count; i++) sequences[0].Add(path[i].id);

                    if (unit.State(gameState).unitType.fixedBase) moveSequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !returnValue, sequences);
                    else moveSequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !returnValue, sequences);
                    SetDelay(path);
                }
                else
                {
                    var sequences = new List<List<int>>();
                    sequences.Add(new List<int>());
                    sequences[0].Add(unit.state.prevHex.id);
                    sequences[0].Add(defenderHex.id);

                    moveSequence = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.rotate, !returnValue, unit, sequences);
                }
                // The attack animation is chained after the move sequence so it plays once the
                // unit arrives.
                if (defenders.Count != 0) Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.attack, !returnValue, defendResults, moveSequence);

                GeneralUI.gameUI.OnUnitMove(unit, unit.state.prevHex, path, defenders, originalEfficiency - efficiency,
                                            returnValue);
                if (defenders.Count != 0) GeneralUI.gameUI.OnUnitAttack(defendResults, false, true);
            }

            return returnValue;
        }

        private void SetDelay(List<Hex> path)
        {
            if (Settings.enableCounters)
            {
                // In counter mode, the delay is hexes moved divided by the move speed, truncated;
                // for example, 4 hexes at speed 2 gives 2.
                delay = (int)((path.Count - 1) / AnimationControl.GetAnimMoveSpeed());
            }
            else
            {
                // The yaw difference is wrapped into 0 to 180 degrees. For example, a model yaw of
                // 350 against a target of 10 gives |(350-10+180)%360-180| = 20.
                float rotateAngle = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Abs(unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y -
                                                                                UnityEngine.Quaternion.LookRotation(path[1].position - unit.visuals.transform.position).eulerAngles.y + 180) % 360 - 180);

                rotateAngle = rotateAngle / (AnimationControl.GetAnimRotationSpeed() * unit.visuals.models.rotateBonus);

                // Adds the movement time, scaled by the model's speed bonus, plus a fixed 3 before
                // the total is truncated.
                rotateAngle += ((path.Count - 1) / unit.visuals.models.speedBonus / AnimationControl.GetAnimMoveSpeed()) + 3;

                delay = (int)rotateAngle;
            }
        }
    }
}
