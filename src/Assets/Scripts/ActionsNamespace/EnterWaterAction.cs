/*
 * Switches a unit into its amphibious type and moves it onto the target hex. Perform records
 * visibility for the given alliance from the hexes before the move, and aborts if another unit
 * holds the target's first slot. Otherwise it switches type, moves the unit through slot 0 of both
 * hexes and halves its movement points. It then refreshes sight, radar sight, reactions and move
 * triggers. Only a live game state gets the UI notice, the animation and the splash effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace {
    public class EnterWaterAction : AbstractSingleUnitMove {
        public EnterWaterAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_enterwater) {
            delay = 2.0f;
        }

        public EnterWaterAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId)) {
        }

        /// <summary>
        /// The list holds a fixed leading code, then the unit id and hex id, in the order the int
        /// constructor expects.
        /// </summary>
        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(14);
            list.Add(unit.id);
            list.Add(hex.id);
            return list;
        }

        public override bool canCaptureTerritory() {
            return false;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            var visible = false;
            if (checkVisibility) {
                if (hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                } else if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) {
                    visible = true;
                }
            }
            // The mover itself in the target slot is not a blocker; any other occupant is
            // revealed, and the mover loses its steps and action points without moving.
            if (hex.State(gameState).units[0] != null && hex.State(gameState).units[0].id != unit.id) {
                GameLOS.RevealHex(hex, unit.faction.alliance, gameState);
                GameLOS.RevealUnit(hex.State(gameState).units[0], unit.faction.alliance, gameState);
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
                if (!gameState.IsSimulated()) {
                    GeneralUI.gameUI.OnActionFailed(unit, hex);
                }

                return visible;
            }

            UnitType fromType = unit.State(gameState).unitType;
            UnitType toType = AbilityAmphibious.GetAmphibiousType(unit, gameState);

            unit.SwitchTo(toType, gameState);

            //if unit had switched into amphibious position, set original type to the amphibious unit
            if (AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).originalType, AbilitySwitch.types.amphibious)) {
                unit.SetState(gameState).originalType = toType;
            }
            // Entrenchment is cleared on the hex being left, since the unit's hex still points to
            // the origin at this point.
            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;

            unit.SetState(gameState).supply = 100;
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = hex;


            // Slot 0 is used on both hexes regardless of the unit's type field.
            unit.State(gameState).prevHex.SetState(gameState).units[0] = null;
            hex.SetState(gameState).units[0] = unit;


            // Integer halving rounds down: 7 movement points become 3.
            unit.SetState(gameState).mp = unit.State(gameState).mp / 2;
            GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, toType, fromType, unit.alliance, gameState);

            // Sight and radar sight are recomputed after the fog change so that the new position
            // and type take effect.
            GameLOS.UpdateUnitVisibility(unit, gameState);

            GameRadarLOS.UpdateUnitVisibility(unit, gameState);

            GameReactions.ClearReaction(gameState);
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            if (!gameState.IsSimulated()) {
                GeneralUI.gameUI.OnUnitAmphibious(unit, unit.State(gameState).prevHex, hex);
                var path = new List<Hex> {unit.State(gameState).prevHex, hex};
                var pathForAnim = new List<List<int>>();
                pathForAnim.Add(new List<int>());
                pathForAnim[0].Add(unit.id);

                for (var i = 0; i < path.Count; i++) {
                    pathForAnim[0].Add(path[i].id);
                }

                //play enter water animation
                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !visible, pathForAnim);

                // The splash effect plays only for a visible move whose starting type was in the
                // land category.
                if (visible && fromType.category.IsCategory(App.categories.land)) {
                    App.map.effectManager.PlayEffect("EnterWater", hex.position, new List<int>());
                }
            }
            return visible;
        }
    }
}
