/*
 * Moves a unit onto a destination hex and ends its movement for the turn. Perform first takes the
 * unit off its old hex and records that hex as the previous one. Ground units then pay a terrain
 * efficiency cost, and the unit is moved between the two hexes' slots for its field. After that it
 * refreshes fog of war and visibility, captures territory and, outside simulations, queues the
 * move or warp animation. The result is true only when checkVisibility is set and the given
 * alliance can see either end of the move.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class ASWAction : AbstractSingleUnitMove
	{
		//----------------------------------------------------------------------------

		public ASWAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_asw)
		{
			delay = 2f;
		}

		//----------------------------------------------------------------------------

		public ASWAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
		                                               Map.GetHexById(hexId)) {}

		//----------------------------------------------------------------------------

		public override List<int> ToIntList()
		{
			List<int> list = new List<int>(3);

			// The unit id and then the hex id follow the leading constant, the same order the (int
			// unitId, int hexId) constructor takes.
			list.Add(41);
			list.Add(unit.id);
			list.Add(hex.id);

			return list;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			bool    visible                 = false;
			// The field is read once up front, so the same slot index is cleared on the old hex
			// and filled on the new one.
			var     fieldType               = unit.State(gameState).unitType.field;
			var     originalAlliance        = unit.alliance;

			unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
			// The old hex must be recorded before hex is overwritten, because the efficiency loss,
			// slot swap, fog update and capture below all read prevHex.
			unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
			unit.SetState(gameState).hex = hex;

			// Air, guerrilla and rail units move for free; every other unit loses whatever
			// Pathfinding reports for the step from prevHex to hex.
			if (!unit.State(gameState).unitType.category.IsCategory(App.categories.air) &&
			    !unit.State(gameState).unitType.guerrilla && !unit.State(gameState).unitType.chassis.rail)
			{
				unit.SetEfficiency(
					unit.State(gameState).efficiency - Pathfinding.GetStepEfficiencyLoss(unit,
					                                                                     unit.State(gameState).prevHex, hex,
					                                                                     gameState), gameState
				);
			}

			if (gameState.IsSimulated())
			{
				CheckForCutSupplyPaths((SimulatedGameState) gameState, hex);
			}

			// The old slot is cleared before the new one is filled, so the unit still ends up
			// placed even when both refer to the same hex.
			unit.State(gameState).prevHex.SetState(gameState).units[fieldType] = null;
			unit.State(gameState).hex.SetState(gameState).units[fieldType]     = unit;

			GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType,
			                  unit.State(gameState).unitType, originalAlliance, gameState);
			GameLOS.UpdateUnitVisibility(unit, gameState);
			GameRadarLOS.UpdateUnitVisibility(unit, gameState);

			// Both counters are zeroed, so the unit has nothing left to spend after this action.
			unit.SetState(gameState).steps = 0;
			unit.SetState(gameState).ap    = 0;

			if (unit.CanCaptureHexes(gameState))
			{
				// Both the hex left and the hex entered are offered for capture.
				var hexes = new List<Hex>
				{
					unit.State(gameState).prevHex,
					unit.State(gameState).hex
				};
				GameTerritory.CaptureHexes(unit.faction, hexes, gameState);
			}

			GameReactions.ClearReaction(gameState);

			// Without checkVisibility the result stays false.
			if (checkVisibility)
			{
				if (unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}

				if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
			}

			if (!gameState.IsSimulated())
			{
				// A single path entry holds the unit id, the from-hex id and the to-hex id.
				var paths = new List<List<int>> { new List<int> { unit.id, unit.State(gameState).prevHex.id, unit.State(gameState).hex.id } };

				// Fixed-base units get the warp animation instead of a move; passing !visible
				// hides the animation when neither end was visible.
				if (unit.State(gameState).unitType.fixedBase)
				{
					Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.warp, !visible, unit, paths);
				}
				else
				{
					Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !visible, unit, paths);
				}

				GeneralUI.gameUI.OnUnitAdvance(unit, hex);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			return visible;
		}
	}
}
