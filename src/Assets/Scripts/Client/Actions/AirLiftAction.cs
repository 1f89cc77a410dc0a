/*
 * Switches a unit into its airlift type in place, without moving it. Perform looks the unit up by
 * id in the given state, clears its hex's entrenchment, switches its type and charges the airlift
 * cost. It then refuels the unit for the new type and updates fog of war; outside the deploy phase
 * it also spends the unit's steps and ap. The result reflects whether the unit's hex was visible
 * before the switch.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
	public class AirLiftAction : Action, ISingleUnitAction
	{
		//----------------------------------------------------------------------------

		readonly int unitId;

		//----------------------------------------------------------------------------

		AirLiftAction() : base(ActionIds.action_airlift)
		{
			delay = 1f;
		}

		//----------------------------------------------------------------------------

		public AirLiftAction(int unitId) : this()
		{
			// Only the id is stored, so Perform and GetUnit both look the unit up in whichever
			// game state they are given.
			this.unitId = unitId;
		}

		//----------------------------------------------------------------------------

		public AirLiftAction(Unit unit) : this(unit.id) {}

		//----------------------------------------------------------------------------

		public Unit GetUnit(GameState gameState)
		{
			return App.game.scenario.GetUnitById(unitId, gameState);
		}

		public override List<int> ToIntList()
		{
			List<int> list = new List<int>(2);

			list.Add(16);
			list.Add(unitId);

			return list;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			Unit     unit                = App.game.scenario.GetUnitById(unitId, gameState);
			// The target type is the airlift entry in the switchTypes of the unit's current type.
			UnitType switchedUnitType    = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.airlift].unitType;
			bool     visible             = false;

			// Visibility is sampled before the switch and the fog update, so it reflects what the
			// alliance saw beforehand.
			if (checkVisibility)
			{
				if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
			}

			unit.State(gameState).hex.SetState(gameState).entrenchment = 0;

			unit.SwitchTo(switchedUnitType, gameState);

			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit.SetState(gameState).steps = 0;
				unit.SetState(gameState).ap    = 0;
			}

			// The cost is charged in every phase; AirDropAction credits it back when the drop
			// happens during deployment.
			unit.faction.ConsumeResources(AbilityParatrooper.GetAirLiftCost(), gameState);
			unit.SetState(gameState).fuel = switchedUnitType.stats.fuel;
			// The same hex is passed as both ends, so only the type change affects fog.
			GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex,
			                  unit, switchedUnitType, unit.State(gameState).originalType, unit.alliance, gameState);

			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnUnitSwitchType(unit, switchedUnitType);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			return visible;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherAirLiftAction = otherAction as AirLiftAction;
			if (otherAirLiftAction == null)
			{
				return false;
			}
			return base.EquivalentTo(otherAirLiftAction) && unitId == otherAirLiftAction.unitId;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The base hash is multiplied by 397 and XOR-ed with the id; unchecked lets
				// overflow wrap.
				return (base.GetHashCode() * 397) ^ unitId;
			}
		}
	}
}
