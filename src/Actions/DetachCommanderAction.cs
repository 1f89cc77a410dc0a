/*
 * Replays removing a commander from its unit. The commander is found by id and detached through
 * GameCommanders. Outside simulation, the unit's history then gets a dated entry and the UI is
 * notified.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class DetachCommanderAction : Action
	{
		/// <summary>
		/// Only the commander is stored; the unit is read from the commander's state when Perform
		/// runs.
		/// </summary>
		private readonly int commanderId;

		private DetachCommanderAction() : base(ActionIds.action_detach)
		{
			delay = 1f;
		}

		public DetachCommanderAction(int commanderId) : this()
		{
			this.commanderId = commanderId;
		}

		public DetachCommanderAction(Commander commander) : this(commander.id)
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(2);
			list.Add((int) id);
			list.Add(commanderId);
			return list;
		}


		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var commander = App.game.scenario.GetCommanderById(commanderId, gameState);
			// The unit is read before detaching, so the history entry and UI call name the unit
			// the commander was on when the action began.
			var unit = commander.State(gameState).unit;

			//Remove commander from attached unit
			GameCommanders.DetachCommander(commander, gameState);

			//Update visuals
			if (!gameState.IsSimulated())
			{
				var hist = unit.history;
				// History arguments are the key "detached", the localised commander name, the
				// scenario name and the date as day/month/year with the day floored.
				var args = new List<string>
				{
					"detached",
					Localisation.GetLocalText("commander_" + commander.type.id),
					Localisation.GetLocalScenarioText("scenario_name"),
					Mathf.Floor(App.game.scenario.State(gameState).date.day) + "/" +
					App.game.scenario.State(gameState).date.month + "/" + App.game.scenario.State(gameState).date.year
				};
				hist.AddHistory(args);

				GeneralUI.gameUI.OnCommanderDetach(commander, unit);
			}

			GameTriggers.CheckTriggers(gameState);

			//Visual
			if (checkVisibility)
			{
				// An undeployed unit gives false; a deployed one gives whether its hex is visible.
				if (unit.IsDeployed(gameState))
				{
					return unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance);
				}
			}

			return false;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherCommanderAction = otherAction as DetachCommanderAction;
			if (otherCommanderAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherCommanderAction) && commanderId == otherCommanderAction.commanderId;
		}

		public override int GetHashCode()
		{
			return (base.GetHashCode() * 397) ^ commanderId;
		}
	}
}
