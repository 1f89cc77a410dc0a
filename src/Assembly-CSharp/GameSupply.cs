/*
 * Recalculates supply at game start and in each supply phase. Ground and air networks are computed
 * through GameSupplyGround and GameSupplyAir, and then per-unit values are written. Init works on
 * the actual game state, resets fuel and supply for every deployed unit and refreshes its plates.
 * PhaseSupplyEffects works on whatever state it is given for one alliance: it repairs hexes,
 * recalculates both networks, then adjusts submarine fuel. UpdateVisuals recalculates with the
 * extra false argument, for air once per ally of the alliance. Reads go through State(gameState)
 * and writes through SetState(gameState).
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSupply
{
	public const int MAX_SUPPLY_PRODUCTION = 200;

    /// <summary>
    /// Serves twice: as the base amount repaired per phase, and as the multiplier from a hex's
    /// production to its strength cap, so production 3 caps strength at 30.
    /// </summary>
    public const int HEX_REPAIR_RATE = 10;

	public static void Init()
	{
		// Ground supply covers all alliances in one call, while air supply is computed per
		// alliance; both run before any unit is reset below.
		GameSupplyGround.CalcGroundSupply(App.game.actualGameState);
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			GameSupplyAir.CalcAirSupply(alliance, App.game.actualGameState);
		}
		foreach (Unit unit in App.game.scenario.state.units)
		{
			if (unit.IsDeployed())
			{
				GameSupply.ResetUnitSupply(unit, App.game.actualGameState);
				unit.visuals.UpdatePlates();
			}
		}
	}

	public static void PhaseSupplyEffects(Alliance alliance, GameState gameState)
	{
		// Order matters within the phase: hexes are repaired first, then the networks are
		// recalculated, then submarine fuel changes.
		GameSupply.RepairDamage(alliance, gameState);
		GameSupplyGround.CalcGroundSupply(gameState);
		GameSupplyAir.CalcAirSupply(alliance, gameState);
		GameSupply.SubmarineBattery(alliance, gameState);
	}

	public static void UpdateVisuals(Alliance alliance, GameState gameState)
	{
		GameSupplyGround.CalcGroundSupply(gameState, false);
		foreach (Alliance alliance2 in alliance.allies)
		{
			GameSupplyAir.CalcAirSupply(alliance2, gameState, false);
		}
	}

	public static int GetHexSupplyLevel(Hex hex)
	{
		return 0;
	}

	public static bool HasHexSupplySource(Hex hex)
	{
		return hex.production > 0;
	}

	/// <summary>
	/// The scenario state's reader lock is held across the whole scan and released in finally, even
	/// if an exception is thrown. Only deployed hex-repairer units whose hex is below its cap act.
	/// </summary>
	private static void RepairDamage(Alliance alliance, GameState gameState)
	{
		App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
		try
		{
			for (int i = 0; i < alliance.factions.Count; i++)
			{
				for (int j = 0; j < alliance.factions[i].State(gameState).units.Count; j++)
				{
					Unit unit = alliance.factions[i].State(gameState).units[j];
					if (unit.IsDeployed(gameState) && unit.State(gameState).unitType.hexRepairer && unit.State(gameState).hex.State(gameState).strength < unit.State(gameState).hex.production * HEX_REPAIR_RATE)
					{
						// Integer division truncates left to right. With strength 80 and
						// efficiency 50: 10*80/100 = 8, then 8*50/100 = 4, so a hex at 27 of cap
						// 30 reaches 30, not 31, because of the Min. With strength 5 the amount is
						// already 0.
						int amount = HEX_REPAIR_RATE * unit.State(gameState).strength / 100 * unit.State(gameState).efficiency / 100;
						unit.State(gameState).hex.SetState(gameState).strength = Mathf.Min(unit.State(gameState).hex.State(gameState).strength + amount, unit.State(gameState).hex.production * HEX_REPAIR_RATE);
					}
				}
			}
		}
		finally
		{
			App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
		}
	}

	/// <summary>
	/// Submerged units lose one fuel per call and stop at 0. Units that can submerge but are
	/// surfaced regain one fuel per call, up to their type's stats.fuel. All other units are
	/// untouched.
	/// </summary>
	private static void SubmarineBattery(Alliance alliance, GameState gameState)
	{
		for (int i = 0; i < alliance.factions.Count; i++)
		{
			System.Collections.Generic.IList<Unit> units = alliance.factions[i].State(gameState).units;
			for (int j = 0; j < units.Count; j++)
			{
				if (units[j].State(gameState).unitType.submerged)
				{
					if (units[j].State(gameState).fuel > 0)
					{
					    units[j].SetState(gameState).fuel = units[j].State(gameState).fuel - 1;
					}
				}
				else if (units[j].State(gameState).unitType.submergable && units[j].State(gameState).fuel < (int)units[j].State(gameState).unitType.stats.fuel)
				{
					units[j].SetState(gameState).fuel = units[j].State(gameState).fuel + 1;
				}
			}
		}
	}

	/// <summary>
	/// Fuel is always reset to GetMaxFuel. Category ids 1 and 2 always get supply 100.
	/// </summary>
	public static void ResetUnitSupply(Unit unit, GameState gameState)
	{
		unit.SetState(gameState).fuel = GetMaxFuel(unit, gameState);
		if (unit.State(gameState).unitType.category.id == 2)
		{
			unit.SetState(gameState).supply = 100;
			return;
		}
		if (unit.State(gameState).unitType.category.id == 1)
		{
			unit.SetState(gameState).supply = 100;
			return;
		}
		// Category 0 gets 100 when undeployed or marked noSupply. Otherwise supply is the region's
		// output share, capped at 100: output 30 and consumption 60 give 50. With no region, or
		// zero consumption, the previous supply is kept. Any other category id also keeps its
		// previous supply.
		if (unit.State(gameState).unitType.category.id == 0)
		{
			if (unit.IsDeployed(gameState))
			{
				if (!unit.State(gameState).unitType.noSupply)
				{
					SupplyRegion region = unit.State(gameState).hex.State(gameState).region;
					if (region != null && region.consumption > 0)
					{
						unit.SetState(gameState).supply = Mathf.Min(region.output * 100 / region.consumption, 100);
					}
				}
				else
				{
					unit.SetState(gameState).supply = 100;
				}
			}
			else
			{
				unit.SetState(gameState).supply = 100;
			}
		}
	}

	/// <summary>
	/// Limitless-fuel types return 0.
	/// </summary>
	public static int GetMaxFuel(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).unitType.limitlessFuel)
		{
			return 0;
		}
		// uClass id 6 gets two extra fuel only while a scenario is running and the unit's faction
		// has the drop-tank specialisation; this branch adds no commander bonus.
		if (unit.State(gameState).unitType.uClass.id == 6 && App.scenarioController.ready && App.mode == App.modes.scenario && GameSpecialisations.hasDropTank[unit.faction.index])
		{
			return unit.State(gameState).unitType.stats.fuel + 2;
		}
		if (unit.State(gameState).unitType.transportAir)
		{
			return unit.State(gameState).unitType.stats.fuel;
		}
		// Everything except air transports uses the non-transport type's fuel, plus the commander
		// type's fuel when a commander is attached.
		int num = (int)unit.GetNonTransportType(gameState).stats.fuel;
		if (unit.State(gameState).commander != null)
		{
			num += unit.State(gameState).commander.type.stats.fuel;
		}
		return num;
	}

	/// <summary>
	/// Linear search; returns null when no region has the id.
	/// </summary>
	public static SupplyRegion GetRegionById(int id)
	{
		for (int i = 0; i < App.game.scenario.regions.Count; i++)
		{
			if (App.game.scenario.regions[i].id == id)
			{
				return App.game.scenario.regions[i];
			}
		}
		return null;
	}
}
