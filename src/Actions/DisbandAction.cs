using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class  DisbandAction : Action
	{
		private readonly int unitId;

		private DisbandAction() : base(ActionIds.action_disband)
		{
			delay = 1f;
		}

		public DisbandAction(int unitId) : this()
		{
			this.unitId = unitId;
		}

		public DisbandAction(Unit unit) : this(unit.id)
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(2);
			list.Add((int) id);
			list.Add(unitId);
			return list;
		}

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var unit = App.game.scenario.GetUnitById(unitId, gameState);

			//Visual
			var wasVisible = false;
			if (checkVisibility)
			{
				if (unit.IsDeployed(gameState))
				{
					if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance))
					{
						wasVisible = true;
					}
				}
			}

			//Reset entrenchment if infantry disbands
			if (unit.State(gameState).unitType.category.id == 0 && unit.IsDeployed(gameState))
			{
				unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
			}

			//Detach any commander on it
			var commander = unit.State(gameState).commander;
			if (commander != null)
			{
				GameCommanders.DetachCommander(commander, gameState);
			}

			//Add refund
			unit.faction.AddResources(GameProduction.GetDisbandRefund(unit, gameState), gameState);

			//Command points instantly regained
			if (unit.IsDeployed(gameState) ||
			    (unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.IsDeployed(gameState)))
			{
				unit.faction.SetState(gameState).command[unit.State(gameState).unitType.category.id] +=
					unit.GetCommandCost(gameState);
				GameReactions.ClearReaction(gameState);
			}

			if (!gameState.IsSimulated() && unit.IsDeployed(gameState))
			{
				unit.visuals.Fade(-1);
			}

			var carrier = unit.State(gameState).carriedBy;

			//Everything else
			if (unit.State(gameState).newPurchase)
			{
				//Mark as sold instead of dying. So that they don't appear as losses in the XP summary dialog
				var faction = unit.faction.alliance;
				unit.Remove(gameState);

				//Update visuals
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnUnitSold(faction);
					GeneralUI.gameUI.OnCommandPointsChange(unit.faction);
					if (commander != null)
					{
						GeneralUI.gameUI.OnCommanderDetach(commander, unit);
					}
				}
			}
			else
			{
				//INF can be hidden inside buildings etc. Which causes null reference errors because of unitData
				unit.Die(gameState);

				//Update visuals
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnUnitDisband(unit);
					GeneralUI.gameUI.OnCommandPointsChange(unit.faction);

					var hist = unit.history;
					var args = new List<string>
					{
						"disbanded",
						unit.GetVisualStrength(App.game.actualGameState).ToString(),
						Localisation.GetLocalScenarioText("scenario_name"),
						Mathf.Floor(App.game.scenario.state.date.day) + "/" +
						App.game.scenario.state.date.month + "/" + App.game.scenario.state.date.year
					};
					hist.AddHistory(args);

					if (commander != null)
					{
						GeneralUI.gameUI.OnCommanderDetach(commander, unit);
					}

					if (unit.visuals != null)
					{
						//prevent crashes because visuals can be null in simulation
						unit.Hide();
					}
				}
			}

			//If something carried this unit, update its container data to account for the lost capacity
			if (carrier != null)
			{
				AbilityStorage.UpdateContainer(carrier, gameState);
			}

			GameTriggers.CheckTriggers(gameState);
			return wasVisible;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherDisbandAction = otherAction as DisbandAction;
			if (otherDisbandAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherDisbandAction) && unitId == otherDisbandAction.unitId;
		}

		public override int GetHashCode()
		{
			return (base.GetHashCode() * 397) ^ unitId;
		}
	}
}
