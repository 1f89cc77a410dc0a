/*
 * Moves a unit along a generated path in its transport form. It switches the unit to its
 * transportOrganic type, plans the route with GeneratePath, places the unit on the last hex and
 * clears its old slot. It then captures territory, updates line of sight and may take fire from
 * the first nearby enemy. Outside simulation it reports to the UI and chains move or rotate
 * animations with any attack. The action serialises as code 18 with the unit and hex ids. The
 * field index, read after the type switch, picks the slot in each hex's units array that the unit
 * leaves and enters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
    public class TransportUnitAction : AbstractSingleUnitPathMove
    {
        public TransportUnitAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_transport)
        {
            delay = 2.0f;
        }

        public TransportUnitAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
        {
        }

        public override List<int> ToIntList()
        {
            var list = new List<int> {18, unit.id, hex.id};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            // The pre-switch type is kept so line of sight along the path can compare old and new
            // types.
            UnitType origType = unit.State(gameState).unitType;

            // Convert Unit to transport status
            UnitType transportType = unit.State(gameState).transportOrganic;
            bool hidden = false;

            // The switch must happen before field and mp are read, so both come from the transport
            // type.
            unit.SwitchTo(transportType, gameState);
            int field = unit.State(gameState).unitType.field;

            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);

            // Movement points are filled to the transport type's full value before planning.
            // Afterwards they are set to the value GeneratePath reports through its first out
            // parameter.
            unit.SetState(gameState).mp = transportType.stats.mp;
            int dummy;
            List<Unit> nearbyTargetUnitList;
            Hex attackLocation;
            int efficiencyLost;

            List<Hex> path = GeneratePath(gameState, out dummy, out nearbyTargetUnitList, out attackLocation, out efficiencyLost);
            if (gameState.IsSimulated())
            {
                // Simulated states also check the whole path for cut supply routes.
                CheckForCutSupplyPaths((SimulatedGameState) gameState, path);
            }
            unit.SetState(gameState).mp = dummy;

            // The efficiency from before the move is kept so the UI can be given prevEff minus the
            // loss.
            int prevEff = unit.State(gameState).efficiency;
            unit.SetEfficiency(efficiencyLost, gameState);

            // The last path element is the destination; the previous hex was recorded above as the
            // starting hex, so its slot is cleared next.
            unit.SetState(gameState).hex = path[path.Count - 1];
            unit.State(gameState).prevHex.SetState(gameState).units[field] = null;
            unit.State(gameState).hex.SetState(gameState).units[field] = unit;

            if (unit.CanCaptureHexes(gameState))
            {
                GameTerritory.CaptureHexes(unit.faction, path, gameState);
            }

            GameLOS.LoSAlongPath(path, unit, transportType, origType, gameState);

            GameLOS.UpdateUnitVisibility(unit, gameState);
            GameRadarLOS.UpdateUnitVisibility(unit, gameState);

            // Steps drop by one rather than to zero.
            unit.SetState(gameState).steps = unit.State(gameState).steps - 1;

            // Static-fire transport types end the move with no action points; other types get
            // their transport type's full AP.
            if (transportType.staticFire)
                unit.SetState(gameState).ap = 0;
            else unit.SetState(gameState).ap = transportType.stats.ap;

            if (checkVisibility)
            {
                // Visibility is true as soon as the unit can be seen on any hex of the path, by
                // normal or radar line of sight.
                for (int i = 0; i < path.Count; ++i)
                {
                    if (GameLOS.CanUnitBeSeenOnHex(unit, path[i], visibilityAlliance, gameState) ||
                        GameRadarLOS.CanUnitBeSeenOnHex(unit, path[i], visibilityAlliance, gameState))
                    {
                        hidden = true;
                        break;
                    }
                }
            }

            List<List<int>> downList = null;
            Hex downAtkHex = null;

            // Every nearby target is revealed to the mover's alliance, but only the first may
            // fire. If it can attack the mover on its own hex, combat is resolved with it as
            // attacker, and both units lose all action points.
            if (nearbyTargetUnitList.Count != 0)
            {
                downAtkHex = nearbyTargetUnitList[0].State(gameState).hex;
                for (int i = 0; i < nearbyTargetUnitList.Count; ++i)
                {
                    GameLOS.RevealUnit(nearbyTargetUnitList[i], unit.faction.alliance, gameState);
                }

                if (GameTargetting.CanUnitAttackTargetOnHex(nearbyTargetUnitList[0], unit, nearbyTargetUnitList[0].State(gameState).hex, gameState))
                {
                    downList = Combat.ResolveCombat(nearbyTargetUnitList[0], unit, nearbyTargetUnitList[0].State(gameState).hex, true, gameState);
                    nearbyTargetUnitList[0].SetState(gameState).ap = 0;
                    unit.SetState(gameState).ap = 0;
                }
            }

            // Regardless of movement or not, set visual and action information, clear current reaction, and check triggers
            unit.SetLastActionPhase(gameState);
            GameReactions.ClearReaction(gameState);

            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitMove(unit, unit.state.prevHex, path, nearbyTargetUnitList, prevEff - efficiencyLost, hidden);
                if (downList != null) GeneralUI.gameUI.OnUnitAttack(downList, false, true);

                AnimationSequence sequence2 = null;
                // A path of several hexes plays a move animation whose single row is the unit id
                // followed by every path hex id. The delay is recomputed only when the move is
                // visible.
                if (path.Count > 1)
                {
                    List<List<int>> tempList = new List<List<int>>();
                    tempList.Add(new List<int>());
                    tempList[0].Add(unit.id);
                    for (int i = 0; i < path.Count; ++i)
                    {
                        tempList[0].Add(path[i].id);
                    }
                    sequence2 = Map.GetAnimationControl().SetAnimationSequence(
                        AnimationControl.Types.move,
                        !hidden,
                        tempList);
                    if (hidden) SetDelay(path);
                }
                else
                {
                    // A path of one hex means the unit did not travel, so it rotates from its hex
                    // toward the ambusher's hex instead.
                    List<List<int>> tempList = new List<List<int>>();
                    tempList.Add(new List<int>());
                    tempList[0].Add(unit.state.prevHex.id);
                    tempList[0].Add(downAtkHex.id);

                    sequence2 = Map.GetAnimationControl().SetAnimationSequence(
                        AnimationControl.Types.rotate,
                        !hidden,
                        unit,
                        tempList);
                }

                // The return fire animation is queued after the move or rotate sequence, so it
                // plays once that one finishes.
                if (downList != null)
                    Map.GetAnimationControl().SetAnimationSequence(
                        AnimationControl.Types.attack,
                        !hidden,
                        downList,
                        sequence2);
            }

            return hidden;
        }

        private void SetDelay(List<Hex> path)
        {
            if (Settings.enableCounters)
            {
                // With counters enabled, the delay is hexes moved divided by the animation move
                // speed.
                delay = (int)((path.Count - 1) / AnimationControl.GetAnimMoveSpeed());
            }
            else
            {
                float requiredRotation = Mathf.Abs(Mathf.Abs(unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y - Quaternion.LookRotation(path[1].position - unit.visuals.transform.position).eulerAngles.y + 180) % 360 - 180);
                requiredRotation /= (AnimationControl.GetAnimRotationSpeed() * unit.visuals.models.rotateBonus);
                // Otherwise: rotation time to face path[1], plus hexes moved divided by speedBonus
                // and move speed, plus 3 seconds. Example: no rotation, 5 path hexes, speedBonus
                // 1, move speed 2 gives 4/2 + 3 = 5.
                requiredRotation = requiredRotation + (float)(path.Count - 1) / unit.visuals.models.speedBonus / AnimationControl.GetAnimMoveSpeed() + 3;
                delay = (int)(requiredRotation);
                // 0.5f for shake, 1.0f for attack marker, 1.5f for the animation and death, so 3
            }
        }
    }
}
