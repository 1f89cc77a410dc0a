/*
 * Replays a unit building something. It resolves the acting unit, the target hex and the type to
 * build from stored ids, finds the matching construction scheme on the unit's current type, and
 * pays that scheme's resources. Then it either converts the unit itself or spends part of the
 * unit's strength, moves it onto the target hex and leaves a new unit behind. A scheme with turns
 * above zero produces a construction-site unit that carries the final type in originalType.
 * Game-state changes go to the given GameState, while UI, particle and animation calls run only
 * when that state is not simulated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class ConstructUnitAction : Action, IActionAffectsLastAction
	{
		/// <summary>
		/// Only ids are stored, so Perform resolves the unit, hex and type against whichever
		/// GameState it is given.
		/// </summary>
		private readonly int constructTypeId;
		private readonly int hexId;
		private readonly int unitId;

		/// <summary>
		/// The private constructor fixes the action id and a 2 second delay, and both public
		/// constructors chain through it.
		/// </summary>
		private ConstructUnitAction() : base(ActionIds.action_constructUnit)
		{
			delay = 2f;
		}

		public ConstructUnitAction(int unitId, int hexId, int constructTypeId) : this()
		{
			this.unitId = unitId;
			this.hexId = hexId;
			this.constructTypeId = constructTypeId;
		}

		public ConstructUnitAction(Unit unit, Hex hex, UnitType constructType) : this(unit.id, hex.id,
			constructType.id)
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(3);
			// Serialised order is action id, unitId, hexId, constructTypeId, which matches the
			// parameter order of the id constructor.
			list.Add((int) id);
			list.Add(unitId);
			list.Add(hexId);
			list.Add(constructTypeId);
			return list;
		}

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var drawParticleEffect = false;
			var unit = App.game.scenario.GetUnitById(unitId, gameState);
			var unitHex = unit.State(gameState).hex;
			var hex = Map.GetHexById(hexId);
			var constructType = App.GetUnitTypeById(constructTypeId);

			UnitConstructScheme scheme = null;
			// The first scheme whose constructType id equals the requested type wins, and any
			// later matches are ignored.
			foreach (var constructScheme in unit.State(gameState).unitType.constructionSchemes)
			{
				if (constructScheme.constructType.id == constructType.id)
				{
					scheme = constructScheme;
					break;
				}
			}

			//Reset entrenchment if infantry does this
			if (unit.State(gameState).unitType.category.id == 0)
			{
				unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
			}

			unit.faction.ConsumeResources(scheme.resources, gameState);
			Unit newConstruction = null;

			// A scheme that costs 100 strength consumes the whole unit: it becomes the
			// construction in place and does not move.
			if (scheme.strength == 100)
			{
				newConstruction = unit;
				if (scheme.turns > 0)
				{
					unit.SwitchTo(App.constructionSite, gameState);
				}
				else
				{
					unit.SwitchTo(constructType, gameState);
				}

				unit.SetState(gameState).originalType = constructType;
				unit.SetState(gameState).ap = 0;
				unit.SetState(gameState).mp = 0;
				// steps is set to minus the scheme's turns, so turns 3 gives steps -3. With turns
				// 0, steps is 0 and the unit was switched straight to the final type.
				unit.SetState(gameState).steps = -scheme.turns;
			}
			else
			{
				// Otherwise the unit moves to the target hex. prevHex is recorded before hex is
				// overwritten, because prevHex is how the old field slot gets cleared.
				unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
				unit.SetState(gameState).hex = hex;
				unit.State(gameState).prevHex.SetState(gameState).units[unit.State(gameState).unitType.field] =
					null;
				unit.State(gameState).hex.SetState(gameState).units[unit.State(gameState).unitType.field] =
					unit;
				unit.SetState(gameState).mp = 0;
				unit.SetState(gameState).steps = 0;
				unit.SetState(gameState).ap = 0;
				// Strength drops by the scheme cost, so a unit at 100 building with a 30-strength
				// scheme is left at 70.
				unit.SetState(gameState).strength = unit.State(gameState).strength - scheme.strength;


				GameLOS.FoWChange(hex, unitHex, unit, unit.State(gameState).unitType, unit.State(gameState).unitType,
					unit.alliance, gameState);

				if (unit.CanCaptureHexes(gameState))
				{
					var list = new List<Hex> {unitHex, hex};
					GameTerritory.CaptureHexes(unit.faction, list, gameState);
				}

				if (scheme.turns > 0)
				{
					// The new unit is created on unitHex, the hex the builder just left, not on
					// the target hex.
					newConstruction = App.game.CreateUnit(unit.faction, App.constructionSite, unitHex, 0, 0, -1, gameState, false);
					newConstruction.SetState(gameState).originalType = constructType;
					newConstruction.SetState(gameState).steps = -scheme.turns;
				}
				else
				{
					newConstruction = App.game.CreateUnit(unit.faction, constructType, unitHex, 0, 0, -1, gameState, false);
				}

				if (scheme.strength > 0)
				{
					// Experience carries over to the new unit only when the scheme cost some
					// strength.
					newConstruction.SetState(gameState).experience = unit.State(gameState).experience;
				}
			}

			unit.SetLastActionPhase(gameState);

			// The result is true when the builder is visible to visibilityAlliance and the target
			// hex is visible. Failing that, it is true when the new construction and the builder's
			// original hex are both visible.
			if (checkVisibility)
			{
				if (GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState))
				{
					if (hex.State(gameState).IsVisible(visibilityAlliance))
					{
						drawParticleEffect = true;
					}
				}
				else if (GameLOS.IsUnitVisible(newConstruction, visibilityAlliance, gameState) &&
				         unitHex.State(gameState).IsVisible(visibilityAlliance))
				{
					drawParticleEffect = true;
				}
			}

			GameReactions.ClearReaction(gameState);

			//Update visuals
			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnConstructUnit(unit, unitHex, newConstruction);

				if (drawParticleEffect)
				{
					App.map.effectManager.PlayEffect("ConstructionDust", unitHex.position, new List<int>());
				}

				var animSequence = new List<List<int>>();
				animSequence.Add(new List<int>());
				animSequence[0].Add(unit.id);
				animSequence[0].Add(unit.State(gameState).prevHex.id);
				// The move animation runs from the unit's prevHex to its current hex.
				animSequence[0].Add(unit.State(gameState).hex.id);
				Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !drawParticleEffect,
					animSequence);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.build);

			return drawParticleEffect;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherConstructUnitAction = otherAction as ConstructUnitAction;
			if (otherConstructUnitAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherConstructUnitAction) && unitId == otherConstructUnitAction.unitId &&
			       hexId == otherConstructUnitAction.hexId && constructTypeId == otherConstructUnitAction.constructTypeId;
		}

		public override int GetHashCode()
		{
			var hashCode = base.GetHashCode();
			// Each id is folded in by multiplying the running hash by 397 and XOR-ing, so the same
			// ids in a different order give a different hash.
			hashCode = (hashCode * 397) ^ unitId;
			hashCode = (hashCode * 397) ^ hexId;
			hashCode = (hashCode * 397) ^ constructTypeId;
			return hashCode;
		}
	}
}
