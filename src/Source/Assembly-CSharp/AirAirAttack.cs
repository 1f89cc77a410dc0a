/*
 * Resolves one air-to-air engagement. Execute gets the damage each side deals from CalculateDamage
 * and packs the per-unit outcomes built by Combat.UnitResult into a list. Slots 0 and 1 are
 * reserved for attacker and defender first. GetEscort and GetAdjacentBombers then append entries
 * for supporting aircraft on neighbouring hexes, and the two reserved slots are filled last.
 * Supporting bombers raise the defender's defence value, and a damage of -3 marks a shooter with
 * no weapon that applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AirAirAttack
{
	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, Unit defender, bool ambush, int blast, bool simulate, GameState gameState)
	{
		// Layout: index 0 is the attacker, index 1 the defender when there is one, then up to
		// three escorts, then up to three bombers. The nulls hold slots 0 and 1 until damage is
		// known.
		List<List<int>> list = new List<List<int>>();
		list.Add(null);
		if (defender != null)
		{
			list.Add(null);
		}
		AirAirAttack.GetEscort(attacker, defender, location, gameState, list);
		// Bomber support counts only when the defender is itself a strategic-attack unit whose
		// faction has bomber stream. The chosen bombers' summed strength is added to its defence.
		float defenseBonus = 0f;
		if (defender != null && GameSpecialisations.hasBomberStream[defender.faction.index] && defender.State(gameState).unitType.uClass.strategicAttack)
		{
			defenseBonus = AirAirAttack.GetAdjacentBombers(attacker, defender, location, gameState, list);
		}
		int num = 0;
		int num2 = 0;
		Hex defenderHex = null;
		if (defender != null)
		{
			defenderHex = defender.State(gameState).hex;
			// num is what the defender deals back to the attacker, and num2 is what the attacker
			// deals. Either can be -3 when no weapon matches.
			num = AirAirAttack.CalculateDamage(gameState, defender, attacker, location, false, ambush, 0f);
			num2 = AirAirAttack.CalculateDamage(gameState, attacker, defender, location, true, ambush, defenseBonus);
			if (!simulate && App.game.combatRandomising)
			{
				// Adds num times the random value over 5: 40 damage with a draw of 0.5 gives 40 +
				// 4 = 44. Simulated runs draw nothing and keep the base damage.
				num += (int)(num * App.game.SetState(gameState).GetNextRandomDouble() / 5.0);
				num2 += (int)(num2 * App.game.SetState(gameState).GetNextRandomDouble() / 5.0);
			}
		}
		int bombardment = 0;
		// Only strategic-attack attackers carry a bombardment value into their result.
		if (attacker.State(gameState).unitType.uClass.strategicAttack)
		{
			bombardment = attacker.State(gameState).unitType.stats.bombardment;
		}
		int initialAttackerLosses = 0;
		int initialDefenderLosses = 0;
		list[0] = Combat.UnitResult(attacker, initialAttackerLosses, defender, defenderHex, num2, bombardment);
		if (defender != null)
		{
			// -3 means the defender has no weapon that applies to the attacker, so it gets a
			// result with no target or damage.
			if (num != -3)
			{
				list[1] = Combat.UnitResult(defender, initialDefenderLosses, attacker, fromHex, num);
			}
			else
			{
				list[1] = Combat.UnitResult(defender, initialDefenderLosses);
			}
		}
		return list;
	}

	/// <summary>
	/// Does nothing without a defender or when the defender's class id is 6. Otherwise each
	/// neighbour's units[1] of class id 6 that is allied to the defender's alliance is scored by
	/// the damage it would deal to the attacker.
	/// </summary>
	private static void GetEscort(Unit attacker, Unit defender, Hex hex, GameState gameState, List<List<int>> results)
	{
		if (defender != null && defender.State(gameState).unitType.uClass.id != 6)
		{
			Hex[] neighboursArray = hex.GetNeighboursArray();
			List<KeyValuePair<Unit, int>> list = new List<KeyValuePair<Unit, int>>();
			for (int i = 0; i < neighboursArray.Length; i++)
			{
				Unit unit = neighboursArray[i].State(gameState).units[1];
				if (unit != null && unit.State(gameState).unitType.uClass.id == 6 && unit.IsAlliedToAlliance(defender.faction.alliance))
				{
					list.Add(new KeyValuePair<Unit, int>(unit, AirAirAttack.CalculateDamage(gameState, unit, attacker, hex, true, false, 0f)));
				}
			}
			// The sort is ascending, so the up to three escorts with the lowest scores are used.
			list.Sort((KeyValuePair<Unit, int> firstPair, KeyValuePair<Unit, int> nextPair) => firstPair.Value.CompareTo(nextPair.Value));
			int num = 3;
			for (int j = 0; j < Mathf.Min(list.Count, num); j++)
			{
				// Each later escort's share shrinks: a score of 40 gives 20, 10 and then 6 after
				// integer division by 6.
				results.Add(Combat.UnitResult(list[j].Key, 0, attacker, attacker.State(gameState).hex, list[j].Value / (2 * (j + 1))));
			}
		}
	}

	/// <summary>
	/// Collects neighbouring strategic-attack units in units[1] that are allied to the defender and
	/// whose faction has bomber stream, keyed by strength. Each chosen bomber is added to results
	/// with damage -3.
	/// </summary>
	public static float GetAdjacentBombers(Unit attacker, Unit defender, Hex hex, GameState gameState, List<List<int>> results)
	{
		Hex[] neighboursArray = hex.GetNeighboursArray();
		List<KeyValuePair<Unit, int>> list = new List<KeyValuePair<Unit, int>>();
		for (int i = 0; i < neighboursArray.Length; i++)
		{
			Unit unit = neighboursArray[i].State(gameState).units[1];
			if (unit != null)
			{
				if (unit.State(gameState).unitType.uClass.strategicAttack)
				{
					if (unit.faction.alliance.IsAlliedToAlliance(defender.faction.alliance))
					{
						if (GameSpecialisations.hasBomberStream[unit.faction.index])
						{
							list.Add(new KeyValuePair<Unit, int>(unit, unit.State(gameState).strength));
						}
					}
				}
			}
		}
		// The sort is ascending: strengths 4, 7, 9 and 10 give a bonus of 4 + 7 + 9 = 20.
		list.Sort((KeyValuePair<Unit, int> firstPair, KeyValuePair<Unit, int> nextPair) => firstPair.Value.CompareTo(nextPair.Value));
		int num = 3;
		float num2 = 0f;
		for (int j = 0; j < Mathf.Min(list.Count, num); j++)
		{
			num2 += list[j].Value;
			results.Add(Combat.UnitResult(list[j].Key, 0, attacker, hex, -3));
		}
		return num2;
	}

	/// <summary>
	/// The attacker flag says whether shooter is the attacking side. Returns integer damage, or -3
	/// when the shooter has no weapon fitting the target's category and defence type.
	/// </summary>
	private static int CalculateDamage(GameState gameState, Unit shooter, Unit target, Hex hex, bool attacker, bool ambush, float defenseBonus)
	{
		float num = 0f;
		List<Weapon> weapons = shooter.State(gameState).unitType.stats.weapons;
		for (int i = 0; i < weapons.Count; i++)
		{
			WeaponType weaponType = weapons[i].weaponType;
			// A weapon applies if it lists no category or its first category is the target's. A
			// target id of -1 matches any defence type. The first applicable weapon with positive
			// damage wins.
			if (weaponType.categories.Count == 0 || weaponType.categories[0].id == target.State(gameState).unitType.category.id)
			{
				List<CombatType> targets = weaponType.targets;
				for (int j = 0; j < targets.Count; j++)
				{
					if (targets[j].id == -1 || targets[j].id == target.State(gameState).unitType.stats.defenseType.id)
					{
						num = weapons[i].GetDamageOnHex(hex, gameState) + GameCommanders.GetCommanderBonus(shooter, hex, weaponType, gameState);
						break;
					}
				}
				if (num > 0f)
				{
					break;
				}
			}
		}
		if (num == 0f)
		{
			return -3;
		}
		// Experience adds 3 per 10000: 5000 experience adds 1.5.
		num += 3f * shooter.State(gameState).experience / 10000f;
		if (attacker && ambush)
		{
			// Ambush raises only the attacking side's value by a quarter, so 8 becomes 10.
			num += num * 0.25f;
		}
		float num2 = 0f;
		List<Defense> defenses = target.State(gameState).unitType.stats.defenses;
		// Defence is chosen the same way, against the shooter's category and attack type. It stays
		// 0 before bonuses if none applies.
		for (int k = 0; k < defenses.Count; k++)
		{
			DefenseType defenseType = defenses[k].defenseType;
			if (defenseType.categories.Count == 0 || defenseType.categories[0].id == shooter.State(gameState).unitType.category.id)
			{
				List<CombatType> counters = defenseType.counters;
				for (int l = 0; l < counters.Count; l++)
				{
					if (counters[l].id == -1 || counters[l].id == shooter.State(gameState).unitType.stats.attackType.id)
					{
						num2 = GameCommanders.AddCommanderBonus(target, defenses[k], gameState);
						break;
					}
				}
				if (num2 > 0f)
				{
					break;
				}
			}
		}
		num2 += defenseBonus;
		num2 += 3f * target.State(gameState).experience / 10000f;
		num = Mathf.Ceil(num * shooter.GetStrengthEfficiencyMod(gameState));
		int num3 = Combat.DamageFormula(num, num2);
		float num4 = 1f;
		if (attacker)
		{
			// Both branches give the attacking side's capped strength minus the defending side's,
			// floored at 0.
			num4 = Mathf.Max(0, shooter.GetStrengthCapped(gameState) - target.GetStrengthCapped(gameState));
		}
		else
		{
			num4 = Mathf.Max(0, target.GetStrengthCapped(gameState) - shooter.GetStrengthCapped(gameState));
		}
		// Each point of that gap cuts 0.7%: a gap of 10 on 50 gives 50 - 3.5, truncated to 46.
		num3 = (int)(num3 - num3 * num4 / 100f * 0.7f);
		// Both tests pick the defending unit, so damage halves whenever the defender is a night
		// fighter.
		if ((attacker && target.State(gameState).unitType.nightFighter) || (!attacker && shooter.State(gameState).unitType.nightFighter))
		{
			num3 /= 2;
		}
		return num3;
	}

	private static int CalculateAttackerEfficiencyLoss(Unit attacker, Unit defender, GameState gameState)
	{
		float num = 0f;
		num = -50f;
		return (int)num;
	}

	private static int CalculateDefenderEfficiencyLoss(Unit defender, Unit attacker, int defenderLosses, GameState gameState)
	{
		float num = 0f;
		num = -defenderLosses * 0.5f - attacker.GetStrengthCapped(gameState) * 0.2f;
		return (int)num;
	}
}
