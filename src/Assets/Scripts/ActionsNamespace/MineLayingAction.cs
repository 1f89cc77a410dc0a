/*
 * Lays mines on the hex a unit is standing in and moves the unit to the target hex. Perform aborts
 * if the origin hex holds a foreign unit other than existing mines. Otherwise it moves the unit,
 * spends its steps, action points and the faction's mine-laying resources, starts a cooldown and
 * captures territory. Existing mines in the origin are removed and replaced by a new no-man's-land
 * mines unit with the layer's strength. The new mines are revealed to the layer's alliance and to
 * each alliance that could see the old ones.
 */
using System.Collections.Generic;

namespace ActionsNamespace {
    public class MineLayingAction : Action, IActionAffectsLastAction {
        private readonly int hexId;

        private readonly int unitId;

        private MineLayingAction() : base(ActionIds.action_minelaying) {
            delay = 2.0f;
        }

        /// <summary>
        /// The ids are resolved in Perform against whichever state it receives.
        /// </summary>
        public MineLayingAction(int unitId, int hexId) : this() {
            this.unitId = unitId;
            this.hexId = hexId;
        }

        public MineLayingAction(Unit unit, Hex hex) : this(unit.id, hex.id) {
        }

        /// <summary>
        /// The list holds a fixed leading code, then the unit id and hex id, in constructor order.
        /// </summary>
        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(12);
            list.Add(unitId);
            list.Add(hexId);
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            var visible = false;

            var unit = App.game.scenario.GetUnitById(unitId, gameState);
            var targetHex = Map.GetHexById(hexId);
            // originalHex is where the mines end up; targetHex is where the laying unit goes.
            var originalHex = unit.State(gameState).hex;
            int field = unit.State(gameState).unitType.field;

            // Only a mines unit may already be in the hex besides the laying unit.
            if (originalHex.State(gameState).units[0] != null && originalHex.State(gameState).units[0].id != unit.id &&
                !originalHex.State(gameState).units[0].State(gameState).unitType.mines) {
                // A blocking occupant is revealed to the layer's alliance, and the layer loses its
                // steps and action points in place.
                GameLOS.RevealHex(originalHex, unit.faction.alliance, gameState);
                GameLOS.RevealUnit(originalHex.State(gameState).units[0], unit.faction.alliance, gameState);
                unit.SetState(gameState).steps = 0;
                unit.SetState(gameState).ap = 0;
                if (!gameState.IsSimulated()) {
                    GeneralUI.gameUI.OnActionFailed(unit, originalHex);
                }

                return visible;
            }
            unit.SetState(gameState).minesCooldown = 3;

            // Entrenchment on the origin hex is cleared only for category id 0.
            if (unit.State(gameState).unitType.category.id == 0) {
                unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            }
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = targetHex;
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;

            // Consume resources
            unit.faction.ConsumeResources(AbilityMineLaying.GetMineLayingCost(), gameState);

            // The layer leaves the slot of its own type field; when that field is not 0, slot 0 of
            // the origin is left as it was and is handled below.
            unit.State(gameState).prevHex.SetState(gameState).units[field] = null;
            unit.State(gameState).hex.SetState(gameState).units[field] = unit;

            GameLOS.FoWChange(targetHex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType, unit.State(gameState).unitType, unit.alliance, gameState);

            if (unit.CanCaptureHexes(gameState)) {
                List<Hex> movement = new List<Hex>();
                movement.Add(unit.State(gameState).prevHex);
                movement.Add(unit.State(gameState).hex);
                GameTerritory.CaptureHexes(unit.faction, movement, gameState);
            }

            unit.SetLastActionPhase(gameState);

            // reveal the mines when any unit other than the laying unit is in the hex
            bool[] isUnitVisibleForAlliance = new bool[App.game.scenario.alliances.Count];
            // Given the check above, after the move slot 0 of the origin can only hold an existing
            // mines unit. Whether each other alliance could see it is recorded before it exits, so
            // the replacement inherits that visibility.
            if (originalHex.State(gameState).units[0] != null) {
                for (int i = 0; i < isUnitVisibleForAlliance.Length; i++) {
                    if (i != unit.faction.alliance.id) {
                        isUnitVisibleForAlliance[i] = GameLOS.IsUnitVisible(originalHex.State(gameState).units[0], App.game.scenario.alliances[i], gameState);
                    }
                }
                originalHex.State(gameState).units[0].Exit(gameState);
            }

            // The laying alliance always sees its own mines, whether or not old mines were there.
            isUnitVisibleForAlliance[unit.faction.alliance.id] = true;

            // Create mines unit
            Unit mines = null;
            // Naval mines go on unfrozen water and land mines elsewhere; both belong to the
            // no-man's-land faction, not to the layer.
            if (originalHex.GetTerrainType().IsUnfrozenWater(gameState)) {
                mines = App.game.CreateUnit(App.game.scenario.GetFactionByType(App.noMansLand), App.GetUnitTypeByName("navalmines"), originalHex, 0, 0,
                    -1, gameState, false);
            } else {
                mines = App.game.CreateUnit(App.game.scenario.GetFactionByType(App.noMansLand), App.GetUnitTypeByName("mines"), originalHex, 0, 0, -1,
                    gameState, false);
            }

            // A layer of strength 8 leaves mines of strength 8.
            mines.SetState(gameState).strength = unit.State(gameState).strength;

            for (int i = 0; i < isUnitVisibleForAlliance.Length; i++) {
                if (isUnitVisibleForAlliance[i]) {
                    GameLOS.RevealUnit(mines, App.game.scenario.alliances[i], gameState);
                }
            }

            if (checkVisibility) {
                // Visibility depends on whether the layer can be seen on either hex, checked after
                // the move.
                if (GameLOS.CanUnitBeSeenOnHex(unit, unit.State(gameState).prevHex, visibilityAlliance, gameState)) {
                    visible = true;
                } else if (GameLOS.CanUnitBeSeenOnHex(unit, unit.State(gameState).hex, visibilityAlliance, gameState)) {
                    visible = true;
                }
            }

            if (!gameState.IsSimulated()) {
                if (visible) {
                    // The effect variant follows the target hex's terrain, while the effect is
                    // placed at the origin hex.
                    if (targetHex.GetTerrainType().IsUnfrozenWater(gameState)) {
                        App.map.effectManager.PlayEffect("NavalMineLaying", originalHex.position, new List<int>());
                    } else {
                        App.map.effectManager.PlayEffect("MineLaying", originalHex.position, new List<int>());
                    }

                }
                // A live state always queues the move animation; visibility only decides the
                // hidden flag, passed as !visible.
                var list = new List<List<int>>();
                list.Add(new List<int>());
                list[0].Add(unit.id);
                list[0].Add(unit.State(gameState).prevHex.id);
                list[0].Add(unit.State(gameState).hex.id);
                Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !visible, list);

                GeneralUI.gameUI.OnLayMine(unit, originalHex);
            }
            // Triggers are checked here without a specific event, unlike the move event used by
            // the other move actions.
            GameTriggers.CheckTriggers(gameState);
            return visible;
        }

        public override bool EquivalentTo(Action otherAction) {
            // Matches on type, base equality and both ids.
            if (!(otherAction is MineLayingAction otherMineLayingAction)) {
                return false;
            }

            return base.EquivalentTo(otherAction) && unitId == otherMineLayingAction.unitId && hexId == otherMineLayingAction.hexId;
        }

        public override int GetHashCode() {
            // Uses the same 397 multiply-and-xor combination as the clearing action, over the
            // fields EquivalentTo compares.
            var result = base.GetHashCode();
            result = (result * 397) ^ unitId;
            result = (result * 397) ^ hexId;
            return result;
        }
    }
}
