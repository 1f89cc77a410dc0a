using System.Collections.Generic;
using UnityEngine;
using static Combat;

public static class AirGroundAttack
{
	private const int maxSupports = 3;
	private const int fighterClass = 6;

	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, Unit defender, bool ambush, int blast, bool simulate, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>(4);
		results.Add(null);
		if (defender != null)
		{
			results.Add(null);
		}

		GetAASupport(attacker, defender, fromHex, location, gameState, results);
		GetInterceptor(attacker, defender, fromHex, location, gameState, results);

		int bombardment = 0;
		if (attacker.State(gameState).unitType.uClass.strategicAttack || defender == null)
		{
			bombardment = attacker.State(gameState).unitType.stats.bombardment;
		}

		if (defender == null)
		{
			results[0] = Combat.UnitResult(attacker, 0, null, location, noReactionAtAll, bombardment);
			return results;
		}

		int damage = CalculateDamage(gameState, attacker, defender, location);
		int damageRetaliation = CalculateDamage(gameState, defender, attacker, location);

		if (!simulate)
		{
			if (App.game.combatRandomising)
			{
				if (damageRetaliation >= 0)
				{
					damageRetaliation = (int)(damageRetaliation * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
				}
				damage = (int)(damage * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
			}
			damageRetaliation = Mathf.Min(damageRetaliation, attacker.State(gameState).strength);
			damage = Mathf.Min(damage, defender.State(gameState).strength);
		}

		results[0] = Combat.UnitResult(attacker, 0, defender, defender.State(gameState).hex, damage, bombardment);
		if (damageRetaliation != noReactionAtAll && !attacker.State(gameState).unitType.firstStrike)
		{
			results[1] = Combat.UnitResult(defender, CalculateEfficiencyLoss(attacker, defender, damage, gameState), attacker, fromHex, damageRetaliation);
		}
		else
		{
			results[1] = Combat.UnitResult(defender, CalculateEfficiencyLoss(attacker, defender, damage, gameState));
		}
		return results;
	}

	public static void GetAASupport(Unit attacker, Unit target, Hex fromHex, Hex location, GameState gameState, List<List<int>> results)
	{
		Hex[] links = location.GetNeighboursArray();
		List<KeyValuePair<Unit, int>> supports = new List<KeyValuePair<Unit, int>>();
		for (int i = 0; i < links.Length; i++)
		{
			Unit unit = links[i].State(gameState).units[0];
			if (unit != null && unit.IsHostileToAlliance(attacker.faction.alliance) && unit.State(gameState).unitType.uClass.supportAA
				&& GameTargetting.HasWeaponAgainstTarget(unit.State(gameState).unitType, attacker.State(gameState).unitType))
			{
				int damage = CalculateDamage(gameState, unit, attacker, location);
				if (damage > 0)
				{
					supports.Add(new KeyValuePair<Unit, int>(unit, damage));
				}
			}
		}

		supports.Sort(delegate (KeyValuePair<Unit, int> firstPair, KeyValuePair<Unit, int> nextPair)
		{
			return nextPair.Value.CompareTo(firstPair.Value);
		});

		for (int i = 0; i < Mathf.Min(supports.Count, maxSupports); i++)
		{
			results.Add(Combat.UnitResult(supports[i].Key, 0, attacker, fromHex, supports[i].Value, Combat.type.AAFire));
		}
	}

	public static void GetInterceptor(Unit attacker, Unit target, Hex fromHex, Hex location, GameState gameState, List<List<int>> results)
	{
		if (attacker.State(gameState).unitType.uClass.id == fighterClass)
		{
			return;
		}
		Hex[] links = location.GetNeighboursArray();
		List<KeyValuePair<Unit, int>> interceptors = new List<KeyValuePair<Unit, int>>();
		for (int i = 0; i < links.Length; i++)
		{
			Unit unit = links[i].State(gameState).units[1];
			if (unit != null && unit.IsHostileToAlliance(attacker.faction.alliance) && unit.State(gameState).unitType.uClass.id == fighterClass
				&& GameTargetting.HasWeaponAgainstTarget(unit.State(gameState).unitType, attacker.State(gameState).unitType))
			{
				int damage = CalculateDamage(gameState, unit, attacker, location);
				if (damage > 0)
				{
					interceptors.Add(new KeyValuePair<Unit, int>(unit, damage));
				}
			}
		}

		interceptors.Sort(delegate (KeyValuePair<Unit, int> firstPair, KeyValuePair<Unit, int> nextPair)
		{
			return nextPair.Value.CompareTo(firstPair.Value);
		});

		for (int i = 0; i < Mathf.Min(interceptors.Count, maxSupports); i++)
		{
			results.Add(Combat.UnitResult(interceptors[i].Key, 0, attacker, fromHex, interceptors[i].Value / (2 * (i + 1))));
		}
	}

	// The damage of the shooter's first weapon that hits the target's category and defense type
	public static float GetWeaponDamage(GameState gameState, Unit shooter, Unit target, Hex hex)
	{
		float damage = 0;
		List<Weapon> weapons = shooter.State(gameState).unitType.stats.weapons;
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i].weaponType.categories.Count == 0 || weapons[i].weaponType.categories[0].id == target.State(gameState).unitType.category.id)
			{
				List<CombatType> targets = weapons[i].weaponType.targets;
				for (int j = 0; j < targets.Count; j++)
				{
					if (targets[j].id == -1 || targets[j].id == target.State(gameState).unitType.stats.defenseType.id)
					{
						damage = weapons[i].GetDamageOnHex(hex, gameState) + GameCommanders.GetCommanderBonus(shooter, hex, weapons[i].weaponType, gameState);
						break;
					}
				}
				if (damage > 0)
				{
					break;
				}
			}
		}
		return damage;
	}

	// The target's first defense that counters the shooter's category and attack type
	public static float GetDefense(GameState gameState, Unit shooter, Unit target)
	{
		float defense = 0;
		List<Defense> defenses = target.State(gameState).unitType.stats.defenses;
		for (int i = 0; i < defenses.Count; i++)
		{
			if (defenses[i].defenseType.categories.Count == 0 || defenses[i].defenseType.categories[0].id == shooter.State(gameState).unitType.category.id)
			{
				List<CombatType> counters = defenses[i].defenseType.counters;
				for (int j = 0; j < counters.Count; j++)
				{
					if (counters[j].id == -1 || counters[j].id == shooter.State(gameState).unitType.stats.attackType.id)
					{
						defense = GameCommanders.AddCommanderBonus(target, defenses[i], gameState);
						break;
					}
				}
				if (defense > 0)
				{
					break;
				}
			}
		}
		return defense;
	}

	public static int CalculateDamage(GameState gameState, Unit shooter, Unit target, Hex hex)
	{
		float damage = GetWeaponDamage(gameState, shooter, target, hex);

		if (damage == 0)
		{
			return noReactionAtAll;
		}

		float defense = GetDefense(gameState, shooter, target);

		damage += 3f * shooter.State(gameState).experience / 10000f;
		damage = damage * shooter.GetStrengthEfficiencyMod(gameState);
		defense += 3f * target.State(gameState).experience / 10000f;
		defense = defense * target.GetEfficiencyMod(gameState);

		return Combat.DamageFormula(damage, defense);
	}

	private static int CalculateEfficiencyLoss(Unit shooter, Unit target, int targetLosses, GameState gameState)
	{
		float efficiencyLoss = (shooter.State(gameState).unitType.stats.shock + GameCommanders.GetCommanderShockBonus(shooter, gameState)) * shooter.GetStrengthEfficiencyMod(gameState);
		if (targetLosses > 0)
		{
			efficiencyLoss += targetLosses / 2f;
		}
		efficiencyLoss -= efficiencyLoss * 0.5f * target.State(gameState).experience / 10000;
		return (int)-efficiencyLoss;
	}
}
