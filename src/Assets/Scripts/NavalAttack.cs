/*
 * Computes naval combat results. Execute first cuts the hex's entrenchment by the attacker's
 * assault, then picks the anti-air or the surface formula by the defender's category. It returns
 * one entry for the attacker, plus one for the defender when there is one. Both damage formulas
 * take the first weapon and the first defense that match, then adjust the damage for experience,
 * strength and movement before calling Combat.DamageFormula. The entrenchment change is written to
 * the game state only when the call is not a simulation.
 */
using System.Collections.Generic;
using UnityEngine;
using static Combat;
using static CombatType;

public class NavalAttack
{
	private const int maxRangeMinimalAttack = 10;
	/// <summary>
	/// Percent of damage removed for each movement point the target has spent.
	/// </summary>
	private const int moveDamageReduction = 10;
	/// <summary>
	/// Percent cap shared by the damage-control cut and the moved-shooter cut.
	/// </summary>
	private const int distanceChangeMaxDamageReduction = 70;

	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex hex, Unit defender, bool ambush, int blast, bool simulate, GameState gameState)
	{
		// Index 0 is the attacker's entry and index 1 the defender's, which is present only when
		// there is a defender.
		List<List<int>> results = new List<List<int>>(4);
		results.Add(null);
		if (defender != null)
		{
			results.Add(null);
		}

		int remainingEntrenchment = hex.State(gameState).entrenchment;
		if (defender != null)
		{
			// Damage uses the entrenchment left after the attacker's assault and commander assault
			// bonus, floored at zero: entrenchment 5 against assault 3 leaves 2.
			remainingEntrenchment -= attacker.State(gameState).unitType.stats.assault + GameCommanders.GetCommanderAssaultBonus(attacker, gameState);
			if (remainingEntrenchment < 0)
			{
				remainingEntrenchment = 0;
			}
			if (!simulate)
			{
				GameEntrenchment.ChangeEntrenchment(hex, -(attacker.State(gameState).unitType.stats.assault + GameCommanders.GetCommanderAssaultBonus(attacker, gameState)), gameState);
			}
		}

		int damage = 0;

		if (defender != null)
		{
			// Air defenders use the anti-air formula, which ignores entrenchment and range
			// falloff.
			if (defender.State(gameState).unitType.category.id == (int)App.categories.air)
			{
				damage = CalculateAADamage(attacker, defender, hex, gameState);
			}
			else
			{
				damage = CalculateDamage(attacker, defender, fromHex, hex, remainingEntrenchment, gameState);
			}
		}

		int damageRetaliation = -3;

		// With the attacker flag false, CalculateEfficiencyDamage returns 0 without reading its
		// target, so a null defender is allowed here; the hex then falls back to the attacked hex.
		results[0] = Combat.UnitResult(attacker, CalculateEfficiencyDamage(defender, attacker, false, gameState), defender, defender != null ? defender.State(gameState).hex : hex, damage);

		if (defender != null)
		{
			if (!attacker.State(gameState).unitType.firstStrike)
			{
				if (damageRetaliation != -3)
				{
					results[1] = Combat.UnitResult(defender, CalculateEfficiencyDamage(attacker, defender, true, gameState), attacker, fromHex, damageRetaliation);
				}
				else
				{
					results[1] = Combat.UnitResult(defender, CalculateEfficiencyDamage(attacker, defender, true, gameState));
				}
			}
			else
			{
				results[1] = Combat.UnitResult(defender, CalculateEfficiencyDamage(attacker, defender, true, gameState));
			}
		}
		return results;
	}

	/// <summary>
	/// Returns -1 when none of the shooter's weapons fits the target; otherwise returns integer
	/// damage after all modifiers.
	/// </summary>
	public static int CalculateDamage(Unit shooter, Unit target, Hex fromHex, Hex hex, int entrenchment, GameState gameState)
	{
		float damage = 0;

		CombatType attackType = shooter.State(gameState).unitType.stats.attackType;
		// The torpedo override only changes which of the target's defenses counters the attack.
		if (shooter.State(gameState).unitType.torpedo)
		{
			attackType = AbilityTorpedo.torpedoAttack;
		}

		List<Weapon> weapons = shooter.State(gameState).unitType.stats.weapons;
		for (int i = 0; i < weapons.Count; i++)
		{
			// A weapon fits when it has no category or its first category is the target's, and one
			// of its targets is -1 or the target's defense type; the first fit with positive
			// damage wins.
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
			return -1;
		}

		// Experience 5000 adds 1.5.
		damage += 3f * shooter.State(gameState).experience / 10000f;

		// Strength removes up to 70%: a strength mod of 0.5 removes 35%.
		damage -= damage * (1 - shooter.GetStrengthMod(gameState)) * 0.7f;

		if (shooter.State(gameState).unitType.stats.range > 0 && target.State(gameState).unitType.category.id == (int)App.categories.naval)
		{
			int distance = Map.GetHexDistance(fromHex, hex);
			// Range 6 gives smallRange 3, so at distance 5 the fraction is 2/3, removing a third
			// against hard-to-hit targets and a fifth otherwise.
			int smallRange = shooter.State(gameState).unitType.stats.range / 3 + 1;
			if (distance > smallRange)
			{
				if (target.State(gameState).unitType.hardToHit)
				{
					damage = damage - damage * (distance - smallRange) / (shooter.State(gameState).unitType.stats.range - smallRange) * 0.5f;
				}
				else
				{
					damage = damage - damage * (distance - smallRange) / (shooter.State(gameState).unitType.stats.range - smallRange) * 0.3f;
				}
			}
		}

		float defense = 0;
		List<Defense> defenses = target.State(gameState).unitType.stats.defenses;
		for (int i = 0; i < defenses.Count; i++)
		{
			if (defenses[i].defenseType.categories.Count == 0 || defenses[i].defenseType.categories[0].id == shooter.State(gameState).unitType.category.id)
			{
				List<CombatType> targets = defenses[i].defenseType.counters;
				for (int j = 0; j < targets.Count; j++)
				{
					if (targets[j].id == -1 || targets[j].id == attackType.id)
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

		if (entrenchment > 0)
		{
			// At capped strength 100, entrenchment 5 adds 2.
			defense += target.GetStrengthCapped(gameState) / 100f * entrenchment / 10f * 4f;
		}
		if (target.State(gameState).unitType.category.id == (int)App.categories.naval)
		{
			defense += 3f * target.State(gameState).experience / 10000f;
			if (GameSpecialisations.hasWolfPack[target.faction.index] && AbilitySubmarine.IsUnitDeployedSubmarine(target, gameState))
			{
				defense += 2;
			}
			if (GameSpecialisations.hasLibertyShips[target.faction.index])
			{
				if (target.State(gameState).unitType == App.defaultTransportNaval || target.State(gameState).unitType.name == "container_ship" || target.State(gameState).unitType.name == "container_ship_blgn")
				{
					defense += 4;
				}
			}
			// Efficiency scales the whole naval defense, including the entrenchment and
			// specialisation bonuses added above.
			defense = defense * target.GetEfficiencyMod(gameState);
		}

		int d = Combat.DamageFormula(damage, defense);
		// Integer math runs left to right: d 20 with 2 spent movement points loses 20*10*2/100 =
		// 4.
		d -= d * moveDamageReduction * (target.State(gameState).unitType.stats.mp - target.State(gameState).mp) / 100;
		if (GameSpecialisations.hasDamageControl[target.faction.index] && target.State(gameState).unitType.category.id == (int)App.categories.naval && target.State(gameState).strength < 50)
		{
			// Below 50 strength the cut grows toward 70%: d 20 at strength 20 loses
			// 20*70/100*30/50 = 8.
			d -= d * distanceChangeMaxDamageReduction / 100 * (50 - target.State(gameState).strength) / 50;
		}
		if (shooter.State(gameState).unitType.stats.range > 0 && shooter.State(gameState).mp < shooter.State(gameState).unitType.stats.mp)
		{
			// A ranged shooter that has moved loses damage in proportion to the change in its
			// distance to the target since prevHex: d 20, a change of 2 and 4 max movement lose 7.
			d -= d * Mathf.Abs(Map.GetHexDistance(fromHex, hex) - Map.GetHexDistance(shooter.State(gameState).prevHex, hex)) / shooter.State(gameState).unitType.stats.mp * distanceChangeMaxDamageReduction / 100;
		}
		return d;
	}

	/// <summary>
	/// Unlike CalculateDamage, it has no torpedo override, entrenchment, range falloff or
	/// specialisation bonus, and the target's experience always adds to defense.
	/// </summary>
	public static int CalculateAADamage(Unit shooter, Unit target, Hex hex, GameState gameState)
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
			return -1;
		}

		damage += 3f * shooter.State(gameState).experience / 10000f;

		damage -= damage * (1 - shooter.GetStrengthMod(gameState)) * 0.7f;

		float defense = 0;
		List<Defense> defenses = target.State(gameState).unitType.stats.defenses;
		for (int i = 0; i < defenses.Count; i++)
		{
			if (defenses[i].defenseType.categories.Count == 0 || defenses[i].defenseType.categories[0].id == shooter.State(gameState).unitType.category.id)
			{
				List<CombatType> targets = defenses[i].defenseType.counters;
				for (int j = 0; j < targets.Count; j++)
				{
					if (targets[j].id == -1 || targets[j].id == shooter.State(gameState).unitType.stats.attackType.id)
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

		defense += 3f * target.State(gameState).experience / 10000f;

		int d = Combat.DamageFormula(damage, defense);
		// Spent movement removes up to 70%: with 2 of 4 points left, d 20 loses 7.
		d -= (int) (d * (1 - (float) shooter.State(gameState).mp / shooter.State(gameState).unitType.stats.mp) * 0.7f);
		return d;
	}

	/// <summary>
	/// Zero unless the attacker flag is set and the target is land; then it is minus the shooter's
	/// shock plus commander shock, scaled by strength efficiency and truncated toward zero.
	/// </summary>
	private static int CalculateEfficiencyDamage(Unit shooter, Unit target, bool attacker, GameState gameState)
	{
		float efficiencyDamage = 0;
		if (attacker && target.State(gameState).unitType.category.id == (int)App.categories.land)
		{
			efficiencyDamage -= (shooter.State(gameState).unitType.stats.shock + GameCommanders.GetCommanderShockBonus(shooter, gameState)) * shooter.GetStrengthEfficiencyMod(gameState);
		}
		return (int) efficiencyDamage;
	}
}
