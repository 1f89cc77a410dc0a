/*
 * Attacks a mines unit in a target hex with a clearing unit, and moves the clearer into that hex
 * if the mines are destroyed. The action stores only unit and hex ids and resolves them against
 * the given state when Perform runs. Perform applies damage, experience, the optional move and
 * territory capture, and clears reactions. For a live state it also fires combat triggers and
 * plays effects and a move animation. EquivalentTo and GetHashCode compare and hash the action by
 * its ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace {
    public class MineClearingAction : Action, IActionAffectsLastAction {
        /// <summary>
        /// Ids are kept rather than objects, so the same action can run against any game state it
        /// is given.
        /// </summary>
        private readonly int hexId;
        private readonly int unitId;

        private MineClearingAction() : base(ActionIds.action_mineclearing) {
            delay = 2.0f;
        }

        public MineClearingAction(int unitId, int hexId) : this() {
            this.unitId = unitId;
            this.hexId = hexId;
        }

        public MineClearingAction(Unit unit, Hex hex) : this(unit.id, hex.id) {
        }

        /// <summary>
        /// The list holds a fixed leading code, then the unit id and hex id, in constructor order.
        /// </summary>
        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(20);
            list.Add(unitId);
            list.Add(hexId);
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            bool visible = false;

            var unit = App.game.scenario.GetUnitById(unitId, gameState);
            var hex = Map.GetHexById(hexId);
            // The unit's type field decides which slot it leaves and enters if the hex is cleared;
            // the mine is always read from slot 0.
            int field = unit.State(gameState).unitType.field;
            Unit mine = hex.State(gameState).units[0];

            // Steps are kept when the faction has a metal detector; action points are spent either
            // way.
            if (!GameSpecialisations.hasMetalDetector[unit.faction.index]) {
                unit.SetState(gameState).steps = 0;
            }

            unit.SetState(gameState).ap = 0;
            unit.SetLastActionPhase(gameState);

            // Damage is 1.5 times the clearer's strength, truncated and capped at the mine's
            // strength. Strength 7 gives 10, so a mine of strength 6 takes 6 and one of 12 takes
            // 10.
            var damage = Mathf.Min((int) (unit.State(gameState).strength * 1.5f), mine.State(gameState).strength);
            mine.Damage(damage, gameState);

            GameExperience.MineClearingExperience(unit, damage, gameState);

            // Strength at or below zero means the hex is clear, so the clearer advances into it.
            if (mine.State(gameState).strength <= 0) {
                // Entrenchment on the hex left behind is cleared only for category id 0.
                if (unit.State(gameState).unitType.category.id == 0) {
                    unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
                }

                unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
                unit.SetState(gameState).hex = hex;

                unit.State(gameState).prevHex.SetState(gameState).units[field] = null;
                unit.State(gameState).hex.SetState(gameState).units[field] = unit;

                GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType, unit.State(gameState).unitType, unit.alliance, gameState);

                if (unit.CanCaptureHexes(gameState)) {
                    // Both the hex left and the hex entered are passed for capture.
                    List<Hex> movement = new List<Hex>();
                    movement.Add(unit.State(gameState).prevHex);
                    movement.Add(unit.State(gameState).hex);
                    GameTerritory.CaptureHexes(unit.faction, movement, gameState);
                }
            }

            GameReactions.ClearReaction(gameState);

            if (!gameState.IsSimulated()) {
                // Combat triggers get one fixed-layout record holding the clearer id, the mine id
                // and the hex id among fixed values; it is built only for a live state.
                var list = new List<List<int>>();
                list.Add(new List<int>());
                list[0].Add(unit.id);
                list[0].Add(0);
                list[0].Add(mine.id);
                list[0].Add(hex.id);
                list[0].Add(50);
                list[0].Add(0);
                list[0].Add(-1);
                list[0].Add(0);
                list[0].Add(1);
                GameTriggers.CheckTriggers(gameState, Trigger.events.combat, list);
            }

            if (checkVisibility) {
                // Visibility is tested after the possible move, so the previous and the current
                // hex are both checked; if the mines survive, prevHex is whatever the unit last
                // recorded.
                if (unit.State(gameState).prevHex != null && unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                }

                if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                }
            }

            if (!gameState.IsSimulated()) {
                if (visible) {
                    // The naval or land effect is chosen by the target hex's terrain.
                    if (hex.GetTerrainType().IsUnfrozenWater(gameState)) {
                        App.map.effectManager.PlayEffect("MineClearingNaval", hex.position, new List<int>());
                    } else {
                        App.map.effectManager.PlayEffect("MineClearing", hex.position, new List<int>());
                    }
                }

                // The move animation runs only if the mines were destroyed.
                if (mine.State(gameState).strength <= 0) {
                    var moveAnimation = new List<List<int>>();
                    moveAnimation.Add(new List<int>());
                    moveAnimation[0].Add(unit.id);
                    moveAnimation[0].Add(unit.State(gameState).prevHex.id);
                    moveAnimation[0].Add(unit.State(gameState).hex.id);

                    Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !visible, moveAnimation);
                }

                GeneralUI.gameUI.OnMinesCleared(unit, mine);
            }
            return visible;
        }

        /// <summary>
        /// Two actions match when the base comparison holds and both the unit id and the hex id are
        /// equal.
        /// </summary>
        public override bool EquivalentTo(Action otherAction) {
            if (!(otherAction is MineClearingAction otherMineClearingAction)) {
                return false;
            }

            return base.EquivalentTo(otherAction) && unitId == otherMineClearingAction.unitId && hexId == otherMineClearingAction.hexId;
        }

        /// <summary>
        /// Combines the base hash with both ids by multiplying by 397 and xoring, consistent with
        /// the fields EquivalentTo compares.
        /// </summary>
        public override int GetHashCode() {
            var result = base.GetHashCode();
            result = (result * 397) ^ unitId;
            result = (result * 397) ^ hexId;
            return result;
        }
    }
}
