/*
 * Switches a unit to the type listed under its ohka switch entry. It then creates a new ohka unit
 * for the same faction, adds it to the unit's cargo and points that unit's carriedBy back to the
 * carrier. Outside the deploy phase the unit's steps and ap are spent, and fog of war is refreshed
 * for the type change on the unit's own hex. The result is whether that hex was visible before the
 * switch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class AttachOhkaAction : Action
	{
		//----------------------------------------------------------------------------

		readonly int unitId;

		//----------------------------------------------------------------------------

		AttachOhkaAction() : base(ActionIds.action_attachOhka)
		{
			delay = 0;
		}

		//----------------------------------------------------------------------------

		public AttachOhkaAction(int unitId) : this()
		{
			this.unitId = unitId;
		}

		//----------------------------------------------------------------------------

		public AttachOhkaAction(Unit unit) : this(unit.id) {}

		public override List<int> ToIntList()
		{
			List<int> list = new List<int>(2);

			list.Add(25);
			list.Add(unitId);

			return list;
		}

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
			UnitType switchedUnitType = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.ohka].unitType;
			bool visible = false;

			if (checkVisibility)
			{
				if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
			}

			// The switch happens before the cargo is added, so the ohka is loaded onto the new
			// type.
			unit.SwitchTo(switchedUnitType, gameState);

			// Attach Ohka
			unit.State(gameState).cargo.Add(
				App.game.CreateUnit(unit.faction, App.GetUnitTypeByName("ohka"), null, 1, 0, -1, gameState, false));

			// This assumes the created unit sits at index 0, which holds when the cargo was empty
			// before the add.
			unit.State(gameState).cargo[0].SetState(gameState).carriedBy = unit;

			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit.SetState(gameState).steps = 0;
				unit.SetState(gameState).ap = 0;
			}

			GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, switchedUnitType,
			                  unit.State(gameState).originalType, unit.alliance, gameState);
			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnAttachOhka(unit);
			}

			// Triggers are checked here without an event argument.
			GameTriggers.CheckTriggers(gameState);

			return visible;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			AttachOhkaAction otherAttachOhkaAction = otherAction as AttachOhkaAction;
			if (otherAttachOhkaAction == null)
			{
				return false;
			}
			return base.EquivalentTo(otherAttachOhkaAction) && unitId == otherAttachOhkaAction.unitId;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (base.GetHashCode() * 397) ^ unitId;
			}
		}
	}
}
