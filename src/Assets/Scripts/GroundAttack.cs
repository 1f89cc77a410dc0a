/*
 * Resolves one ground attack between an attacking unit on fromHex and a defender on location,
 * returning a list of unit result rows built by Combat.UnitResult. Execute drives the sequence: it
 * erodes the defender's entrenchment, gathers anti-tank and outflanking support from neighbouring
 * hexes, then computes damage and retaliation through CalculateDamage. Outside simulation it
 * applies random scaling and may convert part of the damage into a retreat, then builds efficiency
 * losses with CalculateEfficiencyLoss. Each helper gets the same results list and appends one row
 * per supporting unit after the fixed attacker and defender rows. When simulate is true,
 * entrenchment is left unchanged, no random values are drawn and damage is not clamped to
 * strength.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Combat;

public static class GroundAttack
{
	private const float outflankingPercentage = 0.3f;
	/// <summary>
	/// Used as the 50% chance that a highRiskReturn attacker's strike goes badly.
	/// </summary>
	private const float envelopmentPercentage = 0.5f;
	private const float ATsupportPercentage = 0.333f;
	private const float minimalEscapePercentage = 0.5f;
	private const float defensiveBonus = 0.2f;
	private const float weakFlanksPenalty = 0.5f;
	private const float maxOutflankPenalty = 0.3f;
	/// <summary>
	/// Offset that centres the speed comparison during retreat; the result is clamped to 0..2×this.
	/// </summary>
	private const int maximumSpeedDifference = 4;
	/// <summary>
	/// Multiplies retaliation damage when ambush is set.
	/// </summary>
	private const float AMBUSH_ATTACK_FACTOR = 0.2f;
	/// <summary>
	/// Multiplies the target's defense on the attacking side when ambush is set.
	/// </summary>
	private const float AMBUSH_DEFENSE_FACTOR = 0.4f;
	private const int bushidoBonus = 2;


	/// <summary>
	/// Row 0 is always the attacker's result and row 1 the defender's when one is given; support
	/// rows follow. The -3 damage value is a "no weapon applies" marker that later steps test with
	/// &gt;= 0 or &gt; 0.
	/// </summary>
	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, Unit defender, bool ambush, int specialAttack, int blast, bool simulate, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>(4);
		results.Add(null);
		if (defender != null)
		{
			results.Add(null);
		}

		int remainingEntrenchment = 0;

		// Entrenchment only matters against a defender whose unit type has category id 0. Example:
		// entrenchment 5 and assault 3 leaves 2 for the damage formula, while 3 against
		// entrenchment 2 leaves 0.
		if (defender != null && defender.State(gameState).unitType.category.id == 0)
		{
			int assaultLose = attacker.State(gameState).unitType.stats.assault + GameCommanders.GetCommanderAssaultBonus(attacker, gameState);
			if (GameSpecialisations.hasGoliath[attacker.faction.index] && attacker.State(gameState).unitType.explosives && attacker.State(gameState).unitType.minelayer)
			{
				assaultLose += 2;
			}
			remainingEntrenchment = location.State(gameState).entrenchment - assaultLose;
			if (remainingEntrenchment < 0)
			{
				remainingEntrenchment = 0;
			}
			if (!simulate)
			{
				// Stored entrenchment is reduced by assault plus commander bonus only; the extra 2
				// from the Goliath rule affects only the value used for this fight.
				GameEntrenchment.ChangeEntrenchment(location, -(attacker.State(gameState).unitType.stats.assault + GameCommanders.GetCommanderAssaultBonus(attacker, gameState)), gameState);
			}
			// On ambush the roles are swapped, so the units supporting the anti-tank fire are
			// taken from around fromHex and fire at the defender.
			if (ambush)
			{
				GetATSupport(defender, attacker, location, fromHex, gameState, results);
			}
			else
			{
				GetATSupport(attacker, defender, fromHex, location, gameState, results);
			}
		}

		int outflankingLoss = 0;


		// An ambushed attack gets no outflanking support, so outflankingLoss stays 0.
		if (!ambush)
		{
			GetOutflankingSupport(attacker, defender, fromHex, location, gameState, out outflankingLoss, results, remainingEntrenchment);
		}
		

		// outflankingLoss lowers the defender's effective strength in both directions, cutting its
		// defense and its return fire.
		int damage = CalculateDamage(gameState, true, attacker, attacker.GetStrengthCapped(gameState), defender, defender.GetStrengthCapped(gameState) - outflankingLoss, fromHex, location, remainingEntrenchment, ambush, results);
		int damageRetaliation = -3;
		// Retaliation is skipped for first-strike attackers, special attack 3 and defenders
		// without weapons, keeping the -3 marker.
		if (!attacker.State(gameState).unitType.firstStrike && specialAttack != 3 && defender.State(gameState).unitType.stats.weapons.Count > 0)
		{
			damageRetaliation = CalculateDamage(gameState, false, defender, defender.GetStrengthCapped(gameState) - outflankingLoss, attacker, attacker.GetStrengthCapped(gameState), fromHex, location, 0, ambush, results);
		}

		Hex retreatHex = null;
		int retreatMoveCost = 0;

		if (!simulate)
		{
			if (attacker.State(gameState).unitType.highRiskReturn)
			{
				// With a random draw r, a failed high-risk strike multiplies retaliation by 1.5 +
				// r/2 and damage by 0.08 + r/4.
				if (App.game.SetState(gameState).GetNextRandomDouble() <= envelopmentPercentage)
				{
					if (damageRetaliation >= 0)
					{
						damageRetaliation = (int)(damageRetaliation * (1.5f + App.game.SetState(gameState).GetNextRandomDouble() / 2f));
					}
					damage = (int)(damage * (0.08f + App.game.SetState(gameState).GetNextRandomDouble() / 4f));
				}
			}
			else if (App.game.combatRandomising)
			{
				// Ordinary randomising scales both values by 0.75 + r/2, about ±25%.
				if (damageRetaliation >= 0)
				{
					damageRetaliation = (int)(damageRetaliation * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
				}
				damage = (int)(damage * (0.75f + App.game.SetState(gameState).GetNextRandomDouble() / 2));
			}

			float percentage = RetreatHex.GetRetreatPercentage(defender, damage, ambush, gameState);
			if (percentage > 0)
			{
				// The unclamped damage is kept so that weak defenders can be blended back toward
				// it below.
				int damageBase = damage;
				damageRetaliation = Mathf.Min(damageRetaliation, attacker.State(gameState).strength);
				damage = Mathf.Min(damage, defender.State(gameState).strength);

				int minimalDamage = (int)(defender.State(gameState).strength * percentage);
				// Speed is movement points divided by the move cost on the defender's terrain.
				// Equal speeds give 4, the midpoint of the 0..8 range.
				float speedDifference = (float)attacker.State(gameState).unitType.stats.mp / attacker.State(gameState).unitType.chassis.GetHexMoveCost(location.GetTerrainType(), App.game.scenario.State(gameState).climate)
										- (float)defender.State(gameState).unitType.stats.mp / defender.State(gameState).unitType.chassis.GetHexMoveCost(location.GetTerrainType(), App.game.scenario.State(gameState).climate)
										+ maximumSpeedDifference;
				speedDifference = Mathf.Max(0, Mathf.Min(speedDifference, maximumSpeedDifference * 2));




				// Adds a share of the gap between damage and the retreat floor. Example: strength
				// 100, percentage 0.5 gives 50; with damage 80 and equal speeds the bonus is
				// 30×4/8 = 15, so the floor is 65.
				int speedBonus = (int)((damage - minimalDamage) * speedDifference / (maximumSpeedDifference * 2));
				minimalDamage += speedBonus;

				// The weight a is 1 − s/√(1+s²), where s is strength/25. It falls toward 0 as
				// strength grows and is divided further by experience. Strength 100 with
				// experience factor 0 gives a ≈ 0.03, so 0.03×80 + 65×0.97 ≈ 65.
				float a = defender.State(gameState).strength / 25;
				a = a / Mathf.Sqrt(1 + Mathf.Pow(a, 2));
				a = 1 - a;
				a = a / (1 + GameExperience.GetExperienceFactor(defender, gameState) * 19);

				minimalDamage = (int)(damageBase * a + minimalDamage * (1 - a));

				// Retreat only happens if the blended floor is below the damage and a retreat hex
				// within range 2 is found; otherwise full damage stands.
				if (minimalDamage < damage)
				{
					retreatHex = RetreatHex.FindInRange(defender, fromHex, 2, out retreatMoveCost, gameState);
					if (retreatHex != null)
					{
						if (damageRetaliation > 0)
						{
							// Retaliation shrinks in proportion, e.g. 20×65/80 = 16.
							damageRetaliation = damageRetaliation * minimalDamage / damage;
						}
						damage = minimalDamage;

						// The popup is shown only on the real game state and only when the
						// player's alliance is the one acting.
						if (!simulate && !gameState.IsSimulated() && App.game.scenario.state.currentAlliance.IsPlayerAlliance())
						{
							GeneralUI.instance.tutorialPopup.Show("retreat", 0);
						}
					}
				}
			}
			else
			{
				damageRetaliation = Mathf.Min(damageRetaliation, attacker.State(gameState).strength);
				damage = Mathf.Min(damage, defender.State(gameState).strength);
			}
		}

		// For the attacker's row the defender is passed as shooter, so the efficiency loss is
		// based on the defender's strength.
		results[0] = Combat.UnitResult(attacker, CalculateEfficiencyLoss(defender, attacker, damage, damageRetaliation, false, 0, gameState), defender, defender.State(gameState).hex, damage, fromHex);

		if (defender != null)
		{
			if (!attacker.State(gameState).unitType.firstStrike)
			{
				results[1] = Combat.UnitResult(defender, CalculateEfficiencyLoss(attacker, defender, damage, damageRetaliation, true, retreatMoveCost, gameState), attacker, fromHex, damageRetaliation, retreatHex);
			}
			else
			{
				// A first-strike attacker takes no retaliation, so the defender's row is built
				// without retaliation damage or a retreat hex.
				results[1] = Combat.UnitResult(defender, CalculateEfficiencyLoss(attacker, defender, damage, damageRetaliation, true, retreatMoveCost, gameState));
			}
		}
		return results;
	}

	/// <summary>
	/// Returns the first unit found in hexes that is the top unit of its hex, belongs to the
	/// defender's alliance and has the supportART class; returns null if none matches.
	/// </summary>
	private static Unit GetArtillerySupport(List<Hex> hexes, GameState gameState, Unit defender)
	{
		Unit result = null;
		for (int j = 0; j < hexes.Count; j++)
		{
			Unit unit = hexes[j].State(gameState).units[0];
			if (unit != null && unit.faction.alliance.id == defender.faction.alliance.id && unit.State(gameState).unitType.uClass.supportART)
			{
				result = unit;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Support fire only applies against attackers whose defense type is named "mechanized" and
	/// only when the defender is not a mines class. A defender that is itself anti-tank support
	/// gets this help only with the PakFront specialisation. Each neighbour not behind an
	/// escarpment is checked for an allied supportAT unit.
	/// </summary>
	private static void GetATSupport(Unit attacker, Unit defender, Hex fromHex, Hex hex, GameState gameState, List<List<int>> results)
	{
		if (!defender.State(gameState).unitType.uClass.mines && attacker.State(gameState).unitType.stats.defenseType.name == "mechanized")
		{
			if (!defender.State(gameState).unitType.uClass.supportAT || GameSpecialisations.hasPakFront[defender.faction.index])
			{
				Hex[] links = hex.links;
				List<KeyValuePair<Unit, int>> supports = new List<KeyValuePair<Unit, int>>();

				for (int i = 0; i < 6; i++)
				{
					if (links[i] != null && !hex.HasEscarpments(i))
					{
						Unit unit = links[i].State(gameState).units[0];
						if (unit != null && unit.faction.alliance.IsAlliedToAlliance(defender.faction.alliance) && unit.State(gameState).unitType.uClass.supportAT)
						{
							// Supporters fire as retaliation, with no entrenchment and no ambush
							// modifiers.
							supports.Add(new KeyValuePair<Unit, int>(unit, CalculateDamage(gameState, false, unit, attacker, fromHex, hex, 0, false, results)));
						}
					}
				}

				// The sort is ascending by computed damage, so -3 entries come first and the first
				// three rows are taken from that order.
				supports.Sort(delegate (KeyValuePair<Unit, int> firstPair, KeyValuePair<Unit, int> nextPair)
				{
					return firstPair.Value.CompareTo(nextPair.Value);
				});


				for (int i = 0; i < Mathf.Min(supports.Count, 3); i++)
				{
					results.Add(Combat.UnitResult(supports[i].Key, 0, attacker, fromHex, supports[i].Value));
				}
			}
		}
	}

	/// <summary>
	/// Only applies to defenders of class id 2. It looks at the two hexes flanking fromHex in the
	/// attack direction, e.g. direction 0 checks 5 and 1, for allied heavy-treaded class-2 units.
	/// It returns the largest strength-scaled excess of their matching defense over baseDefense.
	/// Each contributing unit gets a row with the -3 damage marker.
	/// </summary>
	private static int GetArmourSupport(Unit attacker, Unit defender, Hex fromHex, Hex location, int baseDefense, GameState gameState, List<List<int>> results)
	{
		if (defender.State(gameState).unitType.uClass.id == 2)
		{
			int maximum = 0;
			int dir = fromHex.GetHexDirection(location);
			Unit[] unitsHeavyTreaded = new Unit[2];
			for (int i = 0; i < 2; i++)
			{
				int dirSide = (dir - 1 + i * 2 + 6) % 6;
				if (fromHex.links[dirSide] != null && !fromHex.HasEscarpments(dirSide))
				{
					Unit unit = fromHex.links[dirSide].State(gameState).units[0];
					if (unit != null && unit.State(gameState).unitType.heavyTreaded && unit.State(gameState).unitType.uClass.id == 2 && unit.IsAlliedToAlliance(defender.alliance))
					{
						unitsHeavyTreaded[i] = unit;
					}
				}
			}
			for (int j = 0; j < 2; j++)
			{
				if (unitsHeavyTreaded[j] != null)
				{
					int def = 0;
					List<Defense> defenses = unitsHeavyTreaded[j].State(gameState).unitType.stats.defenses;
					for (int i = 0; i < defenses.Count; i++)
					{
						if (defenses[i].defenseType.categories.Count == 0 || defenses[i].defenseType.categories[0].id == attacker.State(gameState).unitType.category.id)
						{
							List<CombatType> targets = defenses[i].defenseType.counters;
							for (int j2 = 0; j2 < targets.Count; j2++)
							{
								if (targets[j2].id == -1 || targets[j2].id == attacker.State(gameState).unitType.stats.attackType.id)
								{
									def = GameCommanders.AddCommanderBonus(unitsHeavyTreaded[j], defenses[i], gameState);
									break;
								}
							}
							// Only the first defense entry whose value exceeds baseDefense counts
							// for each unit. Example: 12 against 8 at strength 50 gives 4×50/100 =
							// 2.
							if (def - baseDefense > 0)
							{
								int damage = (def - baseDefense) * unitsHeavyTreaded[j].State(gameState).strength / 100;
								if (damage > maximum)
								{
									maximum = damage;
								}
								results.Add(Combat.UnitResult(unitsHeavyTreaded[j], 0, defender, location, -3));
								break;

							}
						}
					}
				}
			}
			return maximum;
		}
		return 0;
	}

	/// <summary>
	/// Works out how much of the defender's strength is pinned by friendly units on the far side of
	/// it, capped at 30% of that strength.
	/// </summary>
	private static void GetOutflankingSupport(Unit attacker, Unit defender, Hex fromHex, Hex hex, GameState gameState, out int strengthLoss, List<List<int>> results, int entrenchment)
	{
		strengthLoss = 0;
		if (defender == null)
		{
			// Only logs details; the next line still reads defender's state.
			Debug.Log("" + attacker.State(gameState).unitType.name + " " + fromHex.x + ","+ fromHex.y + " " + hex.x + "," + hex.y);
		}
		if (defender.State(gameState).unitType.uClass.mines)
		{
			return;
		}
		int baseDamage = CalculateDamage(gameState, true, attacker, defender, fromHex, hex, entrenchment, false, results);
		byte count = 0;

		// Starting at the direction to fromHex plus 2 walks the three neighbours away from the
		// attacker. The middle one (i == 1) is directly opposite fromHex.
		int indexHex = (hex.GetHexDirection(fromHex) + 2) % 6;
		for (int i = 0; i < 3; i++)
		{
			if (hex.links[indexHex] != null && !hex.HasEscarpments(indexHex))
			{
				Unit unit = hex.links[indexHex].State(gameState).units[0];
				if (unit != null && unit.id != attacker.id && unit.faction.alliance.IsAlliedToAlliance(attacker.faction.alliance) && unit.State(gameState).unitType.category.id == 0
					&& unit.State(gameState).unitType.CanEnterHex(hex, unit.State(gameState).hex, gameState) && GameTargetting.HasWeaponAgainstTarget(unit.State(gameState).unitType, defender.State(gameState).unitType))
				{
					bool countUnit = true;
					// A helper is rejected if its own hex touches fromHex or sits next to another
					// category-0 unit of the defender's alliance.
					Hex[] links = unit.State(gameState).hex.GetNeighboursArray();
					for (int j = 0; j < links.Length; j++)
					{
						if (links[j].id == fromHex.id)
						{
							countUnit = false;
							break;
						}
						Unit unitCycle = links[j].State(gameState).units[0];
						if (unitCycle != null && unitCycle.State(gameState).unitType.category.id == 0 && unitCycle.id != defender.id && unitCycle.faction.alliance.id == defender.faction.alliance.id)
						{
							countUnit = false;
							break;
						}
					}
					if (countUnit)
					{
						// Holding the opposite hex counts as full encirclement, and so does having
						// both flanks; count >= 2 selects the 50% rate below, otherwise 30%.
						if (i == 1)
						{
							count = 2;
						}
						else
						{
							++count;
						}
						int damageSupport = CalculateDamage(gameState, true, unit, defender, fromHex, hex, 0, false, results);
						strengthLoss += damageSupport;
						results.Add(Combat.UnitResult(unit, 0, defender, hex, -2));
					}
				}
			}
			indexHex = (indexHex + 1) % 6;
		}
		if (count < 2)
		{
			strengthLoss = (int)(strengthLoss * 0.3f);
		}
		else
		{
			strengthLoss = (int)(strengthLoss * 0.5f);
		}
		if (strengthLoss + baseDamage == 0)
		{
			strengthLoss = 0;
		}
		else
		{
			// Converts support damage into a share of strength. Example: strength 100, base damage
			// 40, one flank with 20 gives 6, and 100×6/46 = 13.
			strengthLoss = defender.State(gameState).strength * strengthLoss / (strengthLoss + baseDamage);
			if (defender.State(gameState).strength * 0.3f < strengthLoss)
			{
				strengthLoss = (int) (defender.State(gameState).strength * 0.3f);
			}
		}
	}

	/// <summary>
	/// Uses both units' capped strengths as the effective strengths.
	/// </summary>
	private static int CalculateDamage(GameState gameState, bool attacking, Unit shooter, Unit target, Hex fromHex, Hex location, int entrenchment, bool ambush, List<List<int>> results)
	{
		return CalculateDamage(gameState, attacking, shooter, shooter.GetStrengthCapped(gameState), target, target.GetStrengthCapped(gameState), fromHex, location, entrenchment, ambush, results);
	}

	/// <summary>
	/// Damage comes from the first weapon that fits the target's category and defense type, and
	/// defense from the first defense entry that fits the shooter's category and attack type. Both
	/// are then changed by experience, rivers, terrain, entrenchment, ambush, specialisations,
	/// efficiency and strength before Combat.DamageFormula. attacking is true for the attacker's
	/// strike and false for retaliation and support fire.
	/// </summary>
	private static int CalculateDamage(GameState gameState, bool attacking, Unit shooter, int shooterStrength, Unit target, int targetStrength, Hex fromHex, Hex location, int entrenchment, bool ambush, List<List<int>> results)
	{
		float damage = -3;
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
						damage = weapons[i].GetDamageOnHex(location, gameState) + GameCommanders.GetCommanderBonus(shooter, location, weapons[i].weaponType, gameState);
						break;
					}
				}
				// A weapon whose category fits but which gives no positive damage does not stop
				// the search, so a later weapon can still apply.
				if (damage > 0)
				{
					if (GameSpecialisations.hasGoliath[shooter.faction.index] && shooter.State(gameState).unitType.explosives && shooter.State(gameState).unitType.minelayer)
					{
						damage += 3 * location.GetTerrainTypeStats(gameState).cover / 100;
					}
					if (GameSpecialisations.hasPakFront[shooter.faction.index] && shooter.State(gameState).unitType.uClass.supportAT && target.State(gameState).unitType.stats.defenseType.name == "mechanized")
					{
						damage += 2;
					}
					break;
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

		// No matching weapon means this unit cannot fire at the target at all.
		if (damage == -3)
		{
			return -3;
		}
		// Experience adds up to 3 at 10000.
		damage += 3f * shooter.State(gameState).experience / 10000f;
		if (attacking && shooter.State(gameState).unitType.uClass.defensive)
		{
			damage = damage * 0.7f;
		}
		// Attacking fire comes from fromHex into location and retaliation goes the other way, so
		// each side's river penalty is taken from the hex that unit stands on.
		if (attacking)
		{
			if (fromHex.riverType != -1 && !shooter.State(gameState).unitType.uClass.riverImmune)
			{
				damage = damage * GetRiverAttackMod(gameState);
			}
			if (location.riverType != -1 && !target.State(gameState).unitType.uClass.riverImmune)
			{
				defense = defense * GetRiverDefenseMod(gameState);
			}
		}
		else
		{
			if (location.riverType != -1 && !shooter.State(gameState).unitType.uClass.riverImmune)
			{
				damage = damage * GetRiverAttackMod(gameState);
			}
			if (fromHex.riverType != -1 && !target.State(gameState).unitType.uClass.riverImmune)
			{
				defense = defense * GetRiverDefenseMod(gameState);
			}
		}
		// Both branches use the defender's hex, picking its offensive or defensive terrain bonus.
		if (attacking)
		{
			damage = damage * location.GetTerrainTypeStats(gameState).offensive_bonus;
		}
		else
		{
			damage = damage * location.GetTerrainTypeStats(gameState).defensive_bonus;
		}
		if (attacking)
		{
			if (target.State(gameState).unitType.uClass.defensive)
			{
				defense = defense * 0.7f;
			}
			if (target.State(gameState).unitType.weakFlanks)
			{
				// Weak flanks lose half the fraction removed by outflanking. Example: strength 100
				// and effective 70 cut defense by 15%.
				defense -= defense * (target.State(gameState).strength - targetStrength) / target.State(gameState).strength * weakFlanksPenalty;
			}
		}
		defense += 3f * target.State(gameState).experience / 10000f;

		if (attacking && target.State(gameState).unitType.category.id == 0 && entrenchment > 0)
		{
			// Example: effective strength 100 with entrenchment 4 adds 2 defense.
			defense += targetStrength / 100f * entrenchment / 10f * 5f;
		}

		if (ambush)
		{
			if (attacking)
			{
				defense = defense * AMBUSH_DEFENSE_FACTOR;
			}
			else
			{
				damage = damage * AMBUSH_ATTACK_FACTOR;
			}
		}
		if (shooter.State(gameState).unitType.uClass.name == "infantry" && GameSpecialisations.hasAuftragstaktik[shooter.faction.index])
		{
			damage += 3;
		}
		damage = damage * shooter.GetEfficiencyMod(gameState) * shooterStrength / 100;
		if (!attacking && shooter.State(gameState).supply < 30 && GameSpecialisations.hasBushidoCode[shooter.faction.index])
		{
			// Integer arithmetic: strength 100 at supply 0 adds 2, and at supply 15 adds 1.
			damage += bushidoBonus * shooterStrength / 100 * (30 - shooter.State(gameState).supply) / 30;
		}
		// Only half the defense scales with efficiency and strength. Example: defense 10,
		// efficiency 1, strength 50 gives 2.5 + 5 = 7.5.
		defense = defense * target.GetEfficiencyMod(gameState) * targetStrength / 100 / 2 + defense / 2;

		int d = Combat.DamageFormula(damage, defense);

		return d;
	}

	/// <summary>
	/// Returns a negative efficiency change for target. shooter is the opposing unit, whose capped
	/// strength sets the base loss of strength/10.
	/// </summary>
	private static int CalculateEfficiencyLoss(Unit shooter, Unit target, int shooterLosses, int targetLosses, bool attacker, float retreatEfficiencyLoss, GameState gameState)
	{
		int strength = shooter.GetStrengthCapped(gameState);
		float efficiencyLoss = strength / 10;
		if (shooterLosses > 0)
		{
			// Example: a base of 10 with targetLosses 20 gives (10 + 2)/2 = 6.
			efficiencyLoss = (efficiencyLoss + efficiencyLoss * targetLosses / 100) / 2;
		}
		if (attacker)
		{
			efficiencyLoss += (shooter.State(gameState).unitType.stats.shock + GameCommanders.GetCommanderShockBonus(shooter, gameState)) * shooter.GetStrengthEfficiencyMod(gameState);
		}
		if (target.State(gameState).unitType.unreliable)
		{
			efficiencyLoss += 10;
		}
		// Experience 10000 halves the loss and cuts the retreat cost by 70%.
		efficiencyLoss = efficiencyLoss - efficiencyLoss * 0.5f * target.State(gameState).experience / 10000;
		retreatEfficiencyLoss *= 1 - 0.7f * target.State(gameState).experience / 10000;
		efficiencyLoss += retreatEfficiencyLoss;
		if (target.State(gameState).supply != 100)
		{
			// Example: supply 50 at strength 100 adds 10×100/100 = 10.
			efficiencyLoss += (100 - target.State(gameState).supply) * 20 / 100 * strength / 100;
		}
		return (int) -efficiencyLoss;
	}

	/// <summary>
	/// Index 0 of the climate's river factors scales attack damage and index 1 scales defense.
	/// </summary>
	private static float GetRiverAttackMod(GameState gameState)
	{
		return App.game.scenario.State(gameState).climate.river_factor[0];
	}

	private static float GetRiverDefenseMod(GameState gameState)
	{
		return App.game.scenario.State(gameState).climate.river_factor[1];
	}
}
