/*
 * Replays a unit blowing up the bridge it stands on and then stepping onto a target hex. Perform
 * pays the explosives cost, damages the hex and three construction types, and moves the unit with
 * the same prevHex/hex bookkeeping as a normal move. It then updates fog of war and territory. In
 * a non-simulated state it also plays explosion and smoke effects and a move animation. Only the
 * unit and target hex ids are stored, and these are what equality and hashing compare.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
	public class DestroyBridgeAction : Action, IActionAffectsLastAction
	{
		/// <summary>
		/// Target hex id. The bridge hex is not stored; it is taken from the unit's position when
		/// Perform runs.
		/// </summary>
		private readonly int hexId;
		private readonly int unitId;

		private DestroyBridgeAction() : base(ActionIds.action_destroybridge)
		{
			delay = 2f;
		}

		public DestroyBridgeAction(int unitId, int hexId) : this()
		{
			this.unitId = unitId;
			this.hexId = hexId;
		}

		public DestroyBridgeAction(Unit unit, Hex hex) : this(unit.id, hex.id)
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(3);
			list.Add((int) id);
			list.Add(unitId);
			list.Add(hexId);
			return list;
		}

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var drawParticleEffect = false;
			var unit = App.game.scenario.GetUnitById(unitId, gameState);
			// Captured before the move, so bridgeHex keeps pointing at the damaged hex after the
			// unit's hex changes.
			var bridgeHex = unit.State(gameState).hex;
			var toHex = Map.GetHexById(hexId);

			unit.SetState(gameState).steps = 0;
			unit.SetState(gameState).ap = 0;
			unit.faction.ConsumeResources(AbilityExplosives.GetExplosivesCost(), gameState);

			//Destroy bridge and construction
			bridgeHex.Damage(50, gameState);
			// Construction types 0, 1 and 2 each take 100 damage, on top of the 50 damage dealt to
			// the hex itself.
			bridgeHex.DamageConstruction(GameConstructions.GetConstructionTypeById(0), 100, gameState);
			bridgeHex.DamageConstruction(GameConstructions.GetConstructionTypeById(1), 100, gameState);
			bridgeHex.DamageConstruction(GameConstructions.GetConstructionTypeById(2), 100, gameState);

			//Reset entrenchment if infantry does this
			if (unit.State(gameState).unitType.category.id == 0)
			{
				// This runs before the move, so the entrenchment reset hits the bridge hex the
				// unit is leaving.
				unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
			}

			//Update
			unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
			// The slot cleared next is found through prevHex, so SetPrevHex must run before hex is
			// overwritten.
			unit.SetState(gameState).hex = toHex;
			unit.State(gameState).prevHex.SetState(gameState).units[unit.State(gameState).unitType.field] = null;
			unit.State(gameState).hex.SetState(gameState).units[unit.State(gameState).unitType.field] = unit;
			unit.SetState(gameState).steps = 0;
			unit.SetState(gameState).ap = 0;

			//Update visibility
			GameLOS.FoWChange(toHex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType,
				unit.State(gameState).unitType, unit.alliance, gameState);

			if (unit.CanCaptureHexes(gameState))
			{
				// Both the bridge hex and the target hex are passed for capture.
				var list = new List<Hex> {unit.State(gameState).prevHex, unit.State(gameState).hex};
				GameTerritory.CaptureHexes(unit.faction, list, gameState);
			}

			unit.SetLastActionPhase(gameState);


			//Visuals
			if (checkVisibility)
			{
				// The effect is shown only when the unit and the bridge hex are both visible to
				// visibilityAlliance. That same flag is the return value.
				if (GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState))
				{
					if (bridgeHex.State(gameState).IsVisible(visibilityAlliance))
					{
						drawParticleEffect = true;
					}
				}
			}

			GameReactions.ClearReaction(gameState);

			//Update visuals
			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnBridgeDestroyed(unit, bridgeHex);

				if (drawParticleEffect)
				{
					App.map.effectManager.PlayEffect("BuildingExplosion", bridgeHex.position, new List<int>());

					// A road bridge and a pontoon bridge are checked as alternatives, and a rail
					// bridge is checked independently, so up to two smoke effects can play.
					var construction =
						GameConstructions.GetConstructionOnHex(bridgeHex, "roadbridge", gameState);
					if (construction != null)
					{
						if (construction.gameObject != null)
						{
							App.map.effectManager.PlayEffect("BlackSmoke", construction.gameObject.transform,
								new List<int>());
						}
					}
					else
					{
						construction = GameConstructions.GetConstructionOnHex(bridgeHex, "pontoonbridge",
							gameState);
						if (construction != null && construction.gameObject != null)
						{
							App.map.effectManager.PlayEffect("BlackSmoke", construction.gameObject.transform,
								new List<int>());
						}
					}

					construction =
						GameConstructions.GetConstructionOnHex(bridgeHex, "railbridge", gameState);
					if (construction != null && construction.gameObject != null)
					{
						App.map.effectManager.PlayEffect("BlackSmoke", construction.gameObject.transform,
							new List<int>());
					}
				}


				var animSequence = new List<List<int>>();
				animSequence.Add(new List<int>());
				animSequence[0].Add(unit.id);
				animSequence[0].Add(unit.State(gameState).prevHex.id);
				animSequence[0].Add(unit.State(gameState).hex.id);
				Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !drawParticleEffect,
					animSequence);
			}

			// Triggers are checked with the move event because the unit ends on a new hex.
			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			return drawParticleEffect;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherDestroyBridgeAction = otherAction as DestroyBridgeAction;
			if (otherDestroyBridgeAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherDestroyBridgeAction) && unitId == otherDestroyBridgeAction.unitId &&
			       hexId == otherDestroyBridgeAction.hexId;
		}

		public override int GetHashCode()
		{
			var hashCode = base.GetHashCode();
			// The same 397 multiply-and-XOR folding as the other actions, applied to unitId and
			// then hexId.
			hashCode = (hashCode * 397) ^ unitId;
			hashCode = (hashCode * 397) ^ hexId;
			return hashCode;
		}
	}
}
