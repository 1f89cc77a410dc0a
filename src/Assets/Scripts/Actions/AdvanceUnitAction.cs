/*
 * Moves a unit into an adjacent target hex as an advance and updates the game state for it. The
 * update covers the origin hex's entrenchment, efficiency loss, the hexes' unit slots, fog of war
 * and visibility, territory capture, reactions and triggers. Simulated states also check for cut
 * supply paths, while live states run the achievement check and queue an animation. The return
 * value says whether the origin or the destination is visible to visibilityAlliance.
 */
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

namespace ActionsNamespace
{
    public class AdvanceUnitAction : AbstractSingleUnitMove
    {
        public AdvanceUnitAction(Unit unit, Hex hex) :
            base(unit, hex,ActionIds.action_advance)
        {
            delay = 2f;
        }

        /// <summary>
        /// Resolves ids through the actual game state and the map, matching the [id, unit id, hex
        /// id] layout written by ToIntList.
        /// </summary>
        public AdvanceUnitAction(int unitId, int hexId) : this(
            App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
            Map.GetHexById(hexId))
        {

        }

        public override List<int> ToIntList()
        {
            var list = new List<int>(3);
            list.Add((int)ActionIds.action_advance);
            list.Add(unit.id);
            list.Add(hex.id);
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility = true, Alliance visibilityAlliance = null)
        {
            bool isVisible = false;
           
            // The slot index is captured once and used to move the unit between the two hexes'
            // unit arrays further down.
            int unitType = unit.State(gameState).unitType.field;

            Alliance alliance = unit.alliance;

            // Units whose field is 0 reset the entrenchment of the hex they are leaving.
            if (unit.State(gameState).unitType.field == 0)
            {
                unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            }

            // The origin must be stored before the hex is overwritten, because every later step
            // reads prevHex as the origin.
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = hex;
            // Only units that aren't air, guerrilla or rail lose efficiency. The loss for the
            // prev-to-new step is subtracted, so efficiency 80 with a loss of 5 becomes 75.
            if (!unit.State(gameState).unitType.category.IsCategory(App.categories.air) && !unit.State(gameState).unitType.guerrilla && !unit.State(gameState).unitType.chassis.rail)
            {
                int i = Pathfinding.GetStepEfficiencyLoss(
                    unit,
                    unit.State(gameState).prevHex,
                    hex, gameState, null);

                unit.SetEfficiency(unit.State(gameState).efficiency - i, gameState);
            }
            if (gameState.IsSimulated())
            {
                CheckForCutSupplyPaths((SimulatedGameState)gameState, hex);
            }
            else
            {
                 AchievementsSystem.CheckAdvanceFlagCapture(unit, hex);
            }

            // The old slot is cleared before the new one is filled, using the same type index, so
            // the unit occupies exactly one hex.
            unit.State(gameState).prevHex.SetState(gameState).units[unitType] = null;
            unit.State(gameState).hex.SetState(gameState).units[unitType] = unit;
            
            // The unit type is passed as both old and new type, since an advance doesn't change
            // type.
            GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType, unit.State(gameState).unitType,
                alliance, gameState);
            
            GameLOS.UpdateUnitVisibility(unit, gameState);
            GameRadarLOS.UpdateUnitVisibility(unit, gameState);

            // Zeroing steps and ap leaves the unit with no movement or action points after the
            // advance.
            unit.SetState(gameState).steps = 0;
            unit.SetState(gameState).ap = 0;
            // Both the origin and the destination are passed for capture.
            if (unit.CanCaptureHexes(gameState))
            {
                List<Hex> hexes = new List<Hex>();
                hexes.Add(unit.State(gameState).prevHex);
                hexes.Add(unit.State(gameState).hex);
                GameTerritory.CaptureHexes(unit.faction, hexes, gameState);
            }
            GameReactions.ClearReaction(gameState);
            // With checkVisibility false, isVisible stays false, so the method returns false and
            // the live animation is queued as hidden.
            if (checkVisibility)
            {
                if (unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance))
                {
                    isVisible = true;
                }
                if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
                {
                    isVisible = true;
                }
            }
            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitAdvance(unit, hex);
                List<List<int>> animSequence = new List<List<int>> {new List<int> {unit.id, unit.State(gameState).prevHex.id, unit.State(gameState).hex.id}};
                // Fixed-base units use the warp animation and others use move. In both cases the
                // second argument hides the animation when neither hex was visible.
                if (unit.State(gameState).unitType.fixedBase)
                    Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !isVisible, unit, animSequence);
                else
                    Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !isVisible, unit, animSequence);
            }
            
            // Move triggers are checked on every state, simulated or live.
            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            return isVisible;
        }
    }
}
