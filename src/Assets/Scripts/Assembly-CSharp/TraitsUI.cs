/*
 * Keeps a static catalogue of unit traits and works out which ones apply to a given unit or
 * commander type. LoadTraits fills the list in a fixed order in which each trait's id equals its
 * index. Both GetVisibleTraits overloads pick entries by hard-coded index, so the order of the Add
 * calls is the contract between them. LoadTraits must run before any lookup, or indexing the empty
 * list throws. Each call returns a new list in check order, holding the Trait objects from the
 * catalogue.
 */
using System.Collections.Generic;

public class TraitsUI
{
    /// <summary>
    /// Static, so every caller shares it; index i must hold the trait whose id is i for the lookups
    /// below to stay correct.
    /// </summary>
    private static List<Trait> traits = new List<Trait>();

    /// <summary>
    /// Each id is the current count before the add, so the 76 entries get ids 0 to 75 in call
    /// order; a second call appends another 76 with ids 76 to 151, while lookups keep returning the
    /// first set.
    /// </summary>
    public static void LoadTraits()
    {
        // Index 0; each following line is one higher, so inserting or reordering here shifts every
        // index used in GetVisibleTraits.
        traits.Add(new Trait(traits.Count, "marines"));
        traits.Add(new Trait(traits.Count, "submerged"));
        traits.Add(new Trait(traits.Count, "submergable"));
        traits.Add(new Trait(traits.Count, "camouflaged"));
        traits.Add(new Trait(traits.Count, "airborne"));
        traits.Add(new Trait(traits.Count, "terrainDamage"));
        traits.Add(new Trait(traits.Count, "explosives"));
        traits.Add(new Trait(traits.Count, "bridgeBuilder"));
        traits.Add(new Trait(traits.Count, "weakFlanks"));
        traits.Add(new Trait(traits.Count, "tunneling"));
        traits.Add(new Trait(traits.Count, "concealable"));
        traits.Add(new Trait(traits.Count, "minesweeper"));
        traits.Add(new Trait(traits.Count, "minelayer"));
        traits.Add(new Trait(traits.Count, "kamikaze"));
        traits.Add(new Trait(traits.Count, "singleShot"));
        traits.Add(new Trait(traits.Count, "armouredCargo"));
        traits.Add(new Trait(traits.Count, "noSupply"));
        traits.Add(new Trait(traits.Count, "torpedo"));
        traits.Add(new Trait(traits.Count, "fieldArmour"));
        traits.Add(new Trait(traits.Count, "lightTreaded"));
        traits.Add(new Trait(traits.Count, "entrenchSupport"));
        traits.Add(new Trait(traits.Count, "highRiskReturn"));
        traits.Add(new Trait(traits.Count, "guerrilla"));
        traits.Add(new Trait(traits.Count, "quickRetreat"));
        traits.Add(new Trait(traits.Count, "limitlessFuel"));
        traits.Add(new Trait(traits.Count, "noEntrench"));
        traits.Add(new Trait(traits.Count, "firstStrike"));
        traits.Add(new Trait(traits.Count, "unreliable"));
        traits.Add(new Trait(traits.Count, "specOps"));
        traits.Add(new Trait(traits.Count, "healer"));
        traits.Add(new Trait(traits.Count, "supplyResilient"));
        traits.Add(new Trait(traits.Count, "sonar"));
        traits.Add(new Trait(traits.Count, "swimmer"));
        // anti_tank, index 33, is the first of the entries matched through ability switches rather
        // than boolean fields.
        traits.Add(new Trait(traits.Count, "anti_tank"));
        traits.Add(new Trait(traits.Count, "artillery"));
        traits.Add(new Trait(traits.Count, "anti_air"));
        traits.Add(new Trait(traits.Count, "torpedoSlot"));
        traits.Add(new Trait(traits.Count, "bombSlot"));
        traits.Add(new Trait(traits.Count, "ohka"));
        traits.Add(new Trait(traits.Count, "rail"));
        traits.Add(new Trait(traits.Count, "road"));
        traits.Add(new Trait(traits.Count, "amphibious"));
        traits.Add(new Trait(traits.Count, "AAFire"));
        traits.Add(new Trait(traits.Count, "carrierPlane"));
        traits.Add(new Trait(traits.Count, "catapultLaunched"));
        traits.Add(new Trait(traits.Count, "blind"));
        traits.Add(new Trait(traits.Count, "multiStep"));
        traits.Add(new Trait(traits.Count, "blast"));
        traits.Add(new Trait(traits.Count, "torpedoAbility"));
        traits.Add(new Trait(traits.Count, "torpedoImmune"));
        traits.Add(new Trait(traits.Count, "defensive"));
        traits.Add(new Trait(traits.Count, "dogfighter"));
        traits.Add(new Trait(traits.Count, "interceptor"));
        traits.Add(new Trait(traits.Count, "ground-attack"));
        traits.Add(new Trait(traits.Count, "slowRepair"));
        traits.Add(new Trait(traits.Count, "hexRepairer"));
        traits.Add(new Trait(traits.Count, "heavyTreaded"));
        traits.Add(new Trait(traits.Count, "quickEntrench"));
        traits.Add(new Trait(traits.Count, "noCapture"));
        traits.Add(new Trait(traits.Count, "primaryGuns"));
        traits.Add(new Trait(traits.Count, "mortarFire"));
        // cargo1 to cargo3 are indices 61 to 63 and are matched against cargoLimit below.
        traits.Add(new Trait(traits.Count, "cargo1"));
        traits.Add(new Trait(traits.Count, "cargo2"));
        traits.Add(new Trait(traits.Count, "cargo3"));
        traits.Add(new Trait(traits.Count, "lightFreight"));
        traits.Add(new Trait(traits.Count, "hardToHit"));
        traits.Add(new Trait(traits.Count, "seaPlane"));
        traits.Add(new Trait(traits.Count, "airCarrier"));
        traits.Add(new Trait(traits.Count, "airLauncher"));
        traits.Add(new Trait(traits.Count, "supplyMode"));
        traits.Add(new Trait(traits.Count, "noRetreat"));
        traits.Add(new Trait(traits.Count, "mineImmunity"));
        traits.Add(new Trait(traits.Count, "mountainGun"));
        traits.Add(new Trait(traits.Count, "precisionStrike"));
        traits.Add(new Trait(traits.Count, "supplyStash"));
        // nightFighter, index 75, is the last entry.
        traits.Add(new Trait(traits.Count, "nightFighter"));
    }

    /// <summary>
    /// Builds the trait list for a unit type by testing each flag, stat or ability switch in turn
    /// and adding the catalogue entry at the matching index. A null type gives an empty list rather
    /// than an exception. Most checks map one field to one trait, but some also need a category id,
    /// inspect carrier links, or choose between traits.
    /// </summary>
    public static List<Trait> GetVisibleTraits(UnitType unitType)
    {
        List<Trait> list = new List<Trait>();
        if (unitType != null)
        {
            // Each check appends on its own, so the result follows the order of these tests, not a
            // sort.
            if (unitType.marines)
            {
                list.Add(traits[0]);
            }
            if (unitType.submerged)
            {
                list.Add(traits[1]);
            }
            if (unitType.submergable)
            {
                list.Add(traits[2]);
            }
            if (unitType.camouflaged)
            {
                list.Add(traits[3]);
            }
            if (unitType.airborne)
            {
                list.Add(traits[4]);
            }
            if (unitType.explosives)
            {
                list.Add(traits[6]);
            }
            if (unitType.bridgeBuilder)
            {
                list.Add(traits[7]);
            }
            if (unitType.weakFlanks)
            {
                list.Add(traits[8]);
            }
            if (unitType.concealable)
            {
                list.Add(traits[10]);
            }
            if (unitType.minesweeper)
            {
                list.Add(traits[11]);
            }
            if (unitType.minelayer)
            {
                list.Add(traits[12]);
            }
            if (unitType.kamikaze)
            {
                list.Add(traits[13]);
            }
            if (unitType.singleShot)
            {
                list.Add(traits[14]);
            }
            if (unitType.armouredCargo)
            {
                list.Add(traits[15]);
            }
            // noSupply, like quickRetreat, noEntrench and noCapture below, only shows for category
            // id 0.
            if (unitType.noSupply && unitType.category.id == 0)
            {
                list.Add(traits[16]);
            }
            if (unitType.torpedo)
            {
                list.Add(traits[17]);
            }
            if (unitType.lightTreaded)
            {
                list.Add(traits[19]);
            }
            if (unitType.entrenchSupport)
            {
                list.Add(traits[20]);
            }
            if (unitType.highRiskReturn)
            {
                list.Add(traits[21]);
            }
            if (unitType.guerrilla)
            {
                list.Add(traits[22]);
            }
            if (unitType.quickRetreat && unitType.category.id == 0)
            {
                list.Add(traits[23]);
            }
            if (unitType.limitlessFuel)
            {
                list.Add(traits[24]);
            }
            if (unitType.noEntrench && unitType.category.id == 0)
            {
                list.Add(traits[25]);
            }
            if (unitType.firstStrike)
            {
                list.Add(traits[26]);
            }
            if (unitType.unreliable)
            {
                list.Add(traits[27]);
            }
            if (unitType.specOps)
            {
                list.Add(traits[28]);
            }
            if (unitType.healer)
            {
                list.Add(traits[29]);
            }
            if (unitType.supplyResilient)
            {
                list.Add(traits[30]);
            }
            if (unitType.sonar)
            {
                list.Add(traits[31]);
            }
            if (unitType.swimmer)
            {
                list.Add(traits[32]);
            }
            // These traits come from the unit type's ability switches, queried by switch type, not
            // from boolean fields.
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.anti_tank))
            {
                list.Add(traits[33]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.artillery))
            {
                list.Add(traits[34]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.anti_air))
            {
                list.Add(traits[35]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.torpedo))
            {
                list.Add(traits[36]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.bomb))
            {
                list.Add(traits[37]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.ohka))
            {
                list.Add(traits[38]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.rail))
            {
                list.Add(traits[39]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.road))
            {
                list.Add(traits[40]);
            }
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.amphibious))
            {
                list.Add(traits[41]);
            }
            if (unitType.AAFire)
            {
                list.Add(traits[42]);
            }
            if (unitType.carrierPlane)
            {
                list.Add(traits[43]);
            }
            // catapultLaunched (44) is added if any listed carrier class, or the class of any
            // listed carrier type, has id 10 or 11; the flag adds the trait only once when several
            // entries or both lists match.
            if (unitType.carrierClasses != null || unitType.carrierTypes != null)
            {
                bool flag = false;
                if (unitType.carrierClasses != null)
                {
                    foreach (UnitClass carrierClass in unitType.carrierClasses)
                    {
                        if (carrierClass.id == 10 || carrierClass.id == 11)
                        {
                            flag = true;
                        }
                    }
                }
                if (unitType.carrierTypes != null)
                {
                    foreach (UnitType carrierType in unitType.carrierTypes)
                    {
                        if (carrierType.uClass.id == 10 || carrierType.uClass.id == 11)
                        {
                            flag = true;
                        }
                    }
                }
                if (flag)
                {
                    list.Add(traits[44]);
                }
            }
            // blind (45) is added when the class is not a spotter and the category id is not 2.
            if (!unitType.uClass.spotter && unitType.category.id != 2)
            {
                list.Add(traits[45]);
            }
            // multiStep needs at least two steps here, so a unit type with exactly one step does
            // not get it.
            if (unitType.stats.steps > 1)
            {
                list.Add(traits[46]);
            }
            // Stat-based traits: blast (47) needs a positive blast value, and torpedoAbility (48)
            // below needs a positive torpedo count.
            if (unitType.stats.blast > 0)
            {
                list.Add(traits[47]);
            }
            if (unitType.torpedos > 0)
            {
                list.Add(traits[48]);
            }
            if (unitType.torpedoImmune)
            {
                list.Add(traits[49]);
            }
            // defensive, airCarrier and airLauncher read the unit class, not the unit type, so
            // every type of that class shares them.
            if (unitType.uClass.defensive)
            {
                list.Add(traits[50]);
            }
            if (unitType.dogfighter)
            {
                list.Add(traits[51]);
            }
            if (unitType.interceptor)
            {
                list.Add(traits[52]);
            }
            if (unitType.groundAttack)
            {
                list.Add(traits[53]);
            }
            if (unitType.slowRepair)
            {
                list.Add(traits[54]);
            }
            if (unitType.hexRepairer)
            {
                list.Add(traits[55]);
            }
            if (unitType.heavyTreaded)
            {
                list.Add(traits[56]);
            }
            if (unitType.quickEntrench)
            {
                list.Add(traits[57]);
            }
            if (unitType.noCapture && unitType.category.id == 0)
            {
                list.Add(traits[58]);
            }
            // One weapon switch maps to different traits by category: id 1 gives primaryGuns (59),
            // id 0 gives mortarFire (60), and other categories get neither.
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.weapon))
            {
                if (unitType.category.id == 1)
                {
                    list.Add(traits[59]);
                }
                else if (unitType.category.id == 0)
                {
                    list.Add(traits[60]);
                }
            }
            // Exact comparisons, so at most one cargo trait is added; a limit of 1.5 or 4 adds
            // none.
            if (unitType.cargoLimit == 1.0)
            {
                list.Add(traits[61]);
            }
            else if (unitType.cargoLimit == 2.0)
            {
                list.Add(traits[62]);
            }
            else if (unitType.cargoLimit == 3.0)
            {
                list.Add(traits[63]);
            }
            if (unitType.lightFreight)
            {
                list.Add(traits[64]);
            }
            if (unitType.hardToHit)
            {
                list.Add(traits[65]);
            }
            if (unitType.seaPlane)
            {
                list.Add(traits[66]);
            }
            if (unitType.uClass.airCarrier)
            {
                list.Add(traits[67]);
            }
            if (unitType.uClass.airLauncher)
            {
                list.Add(traits[68]);
            }
            // supplyMode (69) comes from a supply-type ability switch and is separate from the
            // supplyStash fuel rule below.
            if (AbilitySwitch.HasUnitTypeSwitchType(unitType, AbilitySwitch.types.supply))
            {
                list.Add(traits[69]);
            }
            if (unitType.noRetreat)
            {
                list.Add(traits[70]);
            }
            if (unitType.mineImmunity)
            {
                list.Add(traits[71]);
            }
            // mountainGun is keyed on chassis id 14, not on a flag.
            if (unitType.chassis.id == 14)
            {
                list.Add(traits[72]);
            }
            if (unitType.precisionStrike)
            {
                list.Add(traits[73]);
            }
            // supplyStash (74) applies to category id 0 with nonzero fuel; the commander overload
            // repeats this rule.
            if (unitType.category.id == 0 && unitType.stats.fuel != 0)
            {
                list.Add(traits[74]);
            }
            if (unitType.nightFighter)
            {
                list.Add(traits[75]);
            }
        }
        return list;
    }

    /// <summary>
    /// Commander types use only three catalogue entries. commanderType must not be null, since it
    /// is read at once. Unlike the unit overload, any nonzero step count, including one, adds
    /// multiStep.
    /// </summary>
    public static List<Trait> GetVisibleTraits(CommanderType commanderType)
    {
        List<Trait> list = new List<Trait>();
        if (commanderType.stats.steps != 0)
        {
            list.Add(traits[46]);
        }
        if (commanderType.noRetreat)
        {
            list.Add(traits[70]);
        }
        if (commanderType.category.id == 0 && commanderType.stats.fuel != 0)
        {
            list.Add(traits[74]);
        }
        // Empty when none of the three checks apply.
        return list;
    }
}
