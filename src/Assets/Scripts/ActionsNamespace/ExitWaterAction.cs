/*
 * Switches a unit out of its amphibious type into the type listed under its amphibious switch, and
 * moves it onto the target hex. Any occupant of the target's slot 0 aborts the move. Otherwise the
 * unit switches type and moves, and its movement points are halved. It may then capture the target
 * hex. Simulated states also check the move for cut supply paths. Fog, reactions and move triggers
 * are updated, and a live state gets the UI notice, the animation and the effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace {
    public class ExitWaterAction : AbstractSingleUnitMove {
        public ExitWaterAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_exitwater) {
            delay = 2.0f;
        }

        public ExitWaterAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId)) {
        }

        /// <summary>
        /// The list holds a fixed leading code, then the unit id and hex id, in the order the int
        /// constructor expects.
        /// </summary>
        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(15);
            list.Add(unit.id);
            list.Add(hex.id);
            return list;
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
            // Any unit in the target's slot 0 blocks the move: it is revealed, and the mover loses
            // its steps and action points and stays put.
            if (hex.State(gameState).units[0] != null) {
                GameLOS.RevealHex(hex, unit.faction.alliance, gameState);
                GameLOS.RevealUnit(hex.State(gameState).units[0], unit.faction.alliance, gameState);
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
                if (!gameState.IsSimulated()) {
                    GeneralUI.gameUI.OnActionFailed(unit, hex);
                }

                return visible;
            }
            // Transform the unit, it will no longer be amphibious
            UnitType fromType = unit.State(gameState).unitType;
            // The current type must have an amphibious entry in switchTypes; that entry's unitType
            // is the type to become.
            UnitType toType = fromType.switchTypes[AbilitySwitch.types.amphibious].unitType;

            unit.SwitchTo(toType, gameState);

            //if unit had been in amphibious position already, update the original type to the new type
            if (AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).originalType, AbilitySwitch.types.amphibious)) {
                unit.SetState(gameState).originalType = toType;
            }

            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = hex;

            // The supply check runs only on simulated states, after the unit's hex already points
            // at the target but before the slot arrays change.
            if (gameState.IsSimulated()) {
                CheckForCutSupplyPaths((SimulatedGameState) gameState, hex);
            }

            unit.State(gameState).prevHex.SetState(gameState).units[0] = null;
            hex.SetState(gameState).units[0] = unit;

            // Integer halving rounds down, so 5 movement points become 2.
            unit.SetState(gameState).mp = unit.State(gameState).mp / 2;

            // Only the target hex is captured, and only if the unit can capture hexes after the
            // type switch.
            if (unit.CanCaptureHexes(gameState)) {
                GameTerritory.CaptureHexes(unit.faction, new List<Hex> {hex}, gameState);
            }

            GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, toType, fromType, unit.alliance, gameState);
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

                //animate exit water
                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !visible, pathForAnim);

                // The effect plays for any visible move, with no check on the old type's category.
                if (visible) {
                    App.map.effectManager.PlayEffect("ExitWater", hex.position, new List<int>());
                }
            }
            return visible;
        }
    }
}
