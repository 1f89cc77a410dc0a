/*
 * Keeps a per-hex entrenchment level between 0 and 10 in the GameState. Once per alliance update,
 * UpdateEntrenchment raises the level under each idle unit that qualifies. It then lowers by one
 * every hex of that alliance whose first unit slot is empty. All changes go through the clamping
 * setters, and GetEntrenchPercent turns the level into a 0 to 1 fraction.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameEntrenchment
{
	public const int entrenchmentMax = 10;
	private const int entrenchmentBaseSpeed = 3;
	public const int entrenchmentQuickSpeedBonus = 2;
	public const int entrenchmentSupportSpeedBonus = 2;
	public const int entrenchmentCombatBonus = 5;
	public const int entrenchmentBombardBonus = 4;
	public const int attackEntrenchmentLoss = 3;
	private static bool permanentEntrenchment = false;
	/// <summary>
	/// No units gain entrenchment on turn 1, but the decay pass still runs. For example, a
	/// quick-entrench unit next to an engineer with no commander bonus gains 3 + 2 + 0 + 2 = 7.
	/// </summary>
	public static void UpdateEntrenchment(Alliance alliance, GameState gameState)
	{
		if (App.game.scenario.State(gameState).turn != 1)
		{
			for (int i = 0; i < alliance.factions.Count; i++)
			{
				IList<Unit> units = alliance.factions[i].State(gameState).units;
				for (int j = 0; j < units.Count; j++)
				{
					if (GameEntrenchment.CanUnitEntrench(units[j], gameState) && units[j].WasIdle(gameState))
					{
						int num = 3 + GameEntrenchment.GetEngineerBonus(units[j], gameState) + GameCommanders.GetCommanderEntrenchmentBonus(units[j], gameState);
						if (units[j].State(gameState).unitType.quickEntrench)
						{
							num += 2;
						}
						GameEntrenchment.ChangeEntrenchment(units[j].State(gameState).hex, num, gameState);
					}
				}
			}
		}
		if (!GameEntrenchment.permanentEntrenchment)
		{
			for (int k = 0; k < App.game.scenario.hexes.Length; k++)
			{
				if (App.game.scenario.hexes[k].State(gameState).faction.alliance.id == alliance.id && App.game.scenario.hexes[k].State(gameState).units[0] == null)
				{
					GameEntrenchment.ChangeEntrenchment(App.game.scenario.hexes[k], -1, gameState);
				}
			}
		}
	}
	/// <summary>
	/// Adds amount and clamps the result to 0..10; for example, 8 + 7 is stored as 10, and 0 - 1 as
	/// 0.
	/// </summary>
	public static void ChangeEntrenchment(Hex hex, int amount, GameState gameState)
	{
		hex.SetState(gameState).entrenchment = hex.State(gameState).entrenchment + amount;
		if (hex.State(gameState).entrenchment > GameEntrenchment.entrenchmentMax)
		{
			hex.SetState(gameState).entrenchment = GameEntrenchment.entrenchmentMax;
		}
		if (hex.State(gameState).entrenchment < 0)
		{
			hex.SetState(gameState).entrenchment = 0;
		}
	}
	public static void SetEntrenchment(Hex hex, int amount, GameState gameState)
	{
		hex.SetState(gameState).entrenchment = amount;
		if (hex.State(gameState).entrenchment > GameEntrenchment.entrenchmentMax)
		{
			hex.SetState(gameState).entrenchment = GameEntrenchment.entrenchmentMax;
		}
		if (hex.State(gameState).entrenchment < 0)
		{
			hex.SetState(gameState).entrenchment = 0;
		}
	}
	/// <summary>
	/// Needs a deployed land unit on terrain that allows entrenching, whose type and class also
	/// allow it. Its lastAction must be below (turn - 1) * 1000 + alliance id; for example, on turn
	/// 5 for alliance 2 that limit is 4002.
	/// </summary>
	public static bool CanUnitEntrench(Unit unit, GameState gameState)
	{
		return unit.IsDeployed(gameState) && !unit.State(gameState).hex.GetTerrainTypeStats(gameState).noEntrench && !unit.State(gameState).unitType.noEntrench && !unit.State(gameState).unitType.uClass.noEntrench && unit.State(gameState).unitType.category.IsCategory(App.categories.land) && unit.State(gameState).lastAction < (App.game.scenario.State(gameState).turn - 1) * 1000 + unit.faction.alliance.id;
	}
	/// <summary>
	/// The bonus is 2 if the unit itself gives entrench support or any allied unit in a neighbour's
	/// first slot does. It does not stack with more supporters and is 0 otherwise.
	/// </summary>
	public static int GetEngineerBonus(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).unitType.entrenchSupport)
		{
			return 2;
		}
		Hex[] neighboursArray = unit.State(gameState).hex.GetNeighboursArray();
		for (int i = 0; i < neighboursArray.Length; i++)
		{
			if (neighboursArray[i] != null)
			{
				Unit unit2 = neighboursArray[i].State(gameState).units[0];
				if (unit2 != null && unit2.faction.alliance.IsAlliedToAlliance(unit.faction.alliance) && unit2.State(gameState).unitType.entrenchSupport)
				{
					return 2;
				}
			}
		}
		return 0;
	}
	public static float GetEntrenchPercent(Hex hex, GameState gameState)
	{
		return (float)hex.State(gameState).entrenchment / (float)GameEntrenchment.entrenchmentMax;
	}
}
