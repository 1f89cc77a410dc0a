/*
 * Applies per-turn efficiency changes to an alliance's deployed units, chosen by unit category id.
 * Efficiency above supply falls toward supply (for category 0 only when out of fuel), while
 * efficiency at or below supply recovers toward it. Category 1 is reset to 100.
 * GetPotentialEfficiencyRecovery gives the capped recovery amount.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameEfficiency
{
	private const int efficiencyRecoverPerTurnGround = 70;
	private const int efficiencyRecoverPerTurnMotorised = 10;
	private const int efficiencyDropPerTurn = 15;
	private const int resilientDropPerTurn = 7;
	private const int efficiencyRecoverPerTurnAir = 100;
	/// <summary>
	/// Idle units may recover 70% of supply, non-idle motorised units 10%, others none, using
	/// integer division. The result is capped at supply minus efficiency. Example: supply 80,
	/// efficiency 30 and idle gives 56, capped to 50.
	/// </summary>
	public static int GetPotentialEfficiencyRecovery(Unit unit, bool wasIdle, GameState gameState)
	{
		int num = 0;
		if (wasIdle)
		{
			num = 70 * unit.State(gameState).supply / 100;
		}
		else if (unit.State(gameState).unitType.motorised)
		{
			num = 10 * unit.State(gameState).supply / 100;
		}
		num = Mathf.Min(num, unit.State(gameState).supply - unit.State(gameState).efficiency);
		return num;
	}
	public static void UpdateEfficiency(Alliance alliance, GameState gameState)
	{
		for (int i = 0; i < alliance.factions.Count; i++)
		{
			IList<Unit> units = alliance.factions[i].State(gameState).units;
			for (int j = 0; j < units.Count; j++)
			{
				if (units[j].IsDeployed(gameState))
				{
					IReadOnlyUnitState readOnlyState = units[j].State(gameState);
					if (readOnlyState.unitType.category.id == 0)
					{
						// Above supply with fuel, idle units gain a flat 70 and motorised units
						// with AP gain 10. Without fuel, efficiency falls by 7 for resilient types
						// or 15 otherwise, never below supply.
						if (!readOnlyState.unitType.noSupply && readOnlyState.efficiency > readOnlyState.supply)
						{
							if (readOnlyState.fuel > 0)
							{
								if (units[j].WasIdle(gameState))
								{
									units[j].AddEfficiency(70, gameState);
								}
								else if (readOnlyState.ap != 0 && readOnlyState.unitType.motorised)
								{
									units[j].AddEfficiency(10, gameState);
								}
							}
							else if (readOnlyState.unitType.supplyResilient)
							{
								units[j].SetState(gameState).efficiency = Mathf.Max(readOnlyState.efficiency - 7, readOnlyState.supply);
							}
							else
							{
								units[j].SetState(gameState).efficiency = Mathf.Max(readOnlyState.efficiency - 15, readOnlyState.supply);
							}
						}
						else if (units[j].WasIdle(gameState))
						{
							units[j].AddEfficiency(GameEfficiency.GetPotentialEfficiencyRecovery(units[j], true, gameState), gameState);
						}
						else if (readOnlyState.ap != 0)
						{
							units[j].AddEfficiency(GameEfficiency.GetPotentialEfficiencyRecovery(units[j], false, gameState), gameState);
						}
					}
					else if (readOnlyState.unitType.category.id == 1)
					{
						units[j].SetEfficiency(100, gameState);
					}
					else if (readOnlyState.unitType.category.id == 2)
					{
						// Category 2 falls by 15 toward supply in the same way; otherwise it gains
						// up to 100, capped at supply minus efficiency.
						if (!readOnlyState.unitType.noSupply && readOnlyState.efficiency > readOnlyState.supply)
						{
							units[j].SetState(gameState).efficiency = Mathf.Max(readOnlyState.efficiency - 15, readOnlyState.supply);
						}
						else
						{
							int num = 100;
							num = Mathf.Min(num, readOnlyState.supply - readOnlyState.efficiency);
							units[j].AddEfficiency(num, gameState);
						}
					}
				}
			}
		}
	}
}
