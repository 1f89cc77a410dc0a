/*
 * Builds AI teams by purchasing units for a faction. The constructor groups each unit type the
 * faction can currently produce and deploy by class name, then derives six templates mapping class
 * names to counts for offensive and defensive land, air and naval teams. CreateTeam follows a
 * template through BuildUnitList, while CreateTeamOfOneClass fills a single class; both go through
 * AddUnitsOfClass, which tries the types of a class in wrapped order, and AddUnitOfType, which
 * checks supply and cost and performs the purchase on the main thread. Both then walk the team's
 * units against pointsAvailable, disbanding any that no longer fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActionsNamespace;
using UnityEngine;

public class AITeamFactory
{
    /// <summary>
    /// Land templates sum to this count: offensive 5 infantry, 2 tank, 2 artillery; defensive 5
    /// infantry, 1 tank, 2 artillery, 1 anti_air.
    /// </summary>
    public const int unitsPerTeam = 9;
    public const int fighterUnitsPerAirTeam = 2;
    public const int bomberUnitsPerAirTeam = 3;

    /// <summary>
    /// Class name to the unit types the faction can build and deploy at the scenario date; classes
    /// without such a type have no key, which AddToTemplate relies on.
    /// </summary>
    private readonly Dictionary<string, List<UnitType>> availableUnitTypes;

    /// <summary>
    /// Seeded with a fixed value in the constructor, so every new factory repeats the same sequence
    /// of type choices in AddUnitsOfClass.
    /// </summary>
    private readonly System.Random rand;
    private Dictionary<string, int> bomberTeamClassTemplate;
    private Dictionary<string, int> defensiveNavalClassTemplate;
    private Dictionary<string, int> defensiveTeamClassTemplate;
    private Faction faction;
    private Dictionary<string, int> fighterTeamClassTemplate;
    private Dictionary<string, int> offensiveNavalClassTemplate;
    private Dictionary<string, int> offensiveTeamClassTemplate;

    // ---------------------------------------------------------------
    public AITeamFactory(GameState gameState, Faction faction)
    {
        // Fill out some helpful dictionaries of what can be built

        rand = new System.Random(123);
        this.faction = faction;

        this.availableUnitTypes = new Dictionary<string, List<UnitType>>();

        for (int i = 0; i < App.unitTypes.Count; i++) 
        {
            // A type is listed only when it is available at the current scenario date and also
            // passes the CP deployment check.
            if (GameProduction.IsUnitAvailable(faction, App.unitTypes[i], App.game.scenario.State(gameState).date)
                && GameDeployment.CanDeployUnitCP(faction, App.unitTypes[i], null, gameState))
            {
                var unitClassText = App.unitTypes[i].uClass.name;

                if (!availableUnitTypes.ContainsKey(unitClassText))
                {
                    availableUnitTypes[unitClassText] = new List<UnitType>();
                }

                availableUnitTypes[unitClassText].Add(App.unitTypes[i]);
            }
        }

        // Must run after availableUnitTypes is complete, because AddToTemplate only accepts
        // classes present there.
        CreateTemplates();
    }

    // ---------------------------------------------------------------
    public AITeam CreateTeam(bool offensive, App.categories type, Faction faction, GameState gameState, out int cost, IList<int> factionSupply, int pointsAvailable, GameState gameStateForSupplyLimits = null, bool oneUnitOnly = false)
    {
        AITeam team = AI.AddAndReturnTeam();
        // The team is created before any unit is bought; when none survive purchase and the budget
        // pass, null is returned and cost is 0.
        cost = BuildUnitList(team, offensive, type, faction, gameState, factionSupply, pointsAvailable, gameStateForSupplyLimits, oneUnitOnly);
        if (team.State(gameState).units.Count > 0)
        {
            return team;
        }

        return null;
    }

    // ---------------------------------------------------------------
    public AITeam CreateTeamOfOneClass(
        bool offensive,
        int teamsize,
        string className,
        Faction faction,
        GameState gameState,
        out int cost,
        IList<int> factionSupply,
        GameState gameStateForSupplyLimits,
        int pointsAvailable)
    {
        var team = AI.AddAndReturnTeam();
        cost = 0;
        // Adds teamsize units of one class without a template; the budget pass that follows works
        // as in BuildUnitList.
        AddUnitsOfClass(teamsize, team, offensive, className, faction, gameState, factionSupply, gameStateForSupplyLimits);

        var units = team.State(gameState).units;
        List<Unit> discard = null;
        for (int i = 0; i < units.Count; ++i)
        {
            var c = GameProduction.GetUnitTypeCost(units[i].State(gameState).unitType, faction);
            if (units[i].State(gameState).transportOrganic != null)
                c += GameProduction.GetUnitTypeCost(units[i].State(gameState).transportOrganic, faction);

            if (c <= pointsAvailable)
            {
                cost += c;
                pointsAvailable -= c;
            }
            else
            {
                if (discard == null)
                    discard = new List<Unit>();
                discard.Add(units[i]);
            }
        }
        if (discard != null)
        {
            for (int i = 0; i < discard.Count; ++i)
            {
                ActionManager.PerformOrCommitActionInMainThread(new DisbandAction(discard[i]), gameState);
                // Removal is done after the loop so the indexed walk over units is not disturbed.
                units.Remove(discard[i]);
            }
        }

        if (team.State(gameState).units.Count > 0)
            return team;
        else
            return null;
    }

    // ---------------------------------------------------------------
    private void AddUnitsOfClass(int count, AITeam team, bool offensive, string unitClassName, Faction faction, GameState gameState, IList<int> factionSupply, GameState gameStateForSupplyLimits, bool oneUnitOnly = false)
    {
        List<UnitType> classList;
        if (availableUnitTypes.TryGetValue(unitClassName, out classList))
        {
            // oneUnitOnly caps this at a single unit whatever count is.
            for (int d = 0; d < (oneUnitOnly ? 1 : count); d++)
            {
                // Start falls in 0 to Count-2 (just 0 when Count is 1); the loop then wraps
                // through the whole list, so each type is tried at most once per unit and healer
                // types are skipped.
                var start = rand.Next(0, (classList.Count - 1));
                var i = start;
                var succeeded = false;
                do
                {
                    if (!classList[i].healer && AddUnitOfType(team, classList[i], offensive, faction, gameState, factionSupply, gameStateForSupplyLimits))
                    {
                        succeeded = true;
                        break;
                    }

                    ++i;
                    if (i >= classList.Count)
                        i = 0;
                }
                while (i != start);

                // A slot that no type could fill is only logged; the team simply ends up with
                // fewer units.
                if (!succeeded)
                    Debug.LogWarning(string.Format("No unit type of class {0} could be deployed to match template. For example {1}", unitClassName, classList[start].name));
            }
        }
    }

    // ---------------------------------------------------------------

    public int BuildUnitList(AITeam team, bool offensive, App.categories type, Faction faction, GameState gameState, IList<int> factionSupply, int pointsAvailable, GameState gameStateForSupplyLimits, bool oneUnitOnly = false)
    {
        // A null template leaves the team empty, so the result is 0.
        var template = GetTemplate(offensive, type);

        if (template != null)
        {
            foreach (var pair in template)
            {
                AddUnitsOfClass(pair.Value, team, offensive, pair.Key, faction, gameState, factionSupply, gameStateForSupplyLimits, oneUnitOnly);

                // With oneUnitOnly only the first class in the dictionary's enumeration is used,
                // giving at most one unit.
                if (oneUnitOnly)
                    break;
            }
        }

        int cost = 0;
        var units = team.State(gameState).units;
        List<Unit> discard = null;
        // Units are kept greedily in team order while their cost, including any organic transport,
        // fits the remaining points: with 10 points and costs 6, 5, 3, the 6 and the 3 are kept
        // for a cost of 9 and the 5 is disbanded.
        for (int i = 0; i < units.Count; ++i)
        {
            var c = GameProduction.GetUnitTypeCost(units[i].State(gameState).unitType, faction);
            if (units[i].State(gameState).transportOrganic != null)
                c += GameProduction.GetUnitTypeCost(units[i].State(gameState).transportOrganic, faction);

            if (c <= pointsAvailable)
            {
                cost += c;
                pointsAvailable -= c;
            }
            else
            {
                if (discard == null)
                    discard = new List<Unit>();
                discard.Add(units[i]);
            }
        }
        if (discard != null)
        {
            for (int i = 0; i < discard.Count; ++i)
            {
                ActionManager.PerformOrCommitActionInMainThread(new DisbandAction(discard[i]), gameState);
                units.Remove(discard[i]);
            }
        }

        return cost;
    }

    // ---------------------------------------------------------------

    private bool AddUnitOfType(AITeam team, UnitType type, bool offensive, Faction faction, GameState gameState, IList<int> factionSupply, GameState gameStateForSupply)
    {
        // Land types marked noCapture are refused outright.
        if (type.category.IsCategory(App.categories.land) && type.noCapture)
        {
            Debug.LogWarning("Skipping noCapture unit type:" + type.name);
            return false;
        }

        UnitType transport = null;
        if (offensive)
        {
            // Offensive artillery gets the cheapest non-null transport type; the strict comparison
            // keeps the first of equal-cost ones. Other types buy no transport.
            if (type.uClass.name == "artillery")
            {
                int lowestCost = Int32.MaxValue;
                for (int i = 0; i < type.transportTypes.Count; ++i)
                {
                    if (type.transportTypes[i] != null)
                    {
                        int c = GameProduction.GetUnitTypeCost(type.transportTypes[i], faction);
                        if (c < lowestCost)
                        {
                            lowestCost = c;
                            transport = type.transportTypes[i];
                        }
                    }
                }
            }
        }

        if (type.category.IsCategory(App.categories.air))
        {
            int airSupplyResere = GameUI.GetAirSupplyReserve(type, gameStateForSupply, faction.alliance);
            // Air types are refused when the player alliance's offMapAirSupply is not 1 and the
            // reserve read from gameStateForSupply is below the type's air supply stat.
            if (App.game.scenario.playerAlliance.offMapAirSupply != 1 && airSupplyResere < type.stats.supply[(int) GroundSupplyEngine.supplyType.air])
            {
                Debug.LogWarning("Trying to deploy " + type.name);
                Debug.LogWarning("Can't deploy air units - not enough air supply");
                return false;
            }
        }

        // CheckAndReduceCP runs only when the faction can afford the type and its transport, and
        // gets the supply requirement computed with the transport included.
        if (GameProduction.CanAffordUnit(faction, type, transport, gameState) && GameDeployment.CheckAndReduceCP(gameState, GameDeployment.GetSupplyRequirement(null, faction, type, transport, gameState), factionSupply))
        {
            if (type.category.IsCategory(App.categories.air))
            {

                // Air consumption is charged to the carrier region when the first carrier class
                // has id 13, otherwise to the airfield region, for the faction's alliance in
                // gameStateForSupply.
                if (type.carrierClasses != null && type.carrierClasses[0].id == 13)
                {
                    App.game.scenario.SetState(gameStateForSupply).carrierSupplyRegion[faction.alliance.id].consumption += type.stats.supply[(int) GroundSupplyEngine.supplyType.air];
                }
                else
                {
                    App.game.scenario.SetState(gameStateForSupply).airfieldSupplyRegion[faction.alliance.id].consumption += type.stats.supply[(int) GroundSupplyEngine.supplyType.air];
                }
            }

            // A transport id of -1 is passed when no transport was chosen.
            var purchaseUnitAction = new PurchaseUnitAction(faction.id, type.id, transport == null ? -1 : transport.id, -1);
            Unit unit = null;

            // In a simulated state the action is committed first; the purchase itself runs on the
            // main thread and blocks, so unit is set before AddUnit.
            if (gameState.IsSimulated())
            {
                ActionManager.CommitAction(purchaseUnitAction, gameState);
            }
            ActionManager.InvokeActionInMainThread(() =>
            {
                unit = purchaseUnitAction.PerformAndGetUnit(gameState, false, faction.alliance);
            }, blockForCompletion: true);

            team.AddUnit(unit);

            return true;
        }

        Debug.LogWarning("Couldn't afford unit: " + type.name);
        return false;
    }

    // ---------------------------------------------------------------

    private Dictionary<string, int> GetTemplate(bool offensive, App.categories type)
    {
        Dictionary<string, int> teamUnitClassTemplate = null;

        // Air teams use fighters when offensive and tactical bombers when defensive; categories
        // not handled here give null and an error log.
        switch (type)
        {
        case App.categories.land:
            teamUnitClassTemplate = offensive ? offensiveTeamClassTemplate : defensiveTeamClassTemplate;
            break;

        case App.categories.air:
            teamUnitClassTemplate = offensive ? fighterTeamClassTemplate : bomberTeamClassTemplate;
            break;

        case App.categories.naval:
            teamUnitClassTemplate = offensive ? offensiveNavalClassTemplate : defensiveNavalClassTemplate;
            break;
        }

        if (teamUnitClassTemplate == null)
            Debug.LogError("Could not get template: " + type + ", offensive = " + offensive);

        return teamUnitClassTemplate;
    }

    // ---------------------------------------------------------------
    private void CreateTemplates()
    {
        offensiveTeamClassTemplate = CreateTemplate(true, App.categories.land);
        defensiveTeamClassTemplate = CreateTemplate(false, App.categories.land);
        fighterTeamClassTemplate = CreateTemplate(true, App.categories.air);
        bomberTeamClassTemplate = CreateTemplate(false, App.categories.air);
        offensiveNavalClassTemplate = CreateTemplate(true, App.categories.naval);
        defensiveNavalClassTemplate = CreateTemplate(false, App.categories.naval);
    }

    // ---------------------------------------------------------------
    private Dictionary<string, int> CreateTemplate(bool off, App.categories type)
    {
        var retDict = new Dictionary<string, int>();
        var totalCountAllocated = 0;
        var foundOne = false;
        string firstKeyFound = null;
        switch (type)
        {
        case App.categories.land:
            // Infantry gets 5 in both modes.
            AddToTemplate("infantry", ref foundOne, ref firstKeyFound, retDict, off ? 5 : 5, ref totalCountAllocated);
            AddToTemplate("tank", ref foundOne, ref firstKeyFound, retDict, off ? 2 : 1, ref totalCountAllocated);
            AddToTemplate("artillery", ref foundOne, ref firstKeyFound, retDict, 2, ref totalCountAllocated);
            if (!off)
                AddToTemplate("anti_air", ref foundOne, ref firstKeyFound, retDict, 1, ref totalCountAllocated);
            break;

        case App.categories.air:
            if (off)
                AddToTemplate("fighter", ref foundOne, ref firstKeyFound, retDict, 2, ref totalCountAllocated);
            else
                AddToTemplate("tactical_bomber", ref foundOne, ref firstKeyFound, retDict, 3, ref totalCountAllocated);
            break;

        case App.categories.naval:
            if (off)
            {
                AddToTemplate("destroyer", ref foundOne, ref firstKeyFound, retDict, 2, ref totalCountAllocated);
                AddToTemplate("cruiser", ref foundOne, ref firstKeyFound, retDict, 1, ref totalCountAllocated);
                AddToTemplate("battleship", ref foundOne, ref firstKeyFound, retDict, 1, ref totalCountAllocated);
            }
            else
            {
                AddToTemplate("destroyer", ref foundOne, ref firstKeyFound, retDict, 2, ref totalCountAllocated);
                AddToTemplate("cruiser", ref foundOne, ref firstKeyFound, retDict, 1, ref totalCountAllocated);
            }
            break;

        default:
            Debug.LogError(string.Format("Trying to set up template for unknown unit type: {0}, not implemented yet.", type));
            break;
        }

        // Naval templates are measured against the air counts: 2 when offensive, 3 when defensive.
        var requiredUnitsAvailablePerDomain = type == App.categories.land ? unitsPerTeam
                                              : (off ? fighterUnitsPerAirTeam : bomberUnitsPerAirTeam);
        // Totals at or above the required count are left unchanged. Below it, with no class found,
        // the template becomes null; otherwise the first class found absorbs the gap, e.g.
        // offensive land without tanks gives infantry 5 + 2 = 7 and artillery 2.
        if (totalCountAllocated < requiredUnitsAvailablePerDomain)
        {
            if (!foundOne)
            {
                Debug.LogError("None of the required unit classes were available! Type: " + type + " off: " + off);
                retDict = null;
            }
            else
            {
                Debug.LogWarning("Not all the unit classes were available. Replace with first available type");
                for (; totalCountAllocated != requiredUnitsAvailablePerDomain; ++totalCountAllocated)
                    retDict[firstKeyFound]++;
            }
        }

        return retDict;
    }

    /// <summary>
    /// Records only classes that have an available type, adding their count to the running total
    /// and remembering the first such class for padding.
    /// </summary>
    private void AddToTemplate(string currentKey, ref bool foundOne, ref string firstKeyFound, Dictionary<string, int> tempTemplate, int value, ref int totalCountAllocated)
    {
        if (availableUnitTypes.ContainsKey(currentKey))
        {
            if (!foundOne)
            {
                foundOne = true;
                firstKeyFound = currentKey;
            }
            tempTemplate[currentKey] = value;
            totalCountAllocated += tempTemplate[currentKey];
        }
    }
}
