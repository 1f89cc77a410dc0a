/*
 * Awards faction-specific medals from a unit's recorded casualties and kills per unit class.
 * CheckForMedalUnlock tests thresholds for the unit's faction type and calls AwardMedal.
 * AwardMedal stores the medal's integer value in the unit's history, appends a dated history entry
 * and notifies the game UI. HasUnitMedal guards each award so a medal already held is skipped on
 * later calls.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameMedals
{
    /// <summary>
    /// The enum order fixes each medal's stored number (purpleHeart 0 through goldenKite 7).
    /// Reordering changes which medal existing history values and the medal_&lt;n&gt;_title keys
    /// refer to.
    /// </summary>
    public enum medals { purpleHeart, warWoundBadge, silverStar, bukochosho, medalOfHonor, RisingSun, distinguishedService, goldenKite }

    public static void CheckForMedalUnlock(Unit unit)
    {
        // Only the "usa" and "japan" faction types have rules; any other faction type gets no
        // medals here.
        switch (unit.faction.factionType.name)
        {
            case "usa":
                // Both limits must hold: 101 total casualties with 50 latest qualifies, while 100
                // total with 80 latest does not.
                if (!HasUnitMedal(unit, medals.purpleHeart) && unit.history.casualties > 100 && unit.history.latestCasualties >= 50)
                {
                    AwardMedal(unit, medals.purpleHeart);
                }
                if (!HasUnitMedal(unit, medals.silverStar))
                {
                    // Kill counts are indexed by class id looked up by name, and every threshold
                    // is strictly greater than.
                    if (GetKillsOfClass(unit, "strategic_bomber") > 100)
                    {
                        AwardMedal(unit, medals.silverStar);
                    }
                    // A second route: more than 20 kills in each of the three classes, so 21, 21
                    // and 20 fails.
                    if (GetKillsOfClass(unit, "strategic_bomber") > 20
                        && GetKillsOfClass(unit, "tactical_bomber") > 20
                        && GetKillsOfClass(unit, "fighter") > 20)
                    {
                        AwardMedal(unit, medals.silverStar);
                    }
                }
                if (!HasUnitMedal(unit, medals.medalOfHonor) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.medalOfHonor);
                }
                if (!HasUnitMedal(unit, medals.distinguishedService))
                {
                    // All four naval classes must exceed 10: 11 destroyers, 11 cruisers, 10
                    // battleships and 50 submarines fails on battleships.
                    if (unit.history.kills[App.GetClassByName("destroyer").id] > 10
                        && unit.history.kills[App.GetClassByName("cruiser").id] > 10
                        && unit.history.kills[App.GetClassByName("battleship").id] > 10
                        && unit.history.kills[App.GetClassByName("submarine").id] > 10)
                    {
                        AwardMedal(unit, medals.distinguishedService);
                    }
                    // Carrier kills are an independent route to the same medal.
                    if (unit.history.kills[App.GetClassByName("carrier").id] > 20)
                    {
                        AwardMedal(unit, medals.distinguishedService);
                    }
                    if (unit.history.kills[App.GetClassByName("transport").id] > 20)
                    {
                        AwardMedal(unit, medals.distinguishedService);
                    }
                }
                // A fourth route, using the same index 6 kill count as the medal of honor test.
                if (!HasUnitMedal(unit, medals.distinguishedService) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.distinguishedService);
                }
                break;
            case "japan":
                // These casualty limits match the USA purple heart.
                if (!HasUnitMedal(unit, medals.warWoundBadge) && unit.history.casualties > 100 && unit.history.latestCasualties >= 50)
                {
                    AwardMedal(unit, medals.warWoundBadge);
                }
                // The next three medals share the kills[6] > 100 test, so all of them are granted
                // in the same call once it is crossed.
                if (!HasUnitMedal(unit, medals.bukochosho) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.bukochosho);
                }
                if (!HasUnitMedal(unit, medals.RisingSun) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.RisingSun);
                }
                if (!HasUnitMedal(unit, medals.goldenKite) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.goldenKite);
                }
                if (!HasUnitMedal(unit, medals.goldenKite) && unit.history.kills[6] > 100)
                {
                    AwardMedal(unit, medals.goldenKite);
                }
                break;
        }
    }

    public static void AwardMedal(Unit unit, medals medal)
    {
        AwardMedal(unit, (int)medal);
    }

    public static void AwardMedal(Unit unit, int medal)
    {
        // No duplicate check here; callers rely on HasUnitMedal.
        unit.history.medals.Add(medal);
        // The entry holds the localisation key for the medal title, the scenario name and the
        // actual game state's date as day/month/year, with the day floored, e.g. day 3.7 shows as
        // 3.
        unit.history.AddHistory(new List<string> {"award", "medal_" + medal + "_title" , Localisation.GetLocalScenarioText("scenario_name"),
            Mathf.Floor(App.game.scenario.State(App.game.actualGameState).date.day) + "/" + App.game.scenario.State(App.game.actualGameState).date.month + "/"
            + App.game.scenario.State(App.game.actualGameState).date.year });
        GeneralUI.gameUI.OnMedalAwarded(unit, medal);
    }

    public static bool HasUnitMedal(Unit unit, medals medal)
    {
        return HasUnitMedal(unit, (int)medal);
    }

    public static bool HasUnitMedal(Unit unit, int medal)
    {
        // A linear scan over the unit's medal list.
        foreach (int unitMedal in unit.history.medals)
        {
            if (unitMedal == medal)
                return true;
        }
        return false;
    }

    private static int GetKillsOfClass(Unit unit, string className)
    {
        // Same class-name-to-id lookup used directly in the checks above.
        return unit.history.kills[App.GetClassByName(className).id];
    }
}
