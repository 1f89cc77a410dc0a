using System.Collections.Generic;
using UnityEngine;
using static Combat;

public static class ArtilleryAttack
{
	private const float entrenchmentDefense = 4f;

	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, Unit defender, bool ambush, int blast, bool simulate, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>(2);
		results.Add(null);
		if (defender != null)
		{
			results.Add(null);
		}

		int assault = attacker.State(gameState).unitType.stats.assault + GameCommanders.GetCommanderAssaultBonus(attacker, gameState);
		int remainingEntrenchment = Mathf.Max(0, location.State(gameState).entrenchment - assault);
		if (!simulate && defender != null && defender.State(gameState).unitType.category.id == 0)
		{
			GameEntrenchment.ChangeEntrenchment(location, -assault, gameState);
		}

		if (defender == null)
		{
			results[0] = Combat.UnitResult(attacker, 0, null, location, noReactionAtAll, attacker.State(gameState).unitType.stats.bombardment);
			return results;
		}

		int damage = CalculateDamage(gameState, attacker, defender, location, remainingEntrenchment);

		if (!simulate)
		{
			if (App.game.combatRandomising)
			{
				damage = (int)(damage * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
			}
			damage = Mathf.Min(damage, defender.State(gameState).strength);
		}

		results[0] = Combat.UnitResult(attacker, 0, defender, defender.State(gameState).hex, damage);
		results[1] = Combat.UnitResult(defender, CalculateEfficiencyLoss(attacker, defender, damage, gameState));
		return results;
	}

	private static int CalculateDamage(GameState gameState, Unit shooter, Unit target, Hex hex, int entrenchment)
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

		if (damage == 0)
		{
			return noReactionAtAll;
		}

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

		damage += 3f * shooter.State(gameState).experience / 10000f;
		damage = damage * shooter.GetEfficiencyMod(gameState) * shooter.GetStrengthCapped(gameState) / 100;
		damage = damage * hex.GetTerrainTypeStats(gameState).offensive_bonus;

		defense += 3f * target.State(gameState).experience / 10000f;
		if (target.State(gameState).unitType.category.id == 0 && entrenchment > 0)
		{
			defense += target.GetStrengthCapped(gameState) / 100f * entrenchment / 10f * entrenchmentDefense;
		}
		defense = defense * target.GetEfficiencyMod(gameState) * target.GetStrengthCapped(gameState) / 100 / 2 + defense / 2;

		return Combat.DamageFormula(damage, defense);
	}

	private static int CalculateEfficiencyLoss(Unit shooter, Unit target, int targetLosses, GameState gameState)
	{
		float efficiencyLoss = (shooter.State(gameState).unitType.stats.shock + GameCommanders.GetCommanderShockBonus(shooter, gameState)) * shooter.GetStrengthEfficiencyMod(gameState);
		if (targetLosses > 0)
		{
			efficiencyLoss += targetLosses / 2f;
		}
		if (target.State(gameState).unitType.unreliable)
		{
			efficiencyLoss += 10;
		}
		efficiencyLoss -= efficiencyLoss * 0.5f * target.State(gameState).experience / 10000;
		return (int)-efficiencyLoss;
	}
}
