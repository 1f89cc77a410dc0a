/*
 * Replays a carried unit landing on a hex, built on AbstractSingleUnitMove, which holds the unit
 * and hex. Perform fails if the target hex's slot 0 is occupied. Otherwise it moves the unit and
 * switches it back to its original type. It then cuts the unit's efficiency by a terrain-based
 * disembark penalty before updating vision, territory and triggers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class DisembarkUnitAction : AbstractSingleUnitMove, IActionAffectsLastAction
	{
		public DisembarkUnitAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_disembark)
		{
			delay = 2f;
		}

		/// <summary>
		/// The id constructor resolves the unit and hex against the actual game state, not against
		/// the state later passed to Perform.
		/// </summary>
		public DisembarkUnitAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(3);
			list.Add((int)id);
			list.Add(unit.id);
			list.Add(hex.id);
			return list;
		}

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var drawParticleEffect = false;

			//Update visuals
			if (checkVisibility)
			{
				if (hex.State(gameState).IsVisible(visibilityAlliance))
				{
					drawParticleEffect = true;
				}
				else if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
				{
					drawParticleEffect = true;
				}
			}

			//Disembark failed
			if (hex.State(gameState).units[0] != null)
			{
				GameLOS.RevealHex(hex, unit.faction.alliance, gameState);
				GameLOS.RevealUnit(hex.State(gameState).units[0], unit.faction.alliance, gameState);
				unit.SetState(gameState).steps = 0;
				unit.SetState(gameState).ap = 0;

				//Update visuals
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnActionFailed(unit, hex);
				}

				return drawParticleEffect;
			}

			// Saved before SwitchTo because the old slot is cleared using the previous type's
			// field, while the new slot uses the switched type's field.
			var prevUnitType = unit.State(gameState).unitType;

			//Update disembarked
			unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
			unit.SetState(gameState).hex = hex;
			unit.SwitchTo(unit.State(gameState).originalType, gameState);

			//If is simulation then check for cases where a unit is no longer in ZOC and so partisans must spawn
			if (gameState.IsSimulated())
			{
				// Only simulated states run this check for supply paths cut by the unit leaving.
				CheckForCutSupplyPaths((SimulatedGameState) gameState, hex);
			}

			//Update
			unit.State(gameState).prevHex.SetState(gameState).units[prevUnitType.field] = null;
			hex.SetState(gameState).units[unit.State(gameState).unitType.field] = unit;
			unit.SetState(gameState).steps = 0;

			// The penalty is a percentage: 100 minus the terrain's disembark stat, so disembark 60
			// gives 40.
			var damage = 100 - hex.GetTerrainTypeStats(gameState).disembark;

			//Don't use up moves if doing a landing craft beachiness
			if (prevUnitType.landingCraft == false)
			{
				unit.SetState(gameState).ap = 0;
			}

			//A boat landing craft
			if (unit.State(gameState).prevHex.GetTerrainType().id == 13)
			{
				damage = 100 - unit.State(gameState).prevHex.GetTerrainTypeStats(gameState).disembark;
			}
			//Infantry and vehicle landing on a beach
			else if (unit.State(gameState).unitType.marines)
			{
				damage /= 2;
			}


			// Efficiency falls by its own share of the penalty, so efficiency 80 with damage 40
			// loses 32 and ends at 48.
			unit.SetEfficiency(unit.State(gameState).efficiency - unit.State(gameState).efficiency * damage / 100,
				gameState);

			//Update visibility
			GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType, 
				prevUnitType, unit.alliance, gameState);
			GameLOS.UpdateUnitVisibility(unit, gameState);
			GameRadarLOS.UpdateUnitVisibility(unit, gameState);

			if (unit.CanCaptureHexes(gameState))
			{
				GameTerritory.CaptureHexes(unit.faction, new List<Hex> {hex}, gameState);
			}

			unit.SetLastActionPhase(gameState);

			GameReactions.ClearReaction(gameState);

			//Update visuals
			if (!gameState.IsSimulated())
			{
				var animSequence = new List<List<int>>();
				animSequence.Add(new List<int>());
				animSequence[0].Add(unit.id);
				animSequence[0].Add(unit.State(gameState).prevHex.id);
				animSequence[0].Add(hex.id);
				// The warp animation runs from prevHex to the target hex.
				Map.GetAnimationControl()
					.SetAnimationSequence(AnimationControl.Types.warp, !drawParticleEffect, animSequence);

				GeneralUI.gameUI.OnUnitDisembark(unit, unit.State(gameState).prevHex, hex);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			return drawParticleEffect;
		}
	}
}
