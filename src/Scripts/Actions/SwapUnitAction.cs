/*
 * Makes two units trade hexes. Perform exchanges their hexes and map slots and charges each unit
 * the efficiency loss of one step. It then updates fog of war and both kinds of visibility, takes
 * one step from each, and lets each capture the other's old hex when that hex is hostile.
 * Visibility is judged on the two hexes before the swap. The delay is recalculated only for a
 * visible swap. The getters let other code ask where either unit ends up.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class SwapUnitAction : Action, IActionAffectsLastAction
    {
        private readonly Unit unit1;
        private readonly Unit unit2;

        private SwapUnitAction() : base(ActionIds.action_swap)
        {
            // A base delay of 2, kept when the swap is not visible or the state is simulated.
            delay = 2f;
        }

        public SwapUnitAction(int unit1Id, int unit2Id)
            : this(
                App.game.scenario.GetUnitById(unit1Id, App.game.actualGameState),
                App.game.scenario.GetUnitById(unit2Id, App.game.actualGameState))
        {
        }

        public SwapUnitAction(Unit unit1, Unit unit2) : this()
        {
            this.unit1 = unit1;
            this.unit2 = unit2;
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>();
            // Layout is tag 9, then the two unit ids in constructor order.
            values.Add(9);
            values.Add(unit1.id);
            values.Add(unit2.id);
            return values;
        }

        /// <summary>
        /// Returns the other unit's current hex, so it is a destination only while the swap has not
        /// yet been performed. It returns null for a unit that is in neither role.
        /// </summary>
        public Hex GetDestination(Unit unit, GameState gameState)
        {
            if (unit1.id == unit.id) return unit2.State(gameState).hex;
            if (unit2.id == unit.id) return unit1.State(gameState).hex;
            return null;
        }

        public Hex GetHex1(GameState gameState)
        {
            return unit1.State(gameState).hex;
        }

        public Hex GetHex2(GameState gameState)
        {
            return unit2.State(gameState).hex;
        }

        public Unit GetUnit1(GameState gameState)
        {
            return unit1;
        }

        public Unit GetUnit2(GameState gameState)
        {
            return unit2;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            bool returnValue = false;
            Hex unit1Hex = unit1.State(gameState).hex;
            Hex unit2Hex = unit2.State(gameState).hex;

            // Checked before the units move, so either hex being visible makes the swap visible.
            if (checkVisibility)
            {
                if (unit1.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) returnValue = true;
                if (unit2.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) returnValue = true;
            }

            // The field of unit1's type is used for both units' slots.
            int field = unit1.State(gameState).unitType.field;

            // When unit1's category id is 0, entrenchment on both hexes is reset.
            if (unit1.State(gameState).unitType.category.id == 0)
            {
                unit1Hex.SetState(gameState).entrenchment = 0;
                unit2Hex.SetState(gameState).entrenchment = 0;
            }

            // Both prevHex values are recorded before the hexes change, because the swap reads the
            // original positions through them.
            unit1.SetState(gameState).SetPrevHex(unit1Hex, gameState);
            unit2.SetState(gameState).SetPrevHex(unit2Hex, gameState);

            unit1.SetState(gameState).hex = unit2Hex;
            unit2.SetState(gameState).hex = unit1Hex;
            // Each slot is written directly with the incoming unit, so no temporary empty slot is
            // needed.
            unit2Hex.SetState(gameState).units[field] = unit1;
            unit1Hex.SetState(gameState).units[field] = unit2;

            // Each unit pays the efficiency cost of a single step onto its new hex, with the road
            // type taken between its old and new hex.
            unit1.SetEfficiency(unit1.State(gameState).efficiency -
                                Pathfinding.GetStepEfficiencyLoss(unit1, unit2Hex, Pathfinding.GetRoadType(unit1Hex, unit2Hex), gameState), gameState);
            unit2.SetEfficiency(unit2.State(gameState).efficiency -
                                Pathfinding.GetStepEfficiencyLoss(unit2, unit1Hex, Pathfinding.GetRoadType(unit2Hex, unit1Hex), gameState), gameState);

            // The type is passed as both old and new because a swap does not change type.
            GameLOS.FoWChange(unit2Hex, unit1Hex, unit1, unit1.State(gameState).unitType, unit1.State(gameState).unitType, unit1.alliance, gameState);
            GameLOS.FoWChange(unit1Hex, unit2Hex, unit2, unit2.State(gameState).unitType, unit2.State(gameState).unitType, unit2.alliance, gameState);

            GameLOS.UpdateUnitVisibility(unit1, gameState);
            GameLOS.UpdateUnitVisibility(unit2, gameState);

            GameRadarLOS.UpdateUnitVisibility(unit1, gameState);
            GameRadarLOS.UpdateUnitVisibility(unit2, gameState);


            // Each unit spends one step; a static-fire type also loses all AP.
            unit1.SetState(gameState).steps = unit1.State(gameState).steps - 1;
            if (unit1.State(gameState).unitType.staticFire)
            {
                unit1.SetState(gameState).ap = 0;
            }
            unit2.SetState(gameState).steps = unit2.State(gameState).steps - 1;
            if (unit2.State(gameState).unitType.staticFire)
            {
                unit2.SetState(gameState).ap = 0;
            }

            // Only unit1's category is tested; when its id is 2, neither unit records a last
            // action phase.
            if (unit1.State(gameState).unitType.category.id != 2)
            {
                unit1.SetLastActionPhase(gameState);
                unit2.SetLastActionPhase(gameState);
            }

            // unit2 now stands on unit1Hex and captures it when the hex's owner is hostile to
            // unit1's alliance. The next check does the same for unit1 on unit2Hex, also judged
            // against unit1's alliance.
            if (unit1Hex.State(gameState).faction.alliance.IsHostileToAlliance(unit1.faction.alliance)
                && unit2.CanCaptureHexes(gameState)) GameTerritory.CaptureHexes(unit2.faction, new List<Hex>
                {
                    unit1Hex
                }, gameState);
            if (unit2Hex.State(gameState).faction.alliance.IsHostileToAlliance(unit1.faction.alliance)
                && unit1.CanCaptureHexes(gameState)) GameTerritory.CaptureHexes(unit1.faction, new List<Hex>
                {
                    unit2Hex
                }, gameState);

            GameReactions.ClearReaction(gameState);

            GameTriggers.CheckTriggers(gameState, Trigger.events.move);
            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitSwap(unit1, unit2);
                // Each row holds a unit id, its start hex and its end hex; SetDelay reads entries
                // 0 and 2.
                var results = new List<List<int>>();
                results.Add(new List<int>());
                results[0].Add(unit1.id);
                results[0].Add(unit1Hex.id);
                results[0].Add(unit2Hex.id);

                results.Add(new List<int>());
                results[1].Add(unit2.id);
                results[1].Add(unit2Hex.id);
                results[1].Add(unit1Hex.id);
                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.swap, !returnValue, results);
                // Only a visible swap recomputes the delay; a hidden one keeps the constructor's
                // 2.
                if (returnValue) SetDelay(results);
            }
            return returnValue;
        }

        private void SetDelay(List<List<int>> results)
        {
            if (Settings.enableCounters)
            {
                // In counter mode, a swap is one hex of movement at the current move speed.
                delay = (int)(1 / AnimationControl.GetAnimMoveSpeed());
            }
            else
            {
                delay = 0f;

                float rotateAngle = 0f;
                float moveTime = 0f;
                for (int i = 0; i < results.Count; i++)
                {
                    // Units are resolved in the actual game state because the delay drives the
                    // on-screen animation.
                    Unit unit = App.game.scenario.GetUnitById(results[i][0], App.game.actualGameState);
                    Hex hex = Map.GetHexById(results[i][2]);

                    float u = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Abs(unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y -
                                                                          UnityEngine.Quaternion.LookRotation(hex.position - unit.visuals.transform.position)
                                                                              .eulerAngles.y + 180) % 360 - 180);

                    u = u / (AnimationControl.GetAnimRotationSpeed() * unit.visuals.models.rotateBonus);

                    // The delay uses the larger rotation time and the larger move time of the two
                    // units.
                    if (u > rotateAngle) rotateAngle = u;

                    // The move time covers one hex, scaled by the speed bonus, plus a fixed 3.
                    var v = (1 / unit.visuals.models.speedBonus / AnimationControl.GetAnimMoveSpeed()) + 3;

                    if (v > moveTime) moveTime = v;
                }

                delay += moveTime + rotateAngle;

                // An AI animation speed of 0 adds 1; higher settings add less.
                delay += (2 - Settings.AIAnimSpeed) / 2;
            }
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as SwapUnitAction;
            if (action == null) return false;
            return base.EquivalentTo(action) && Equals(unit1, action.unit1) && Equals(unit2, action.unit2);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (unit1 != null ? unit1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (unit2 != null ? unit2.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
