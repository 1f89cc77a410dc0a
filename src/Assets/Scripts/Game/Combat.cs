/*
 * Resolves an attack between units and applies its results to a game state. ResolveCombat spreads
 * a blast attack over every hex in range. ResolveSingleCombat asks CalculateDamage, which hands
 * the attack to one attack class chosen by the attacker's kind, for a list of per-unit result
 * rows. It applies those rows in three passes: snapshot strengths, then apply damage, retreats and
 * hex damage, then derive losses for experience, commanders and bonuses. Each row is a List<int>
 * built by UnitResult and read through the index constants. History, UI, effects and random
 * resource bonuses run only when gameState is not simulated.
 */
using UnityEngine;
using static Combat;
using System.Collections.Generic;

public class Combat
{
    /// <summary>
    /// Indices into each result row. Entries 0 to 7 are filled by UnitResult in this order.
    /// ResolveSingleCombat appends wasUnitVisible only when the state is not simulated.
    /// </summary>
    public const int unitId = 0;
    public const int efficiencyLoss = 1;
    public const int targetUnit = 2;
    public const int targetHex = 3;
    public const int damageToUnit = 4;
    public const int damageToHex = 5;
    public const int retreatOrBlocked = 6;
    public const int attackType = 7;
    public const int wasUnitVisible = 8;

    /// <summary>
    /// Negative codes stored in the damageToUnit slot when no damage is dealt. A value of -1 or
    /// lower does not count as a battle by itself, and only values above 0 count as damage for
    /// forced labour.
    /// </summary>
    public const int shootButNoDamage = -1;
    public const int aimButDontShoot = -2;
    public const int noReactionAtAll = -3;

    /// <summary>
    /// factor and averageDamage shape DamageFormula. averageDamage is also the efficiency cost for
    /// each hex a unit retreats in RetreatHex.
    /// </summary>
    public const float factor = 3;
    public const int averageDamage = 30;

    /// <summary>
    /// Above defense, damage grows linearly: attack 20 against defense 10 gives 30 + 10 * 3 = 60.
    /// Otherwise the second line equals 30 * (attack / defense)^(defense / 10), so equal values
    /// give exactly 30 from both branches, and attack 5 against defense 10 gives 30 * 0.5 = 15. The
    /// int cast truncates toward zero.
    /// </summary>
    public static int DamageFormula(float attack, float defense)
    {
        if (attack > defense)
            return (int)(averageDamage + (attack - defense) * factor);

        return (int)(Mathf.Pow(attack, factor * defense / averageDamage) * (averageDamage / Mathf.Pow(defense, factor * defense / averageDamage)));
    }

    /// <summary>
    /// Shorter overloads attack from the attacker's current hex, with ambush false and
    /// specialAttack 0 unless given.
    /// </summary>
    public static List<List<int>> ResolveCombat(Unit attacker, Unit defender, Hex location, GameState gameState)
    {
        return ResolveCombat(attacker, defender, attacker.State(gameState).hex, location, false, 0, gameState);
    }

    public static List<List<int>> ResolveCombat(Unit attacker, Unit defender, Hex location, bool ambush, GameState gameState)
    {
        return ResolveCombat(attacker, defender, attacker.State(gameState).hex, location, ambush, 0, gameState);
    }

    public static List<List<int>> ResolveCombat(Unit attacker, Unit defender, Hex location, bool ambush, int specialAttack, GameState gameState)
    {
        return ResolveCombat(attacker, defender, attacker.State(gameState).hex, location, ambush, specialAttack, gameState);
    }
    /// <summary>
    /// A unit with a blast stat hits the chosen hex and every other hex within that radius;
    /// otherwise only the target hex is resolved.
    /// </summary>
    public static List<List<int>> ResolveCombat(Unit attacker, Unit defender, Hex fromHex, Hex location, bool ambush, int specialAttack, GameState gameState)
    {
        if (attacker.State(gameState).unitType.stats.blast > 0)
        {
            List<List<int>> results = new List<List<int>>();

            List<Hex> hexes = Map.GetHexesInRange(location, attacker.State(gameState).unitType.stats.blast);

            // The centre hex keeps the chosen defender and blast 0, so CalculateDamage handles it
            // as an ordinary attack. If it yields null (an ambush with no target), the empty list
            // is kept.
            results = ResolveSingleCombat(attacker, defender, fromHex, location, ambush, specialAttack, 0, gameState) ?? results;

            for (int i = 0; i < hexes.Count; i++)
            {
                if (hexes[i].id != location.id)
                {
                    // Outer hexes get no defender, so ResolveSingleCombat picks one. They pass
                    // their distance from the centre as blast, e.g. 1 for the adjacent ring, which
                    // routes them to BlastAttack. Each call applies its own damage before the next
                    // hex is resolved.
                    List<List<int>> res = ResolveSingleCombat(attacker, null, fromHex, hexes[i], ambush, specialAttack, Map.GetHexDistance(location, hexes[i]), gameState);
                    for (int j = 0; res != null && j < res.Count; j++)
                    {
                        results.Add(res[j]);
                    }
                }
            }

            return results;
        }
        else
        {
            return ResolveSingleCombat(attacker, defender, fromHex, location, ambush, specialAttack, 0, gameState);
        }
    }


	/// <summary>
	/// Turns the raw rows from CalculateDamage into changes to gameState. The passes must stay in
	/// this order: strengths are snapshotted before any damage, so the losses in the last pass and
	/// GetVisualDamage measure only this combat. Returns null only for an ambush that finds no
	/// target.
	/// </summary>
	public static List<List<int>> ResolveSingleCombat(Unit attacker, Unit defender, Hex fromHex, Hex location, bool ambush, int specialAttack, int blast, GameState gameState)
    {
        if (defender == null)
        {
            // Special attack 4 takes whatever occupies slot 1 of the target hex, possibly null,
            // instead of asking the targeting rules.
            if(specialAttack == 4)
            {
                defender = location.State(gameState).units[1];
            }
            else
            {
                defender = GameTargetting.GetValidTargetOnHex(attacker, location, gameState);
            }
        }
        if (ambush && defender == null)
            return null;

        // Each row describes one unit's part in the fight. Rows for units other than the attacker
        // may move that unit in the retreat step below.
        List<List<int>> results = CalculateDamage(attacker, defender, fromHex, location, ambush, specialAttack, blast, false, gameState);
        for (int i = 0; i < results.Count; i++)
        {
            Unit unit = App.game.scenario.GetUnitById(results[i][Combat.unitId], gameState);
            unit.SetState(gameState).prevStrength = unit.State(gameState).strength;
            for (int j = 0; j < unit.State(gameState).cargo.Count; j++)
            {
                unit.State(gameState).cargo[j].SetState(gameState).prevStrength = unit.State(gameState).cargo[j].State(gameState).strength;
            }
            // Visibility to the player's alliance is taken before damage and retreats, and
            // appended at index wasUnitVisible.
            if (!gameState.IsSimulated())
                results[i].Add(GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, gameState) ? 1 : 0);
        }
        for (int i = 0; i < results.Count; i++)
        {
            List<int> result = results[i];
            Unit unitAttack = App.game.scenario.GetUnitById(result[unitId], gameState);
            unitAttack.SetLastActionPhase(gameState);
            unitAttack.AddEfficiency(result[efficiencyLoss], gameState);
            // A target id of -1 means the row has no target, only efficiency and hex damage.
            if (result[targetUnit] > -1)
            {
                Unit unitDefend = App.game.scenario.GetUnitById(result[targetUnit], gameState);
                int damage = result[damageToUnit];
                // Damage is skipped on an already dead target, but the reveal step below still
                // runs.
                if (unitDefend.IsAlive(gameState)) {
                    // Ordinary units take the damage themselves and pass a share to their cargo.
                    // Containers take nothing directly and follow their cargo instead.
                    if (!unitDefend.State(gameState).unitType.container)
                    {
                        // Cargo is copied first, so the loop works on the units carried before
                        // Damage runs.
                        Unit[] units = new Unit[unitDefend.State(gameState).cargo.Count];
                        for (int j = 0; j < units.Length; j++)
                        {
                            units[j] = unitDefend.State(gameState).cargo[j];
                        }
                        unitDefend.Damage(damage, gameState);
                        if (!gameState.IsSimulated())
                        {
                            if (unitDefend.IsDead(gameState))
                            {
                                unitAttack.faction.stats.AddKill(unitAttack, unitDefend);
                            }
                            unitDefend.history.RegisterDamageBy(unitAttack, GetVisualDamage(unitDefend, damage));
                        }
                        // Torpedo attackers and special attack 1 do not harm cargo. Otherwise each
                        // living cargo unit takes half the damage, or a quarter if the carrier has
                        // armoured cargo. For example, 30 damage gives 15 or 7 by integer
                        // division.
                        if(!unitAttack.State(gameState).unitType.torpedo && specialAttack != 1)
                        {
                            for (int j = 0; j < units.Length; j++)
                            {
                                if (units[j].IsAlive(gameState))
                                {
                                    if (!unitDefend.State(gameState).unitType.armouredCargo)
                                    {
                                        units[j].Damage(damage / 2, gameState);
                                    }
                                    else
                                    {
                                        units[j].Damage(damage / 4, gameState);
                                    }
                                    if (!gameState.IsSimulated())
                                    {
                                        units[j].history.RegisterDamageBy(unitAttack, GetVisualDamage(units[j], damage / 2));
                                    }
                                }
                                else
                                {
                                    if (!gameState.IsSimulated())
                                    {
                                        // Cargo that is already dead is recorded as losing all of
                                        // its previous strength in 10-point steps; prevStrength 41
                                        // gives 5.
                                        units[j].history.RegisterDamageBy(unitAttack, (units[j].state.prevStrength + 9) / 10);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every cargo unit takes the full damage, then the container's strength
                        // becomes the integer mean of its cargo: cargo at 60 and 41 gives 50. An
                        // empty container, or one whose mean is 0, takes 100 damage.
                        int damagePerUnit = damage;
                        Unit[] units = new Unit[unitDefend.State(gameState).cargo.Count];
                        for (int j = 0; j < units.Length; j++)
                        {
                            units[j] = unitDefend.State(gameState).cargo[j];
                        }
                        for (int j = 0; j < units.Length; j++)
                        {
                            units[j].Damage(damagePerUnit, gameState);
                            if (!gameState.IsSimulated())
                            {
                                if (units[j].IsDead(gameState))
                                {
                                    unitAttack.faction.stats.AddKill(unitAttack, units[j]);
                                }
                                units[j].history.RegisterDamageBy(unitAttack, GetVisualDamage(units[j], damagePerUnit));
                            }
                        }
                        int averageCargoStrength = 0;
                        if (unitDefend.State(gameState).cargo.Count > 0)
                        {
                            for (int j = 0; j < unitDefend.State(gameState).cargo.Count; j++)
                            {
                                averageCargoStrength += unitDefend.State(gameState).cargo[j].State(gameState).strength;
                            }
                            averageCargoStrength /= unitDefend.State(gameState).cargo.Count;
                        }
                        if (averageCargoStrength > 0)
                        {
                            unitDefend.SetState(gameState).strength = averageCargoStrength;
                        }
                        else
                        {
                            unitDefend.Damage(100, gameState);
                        }
                    }
                }
                // An attacker hidden from the target's alliance is revealed along with its hex,
                // unless it is a submarine that stays hidden.
                if (!unitAttack.State(gameState).visible[unitDefend.faction.alliance.id] && !AbilitySubmarine.IsUnitHiddenSubmarine(unitAttack, unitDefend.faction.alliance, gameState))
                {
                    GameLOS.RevealHex(unitAttack.State(gameState).hex, unitDefend.faction.alliance, gameState);
                    GameLOS.RevealUnit(unitAttack, unitDefend.faction.alliance, gameState);
                    if (!gameState.IsSimulated())
                        unitAttack.visuals.Fade(1);
                }
            }
            else
            {
                if (!gameState.IsSimulated())
                    result.Add(0);
            }
            // Only rows for units other than the attacker move, and the row's hex becomes their
            // new position. prevHex must be set before the hex changes, because the entrenchment
            // reset, the capture and the fog update read it.
            if (unitAttack.id != attacker.id && result[retreatOrBlocked] != -1)
            {
                Hex retreat = Map.GetHexById(result[retreatOrBlocked]);
                unitAttack.SetState(gameState).SetPrevHex(unitAttack.State(gameState).hex, gameState);
                // The old slot for the unit's field is cleared before the new one is filled,
                // keeping one occupant per field per hex.
                unitAttack.State(gameState).hex.SetState(gameState).units[unitAttack.State(gameState).unitType.field] = null;
                unitAttack.SetState(gameState).hex = retreat;
                retreat.SetState(gameState).units[unitAttack.State(gameState).unitType.field] = unitAttack;
                unitAttack.State(gameState).prevHex.SetState(gameState).entrenchment = 0;
                if (unitAttack.CanCaptureHexes(gameState))
                {
                    List<Hex> hexes = new List<Hex>() { unitAttack.State(gameState).prevHex, unitAttack.State(gameState).hex };
                    GameTerritory.CaptureHexes(unitAttack.faction, hexes, gameState);
                }
                GameLOS.UpdateUnitVisibility(unitAttack, gameState);
                GameRadarLOS.UpdateUnitVisibility(unitAttack, gameState);
                GameLOS.FoWChange(retreat, unitAttack.State(gameState).prevHex, unitAttack, unitAttack.State(gameState).unitType, unitAttack.State(gameState).unitType, unitAttack.alliance, gameState);
            }
            // Hex damage is applied for every row, with or without a target.
            location.Damage(result[damageToHex], gameState);
        }
        // Runs after all rows are applied, so loss is prevStrength minus strength for this combat:
        // 80 before and 62 after gives 18.
        for (int i = 0; i < results.Count; i++)
        {
            Unit unitAttack = App.game.scenario.GetUnitById(results[i][unitId], gameState);
            int loss = unitAttack.State(gameState).prevStrength - unitAttack.State(gameState).strength;
            GameCommanders.CheckIfCommanderGetsWounded(unitAttack, loss, gameState);
            GameExperience.GainCombatExperience(
                unitAttack,
                App.game.scenario.GetUnitById(results[i][targetUnit], gameState),
                results[i][damageToUnit],
                loss,
                gameState
            );
            if (!gameState.IsSimulated())
            {
                // A negative damage code alone does not count as a battle; taking any loss does.
                if (results[i][damageToUnit] > -1 || loss > 0)
                {
                    unitAttack.history.battles++;
                }

                // Field medics refund a random share of the unit's first cost when it survives
                // losses. Random.Range with ints excludes its maximum, so cost 300 and loss 50
                // give 300 * 50 / 100 / 3 = 50, and an amount from 0 to 49.
                if (loss > 0 && unitAttack.IsAlive(gameState) && unitAttack.State(gameState).originalType.uClass.id == 0 && GameSpecialisations.hasFieldMedics[unitAttack.faction.index])
                {
                    int amount = Random.Range(0, unitAttack.State(gameState).originalType.stats.costs[0] * loss / 100 / 3);
                    if (amount > 0)
                    {
                        unitAttack.faction.AddResources(amount, gameState);
                        App.map.effectManager.PlayValueText(2, unitAttack.State(gameState).hex.position + new Vector3(0, 0.7f, 0), Quaternion.identity, "+" + amount + "a");
                    }
                }

                // Forced labour pays damage / 5 (37 damage gives 7). It applies when a category 0
                // melee attacker hits a category 0 target with no supply and efficiency of at most
                // 20.
                if (results[i][damageToUnit] > 0 &&
                    unitAttack.State(gameState).unitType.category.id == 0 &&
                    unitAttack.State(gameState).unitType.stats.range == 0 &&
                    GameSpecialisations.hasForcedLabour[unitAttack.faction.index])
                {
                    // The target is looked up in App.game.actualGameState rather than gameState,
                    // and its category, supply and efficiency are read through its state property.
                    Unit target = App.game.scenario.GetUnitById(results[i][targetUnit], App.game.actualGameState);

                    if (target.state.unitType.category.id == 0 &&
                        target.state.supply == 0 &&
                        target.state.efficiency <= 20)
                    {
                        int amount = results[i][damageToUnit] / 5;

                        if (amount > 0)
                        {
                            unitAttack.faction.AddResources(amount, gameState);
                            // A target killed by the hit gets its text shown at its previous hex.
                            if (target.IsAlive())
                            {
                                App.map.effectManager.PlayValueText(2, target.State(gameState).hex.position + new Vector3(0, 0.7f, 0), Quaternion.identity, "+" + amount + "a");
                            }
                            else
                            {
                                App.map.effectManager.PlayValueText(2, target.State(gameState).prevHex.position + new Vector3(0, 0.7f, 0), Quaternion.identity, "+" + amount + "a");
                            }

                        }
                    }
                }
            }
        }
        // Kamikaze units die after the attack if still alive. Single-shot units have their
        // strength set to 0 before dying, so later blast hexes resolved with the same attacker
        // skip that branch.
        if (attacker.State(gameState).strength > 0 && attacker.State(gameState).unitType.kamikaze)
        {
            if (!gameState.IsSimulated())
            {
                attacker.history.AddHistory(new List<string>() { "kamikaze", "", Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.State(gameState).date.ToString() });
                GeneralUI.gameUI.OnUnitDeath(attacker, null, attacker.State(gameState).hex);
            }
            attacker.Die(gameState);
        }
        if (attacker.State(gameState).strength > 0 && attacker.State(gameState).unitType.singleShot)
        {
            if (!gameState.IsSimulated())
            {
                attacker.history.AddHistory(new List<string>() { "nuke", "", Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.State(gameState).date.ToString() });
                GeneralUI.gameUI.OnUnitDeath(attacker, null, attacker.State(gameState).hex);
            }
            attacker.SetState(gameState).strength = 0;
            attacker.Die(gameState);
        }

        // An advance into the target hex is queued for an attacker with range 0 when either the
        // attacker is land or the defender is mines-class. It also needs the attacker to share the
        // defender's field, that field's slot on the target hex to be empty now, and the attacker
        // to stand next to it.
        if (defender != null)
        {
            if (attacker.State(gameState).unitType.category.IsCategory(App.categories.land) || defender.State(gameState).unitType.uClass.mines)
            {
                if (defender.State(gameState).unitType.field == attacker.State(gameState).unitType.field && location.State(gameState).units[attacker.State(gameState).unitType.field] == null && Map.GetHexDistance(location, attacker.State(gameState).hex) == 1)
                {
                    if(attacker.State(gameState).unitType.stats.range == 0)
                        GameReactions.SetReaction(ReactionNamespace.type.advance, attacker, location, gameState);
                }
            }
        }
        // A category 2 attacker on a plain attack (specialAttack 0), targeting nothing or a field
        // 0 unit from the target hex itself, queues a fly-by reaction on each neighbouring hex
        // with an empty slot 1.
        if (attacker.State(gameState).unitType.category.id == 2 && specialAttack == 0)
        {
            if(defender == null || defender.State(gameState).unitType.field == 0)
            {
                if (fromHex.id == location.id)
                {
                    Hex[] hexes = location.GetNeighboursArray();
                    for (int i = 0; i < hexes.Length; i++)
                        if (hexes[i].State(gameState).units[1] == null)
                        {
                            GameReactions.AddReactionHex(ReactionNamespace.type.flyBy, attacker, hexes[i], gameState);
                        }
                }
            }
        }

        return results;
    }


    /// <summary>
    /// Without fromHex, the attack starts from the attacker's current hex.
    /// </summary>
    public static List<List<int>> CalculateDamage(Unit attacker, Unit defender, Hex location, bool ambush, int specialAttack, int blast, bool simulate, GameState gameState)
    {
        return CalculateDamage(attacker, defender, attacker.State(gameState).hex, location, ambush, specialAttack, blast, simulate, gameState);
    }
    /// <summary>
    /// Picks one attack class, and the order of checks decides precedence: special attack 1, then
    /// any blast, then mines on either side, then the attacker's category. A land unit with range
    /// 0, or any land ambush, fights as ground; other land units fight as artillery. Air attacks
    /// use the air-to-air class only against an air defender. Any other attacker yields null.
    /// </summary>
    public static List<List<int>> CalculateDamage(Unit attacker, Unit defender, Hex fromHex, Hex location, bool ambush, int specialAttack, int blast, bool simulate, GameState gameState)
    {
        if (specialAttack == 1)
        {
            return AbilityTorpedo.Execute(attacker, fromHex, location, simulate, gameState);
        }

        if (blast > 0)
        {
            return BlastAttack.Execute(attacker, fromHex, location, ambush, blast, simulate, gameState);
        }
        else if(attacker.State(gameState).unitType.uClass.mines || (defender != null && defender.State(gameState).unitType.uClass.mines))
        {
            return MinesAttack.Execute(attacker, fromHex, location, defender, ambush, simulate, gameState);
        }
        else if (attacker.State(gameState).unitType.category.IsCategory(App.categories.land))
        {
            if (attacker.State(gameState).unitType.stats.range == 0 || ambush)
            {
                return GroundAttack.Execute(attacker, fromHex, location, defender, ambush, specialAttack, blast, simulate, gameState);
            }
            else
            {
                return ArtilleryAttack.Execute(attacker, fromHex, location, defender, ambush, blast, simulate, gameState);
            }
        }
        else if (attacker.State(gameState).unitType.category.IsCategory(App.categories.naval))
        {
            return NavalAttack.Execute(attacker, fromHex, location, defender, ambush, blast, simulate, gameState);
        }
        else if (attacker.State(gameState).unitType.category.IsCategory(App.categories.air))
        {
            if (defender == null || !defender.State(gameState).unitType.category.IsCategory(App.categories.air))
            {
                return AirGroundAttack.Execute(attacker, fromHex, location, defender, ambush, blast, simulate, gameState);
            }
            else
            {
                return AirAirAttack.Execute(attacker, fromHex, location, defender, ambush, blast, simulate, gameState);
            }
        }
        return null;
    }


    /// <summary>
    /// Counts how many 10-point steps of strength the losses removed, rounding up, capped at the
    /// steps held before combat. Strength 35 after 20 losses gives ceil(55/10) - ceil(35/10) = 6 -
    /// 4 = 2.
    /// </summary>
    public static int GetVisualDamage(Unit unit, int losses)
    {
        return Mathf.Min((unit.state.prevStrength + 9) / 10, (unit.state.strength + losses + 9) / 10 - (unit.state.strength + 9) / 10);
    }

    /// <summary>
    /// Overloads without a target store noReactionAtAll as damage. The rest default hex damage to
    /// 0, retreat to none and type to normal.
    /// </summary>
    public static List<int> UnitResult(Unit unit, int efficiencyChange)
    {
        return UnitResult(unit, efficiencyChange, null, null, noReactionAtAll, 0, null, type.normal);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, 0, null, type.normal);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, int damageToHex)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, damageToHex, null, type.normal);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, Hex retreatOrBlocked)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, 0, retreatOrBlocked, type.normal);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Combat.type attackType)
    {
        return UnitResult(unit, efficiencyChange, null, null, noReactionAtAll, 0, null, attackType);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, Combat.type attackType)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, 0, null, attackType);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, int damageToHex, Combat.type attackType)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, damageToHex, null, attackType);
    }

    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, Hex retreatOrBlocked, Combat.type attackType)
    {
        return UnitResult(unit, efficiencyChange, target, hex, damageToTarget, 0, retreatOrBlocked, attackType);
    }

    /// <summary>
    /// Builds one result row in the order of the index constants; null units and hexes are stored
    /// as -1.
    /// </summary>
    public static List<int> UnitResult(Unit unit, int efficiencyChange, Unit target, Hex hex, int damageToTarget, int damageToHex, Hex retreatOrBlocked, Combat.type attackType)
    {
        List<int> result = new List<int>(6);
        if (unit != null)
            result.Add(unit.id);
        else
            result.Add(-1);
        result.Add(efficiencyChange);
        if (target != null)
            result.Add(target.id);
        else
            result.Add(-1);
        if (hex != null)
            result.Add(hex.id);
        else
            result.Add(-1);
        result.Add(damageToTarget);
        result.Add(damageToHex);
        if (retreatOrBlocked != null)
            result.Add(retreatOrBlocked.id);
        else
            result.Add(-1);
        // The attack type is stored by its integer value, normal being 0.
        result.Add((int)attackType);
        return result;
    }

    public enum type
    {
        normal = 0, torpedo, bombard, specOps, AAFire
    }
}
