using System.Collections.Generic;

public static class GameCommanders
{
	private const int detachTime = 2;
	private const int woundTime = 3;
	private const int woundChanceFactor = 4;

	public static Commander GetCommanderInRange(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).commander != null)
		{
			return unit.State(gameState).commander;
		}
		if (!unit.IsDeployed(gameState))
		{
			return null;
		}
		IList<Commander> commanders = App.game.scenario.State(gameState).commanders;
		for (int i = 0; i < commanders.Count; i++)
		{
			Commander commander = commanders[i];
			Unit commanderUnit = commander.State(gameState).unit;
			if (commander.type.range > 0 && commanderUnit != null && commanderUnit.IsDeployed(gameState)
				&& commander.faction.alliance.id == unit.faction.alliance.id
				&& commander.type.category.id == unit.State(gameState).unitType.category.id
				&& Map.GetHexDistance(commanderUnit.State(gameState).hex, unit.State(gameState).hex) <= commander.type.range)
			{
				return commander;
			}
		}
		return null;
	}

	public static int GetCommanderBonus(Unit unit, Hex hex, WeaponType weaponType, GameState gameState)
	{
		return GetCommanderBonus(GetCommanderInRange(unit, gameState), hex, weaponType, gameState);
	}

	public static int GetCommanderBonus(Commander commander, Hex hex, WeaponType weaponType, GameState gameState)
	{
		if (commander == null)
		{
			return 0;
		}
		List<Weapon> weapons = commander.type.stats.weapons;
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i].weaponType.id == weaponType.id)
			{
				return weapons[i].GetDamageOnHex(hex, gameState);
			}
		}
		return 0;
	}

	public static int GetCommanderBonus(Commander commander, DefenseType defenseType, GameState gameState)
	{
		if (commander == null)
		{
			return 0;
		}
		List<Defense> defenses = commander.type.stats.defenses;
		for (int i = 0; i < defenses.Count; i++)
		{
			if (defenses[i].defenseType.id == defenseType.id)
			{
				return defenses[i].val;
			}
		}
		return 0;
	}

	public static int AddCommanderBonus(Unit unit, Defense defense, GameState gameState)
	{
		return AddCommanderBonus(GetCommanderInRange(unit, gameState), defense, gameState);
	}

	public static int AddCommanderBonus(Commander commander, Defense defense, GameState gameState)
	{
		return defense.val + GetCommanderBonus(commander, defense.defenseType, gameState);
	}

	public static int GetCommanderAssaultBonus(Unit unit, GameState gameState)
	{
		return GetCommanderAssaultBonus(GetCommanderInRange(unit, gameState), gameState);
	}

	public static int GetCommanderAssaultBonus(Commander commander, GameState gameState)
	{
		if (commander == null)
		{
			return 0;
		}
		return commander.type.stats.assault;
	}

	public static int GetCommanderAssaultBonus(Unit unit, Commander commander, GameState gameState)
	{
		if (commander == null || (unit != null && unit.State(gameState).unitType.category.id != commander.type.category.id))
		{
			return 0;
		}
		return GetCommanderAssaultBonus(commander, gameState);
	}

	public static int GetCommanderShockBonus(Unit unit, GameState gameState)
	{
		return GetCommanderShockBonus(GetCommanderInRange(unit, gameState), gameState);
	}

	public static int GetCommanderShockBonus(Commander commander, GameState gameState)
	{
		if (commander == null)
		{
			return 0;
		}
		return commander.type.stats.shock;
	}

	public static int GetCommanderShockBonus(Unit unit, Commander commander, GameState gameState)
	{
		if (commander == null || (unit != null && unit.State(gameState).unitType.category.id != commander.type.category.id))
		{
			return 0;
		}
		return GetCommanderShockBonus(commander, gameState);
	}

	public static int GetCommanderEntrenchmentBonus(Unit unit, GameState gameState)
	{
		Commander commander = GetCommanderInRange(unit, gameState);
		if (commander == null)
		{
			return 0;
		}
		return commander.type.entrenchment;
	}

	public static bool IsUnitValidAttach(Unit unit, Commander commander, GameState gameState)
	{
		return unit != null && commander != null
			&& unit.IsDeployed(gameState)
			&& unit.faction.alliance.id == commander.faction.alliance.id
			&& unit.State(gameState).unitType.category.id == commander.type.category.id
			&& unit.State(gameState).commander == null
			&& commander.State(gameState).unit == null
			&& commander.State(gameState).time == 0
			&& commander.State(gameState).status == (byte)CommanderStatus.ready;
	}

	public static void AttachCommander(Unit unit, Commander commander, GameState gameState)
	{
		unit.SetState(gameState).commander = commander;
		commander.SetState(gameState).unit = unit;
	}

	public static void DetachCommander(Commander commander, GameState gameState)
	{
		DetachCommanderInstant(commander, gameState);
		commander.SetState(gameState).time = detachTime;
	}

	public static void DetachCommanderInstant(Commander commander, GameState gameState)
	{
		Unit unit = commander.State(gameState).unit;
		if (unit != null)
		{
			unit.SetState(gameState).commander = null;
		}
		commander.SetState(gameState).unit = null;
	}

	public static void WoundCommander(Commander commander, int time, GameState gameState)
	{
		Unit unit = commander.State(gameState).unit;
		DetachCommanderInstant(commander, gameState);
		commander.SetState(gameState).time = time;
		commander.SetState(gameState).status = (byte)CommanderStatus.wounded;
		if (!gameState.IsSimulated() && unit != null && App.scenarioController.ready)
		{
			GeneralUI.gameUI.OnCommanderDetach(commander, unit);
		}
	}

	public static void CheckIfCommanderGetsWounded(Unit unit, int loss, GameState gameState)
	{
		Commander commander = unit.State(gameState).commander;
		if (commander == null || loss <= 0 || !unit.IsAlive(gameState))
		{
			return;
		}
		if (App.game.SetState(gameState).GetNextRandomInteger(0, 100) < loss / woundChanceFactor)
		{
			WoundCommander(commander, woundTime, gameState);
		}
	}

	public static void PhaseStart(Alliance alliance, GameState gameState)
	{
		IList<Commander> commanders = App.game.scenario.State(gameState).commanders;
		for (int i = 0; i < commanders.Count; i++)
		{
			Commander commander = commanders[i];
			if (commander.faction.alliance.id != alliance.id || commander.State(gameState).status == (byte)CommanderStatus.killed)
			{
				continue;
			}
			if (commander.State(gameState).time > 0)
			{
				commander.SetState(gameState).time = commander.State(gameState).time - 1;
			}
			if (commander.State(gameState).time == 0 && commander.State(gameState).status != (byte)CommanderStatus.ready)
			{
				commander.SetState(gameState).status = (byte)CommanderStatus.ready;
			}
		}
	}

	public static Commander UnlockCommander(CommanderType commanderType, Faction faction, GameState gameState)
	{
		return UnlockCommander(commanderType, faction, null, gameState);
	}

	public static Commander UnlockCommander(CommanderType commanderType, Faction faction, Unit unit, GameState gameState)
	{
		Commander commander = new Commander(commanderType, faction);
		AssignUniqueId(commander, App.game.scenario.SetState(gameState).commanders);
		App.game.scenario.SetState(gameState).commanders.Add(commander);
		if (unit != null && IsUnitValidAttach(unit, commander, gameState))
		{
			AttachCommander(unit, commander, gameState);
			if (!gameState.IsSimulated() && App.scenarioController.ready)
			{
				GeneralUI.gameUI.OnCommanderAttach(commander);
			}
		}
		return commander;
	}

	public static void AssignUniqueId(Commander commander, List<Commander> commanders)
	{
		int id = 0;
		for (int i = 0; i < commanders.Count; i++)
		{
			if (commanders[i] != commander && commanders[i].id >= id)
			{
				id = commanders[i].id + 1;
			}
		}
		commander.id = id;
	}
}
