/*
 * Replays a carrier releasing its ohka. The carrier switches to the type listed for the ohka
 * switch ability and drops its first cargo entry if it has one. A fresh unit of the type named
 * "ohka" is then created on the target hex for the same faction.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
	public class DetachOhkaAction : Action
	{
		private readonly int hexId;
		private readonly int unitId;

		private DetachOhkaAction() : base(ActionIds.action_detachOhka)
		{
			delay = 2f;
		}

		public DetachOhkaAction(int unitId, int hexId) : this()
		{
			this.unitId = unitId;
			this.hexId = hexId;
		}

		public DetachOhkaAction(Unit unit, Hex hex) : this(unit.id, hex.id)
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
			var unit = App.game.scenario.GetUnitById(unitId, gameState);
			var hex = Map.GetHexById(hexId);

			// The target type comes from the switchTypes entry for the ohka ability on the
			// carrier's current type.
			unit.SwitchTo(unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.ohka].unitType,
				gameState);
			if (unit.State(gameState).cargo.Count > 0)
			{
				unit.State(gameState).cargo[0].Remove(gameState);
			}

			var ohkaUnit = App.game.CreateUnit(unit.faction, App.GetUnitTypeByName("ohka"), hex, 0, 0, -1, gameState,
				false);

			// If the carrier has no steps left, the new unit is also given zero steps.
			if (unit.State(gameState).steps == 0)
			{
				ohkaUnit.SetState(gameState).steps = 0;
			}

			//Visuals
			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnDetachOhka(unit, hex);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			if (checkVisibility)
			{
				//Visibility from old hex
				if (unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance))
				{
					return true;
				}

				if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
				{
					return true;
				}
			}

			return false;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherDetachOhkaAction = otherAction as DetachOhkaAction;
			if (otherDetachOhkaAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherDetachOhkaAction) && unitId == otherDetachOhkaAction.unitId &&
			       hexId == otherDetachOhkaAction.hexId;
		}

		public override int GetHashCode()
		{
			var hashCode = base.GetHashCode();
			hashCode = (hashCode * 397) ^ unitId;
			hashCode = (hashCode * 397) ^ hexId;
			return hashCode;
		}
	}
}
