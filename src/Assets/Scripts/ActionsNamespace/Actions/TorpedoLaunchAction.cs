/*
 * Has one unit fire torpedoes at a target unit. The action serialises as code 30 followed by the
 * unit and target ids. Perform reloads the unit's torpedoes to its type's value, resolves one
 * combat, spends one action point and zeroes the unit's steps. In a non-simulated state it also
 * queues the attack animation, notifies the UI, derives its delay from the combat results and runs
 * combat triggers. A simulated state gets only the state changes. Equality and hashing compare the
 * stored unit and target references.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
    public class TorpedoLaunchAction : Action, ISingleUnitAction, IActionAffectsLastAction, ICausesDamage
    {
        protected Unit target;
        protected Unit unit;

        private TorpedoLaunchAction() : base(ActionIds.action_torpedo)
        {
            // Default three-second delay; SetDelay replaces it after a non-simulated Perform.
            delay = 3.0f;
        }

        /// <summary>
        /// Ids are resolved against the actual game state once, at construction, so Perform works
        /// with these Unit objects whatever state it is given.
        /// </summary>
        public TorpedoLaunchAction(int unitId, int targetId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), App.game.scenario.GetUnitById(targetId, App.game.actualGameState))
        {
        }

        public TorpedoLaunchAction(Unit unit, Unit target) : this()
        {
            this.unit = unit;
            this.target = target;
        }

        #region ISingleUnitAction Members

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        #endregion

        public override List<int> ToIntList()
        {
            var list = new List<int>(3) {30, unit.id, target.id};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            bool hidden = false;

            GameReactions.ClearReaction(gameState);

            // The target's hex is read before ResolveCombat, and combat and triggers are given
            // this pre-combat hex.
            Hex targetFirstHex = target.State(gameState).hex;

            unit.SetState(gameState).torpedos = unit.State(gameState).unitType.torpedos;
            if (!gameState.IsSimulated())
            {
                if (checkVisibility)
                {
                    // Despite its name, hidden becomes true when either the target's hex or the
                    // firing unit's hex is visible to visibilityAlliance. That value is returned,
                    // and its negation goes to the animation.
                    if (targetFirstHex.State(gameState).IsVisible(visibilityAlliance))
                        hidden = true;
                    else if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
                        hidden = true;
                    else hidden = false;
                }
                // Each row of resultsList starts with a unit id, and SetDelay reads a hex id (or
                // -1) at index 3 of each row.
                List<List<int>> resultsList = Combat.ResolveCombat(unit, target, targetFirstHex, false, 1, gameState);
                    unit.SetState(gameState).ap = unit.State(gameState).ap - 1;
                    unit.SetState(gameState).steps = 0;

                    Map.GetAnimationControl().SetAnimationSequence(
                        AnimationControl.Types.attack,
                        !hidden,
                        resultsList);


                    GeneralUI.gameUI.OnUnitAttack(resultsList, false, false, 1);
                    SetDelay(resultsList);

                GameTriggers.CheckTriggers(gameState, Trigger.events.combat, resultsList);
            }
            else
            {
                // Simulated states repeat the combat and the AP and step changes, but produce no
                // animation, UI update or trigger check.
                Combat.ResolveCombat(unit, target, targetFirstHex, false, 1, gameState);
                unit.SetState(gameState).ap = unit.State(gameState).ap - 1;
                unit.SetState(gameState).steps = 0;
            }

            return hidden;
        }

        public Unit GetTargetUnit(GameState gameState)
        {
            return target;
        }

        private void SetDelay(List<List<int>> results)
        {
            // With counters enabled the delay is a flat one second; otherwise it is built up in
            // seconds from the results.
            if (Settings.enableCounters)
            {
                delay = 1;
            }
            else
            {
                float maxAnimation = 0;
                // Base time is 0.5 per result row beyond the first two, plus 1.0. For example, 4
                // rows give 2.0, and 2 or fewer rows give 0.
                if (results.Count > 2) maxAnimation = (results.Count - 2) * 0.5f + 1.0f; // 0.5f for burning, 0.5f for hitpoints decreasing, 0.5f for the attack marker; 1.0f aimation length;


                float retaliationHitTime = 0;
                float retaliationMissTime = 0;

                //attacker
                Unit attacker = null;
                // Row 1, when present, is treated as the attacker whose combat-effect hit time is
                // added; with fewer rows, null is passed to GetCombatEffect.
                if (results.Count > 1) attacker = App.game.scenario.GetUnitById(results[1][0], App.game.actualGameState);

                retaliationHitTime += App.map.effectManager.GetCombatEffect(unit, attacker, Combat.type.torpedo).hit;
                //defender
                //defender never retalites after a torpedo attacl

                if (retaliationHitTime > retaliationMissTime) maxAnimation += retaliationHitTime + 1;
                else maxAnimation += retaliationMissTime + 1;


                float maxRotation = 0;
                for (int i = 0; i < results.Count; ++i)
                {
                    // This local unit shadows the field only inside the loop; the IsDead check
                    // after the loop uses the field again.
                    Unit unit = App.game.scenario.GetUnitById(results[i][0], App.game.actualGameState);
                    if (unit != null)
                        if (results[i][3] != -1)
                        {
                            Hex oldHex = Map.GetHexById(results[i][3]);
                            // Angle between the model's current heading and the direction to the
                            // row's hex, folded into 0..180. Example: heading 350 and direction 10
                            // give |350-10+180|%360 = 160, then |160-180| = 20 degrees.
                            float requiredRotation = Mathf.Abs(Mathf.Abs(unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y - Quaternion.LookRotation(oldHex.position - unit.visuals.transform.position).eulerAngles.y + 180) % 360 - 180);
                            requiredRotation /= (AnimationControl.GetAnimRotationSpeed() * unit.visuals.models.rotateBonus);

                            if (requiredRotation > maxRotation) maxRotation = requiredRotation;
                        }
                }
                maxAnimation += maxRotation;

                // Any rotation at all adds a further half second.
                if (maxRotation > 0) maxAnimation += 0.5f;

                if ((attacker != null && attacker.IsDead()) || unit.IsDead()) maxAnimation += 2f;

                // The cast truncates, so 3.9 seconds becomes a delay of 3.
                delay = (int)maxAnimation;
            }
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as TorpedoLaunchAction;
            if (action == null) return false;

            return base.EquivalentTo(action) && Equals(unit, action.unit) && Equals(target, action.target);
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Combines base hash, unit and target with the multiply-by-397-and-xor pattern; a null
            // reference contributes 0.
            hashCode = (hashCode*397) ^ (unit != null ? unit.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (target != null ? target.GetHashCode() : 0);
            return hashCode;
        }
    }
}
