/*
 * Manages per-faction specialisations, which are perks a faction owns, in both campaign and
 * scenario play. Init fills static bool arrays indexed by faction.index for a fixed set of
 * effects, so other code can test a perk without scanning lists. Unlock charges specialisation
 * points unless the unlock is free, and in campaign mode it grants one-off rewards through
 * ApplyCampaignEffect. ApplyScenarioEffect changes command values, unit types and income inside a
 * GameState. The lookup helpers scan faction.specialisations and App.specialisationTypes linearly.
 * AddLegacySpecialisation maps old numeric ids to current types, and FindOrAddCoreFaction makes
 * sure a faction type exists in the player core and the scenario.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameSpecialisations
{
    /// <summary>
    /// Each array in this group is indexed by faction.index and sized to App.factionTypes.Count by
    /// Init. They stay null until Init runs. Unlock never touches them, so a perk gained afterwards
    /// only appears here after Init is called again.
    /// </summary>
    public static bool[] hasAuftragstaktik;
    public static bool[] hasProximityFuse;
    public static bool[] hasFieldMedics;
    public static bool[] hasBanzaiCharge;
    public static bool[] hasBushidoCode;
    public static bool[] hasForcedLabour;
    /// <summary>
    /// This flag is filled from the destroyer_supply_bonus effect, not from an effect of its own,
    /// so searching the enum for its name finds nothing.
    /// </summary>
    public static bool[] hasTokyoExpress;
    public static bool[] hasRadarI;
    public static bool[] hasRadarII;
    public static bool[] hasDamageControl;
    public static bool[] hasDropTank;
    public static bool[] hasUnrestrictedSubWar;
    public static bool[] hasWolfPack;
    public static bool[] hasLibertyShips;
    public static bool[] hasTorpImprovements;
    public static bool[] hasMetalDetector;
    public static bool[] hasBomberStream;
    public static bool[] hasHobartsFunnies;
    public static bool[] hasGoliath;
    public static bool[] hasPakFront;
    public static bool[] hasPanzerKeil;
    /// <summary>
    /// Every SpecialisationType carries one of these values, and HasFactionSpecialisationEffect
    /// compares against them. The members take implicit sequential values, so inserting or
    /// reordering members shifts the numbers of every later member wherever an effect is held as an
    /// int.
    /// </summary>
    public enum effects
    {
        radar_i,
        landing_craft_infantry,
        land_cp_bonus,
        landing_craft_tank,
        wolfpack,
        british_pacific_fleet,
        hidden_nests,
        field_medics,
        aircraft_experience,
        proximity_fuse,
        forced_labour,
        destroyer_supply_bonus,
        kamikaze,
        super_sensha,
        plan_z,
        advanced_aeronautics,
        banzai_charge,
        auftragstaktik,
        beutepanzer,
        tank_experience,
        panzer_lehr,
        pak_front,
        panzer_keil,
        waffen_ss,
        nuke,
        naval_experience,
        damage_control,
        beaching,
        armed_merchants,
        pilot_rotation,
        drop_tank,
        winter_gear,
        infantry_experience,
        bushido_code,
        rationing,
        elite_air_groups,
        radar_ii,
        scrambling,
        build_bunkers,
        yanagi_missions,
        war_economy,
        female_laborers,
        gruppe_monsun,
        unrestricted_submarine_warface,
        block_construction,
        liberty_ships,
        flugzeugtrager,
        schlachtschiffe,
        torpedo_improvements,
        lend_lease,
        home_guard,
        metal_detector,
        hobarts_funnies,
        free_french,
        resistance_fighters,
        special_services,
        bomber_stream,
        waffen_ss_ii,
        waffen_ss_iii,
        arbeitnehmer,
        goliath,
        air_cp_bonus,
        baukommando_becker,
        panzer_fibel
    }
    /// <summary>
    /// Rebuilds every cached flag array from scratch. It reads App.game.scenario.factions, so a
    /// scenario with its factions and their specialisations must be loaded first, and every
    /// faction.index must be below App.factionTypes.Count.
    /// </summary>
    public static void Init()
    {
        Debug.Log("init specs");
        // The arrays are sized by the number of faction types, not by the number of scenario
        // factions. A faction whose index reaches this count would throw when written below.
        int factionCount = App.factionTypes.Count;
        hasAuftragstaktik = new bool[factionCount];
        hasProximityFuse = new bool[factionCount];
        hasFieldMedics = new bool[factionCount];
        hasBanzaiCharge = new bool[factionCount];
        hasBushidoCode = new bool[factionCount];
        hasForcedLabour = new bool[factionCount];
        hasTokyoExpress = new bool[factionCount];
        hasRadarI = new bool[factionCount];
        hasRadarII = new bool[factionCount];
        hasDamageControl = new bool[factionCount];
        hasDropTank = new bool[factionCount];
        hasUnrestrictedSubWar = new bool[factionCount];
        hasWolfPack = new bool[factionCount];
        hasLibertyShips = new bool[factionCount];
        hasTorpImprovements = new bool[factionCount];
        hasMetalDetector = new bool[factionCount];
        hasBomberStream = new bool[factionCount];
        hasHobartsFunnies = new bool[factionCount];
        hasGoliath = new bool[factionCount];
        hasPakFront = new bool[factionCount];
        hasPanzerKeil = new bool[factionCount];
        // Only scenario factions are visited. Slots for indices with no faction stay false, which
        // is the default for a new bool array.
        foreach (Faction faction in App.game.scenario.factions)
        {
            hasAuftragstaktik[faction.index] = HasFactionSpecialisationEffect(faction, effects.auftragstaktik);
            hasProximityFuse[faction.index] = HasFactionSpecialisationEffect(faction, effects.proximity_fuse);
            hasFieldMedics[faction.index] = HasFactionSpecialisationEffect(faction, effects.field_medics);
            hasBanzaiCharge[faction.index] = HasFactionSpecialisationEffect(faction, effects.banzai_charge);
            hasBushidoCode[faction.index] = HasFactionSpecialisationEffect(faction, effects.bushido_code);
            hasForcedLabour[faction.index] = HasFactionSpecialisationEffect(faction, effects.forced_labour);
            hasTokyoExpress[faction.index] = HasFactionSpecialisationEffect(faction, effects.destroyer_supply_bonus);
            hasRadarI[faction.index] = HasFactionSpecialisationEffect(faction, effects.radar_i);
            hasRadarII[faction.index] = HasFactionSpecialisationEffect(faction, effects.radar_ii);
            hasDamageControl[faction.index] = HasFactionSpecialisationEffect(faction, effects.damage_control);
            hasDropTank[faction.index] = HasFactionSpecialisationEffect(faction, effects.drop_tank);
            hasUnrestrictedSubWar[faction.index] = HasFactionSpecialisationEffect(faction, effects.unrestricted_submarine_warface);
            hasWolfPack[faction.index] = HasFactionSpecialisationEffect(faction, effects.wolfpack);
            hasLibertyShips[faction.index] = HasFactionSpecialisationEffect(faction, effects.liberty_ships);
            hasTorpImprovements[faction.index] = HasFactionSpecialisationEffect(faction, effects.torpedo_improvements);
            hasMetalDetector[faction.index] = HasFactionSpecialisationEffect(faction, effects.metal_detector);
            hasBomberStream[faction.index] = HasFactionSpecialisationEffect(faction, effects.bomber_stream);
            hasHobartsFunnies[faction.index] = HasFactionSpecialisationEffect(faction, effects.hobarts_funnies);
            hasGoliath[faction.index] = HasFactionSpecialisationEffect(faction, effects.goliath);
            hasPakFront[faction.index] = HasFactionSpecialisationEffect(faction, effects.pak_front);
            hasPanzerKeil[faction.index] = HasFactionSpecialisationEffect(faction, effects.panzer_keil);
        }
    }
    /// <summary>
    /// Same as Unlock, but skips the point check and leaves the faction's specialisation points
    /// untouched.
    /// </summary>
    public static void UnlockFree(Faction faction, SpecialisationType specialisationType)
    {
        Unlock(faction, specialisationType, true);
    }
    public static void Unlock(Faction faction, SpecialisationType specialisationType)
    {
        Unlock(faction, specialisationType, false);
    }
    /// <summary>
    /// Ownership is checked before cost, so unlocking a type the faction already holds returns at
    /// once and costs nothing. The same check keeps ApplyCampaignEffect from running twice for one
    /// faction and one type.
    /// </summary>
    public static void Unlock(Faction faction, SpecialisationType specialisationType, bool free)
    {
        if (HasFactionSpecialisationType(faction, specialisationType))
        {
            return;
        }
        if (!free)
        {
            // If the faction cannot afford the type, the method returns silently and nothing is
            // deducted. For example, 3 points against a cost of 5 does nothing, while 7 points
            // against a cost of 5 leaves 2 and goes on to create the specialisation.
            if (faction.specialisationPoints < specialisationType.cost)
            {
                return;
            }
            faction.specialisationPoints -= specialisationType.cost;
        }
        // The new object is built from the faction and the type but is not added to any list in
        // this method; only the constructor and AssignId get to act on it.
        Specialisation newSpec = new Specialisation(faction, specialisationType);
        newSpec.AssignId(App.game.campaign.factions);
        // Campaign rewards are handed out right away only in campaign mode. This method never
        // calls ApplyScenarioEffect.
        if (App.mode == App.modes.campaign)
        {
            ApplyCampaignEffect(newSpec);
        }
    }
    /// <summary>
    /// Grants one-off campaign rewards for the effect of a newly unlocked specialisation. Effects
    /// with no branch here do nothing. Each unit created here gets a history entry of "enlisted"
    /// followed by two empty fields and the current campaign date.
    /// </summary>
    public static void ApplyCampaignEffect(Specialisation specialisation)
    {
        if (specialisation.type.effect == effects.field_medics)
        {
            UnitType unitType = App.GetUnitTypeByName("willys_redcross");
            // The unit is created for the faction that unlocked the medics and gets a fresh
            // ActualGameState.
            Unit unit = App.game.CreateUnit(specialisation.faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
        }
        else if (specialisation.type.effect == effects.gruppe_monsun)
        {
            // These units always go to the campaign faction named "germany", whichever faction
            // unlocked the perk. Two submarines are created, and then that faction is appended to
            // cores[0] without checking whether it is already in the list.
            Faction faction = App.game.campaign.GetFactionByName("germany");
            UnitType unitType = App.GetUnitTypeByName("sub_typeix_submerged");
            for (int i = 0; i < 2; i++)
            {
                Unit unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
                unit.history.AddHistory(new List<string>
                {
                    "enlisted",
                    string.Empty,
                    string.Empty,
                    App.game.campaign.currentDate.ToString()
                });
            }
            App.game.campaign.cores[0].factions.Add(faction);
        }
        else if (specialisation.type.effect == effects.british_pacific_fleet)
        {
            // Creates six units for the campaign faction "britain": one battleship, one carrier,
            // two of the destroyer type and two aircraft types. The faction is then appended to
            // cores[0].
            Faction faction = App.game.campaign.GetFactionByName("britain");
            UnitType unitType = App.GetUnitTypeByName("bb_kinggeorgev");
            Unit unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            unitType = App.GetUnitTypeByName("cv_implacable");
            unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            unitType = App.GetUnitTypeByName("dd_battle");
            unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            // unitType still holds the destroyer type from the step above, so this creates the
            // second destroyer.
            unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            unitType = App.GetUnitTypeByName("supermarine_seafire");
            unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            unitType = App.GetUnitTypeByName("tbm-3e_avenger_britain_b");
            unit = App.game.CreateUnit(faction, unitType, null, 1, 0, new ActualGameState(), true);
            unit.history.AddHistory(new List<string>
            {
                "enlisted",
                string.Empty,
                string.Empty,
                App.game.campaign.currentDate.ToString()
            });
            App.game.campaign.cores[0].factions.Add(faction);
        }
        else if (specialisation.type.effect == effects.yanagi_missions)
        {
            // Random.Range with integer bounds leaves out the upper bound, so this draws 0 or 1
            // and each of the two units is given half the time, to the campaign faction "japan".
            if (Random.Range(0, 2) == 0)
            {
                UnitType unitType = App.GetUnitTypeByName("pzkw_vi_tiger_japan");
                Unit unit = App.game.CreateUnit(App.game.campaign.GetFactionByName("japan"), unitType, null, 1, 0, new ActualGameState(), true);
                unit.history.AddHistory(new List<string>
                {
                    "enlisted",
                    string.Empty,
                    string.Empty,
                    App.game.campaign.currentDate.ToString()
                });
            }
            else
            {
                UnitType unitType = App.GetUnitTypeByName("nebelwerfer_japan");
                Unit unit = App.game.CreateUnit(App.game.campaign.GetFactionByName("japan"), unitType, null, 1, 0, new ActualGameState(), true);
                unit.history.AddHistory(new List<string>
                {
                    "enlisted",
                    string.Empty,
                    string.Empty,
                    App.game.campaign.currentDate.ToString()
                });
            }
        }
        else if (specialisation.type.effect == effects.waffen_ss)
        {
            Debug.Log("add waffen SS");
            // Only the first tier adds 100 resources and also asks the campaign controller to
            // check the "wiking" special unlock. The higher tiers below add 150 and 200 resources
            // and skip that check.
            Faction faction = FindOrAddCoreFaction(App.GetFactionTypeByName("waffenss"), specialisation.faction.alliance);
            faction.AddResources(100, App.game.actualGameState);
            App.campaignController.CheckSpecialUnlocks("wiking");
        }
        else if (specialisation.type.effect == effects.waffen_ss_ii)
        {
            // The core faction is created in the unlocking faction's alliance if it does not exist
            // yet; see FindOrAddCoreFaction.
            Faction faction = FindOrAddCoreFaction(App.GetFactionTypeByName("waffenss"), specialisation.faction.alliance);
            faction.AddResources(150, App.game.actualGameState);
        }
        else if (specialisation.type.effect == effects.waffen_ss_iii)
        {
            Faction faction = FindOrAddCoreFaction(App.GetFactionTypeByName("waffenss"), specialisation.faction.alliance);
            faction.AddResources(200, App.game.actualGameState);
        }
        else if (specialisation.type.effect == effects.elite_air_groups)
        {
            // Grants 6 experience stars to at most three units. A unit counts only if it is in a
            // core (core is not -1), is alive and has class id 6, 7 or 8. Units are taken in list
            // order, so the first three that match get the stars.
            int count = 0;
            foreach (Unit unit in specialisation.faction.state.units)
            {
                if (unit.core != -1 && unit.IsAlive() && (unit.state.unitType.uClass.id == 6 || unit.state.unitType.uClass.id == 7 || unit.state.unitType.uClass.id == 8))
                {
                    GameExperience.AddExperienceStars(unit, 6, App.game.actualGameState);
                    count++;
                }
                // The count is tested after each unit, so the loop stops right after the third
                // grant and fewer than three units get stars if fewer match.
                if (count == 3)
                {
                    break;
                }
            }
        }
        else if (specialisation.type.effect == effects.arbeitnehmer)
        {
            UnitType typeInf = App.GetUnitTypeByName("german_bautruppe");
            UnitType typeTruck = App.GetUnitTypeByName("german_truck");
            // If either unit type name fails to resolve, the perk grants nothing and no error is
            // raised.
            if (typeInf != null && typeTruck != null)
            {
                Unit unit = App.game.CreateUnit(-1, specialisation.faction, typeInf, typeTruck, null, 1, 0, App.game.actualGameState, true);
                unit.history.AddHistory(new List<string>
                {
                    "enlisted",
                    string.Empty,
                    string.Empty,
                    App.game.campaign.currentDate.ToString()
                });
            }
        }
        else if (specialisation.type.effect == effects.super_sensha)
        {
            // Only applies from campaign year 1945 onwards, and only if the unit type lists this
            // faction's type. Earlier unlocks give no unit here.
            if (App.game.campaign.currentDate.year >= 1945)
            {
                UnitType superSenshaType = App.GetUnitTypeByName("type100_o-i");
                if (superSenshaType.factionTypes.Contains(specialisation.faction.factionType))
                {
                    foreach (Unit unit in specialisation.faction.state.units)
                    {
                        // The return leaves the whole method, which is harmless here because this
                        // is the last branch that creates units. A faction never gets a second
                        // unit of this type from this perk.
                        if (unit.state.unitType == superSenshaType)
                        {
                            // already there
                            return;
                        }
                    }
                    Unit unit2 = App.game.CreateUnit(specialisation.faction, superSenshaType, null, 1, 0, App.game.actualGameState, true);
                    unit2.history.AddHistory(new List<string>
                    {
                        "enlisted",
                        string.Empty,
                        string.Empty,
                        App.game.campaign.currentDate.ToString()
                    });
                }
            }
        }
        else if (specialisation.type.effect == effects.plan_z)
        {
            // A flat 100 resources goes to the unlocking faction; the scenario side of plan_z adds
            // command as well.
            specialisation.faction.AddResources(100, App.game.actualGameState);
        }
    }
    
    /// <summary>
    /// Applies a specialisation's effect to scenario play. Unit switches and income changes use the
    /// actual game state held in state, while most command bonuses write straight into
    /// faction.state. Command bonuses are added only to slots that are already positive, so a
    /// faction with 0 in a slot keeps 0 there.
    /// </summary>
    public static void ApplyScenarioEffect(Specialisation specialisation)
    {
        GameState state = App.game.actualGameState;
        if (specialisation.type.effect == effects.landing_craft_infantry)
        {
            foreach (Unit unit in specialisation.faction.state.units)
            {
                // Affects deployed units that are currently on naval transport and whose original
                // type has class id 0. Each one becomes the "lcvp" type.
                if (unit.IsDeployed() && unit.state.unitType.transportNaval && unit.state.originalType.uClass.id == 0)
                {
                    unit.SwitchTo(App.GetUnitTypeByName("lcvp"), state);
                }
            }
        }
        else if (specialisation.type.effect == effects.war_economy)
        {
            // With command {10, 0, 4} this gives {12, 0, 5}. Slot 1 stays 0 because it was not
            // positive.
            if (specialisation.faction.state.command[0] > 0)
            {
                specialisation.faction.state.command[0] += 2;
            }
            if (specialisation.faction.state.command[1] > 0)
            {
                specialisation.faction.state.command[1] += 2;
            }
            if (specialisation.faction.state.command[2] > 0)
            {
                specialisation.faction.state.command[2] += 1;
            }
        }
        else if (specialisation.type.effect == effects.female_laborers)
        {
            if (specialisation.faction.state.command[0] > 0)
            {
                specialisation.faction.state.command[0] += 2;
            }
            if (specialisation.faction.state.command[1] > 0)
            {
                specialisation.faction.state.command[1] += 2;
            }
            if (specialisation.faction.state.command[2] > 0)
            {
                specialisation.faction.state.command[2] += 1;
            }
        }
        else if (specialisation.type.effect == effects.rationing)
        {
            if (specialisation.faction.state.command[0] > 0)
            {
                specialisation.faction.state.command[0] += 2;
            }
            if (specialisation.faction.state.command[1] > 0)
            {
                specialisation.faction.state.command[1] += 2;
            }
            if (specialisation.faction.state.command[2] > 0)
            {
                specialisation.faction.state.command[2] += 1;
            }
        }
        else if (specialisation.type.effect == effects.air_cp_bonus)
        {
            // Adds 2 to slot 2 only, and only if that slot is already positive.
            if (specialisation.faction.state.command[2] > 0)
            {
                specialisation.faction.state.command[2] += 2;
            }
        }
        else if (specialisation.type.effect == effects.landing_craft_tank)
        {
            foreach (Unit unit in specialisation.faction.state.units)
            {
                // Same as the landing craft branch above, but for original class id 2, and the
                // units switch to the "lct" type.
                if (unit.IsDeployed() && unit.state.unitType.transportNaval && unit.state.originalType.uClass.id == 2)
                {
                    unit.SwitchTo(App.GetUnitTypeByName("lct"), state);
                }
            }
        }
        else if (specialisation.type.effect == effects.gruppe_monsun)
        {
            // The germany core faction is found or created in the unlocking faction's alliance.
            FactionType factionTypeByName = App.GetFactionTypeByName("germany");
            Faction faction = FindOrAddCoreFaction(factionTypeByName, specialisation.faction.alliance);
            // Adds twice the submarine type's supply[1] to command slot 1; for example, supply[1]
            // of 5 raises 10 to 20. The scenario's "germany" faction then has its resources set to
            // exactly 50, which replaces the old value rather than adding to it.
            faction.SetState(state).command[1] = faction.state.command[1] + App.GetUnitTypeByName("sub_typeix_submerged").stats.supply[1] * 2;
            App.game.scenario.GetFactionByName("germany").state.resources = 50;
        }
        else if (specialisation.type.effect == effects.british_pacific_fleet)
        {
            FactionType factionTypeByName = App.GetFactionTypeByName("britain");
            Faction faction = FindOrAddCoreFaction(factionTypeByName, specialisation.faction.alliance);
            // Adds 20 to britain's slot 1 and 10 to slot 2 whatever their current values, unlike
            // the positive-only bonuses above. Its resources are then set to exactly 50.
            faction.SetState(state).command[1] = faction.state.command[1] + 20;
            faction.SetState(state).command[2] = faction.state.command[2] + 10;
            App.game.scenario.GetFactionByName("britain").state.resources = 50;
        }
        else if (specialisation.type.effect == effects.waffen_ss || specialisation.type.effect == effects.waffen_ss_ii || specialisation.type.effect == effects.waffen_ss_iii)
        {
            if (specialisation.type.effect == effects.waffen_ss)
            {
                if (HasFactionSpecialisationEffect(specialisation.faction, effects.waffen_ss_ii) || HasFactionSpecialisationEffect(specialisation.faction, effects.waffen_ss_iii))
                {
                    return;
                }
            }
            if (specialisation.type.effect == effects.waffen_ss_ii && HasFactionSpecialisationEffect(specialisation.faction, effects.waffen_ss_iii))
            {
                return;
            }
            FactionType factionTypeByName = App.GetFactionTypeByName("waffenss");
            Faction faction = FindOrAddCoreFaction(factionTypeByName, specialisation.faction.alliance);
            // f is the scenario faction of type "germany", which pays for the income moved to the
            // waffenss faction.
            Faction f = App.game.scenario.GetFactionByType(App.GetFactionTypeByName("germany"));
            int extraIncome = 0;
            if (specialisation.type.effect == effects.waffen_ss_iii)
            {
                faction.SetState(state).command[0] = faction.State(state).command[0] + 18;
                extraIncome = 10;
            }
            else if (specialisation.type.effect == effects.waffen_ss_ii)
            {
                faction.SetState(state).command[0] = faction.State(state).command[0] + 12;
                extraIncome = 5;
            }
            else
            {
                faction.SetState(state).command[0] = faction.State(state).command[0] + 6;
                extraIncome = 2;
            }
            // The transfer is capped at a fifth of germany's income, using integer division. For
            // example, with an income of 30, tier III moves min(10, 6) = 6; with an income of 12,
            // it moves 2. The same amount is taken from germany and added to waffenss, so the
            // total income stays the same.
            extraIncome = Mathf.Min(extraIncome, f.State(state).income / 5);
            f.AddIncome(-extraIncome, state);
            faction.AddIncome(extraIncome, state);
        }
        else if (specialisation.type.effect == effects.plan_z)
        {
            // Adds 4 to command slot 1, only if that slot is already positive.
            if (specialisation.faction.state.command[1] > 0)
            {
                specialisation.faction.state.command[1] += 4;
            }
        }
    }
    
    /// <summary>
    /// The name must match a loaded type, because a null lookup result is passed straight on and
    /// the overload below reads its id.
    /// </summary>
    public static bool HasFactionSpecialisationType(Faction faction, string name)
    {
        return HasFactionSpecialisationType(faction, GetSpecialisationTypeByName(name));
    }
    
    /// <summary>
    /// Types are matched by id, not by reference, and the loop returns at the first match.
    /// </summary>
    public static bool HasFactionSpecialisationType(Faction faction, SpecialisationType specType)
    {
        for (int i = 0; i < faction.specialisations.Count; i++)
        {
            if (faction.specialisations[i].type.id == specType.id)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Returns true if any of the faction's specialisations carries the effect, whichever type
    /// supplies it.
    /// </summary>
    public static bool HasFactionSpecialisationEffect(Faction faction, effects effect)
    {
        for (int i = 0; i < faction.specialisations.Count; i++)
        {
            if (faction.specialisations[i].type.effect == effect)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// A linear scan that returns the first type with a matching id, or null if there is none.
    /// </summary>
    public static SpecialisationType GetSpecialisationTypeById(int id)
    {
        for (int i = 0; i < App.specialisationTypes.Count; i++)
        {
            if (App.specialisationTypes[i].id == id)
            {
                return App.specialisationTypes[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Uses C# string equality, which is ordinal and case-sensitive. Returns the first match, or
    /// null.
    /// </summary>
    public static SpecialisationType GetSpecialisationTypeByName(string name)
    {
        for (int i = 0; i < App.specialisationTypes.Count; i++)
        {
            if (App.specialisationTypes[i].name == name)
            {
                return App.specialisationTypes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Converts an old numeric specialisation id into current types for every eligible faction in
    /// the alliance. Ids with no branch, such as 18, negative numbers or anything above 19, return
    /// without changes. A name that fails to resolve also adds nothing.
    /// </summary>
    public static void AddLegacySpecialisation(int oldSpecId, Alliance alliance)
    {
        SpecialisationType spec = null;
        if (oldSpecId == 0)
        {
            spec = GetSpecialisationTypeByName("banzai_charge");
        }
        else if (oldSpecId == 1)
        {
            spec = GetSpecialisationTypeByName("bushido_code");
        }
        else if (oldSpecId == 2)
        {
            spec = GetSpecialisationTypeByName("forced_labour");
        }
        else if (oldSpecId == 3)
        {
            spec = GetSpecialisationTypeByName("tokyo_express");
        }
        else if (oldSpecId == 4)
        {
            spec = GetSpecialisationTypeByName("super_sensha");
            // Outside editor mode, each faction in the alliance is refunded costs[0] of its first
            // living "type100_o-i" unit; the break limits this to one refund per faction. The
            // refund happens before the null check below, so it still applies if the type name
            // fails to resolve.
            if (App.mode != App.modes.editor)
            {
                foreach (Faction faction in alliance.factions)
                {
                    foreach (Unit unit in faction.state.units)
                    {
                        if (unit.state.unitType.name == "type100_o-i" && unit.IsAlive())
                        {
                            faction.AddResources(unit.state.unitType.stats.costs[0], App.game.actualGameState);
                            break;
                        }
                    }
                }
            }
        }
        else if (oldSpecId == 5)
        {
            spec = GetSpecialisationTypeByName("advanced_aeronautics");
        }
        else if (oldSpecId == 6)
        {
            spec = GetSpecialisationTypeByName("kamikaze");
        }
        else if (oldSpecId == 7)
        {
            spec = GetSpecialisationTypeByName("gruppe_monsun");
        }
        else if (oldSpecId == 8)
        {
            spec = GetSpecialisationTypeByName("yanagi_missions");
        }
        else if (oldSpecId == 9)
        {
            spec = GetSpecialisationTypeByName("build_bunkers");
        }
        else if (oldSpecId == 10)
        {
            spec = GetSpecialisationTypeByName("field_medics");
        }
        else if (oldSpecId == 11)
        {
            spec = GetSpecialisationTypeByName("landing_craft_infantry");
        }
        else if (oldSpecId == 12)
        {
            spec = GetSpecialisationTypeByName("war_economy");
        }
        else if (oldSpecId == 13)
        {
            spec = GetSpecialisationTypeByName("flight_school");
        }
        else if (oldSpecId == 14)
        {
            spec = GetSpecialisationTypeByName("radar_i");
        }
        else if (oldSpecId == 15)
        {
            spec = GetSpecialisationTypeByName("radar_i");
        }
        else if (oldSpecId == 16)
        {
            spec = GetSpecialisationTypeByName("landing_craft_tank");
        }
        else if (oldSpecId == 17)
        {
            spec = GetSpecialisationTypeByName("advanced_aeronautics");
        }
        else if (oldSpecId == 19)
        {
            spec = GetSpecialisationTypeByName("nuclear_bomb");
        }
        else
        {
            return;
        }
        if (spec != null)
        {
            foreach (Faction faction in alliance.factions)
            {
                // Only factions whose type appears in the specialisation's factionTypes receive
                // it.
                if (spec.factionTypes.Contains(faction.factionType))
                {
                    Specialisation newSpec = new Specialisation();
                    // For example, alliance 2, faction 5 and old id 9 give 2,000,509. Because old
                    // ids are below 100, ids stay distinct while faction.id * 100 + oldSpecId
                    // stays below 1,000,000.
                    newSpec.id = (alliance.id * 1000000) + (faction.id * 100) + oldSpecId;
                    newSpec.type = spec;
                    newSpec.faction = faction;
                    // Added directly to the faction's list, with no point cost, no ownership check
                    // and no effect applied.
                    newSpec.faction.specialisations.Add(newSpec);
                }
            }
            
        }
    }
    
    /// <summary>
    /// Returns the faction of the given type, creating it if needed. When a scenario exists, the
    /// scenario faction overwrites the campaign result and is returned instead. With neither a
    /// campaign nor a scenario, it returns null.
    /// </summary>
    private static Faction FindOrAddCoreFaction(FactionType factionType, Alliance targetAlliance)
    {
        Faction faction = null;
        if (App.game.campaign != null)
        {
            bool found = false;
            // The player core is searched first, so a faction already in the core is reused and
            // its alliance is left as it is.
            foreach (Faction f in App.game.campaign.GetPlayerCore().factions)
            {
                if (f.factionType == factionType)
                {
                    found = true;
                    faction = f;
                    break;
                }
            }
            if (!found)
            {
                Debug.Log("adding");
                // A campaign faction of this type that exists outside the core is reused. Only
                // when none exists is a new one added in the target alliance, with its index set
                // to the last position of the campaign faction list.
                faction = App.game.campaign.GetFactionByType(factionType);
                if (faction == null)
                {
                    faction = App.game.campaign.AddFaction(factionType, targetAlliance);
                    faction.index = App.game.campaign.factions.Count - 1;
                }
                App.game.campaign.GetPlayerCore().factions.Add(faction);
            }
        }
        if (App.game.scenario != null)
        {
            faction = App.game.scenario.GetFactionByType(factionType);
            if (faction == null)
            {
                // A missing scenario faction is built with the next faction id, fresh stats and a
                // unit plate emblem. Its index is the last position in the scenario list.
                faction = new Faction(App.game.scenario.AssignNextFactionId(), factionType);
                faction.stats = new FactionStats(faction);
                App.game.scenario.factions.Add(faction);
                App.map.CreateUnitPlateEmblem(faction);
                faction.index = App.game.scenario.factions.Count - 1;
            }
            // The scenario faction is moved into the target alliance whenever it differs,
            // including factions that already existed.
            if (faction.alliance != targetAlliance)
            {
                faction.SetAlliance(targetAlliance);
            }
        }
        return faction;
    }
}
