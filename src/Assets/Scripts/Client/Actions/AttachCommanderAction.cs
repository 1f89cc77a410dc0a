/*
 * Attaches a commander to a unit. Both are stored as ids and resolved against whichever game state
 * Perform receives. The attach happens only when GameCommanders accepts the pair; outside
 * simulations it also appends a dated history entry and notifies the UI. Triggers are checked even
 * when the attach is rejected, and the result is whether the unit's hex is visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class AttachCommanderAction : Action
	{
		//----------------------------------------------------------------------------

		readonly int commanderId;
		readonly int unitId;

		//----------------------------------------------------------------------------

		AttachCommanderAction() : base(ActionIds.action_attach)
		{
			delay = 1;
		}

		//----------------------------------------------------------------------------

		public AttachCommanderAction(int unitId, int commanderId) : this()
		{
			this.unitId = unitId;
			this.commanderId = commanderId;
		}

		//----------------------------------------------------------------------------

		public AttachCommanderAction(Unit unit, Commander commander) : this(unit.id, commander.id) {}

		//----------------------------------------------------------------------------

		public override List<int> ToIntList()
		{
			List<int> list = new List<int>(3);

			// The commander id comes before the unit id here, the reverse of the int constructor's
			// (unitId, commanderId) parameter order, so code that rebuilds this action from the
			// list must swap them.
			list.Add(11);
			list.Add(commanderId);
			list.Add(unitId);

			return list;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
			Commander commander = App.game.scenario.GetCommanderById(commanderId, gameState);
			// A rejected pair is skipped without any state change or history entry.
			if (GameCommanders.IsUnitValidAttach(unit, commander, gameState))
			{
				GameCommanders.AttachCommander(unit, commander, gameState);
				if (!gameState.IsSimulated())
				{
					UnitHistory unitHistory = unit.history;

					// The entry holds a tag, the commander's localised name, the localised
					// scenario name and the scenario date as day/month/year. The day is floored,
					// so a day value of 3.7 prints as 3.
					var text = new List<string>
					{
						"attached",
						Localisation.GetLocalText("commander_" + commander.type.id),
						Localisation.GetLocalScenarioText("scenario_name"),
						Mathf.Floor(App.game.scenario.State(gameState).date.day) + "/" + App.game.scenario.State(gameState).date.month + "/" + App.game.scenario.State(gameState).date.year
					};

					unitHistory.AddHistory(text);

					GeneralUI.gameUI.OnCommanderAttach(commander);
				}
			}

			// This runs whether or not the attach went through.
			GameTriggers.CheckTriggers(gameState);

			if (checkVisibility)
			{
				return unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance);
			}

			return false;
		}

		/// <summary>
		/// Always reported as an AI priority, whatever the state.
		/// </summary>
		public override bool IsAIPriority(GameState gameState)
		{
			return true;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherAttachCommanderAction = otherAction as AttachCommanderAction;
			if (otherAttachCommanderAction == null)
			{
				return false;
			}
			return base.EquivalentTo(otherAttachCommanderAction) && unitId == otherAttachCommanderAction.unitId &&
			       commanderId == otherAttachCommanderAction.commanderId;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = base.GetHashCode();
				hashCode = (hashCode * 397) ^ unitId;
				hashCode = (hashCode * 397) ^ commanderId;
				return hashCode;
			}
		}
	}
}
