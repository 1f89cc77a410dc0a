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
		float damage = AirGroundAttack.GetWeaponDamage(gameState, shooter, target, hex);

		if (damage == 0)
		{
			return noReactionAtAll;
		}

		float defense = AirGroundAttack.GetDefense(gameState, shooter, target);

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
