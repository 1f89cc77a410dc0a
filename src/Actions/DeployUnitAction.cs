using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class DeployUnitAction : Action
	{
		private readonly Hex hex;
		private readonly Unit unit;

		private DeployUnitAction() : base(ActionIds.action_deploy)
		{
			delay = 0.7f;
		}

		public DeployUnitAction(Unit unit, Hex hex) : this()
		{
			this.unit = unit;
			this.hex = hex;
		}

		public DeployUnitAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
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
			var unitType = unit.State(gameState).unitType;

			//Deploy failed
			if (hex.State(gameState).units[unitType.field] != null)
			{
				GameLOS.RevealHex(hex, unit.faction.alliance, gameState);
				GameLOS.RevealUnit(hex.State(gameState).units[unitType.field], unit.faction.alliance, gameState);

				//Update visuals
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnActionFailed(unit, hex);
				}

				return false;
			}

			Hex prevHex = null;

			//If already deployed then deploy to empty hex
			if (unit.IsDeployed(gameState))
			{
				//Having to hide here since after SetHex, can no longer get correct unit visuals -> "game = null" error			
				//prevent crashes because visuals can be null in simulation
				if (!gameState.IsSimulated())
				{
					unit.Hide();
				}

				prevHex = unit.State(gameState).hex;
				unit.State(gameState).hex.SetState(gameState).units[unit.State(gameState).unitType.field] = null;
				if (unitType.category.id == 0)
				{
					prevHex.SetState(gameState).entrenchment = 0;
				}
			}
			else if (unit.State(gameState).carriedBy == null || !unit.State(gameState).carriedBy.IsDeployed(gameState))
			{
				//Deducting command only happens when not already deployed. So don't deduct this command in subsequent IsUnitVisible calls		
				if (unit.core != -1)
				{
					unit.faction.SetState(gameState).command[unit.State(gameState).unitType.category.id] -=
						unit.GetCommandCost(gameState);
				}
			}
			else //carried by, and carrier already deployed, and already paid for command
			{
				prevHex = unit.State(gameState).carriedBy.State(gameState).hex;
			}

			var oldCarrier = unit.State(gameState).carriedBy;

			//Update
			unit.Deploy(hex, gameState);

			//[START] Update deployed unit (efficiency is always 100%)
			//If not in deploy phase, set steps and AP to 0 (can't do anything this turn)
			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit.SetState(gameState).steps = 0;
				unit.SetState(gameState).ap = 0;

				//If is scrambling AA unit, then be able to do stuff towards the end of the turn
				if (unit.State(gameState).unitType.category.id == 2)
				{
					if (unit.State(gameState).unitType.uClass.targetAir && 
						GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
						GameSpecialisations.effects.scrambling))
					{
						unit.SetState(gameState).steps = 1;
						unit.SetState(gameState).ap = 1;
						unit.SetState(gameState).mp = Mathf.Max(1, unit.State(gameState).unitType.stats.mp/2);
						unit.SetState(gameState).efficiency = 70;
					}
					else
					{
						unit.SetState(gameState).efficiency = 50;
					}
				}
			}

			//[END] Update deployed unit

			//Set border lines for the hex
			if (!unitType.category.IsCategory(App.categories.air))
			{
				App.map.borderLines.CalculateBorderChanges(new List<Hex>() {hex}, true);
			}

			//Update visuals to match carrier
			if (!gameState.IsSimulated())
			{
				if (oldCarrier != null)
					unit.visuals.SetToFacing(oldCarrier.facing);
				else
					//Clean, been reincarnated
					unit.visuals.SetToFacing((byte) unit.faction.alliance.facing);
			
			
				GeneralUI.gameUI.OnUnitDeploy(unit, oldCarrier, hex, prevHex, true);
				GeneralUI.gameUI.OnCommandPointsChange(unit.faction);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			if (checkVisibility)
			{
				if (hex.State(gameState).IsVisible(visibilityAlliance))
				{
					return true;
				}
			}

			return false;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherDeployUnitAction = otherAction as DeployUnitAction;
			if (otherDeployUnitAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherDeployUnitAction) && Equals(unit, otherDeployUnitAction.unit) &&
			       Equals(hex, otherDeployUnitAction.hex);
		}

		public override int GetHashCode()
		{
			var hashCode = base.GetHashCode();
			hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (hex != null ? hex.GetHashCode() : 0);
			return hashCode;
		}
	}
}
