using System.Collections.Generic;
using UnityEngine;
using static Combat;

public static class BlastAttack
{
	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, bool ambush, int blast, bool simulate, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>(2);
		int blastRange = attacker.State(gameState).unitType.stats.blast;
		int bombardment = attacker.State(gameState).unitType.stats.bombardment * (blastRange + 1 - blast) / (blastRange + 1);

		for (int field = 0; field < 2; field++)
		{
			Unit target = location.State(gameState).units[field];
			if (target == null || target.id == attacker.id)
			{
				continue;
			}
			int damage = CalculateDamage(gameState, attacker, target, location);
			if (damage < 0)
			{
				continue;
			}
			damage = damage * (blastRange + 1 - blast) / (blastRange + 1);
			if (!simulate)
			{
				if (App.game.combatRandomising)
				{
					damage = (int)(damage * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
				}
				damage = Mathf.Min(damage, target.State(gameState).strength);
			}
			results.Add(Combat.UnitResult(attacker, 0, target, location, damage, results.Count == 0 ? bombardment : 0));
		}

		if (results.Count == 0)
		{
			results.Add(Combat.UnitResult(attacker, 0, null, location, noReactionAtAll, bombardment));
		}
		return results;
	}

	private static int CalculateDamage(GameState gameState, Unit shooter, Unit target, Hex hex)
	{
		float damage = AirGroundAttack.GetWeaponDamage(gameState, shooter, target, hex);

		if (damage == 0)
		{
			return noReactionAtAll;
		}

		float defense = AirGroundAttack.GetDefense(gameState, shooter, target);

		damage += 3f * shooter.State(gameState).experience / 10000f;
		damage = damage * shooter.GetStrengthEfficiencyMod(gameState);
		defense = defense * target.GetEfficiencyMod(gameState);

		return Combat.DamageFormula(damage, defense);
	}
}
