/*
 * Spends a faction's skirmish point budget on AI teams and then places their units on the map.
 * BuildSkirmishAI runs the phases in a fixed order: land, special, carrier, air, naval. Each phase
 * receives the points left over from the one before and returns what it did not spend. Later
 * phases read state that earlier phases fill in. Air and naval teams read the carriers stored in
 * carrierTeams, and naval escorts read the naval transports that offensive deployment records.
 * Deployment helpers choose target hexes from the deploy points, deploy points by hex id and a
 * per-hex cache of the nearest enemy deployment hex, which are all kept on the builder instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkirmishAIBuilder
{
    /// <summary>
    /// Guard radius passed to the DefendHexNavalTask given to each carrier team.
    /// </summary>
    private const int DefensiveRange = 5;
    /// <summary>
    /// Guard radius for defensive naval teams, which escort transports and carriers or hold hexes
    /// near them.
    /// </summary>
    private const int NavalDefensiveRange = 25;

    /// <summary>
    /// Divisor applied both to the carrier point budget and to the faction's air command value. The
    /// resulting air command figure is compared with carrier cargo slots.
    /// </summary>
    private const int AverageAirCpCost = 3;
    /// <summary>
    /// Set by BuildCarrierTeams and read by BuildAirTeams and BuildNavalTeams, so both must run
    /// after it.
    /// </summary>
    List<AITeam> carrierTeams;
    List<DeployPoint> deployPoints;
    /// <summary>
    /// Lookup from hex id to deploy point. Deployment uses it to check whether a candidate hex is a
    /// deploy point and whether that point accepts a given unit.
    /// </summary>
    Dictionary<int, DeployPoint> deployPointsByHexId;
    /// <summary>
    /// Cache of the nearest enemy deployment hex, keyed only by the queried hex's id. It lives as
    /// long as this builder.
    /// </summary>
    private readonly Dictionary<int, Hex> nearestEnemyDeploymentHexes = new Dictionary<int, Hex>();
    /// <summary>
    /// Read by GetNavalDefensiveTarget, which treats null as an empty list. Units here are escorted
    /// before transports and carriers.
    /// </summary>
    private List<Unit> specialNavalUnitsRequiringEscort;
    /// <summary>
    /// Filled by DeployUnitsOffensively whenever a deployed unit's type is a naval transport.
    /// Defensive naval teams later escort these units.
    /// </summary>
    private List<Unit> navalTransports;

    public SkirmishAIBuilder(Faction faction)
    {
    }

    public void BuildSkirmishAI(int totalPoints, Faction faction, GameState gameState)
    {
        var factory = new AITeamFactory(gameState, faction);
        // A copy of the faction's command values is handed to the team factory. Any change made
        // through it stays in this list. The logs read index 0 as land, 1 as sea and 2 as air.
        var factionSupply = new List<int>(faction.State(gameState).command);

        // Must run before any build phase, because every deployment helper reads deployPoints and
        // deployPointsByHexId.
        InitialiseDeployPoints(faction, gameState);

        // Land teams are built first. Their offensive deployment records naval transports, and
        // BuildNavalTeams later assigns escorts to them.
        totalPoints = BuildLandTeams(totalPoints, faction, gameState, factory, factionSupply);
        totalPoints = BuildSpecialTeams(totalPoints, faction, gameState, factory, factionSupply);
        // Carrier teams must exist before the air phase. Air teams are placed on these carriers
        // when the alliance holds no airfields.
        totalPoints = BuildCarrierTeams(totalPoints, faction, gameState, factory, factionSupply);
        GameSupply.UpdateVisuals(faction.alliance, App.game.actualGameState);
        // The returned remainder flows into the naval phase, so naval teams get whatever the air
        // phase left.
        totalPoints = BuildAirTeams(totalPoints, faction, gameState, factory, factionSupply);
        totalPoints = BuildNavalTeams(totalPoints, faction, gameState, factory, factionSupply);
    }

    public void InitialiseDeployPoints(Faction faction, GameState gameState)
    {
        // Both collections are rebuilt on each call. If the same hex appears twice, the later
        // deploy point wins in the dictionary.
        deployPoints = new List<DeployPoint>(GameDeployment.GetValidDeployPoints(faction.alliance, true, gameState));
        deployPointsByHexId = new Dictionary<int, DeployPoint>(deployPoints.Count);
        for (int i = 0; i < deployPoints.Count; i++)
        {
            deployPointsByHexId[deployPoints[i].hex.id] = deployPoints[i];
        }
    }

    private bool AddLandTeam(
        AITeamFactory teamFactory,
        Faction faction,
        GameState gameState,
        ref double actualOffensivePercentage,
        bool offensive,
        List<AITeam> teams,
        List<AITeam> otherTeams,
        ref int pointsSpent,
        IList<int> factionSupply,
        int pointsAvailable,
        bool oneUnitOnly = false)
    {
        // The factory reports the cost through pointsCost. That cost is added to pointsSpent even
        // when no team is returned.
        int pointsCost;
        AITeam newTeam = teamFactory.CreateTeam(
            offensive,
            App.categories.land,
            faction,
            gameState,
            out pointsCost,
            factionSupply,
            pointsAvailable,
            null,
            oneUnitOnly
        );
        pointsSpent += pointsCost;
        if (newTeam != null)
        {
            teams.Add(newTeam);
            if (offensive)
            {
                // Offensive share of all land teams built so far. For example, 3 offensive and 1
                // defensive team gives 3 / 4 = 0.75.
                actualOffensivePercentage = (double) teams.Count / (teams.Count + otherTeams.Count);
            }
            else
            {
                // On a defensive add the roles of the two lists swap, so otherTeams holds the
                // offensive teams.
                actualOffensivePercentage = (double) otherTeams.Count / (teams.Count + otherTeams.Count);
            }

            Debug.Log("Team added:  Land. Units: " + newTeam.state.units.Count + ". Cost = " + pointsCost + " Total spent = " + pointsSpent +
                " Supply left: Land: " + factionSupply[0] + " Sea: " + factionSupply[1] + " Air: " + factionSupply[2]);
            return true;
        }

        // A false return is the signal that callers use to stop their buying loops.
        return false;
    }

    /// <summary>
    /// Mirrors AddLandTeam for the naval category, without the offensive-share bookkeeping. Cost is
    /// charged before the null check.
    /// </summary>
    private bool AddNavalTeam(AITeamFactory teamFactory, Faction faction, GameState gameState, bool offensive, List<AITeam> teams, ref int pointsSpent, IList<int> factionSupply, int pointsAvailable)
    {
        int pointsCost;
        var newTeam = teamFactory.CreateTeam(
            offensive: offensive,
            type: App.categories.naval,
            faction: faction,
            gameState: gameState,
            cost: out pointsCost,
            factionSupply: factionSupply,
            pointsAvailable: pointsAvailable
            );
        pointsSpent += pointsCost;
        if (newTeam != null)
        {
            teams.Add(newTeam);
            Debug.Log("Team added:  Naval. Units: " + newTeam.state.units.Count + ". Cost = " + pointsCost + " Total spent = " + pointsSpent +
            " Supply left: Land: " + factionSupply[0] + " Sea: " + factionSupply[1] + " Air: " + factionSupply[2]);
            return true;
        }

        return false;
    }

    private bool AddCarrierTeam(
        AITeamFactory teamFactory,
        Faction faction,
        GameState gameState,
        bool offensive,
        List<AITeam> teams,
        ref int pointsSpent,
        IList<int> factionSupply,
        GameState gameStateForSupplyLimits,
        ref int currentAirSlots,
        int pointsAvailable)
    {
        int pointsCost;
        // Requests a team of one unit of the "carrier" class. Supply limits are checked against
        // the simulated state, not the live one.
        AITeam newTeam = teamFactory.CreateTeamOfOneClass(
            offensive, 
            1, 
            "carrier", 
            faction, 
            gameState, 
            out pointsCost, 
            factionSupply, 
            gameStateForSupplyLimits,
            pointsAvailable);
        pointsSpent += pointsCost;
        if (newTeam == null)
        {
            return false;
        }

        Debug.Log("Team added:  Carrier. Units: " + newTeam.state.units.Count + ". Cost = " + pointsCost + " Total spent = " + pointsSpent +
            " Supply left: Land: " + factionSupply[0] + " Sea: " + factionSupply[1] + " Air: " + factionSupply[2]);
        teams.Add(newTeam);
        // Each carrier adds its type's cargo limit to currentAirSlots. BuildCarrierTeams uses that
        // total to decide when enough air capacity has been bought.
        IList<Unit> carriers = newTeam.State(gameState).units;
        foreach (Unit carrier in carriers)
        {
            currentAirSlots += carrier.State(gameState).unitType.cargoLimit;
        }

        return true;
    }

    private bool AddAirTeam(
        AITeamFactory teamFactory,
        Faction faction,
        GameState gameState,
        bool offensive,
        List<AITeam> teams,
        ref int pointsSpent,
        IList<int> factionSupply,
        GameState gameStateForSupplyLimits,
        int pointsAvailable)
    {
        int pointsCost;
        // Air teams check supply against gameStateForSupplyLimits, which is a SimulatedGameState
        // built by the caller.
        AITeam newTeam = teamFactory.CreateTeam(
            offensive,
            App.categories.air,
            faction,
            gameState,
            out pointsCost,
            factionSupply,
            pointsAvailable,
            gameStateForSupplyLimits);
        pointsSpent += pointsCost;
        if (newTeam == null)
        {
            return false;
        }

        Debug.Log("Team added:  Air. Units: " + newTeam.state.units.Count + ". Cost = " + pointsCost + " Total spent = " + pointsSpent +
            " Supply left: Land: " + factionSupply[0] + " Sea: " + factionSupply[1] + " Air: " + factionSupply[2]);
        teams.Add(newTeam);
        return true;
    }

    public int BuildCarrierTeams(
        int totalPoints, 
        Faction faction, 
        GameState gameState, 
        AITeamFactory teamFactory,
        IList<int> factionSupply)
    {
        // Reset on every call. BuildAirTeams and BuildNavalTeams see an empty list when the budget
        // is 700 points or less.
        carrierTeams = new List<AITeam>();
        int pointsSpent = 0;
        // Carriers may use only a third of the remaining points. For example, 900 points gives
        // 300.
        int pointsAvailable = totalPoints / AverageAirCpCost;

        if (totalPoints > 700)
        {
            SimulatedGameState simulatedGameState = new SimulatedGameState(gameState);

            // Carriers are bought only when the faction has air command and no own or allied
            // airfield exists to base aircraft on.
            if (faction.State(gameState).command[2] > 0)
            {
                List<Hex> airfields = GetAirfields(faction.alliance, gameState);
                if (airfields == null || airfields.Count == 0)
                {
                    // Target number of air slots. For example, an air command of 30 gives 10. With
                    // carriers carrying 6 aircraft each, the loop stops after the second carrier,
                    // because 12 is at least 10.
                    int airTotal = faction.State(gameState).command[2] / AverageAirCpCost;
                    int currentAirSlots = 0;
                    // Ends when the third of the budget is used, when the factory returns no team,
                    // or when slot capacity covers airTotal.
                    while (pointsAvailable > pointsSpent)
                    {
                        if (!AddCarrierTeam(teamFactory, faction, gameState, offensive: true, 
                            teams: carrierTeams, pointsSpent: ref pointsSpent,
                            factionSupply: factionSupply, gameStateForSupplyLimits: simulatedGameState,
                            currentAirSlots: ref currentAirSlots, pointsAvailable: pointsAvailable - pointsSpent))
                        {
                            break;
                        }

                        if (currentAirSlots >= airTotal)
                        {
                            break;
                        }
                    }
                }
            }

            Hex hex;
            System.Random rand = new System.Random();
            for (int i = 0; i < carrierTeams.Count; i++)
            {
                // Each carrier team is anchored on a deploy point chosen with rand.Next over the
                // stored deploy points.
                hex = deployPoints[rand.Next(0, deployPoints.Count - 1)].hex;

                carrierTeams[i].SetTask(new DefendHexNavalTask(carrierTeams[i], hex, null, DefensiveRange, null), App.game.actualGameState);
                // Deployed with water set to true, so positions are ranked by distance to the
                // nearest enemy water deployment hex.
                this.DeployUnitsDefensively(carrierTeams[i], gameState, hex, true);
            }
        }

        // Only the carrier spending is deducted. The rest returns to the caller for the air and
        // naval phases.
        return totalPoints - pointsSpent;
    }

    public int BuildAirTeams(int totalPoints, Faction faction, GameState gameState, AITeamFactory teamFactory, IList<int> factionSupply)
    {
        List<AITeam> offensiveAirTeams = new List<AITeam>();
        List<AITeam> defensiveAirTeams = new List<AITeam>();
        SimulatedGameState simulatedGameState = new SimulatedGameState(gameState);
        List<Hex> airfields = GetAirfields(faction.alliance, gameState);
        List<Unit> targetCarriers = new List<Unit>();
        // carrierTeams must already be set by BuildCarrierTeams. The carriers collected here
        // become air bases and attack anchors.
        foreach (AITeam team in carrierTeams)
        {
            targetCarriers.AddRange(team.State(gameState).units);
        }

        // With no airfields and no carriers, air units would have nowhere to deploy, so the whole
        // air budget is passed on.
        if ((airfields == null || airfields.Count == 0) && (targetCarriers.Count == 0))
        {
            return totalPoints;
        }

        int pointsSpent = 0;
        // 1 means the next purchase is offensive and 2 means it is defensive. The counter flips
        // after every attempt, so purchases alternate while both kinds still succeed.
        int attackOrDefend = 1;
        bool offensiveFail = false;
        bool defensiveFail = false;

        // Always pick one defensive team then one offensive one until out of money to try
        // to avoid all defensive purchases before offensive ones.
        while (totalPoints > pointsSpent)
        {
            // Just use totalPoints, AddAirTeam will sort unused points of previous teams.
            int pointsAvailable = totalPoints - pointsSpent;
            if (attackOrDefend < 2)
            {
                if (!offensiveFail)
                { 
                    if (!AddAirTeam(teamFactory, faction, gameState, true, offensiveAirTeams, ref pointsSpent, factionSupply, simulatedGameState, pointsAvailable))
                    {
                        offensiveFail = true;
                    }
                }

                attackOrDefend++;
            }
            else
            {
                if (!defensiveFail)
                { 
                    if (!AddAirTeam(teamFactory, faction, gameState, false, defensiveAirTeams, ref pointsSpent, factionSupply, simulatedGameState, pointsAvailable))
                    {
                        defensiveFail = true;
                    }
                }

                attackOrDefend = 1;
            }

            // Once one kind has failed, only the other kind is tried, on every second pass. The
            // loop ends when both have failed or when the points are used up.
            if (offensiveFail && defensiveFail)
            {
                break;
            }
        }

        // Offensive teams are listed first, so they get the airfields nearest the enemy and the
        // first carriers before defensive teams do.
        List<AITeam> airTeams = new List<AITeam>();
        airTeams.AddRange(offensiveAirTeams);
        airTeams.AddRange(defensiveAirTeams);

        if ((airfields != null && airfields.Count > 0) || targetCarriers.Count > 0)
        {
            int airIndex = 0;
            // Teams are handed out round robin: one per airfield, then one per carrier, repeating.
            // For example, with 2 airfields, 1 carrier and 5 teams, teams 0 and 1 take the
            // airfields, team 2 takes the carrier, and teams 3 and 4 take the airfields again.
            while (airIndex < airTeams.Count)
            {
                if (airfields != null)
                {
                    for (int i = 0; i < airfields.Count; i++)
                    {
                        if (airIndex >= airTeams.Count)
                        {
                            break;
                        }

                        // Airfield teams attack the nearest target from their airfield. The task
                        // is set on the actual game state, not the passed gameState.
                        airTeams[airIndex].SetTask(new AirAttackNearestTask(
                            airTeams[airIndex], 
                            true, null, airfields[i], 
                            new List<int>()), App.game.actualGameState);

                        // Water is passed as null, so positions around the airfield are ranked by
                        // the nearest enemy deployment hex of any terrain.
                        DeployUnitsDefensively(airTeams[airIndex], App.game.actualGameState, airfields[i], null);
                        airIndex++;
                    }
                }

                for (int i = 0; i < targetCarriers.Count; i++)
                {
                    if (airIndex >= airTeams.Count)
                    {
                        break;
                    }

                    // Carrier teams get the carrier unit as their base instead of a hex.
                    airTeams[airIndex].SetTask(new AirAttackNearestTask(
                        airTeams[airIndex],
                        true, targetCarriers[i], null,
                        new List<int>()), App.game.actualGameState);

                    DeployAirTeamOnCarrier(airTeams[airIndex], App.game.actualGameState, targetCarriers[i]);
                    airIndex++;
                }
            }
        }

        return totalPoints - pointsSpent;
    }

    public int BuildNavalTeams(int totalPoints, Faction faction, GameState gameState, AITeamFactory teamFactory, IList<int> factionSupply)
    {
        // This flag decides whether every naval team goes to the defensive list or every naval
        // team goes to the offensive list. The two lists are never both filled.
        bool buildDefensiveTeams = totalPoints > -1000;
        List<AITeam> offensiveNavalTeams = new List<AITeam>();
        List<AITeam> defensiveNavalTeams = new List<AITeam>();
        List<Unit> carriers = new List<Unit>();
        foreach (AITeam team in carrierTeams)
        {
            carriers.AddRange(team.State(gameState).units);
        }

        int defenseCount = carriers.Count;
        // Hostile-held capture points on unfrozen water, which offensive naval teams try to
        // capture.
        List<Hex> validNavalTargets = GetObjectives(faction.alliance, gameState, false);

        int pointsSpent = 0;

        if (buildDefensiveTeams)
        {
            // Buys naval teams until the factory returns no team or the remaining points are used
            // up.
            while (pointsSpent < totalPoints)
            {
                int pointsAvailable = totalPoints - pointsSpent;
                if (!AddNavalTeam(teamFactory, faction, gameState, false, defensiveNavalTeams, ref pointsSpent, factionSupply, pointsAvailable))
                {
                    break;
                }
            }
        }
        else
        {
            while (pointsSpent < totalPoints)
            {
                int pointsAvailable = totalPoints - pointsSpent;
                if (!AddNavalTeam(teamFactory, faction, gameState, false, offensiveNavalTeams, ref pointsSpent, factionSupply, pointsAvailable))
                {
                    break;
                }
            }
        }

        for (int i = 0; i < defensiveNavalTeams.Count; i++)
        {
            Unit unitToEscort;
            // Each defensive team index i is mapped to an escort target by
            // GetNavalDefensiveTarget, in the order special escorts, transports, then carriers.
            Hex defendedHex = GetNavalDefensiveTarget(gameState, i, carriers, out unitToEscort);
            defensiveNavalTeams[i].SetTask(new DefendHexNavalTask(
                defensiveNavalTeams[i],
                defendedHex,
                null,
                NavalDefensiveRange,
                null, unitToEscort),
                gameState);

            DeployUnitsDefensively(defensiveNavalTeams[i], gameState, defendedHex, true);
        }

        System.Random rand = new System.Random();

        if (validNavalTargets.Count > 0)
        {
            for (int i = 0; i < offensiveNavalTeams.Count; i++)
            {
                // rand.Next picks one of the hostile water capture points for each offensive team.
                Hex hex = validNavalTargets[rand.Next(0, validNavalTargets.Count - 1)];

                offensiveNavalTeams[i].SetTask(new CaptureHexNavalTask(
                    offensiveNavalTeams[i], hex), gameState);

                DeployUnitsOffensively(offensiveNavalTeams[i], gameState, hex);
            }
        }
        else
        {
            List<Hex> enemyNavalDeployHexes = null;
            // Falls back to enemy deployment areas. It takes the water hexes of the first enemy
            // alliance that has any, and stops scanning at that alliance.
            for (int i = 0; i < faction.alliance.enemies.Length; i++)
            {
                List<Hex> hexes = GameDeployment.GetValidDeploymentHexes(faction.alliance.enemies[i], true, gameState);
                if (hexes.Count > 0)
                {
                    enemyNavalDeployHexes = new List<Hex>(hexes.Count);
                    for (int j = 0; j < hexes.Count; j++)
                    {
                        if (hexes[j].GetTerrainType().IsUnfrozenWater(gameState))
                        {
                            enemyNavalDeployHexes.Add(hexes[j]);
                        }
                    }

                    if (enemyNavalDeployHexes.Count > 0)
                        break;
                }
            }

            if (enemyNavalDeployHexes != null && enemyNavalDeployHexes.Count > 0)
            {
                for (int i = 0; i < offensiveNavalTeams.Count; i++)
                {
                    // Without a fixed objective, the team is told to attack the nearest naval
                    // target. It starts beside an enemy naval deployment hex.
                    offensiveNavalTeams[i].SetTask(new AttackNearestNavalTask(
                        offensiveNavalTeams[i], true), gameState);

                    DeployUnitsOffensively(offensiveNavalTeams[i], gameState, enemyNavalDeployHexes[rand.Next(0, enemyNavalDeployHexes.Count - 1)]);
                }
            }
            else
            {
                Debug.LogError("No enemy naval deployment hexes found: enemyNavalDeployHexes: " + (enemyNavalDeployHexes == null ? "null" : enemyNavalDeployHexes.Count.ToString()));
            }
        }

        return totalPoints - pointsSpent;
    }

    private Hex GetNavalDefensiveTarget(GameState gameState, int i, List<Unit> carriers, out Unit unitToEscort)
    {
        // Index i is split into three consecutive ranges. For example, with 2 escorts, 3
        // transports and 2 carriers, i of 0 to 1 escorts, 2 to 4 transports, 5 to 6 carriers, and
        // 7 wraps to carriers[0] with a random offset.
        int escortLength = this.specialNavalUnitsRequiringEscort == null ? 0 : this.specialNavalUnitsRequiringEscort.Count;
        if (i < escortLength)
        {
            unitToEscort = this.specialNavalUnitsRequiringEscort[i];
            return this.specialNavalUnitsRequiringEscort[i].State(gameState).hex;
        }

        int transportLength = this.navalTransports == null ? 0 : this.navalTransports.Count;
        int j;
        if (i < transportLength + escortLength)
        {
            j = i - escortLength;
            unitToEscort = this.navalTransports[j];
            return this.navalTransports[j].State(gameState).hex;
        }

        j = i - escortLength - transportLength;

        if (j < carriers.Count)
        {
            unitToEscort = carriers[j];
            return unitToEscort.State(gameState).hex;
        }

        // Without carriers, teams past the escort and transport ranges hold a random deploy point
        // and escort nothing.
        if (carriers.Count == 0)
        {
            unitToEscort = null;
            return deployPoints[new System.Random().Next(0, deployPoints.Count)].hex;
        }

        // Extra teams cycle over the carriers by modulo. Each team is placed near its carrier
        // rather than on the carrier's hex.
        unitToEscort = carriers[(j % carriers.Count)];
        Hex carrierHex = unitToEscort.State(gameState).hex;

        System.Random rng = new System.Random();

        // rng.Next(-6, 6) yields an offset from -6 to 5. The result is clamped to the range 1 to
        // width minus 1. For example, x = 3 with an offset of -5 gives -2, which is clamped to 1.
        int x = carrierHex.x + rng.Next(-6, 6);
        x = Mathf.Max(x, 1);
        x = Mathf.Min(App.map.mapHexWidth - 1, x);

        int y = carrierHex.y + rng.Next(-6, 6);
        y = Mathf.Max(y, 1);
        y = Mathf.Min(App.map.mapHexHeight - 1, y);

        return Map.GetHex(x, y);
    }

    private int BuildSpecialTeams(int totalPoints, Faction faction, GameState gameState, AITeamFactory teamFactory, IList<int> factionSupply)
    {
        // There are no special teams yet
        return totalPoints;
    }

    public int BuildLandTeams(int totalPoints, Faction faction, GameState gameState, AITeamFactory teamFactory, IList<int> factionSupply)
    {
        System.Random rand = new System.Random();
        // Values drawn here never reach the purchase logic below.
        int rand2 = rand.Next(0, 100);

        double actualOffensivePercentage = 0;

        bool done1 = false;
        bool done2 = false;
        int pointsSpent = 0;

        List<AITeam> offensiveNormalTeams = new List<AITeam>();
        List<AITeam> offensiveSingleUnitTeams = new List<AITeam>();
        // No land purchase in this method adds to this list. It is passed as otherTeams only for
        // the share calculation.
        List<AITeam> defensiveTeams = new List<AITeam>();

        List<Hex> hexes;
        List<Hex> principleObjectives;
        // Splits the offensive objectives into principal objectives, which get full teams, and the
        // remaining hexes, which get single-unit teams.
        OffensiveDeploymentController.DecideWhichObjectivesToGoFor(GetObjectives(faction.alliance, gameState, true), out hexes, out principleObjectives);

        // Phase one buys one normal offensive team per principal objective. done1 becomes true at
        // the first failed purchase, and that skips the later phases.
        for (int i = 0; i < principleObjectives.Count; i++)
        {
            int pointsAvailable = totalPoints - pointsSpent;
            done1 = !AddLandTeam(teamFactory, faction, gameState, ref actualOffensivePercentage, true, offensiveNormalTeams, defensiveTeams,
                    ref pointsSpent, factionSupply, pointsAvailable);
            if (done1)
            {
                break;
            }
        }

        if (!done1)
        {
            // Phase two runs only if every principal objective got a team. It buys one single-unit
            // team per remaining objective hex.
            for (int i = 0; i < hexes.Count; i++)
            {
                int pointsAvailable = totalPoints - pointsSpent;
                done1 = !AddLandTeam(teamFactory, faction, gameState, ref actualOffensivePercentage, true, offensiveSingleUnitTeams, defensiveTeams,
                        ref pointsSpent, factionSupply, pointsAvailable, true);
                if (done1)
                {
                    break;
                }
            }
        }
        else
        {
            Debug.Log("Not buying single unit teams, not enough money: " + (totalPoints - pointsSpent));
        }

        if (!done1)
        {
            // Phase three spends the leftover on more normal teams. It ends only when AddLandTeam
            // returns false.
            while (true)
            {
                int pointsAvailable = totalPoints - pointsSpent;
                done1 = !AddLandTeam(teamFactory, faction, gameState, ref actualOffensivePercentage, true, offensiveNormalTeams, defensiveTeams,
                        ref pointsSpent, factionSupply, pointsAvailable);
                if (done1)
                {
                    break;
                }
            }

            Debug.Log("Finished buying units, spare money: " + (totalPoints - pointsSpent));
        }
        else
        {
            Debug.Log("Not buying spare teams, not enough money: " + (totalPoints - pointsSpent));
        }

        int j = 0;
        if (principleObjectives.Count > 0)
        {
            // Normal teams are spread round robin over the principal objectives. For example, with
            // 3 objectives and 5 teams the targets are 0, 1, 2, 0, 1.
            for (int i = 0; i < offensiveNormalTeams.Count; i++)
            {
                Hex hex = principleObjectives[j];

                offensiveNormalTeams[i].SetTask(new CaptureHexTask(
                    offensiveNormalTeams[i], hex,
                    false, null), gameState);

                DeployUnitsOffensively(offensiveNormalTeams[i], gameState, hex);
                j++;
                if (j >= principleObjectives.Count)
                {
                    j = 0;
                }
            }
        }
        else
        {
            Debug.LogWarning("No principle objectives objectives.");
        }

        Debug.Log("Finished allocating to normal objectives");

        // Single-unit teams pair by index with the secondary hexes. Hexes beyond the number of
        // teams stay unassigned.
        for (int i = 0; i < hexes.Count; i++)
        {
            if (i >= offensiveSingleUnitTeams.Count)
            {
                break;
            }

            Hex hex = hexes[i];

            offensiveSingleUnitTeams[i].SetTask(new CaptureHexTask(
                offensiveSingleUnitTeams[i], hex, false, null), gameState);

            DeployUnitsOffensively(offensiveSingleUnitTeams[i], gameState, hex);
        }

        Debug.Log("Finished allocating to single unit objectives");

        return totalPoints - pointsSpent;
    }

    private List<Hex> GetAirfields(Alliance alliance, GameState gameState)
    {
        List<Hex> airfields = new List<Hex>();
        List<CapturePoint> capturePoints = App.game.scenario.capturePoints;
        for (int i = 0; i < capturePoints.Count; i++)
        {
            // Keeps capture points held by this alliance or an ally whose terrain currently counts
            // as an airfield.
            if (capturePoints[i].hex.State(gameState).faction.alliance.id == alliance.id ||
                capturePoints[i].hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))
            {
                if (capturePoints[i].hex.GetTerrainType().GetCurrentStats(gameState).airfield)
                {
                    airfields.Add(capturePoints[i].hex);
                }
            }
        }

        // Ascending distance from each airfield to its nearest enemy deployment hex, so the
        // airfields closest to the enemy come first. Each lookup also fills the nearest-hex cache.
        airfields.Sort(delegate (Hex a, Hex b)
        {
            return Map.GetHexDistance(GetNearestEnemyDeploymentHex(a, alliance, null, gameState) , a)
            .CompareTo(Map.GetHexDistance(GetNearestEnemyDeploymentHex(b, alliance, null, gameState), b));
        });

        return airfields;
    }

    public static List<Hex> GetObjectives(Alliance alliance, GameState gameState, bool land)
    {
        if (land)
        {
            // Only non-neutral alliances hostile to this one are considered for land objectives.
            List<Alliance> enemyAlliances = App.game.scenario.alliances.Where(x => !x.neutral && x.IsHostileToAlliance(alliance)).ToList();

            OffensiveDeploymentController dc = new OffensiveDeploymentController(alliance, enemyAlliances, gameState);

            return dc.SelectTargetObjectives();
        }
        else
        {
            List<Hex> waterTargets = new List<Hex>();
            List<CapturePoint> capturePoints = App.game.scenario.capturePoints;
            for (int i = 0; i < capturePoints.Count; i++)
            {
                // Naval objectives are hostile-held capture points on unfrozen water.
                if (capturePoints[i].hex.GetTerrainType().IsUnfrozenWater(gameState) && capturePoints[i].hex.State(gameState).faction.alliance.IsHostileToAlliance(alliance))
                {
                    waterTargets.Add(capturePoints[i].hex);
                }
            }

            return waterTargets;
        }
    }

    private List<Hex> GetDefensiveObjectives(Alliance alliance, GameState gameState, Dictionary<int, DeployPoint> deployPointsByHexId, bool land)
    {
        List<Hex> defensiveObjectives = new List<Hex>();
        List<CapturePoint> capturePoints = App.game.scenario.capturePoints;
        for (int i = 0; i < capturePoints.Count; i++)
        {
            // A capture point passes when its terrain matches the requested kind and its hex is a
            // deploy point. With land true only non-water hexes pass, with land false only
            // unfrozen water hexes. The owner must also be this alliance or an ally.
            if (land != capturePoints[i].hex.GetTerrainType().IsUnfrozenWater(gameState) && deployPointsByHexId.ContainsKey(capturePoints[i].hex.id))
            {
                if (capturePoints[i].hex.State(gameState).faction.alliance.id == alliance.id ||
                    capturePoints[i].hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))
                {
                    defensiveObjectives.Add(capturePoints[i].hex);
                }
            }
        }

        return defensiveObjectives;
    }

    public void DeployUnitsOffensively(AITeam team, GameState gameState, Hex targetHex, bool allowNavalTransportDeployment = true)
    {
        // Only units that are undeployed, alive and not carried by another unit are placed.
        IList<Unit> team_units = team.State(gameState).units.Where(x => ! x.IsDeployed(gameState) && x.IsAlive(gameState) && x.State(gameState).carriedBy == null).ToList();

        Debug.Log(string.Format("Deploying units offensively: Units: {0}. Team: {1}", team_units.Count, team.id));

        if (team_units.Count > 0)
        {
            Hex nearestDeploymentHex = null;
            // The anchor is the free allied deployment hex nearest the target. It is taken from
            // the first unit that has one, and every unit is then placed as near the anchor as
            // possible.
            for (int i=0; i<team_units.Count; i++)
            {
                nearestDeploymentHex = GetNearestAlliedDeploymentHex(targetHex, team_units[i], team.alliance, true, gameState);
                if (nearestDeploymentHex != null)
                {
                    break;
                }
            }

            if (nearestDeploymentHex == null)
            {
                Debug.LogError("Couldn't find a NearestAlliedDeploymentHex in DeployUnitsOffensively");
                nearestDeploymentHex = Map.GetHex(1, 1);
            }

            List<Unit> refundableUnits = null;

            // Deploy anything we can
            for (int i=0; i < team_units.Count; i++)
            {
                // Each unit gets its own valid deployment list, so the sort and the search start
                // fresh for every unit.
                List<Hex> deployHexes = GameDeployment.GetValidDeploymentHexes(team_units[i], true, gameState);
                // Reduce naval bias
                deployHexes.Sort(delegate (Hex a, Hex b)
                {
                    // Water hexes get a 15-hex penalty for land units. For example, a land hex 20
                    // away scores 20, while a water hex 8 away scores 23, so the land hex is tried
                    // first.
                    return (Map.GetHexDistance(a, nearestDeploymentHex) +
                    (team_units[i].State(gameState).unitType.category.IsCategory(App.categories.land) && a.GetTerrainType().IsUnfrozenWater(gameState) ? 15 : 0))
                    .CompareTo(Map.GetHexDistance(b, nearestDeploymentHex)
                    + (team_units[i].State(gameState).unitType.category.IsCategory(App.categories.land) && b.GetTerrainType().IsUnfrozenWater(gameState) ? 15 : 0));
                });

                int n = 0;
                bool foundAnyValid = true;
                for (; n < deployHexes.Count; n++)
                {
                    // foundAnyValid stays true only when deployHexes is empty and this loop never
                    // runs.
                    foundAnyValid = false;
                    // A hex is taken when the slot for the unit's field is empty and SupplyOk
                    // accepts the hex. Naval transport placement is allowed on unfrozen water by
                    // default.
                    if (deployHexes[n].State(gameState).units[team_units[i].State(gameState).unitType.field] == null && SupplyOk(team_units[i], deployHexes[n], gameState, allowNavalTransportDeployment))
                    {
                        break;
                    }
                }

                if (n >= deployHexes.Count)
                {
                    // Refund applies only when the unit had no valid deployment hexes at all.
                    // Otherwise the unit is kept undeployed for later.
                    if (foundAnyValid)
                    {
                        if (refundableUnits == null)
                        {
                            refundableUnits = new List<Unit>(team_units.Count - i);
                        }

                        refundableUnits.Add(team_units[i]);
                        Debug.Log(string.Format("No valid deployment hexes available for this unit. This unit will be refunded ({0}, {1}) in team {2}. DeployPointIndex: {3}", team_units[i].id, team_units[i].State(gameState).unitType.name, team.id, n));
                    }
                    else
                    {
                        Debug.Log(string.Format("A valid deployment hex was found, but it was occupied or there is no supply available. This unit will be retained to be deployed later ({0}, {1}) in team {2}. DeployPointIndex: {3}", team_units[i].id, team_units[i].State(gameState).unitType.name, team.id, n));
                    }
                    
                    continue;
                }

                // The deployment is committed before the post-checks, so IsDeployed below reflects
                // this action.
                ActionManager.PerformOrCommitActionInMainThread(new ActionsNamespace.DeployUnitAction(team_units[i], deployHexes[n]), gameState);
                deployHexes.RemoveAt(n);
                if (team_units[i].State(gameState).unitType.category.IsCategory(App.categories.land))
                {
                    if (!team_units[i].State(gameState).unitType.noSupply)
                    {
                        // Supplied land units refresh the alliance's supply visuals after each
                        // deployment.
                        GameSupply.UpdateVisuals(team_units[i].faction.alliance, gameState);
                    }
                }

                if (!team_units[i].IsDeployed(gameState))
                {
                    Debug.LogError(string.Format("Post deployment check: Failed to deploy unit ({0}, {1}) in team {2}.", team_units[i].id, team_units[i].State(gameState).unitType.name, team.id));
                }
                else if (team_units[i].State(gameState).unitType.transportNaval)
                {
                    // Deployed naval transports are recorded here. BuildNavalTeams later reads
                    // them when assigning escorts.
                    if (this.navalTransports == null)
                    {
                        this.navalTransports = new List<Unit>();
                    }

                    this.navalTransports.Add(team_units[i]);
                }
            }

            if (refundableUnits != null)
            {
                // Disbanding waits until after the deployment loop, so team_units is not altered
                // while it is being iterated.
                for (int i=0; i<refundableUnits.Count; i++)
                {
                    Debug.Log(string.Format("Getting refund for unit ({0}, {1}) in team {2}.", refundableUnits[i].id, refundableUnits[i].State(gameState).unitType.name, team.id));
                    ActionManager.PerformOrCommitActionInMainThread(new ActionsNamespace.DisbandAction(refundableUnits[i]), gameState);
                }
            }

            // A team emptied by refunds is removed from the AI.
            if (team.State(gameState).units.Count == 0)
            {
                Debug.Log(string.Format("Team {0} has no units remaining. It will be removed.", team.id));
                AI.RemoveTeam(team);
            }
        }
    }

    public bool SupplyOk(Unit unit, Hex hex, GameState gameState, bool allowNavalTransportDeployment = false)
    {
        // Only land units that need supply are checked. Every other unit passes.
        if (!unit.State(gameState).unitType.category.IsCategory(App.categories.land) || unit.State(gameState).unitType.noSupply)
        {
            return true;
        }

        SupplyRegion region = hex.State(gameState).region;
        if (region == null)
        {
            // A hex with no supply region is accepted only when it is unfrozen water and naval
            // transport deployment is allowed.
            if (allowNavalTransportDeployment && hex.GetTerrainType().IsUnfrozenWater(gameState))
            {
                return true;
            }

            return false;
        }

        // Spare capacity must exceed the command cost strictly. For example, a spare capacity of 5
        // against a cost of 5 fails.
        return region.SpareCapacity() > unit.GetCommandCost(gameState);
    }

    public void DeployAirTeamOnCarrier(AITeam team, GameState gameState, Unit carrier)
    {
        IList<Unit> unitsToDeploy = team.State(gameState).units;
        if (unitsToDeploy.Count > 0)
        {
            // Candidate hexes around the carrier's hex are ordered with the ones nearest the enemy
            // deployment first.
            List<Hex> hexes = GetDefensivePositions(team, gameState, carrier.State(gameState).hex, null);
            if (hexes.Count > 0)
            {
                for (int m = 0; m < unitsToDeploy.Count; m++)
                {
                    int n = 0;
                    for (; n < hexes.Count; n++)
                    {
                        // Hexes that are not deploy points are accepted as they are. Deploy points
                        // must accept the unit.
                        if(deployPointsByHexId.ContainsKey(hexes[n].id))
                        {
                            if (! deployPointsByHexId[hexes[n].id].IsValidForUnit(unitsToDeploy[m], gameState))
                            {
                                continue;
                            }
                        }
                        break;
                    }

                    if (n >= hexes.Count)
                    {
                        // A unit with no acceptable hex is skipped without logging and stays
                        // undeployed.
                        continue;
                    }

                    ActionManager.PerformOrCommitActionInMainThread(new ActionsNamespace.DeployUnitAction(unitsToDeploy[m], hexes[n]), gameState);
                    // Removing the used hex makes the next unit take a different position.
                    hexes.RemoveAt(n);
                }
            }
            else
            {
                Debug.Log("No defensive positions found");
            }
        }
    }

    public void DeployUnitsDefensively(AITeam team, GameState gameState, Hex targetHex, bool? water)
    {
        IList<Unit> team_units = team.State(gameState).units;

        if (team_units.Count > 0)
        {
            // Positions are ranked nearest the enemy first, so the first unit covers the most
            // exposed hex.
            List<Hex> hexes = GetDefensivePositions(team, gameState, targetHex, water);
            if (hexes.Count > 0)
            {
                for (int m = 0; m < team_units.Count; m++)
                {
                    int n = 0;
                    for (; n < hexes.Count; n++)
                    {
                        if (deployPointsByHexId.ContainsKey(hexes[n].id))
                        {
                            if (!deployPointsByHexId[hexes[n].id].IsValidForUnit(team_units[m], gameState))
                            {
                                continue;
                            }
                        }
                        break;
                    }

                    if (n >= hexes.Count)
                    {
                        Debug.Log("We've run out of valid deployment hexes!");
                        continue;
                    }

                    // The unit is not placed on the position itself. It goes to the free allied
                    // deployment hex nearest that position.
                    Hex deployHex = GetNearestAlliedDeploymentHex(hexes[n], team_units[m], team.alliance, true, gameState);
                    if (deployHex == null)
                    {
                        Debug.Log("No free deployment hex found for this unit");
                        continue;
                    }

                    ActionManager.PerformOrCommitActionInMainThread(new ActionsNamespace.DeployUnitAction(team_units[m], deployHex), gameState);
                    // The position is removed even though the unit went to deployHex, so later
                    // units aim at the next position in the ranking.
                    hexes.RemoveAt(n);
                }
            }
            else
            {
                Debug.Log("No defensive positions found");
            }
        }
    }

    public List<Hex> GetDefensivePositions(AITeam team, GameState gameState, Hex targetHex, bool? water)
    {
        // The search starts at a radius of 4. It grows by 1 until the in-map hexes number at least
        // the team's unit count.
        int spacing = 4;
        int hexes_required = team.State(gameState).units.Count;
        List<Hex> hexes = null;
        while (hexes == null || hexes.Count < hexes_required)
        {
            hexes = Map.GetHexesInRange(targetHex, spacing);
            // Hexes on row or column 0, or at or beyond the map width or height, are dropped
            // before counting.
            hexes = hexes.Where(hex => hex.x > 0 && hex.x < App.map.mapHexWidth && hex.y > 0 && hex.y < App.map.mapHexHeight).ToList();
            spacing++;
        }

        // Water narrows the enemy hex search: true means water only, false means land only, and
        // null means any terrain.
        Hex enemyStartHex = GetNearestEnemyDeploymentHex(targetHex, team.alliance, water, gameState);
        hexes.Sort(delegate (Hex a, Hex b)
        {
            return Map.GetHexDistance(enemyStartHex, a)
            .CompareTo(Map.GetHexDistance(enemyStartHex, b));
        });

        return hexes;
    }

    public Hex GetNearestEnemyDeploymentHex(Hex hex, Alliance alliance, bool? water, GameState gameState)
    {
        Hex result;
        // A cached result is returned for a hex id whatever alliance or water flag is passed on
        // later calls.
        if (!this.nearestEnemyDeploymentHexes.TryGetValue(hex.id, out result))
        {
            int shortest = Int32.MaxValue;
            for (int i = 0; i < alliance.enemies.Length; i++)
            {
                List<Hex> enemyHexes = GameDeployment.GetValidDeploymentHexes(alliance.enemies[i], true, gameState);
                if (enemyHexes.Count > 0)
                {
                    for (int j = 0; j < enemyHexes.Count; j++)
                    {
                        // The first enemy hex at the shortest distance is kept. The result stays
                        // null if no enemy hex matches, and that null is cached too.
                        if (!water.HasValue || enemyHexes[j].GetTerrainType().IsUnfrozenWater(gameState) == water.Value)
                        {
                            int currentDistance = Map.GetHexDistance(enemyHexes[j], hex);
                            if (currentDistance < shortest)
                            {
                                result = enemyHexes[j];
                                shortest = currentDistance;
                            }
                        }
                    }
                }
            }

            this.nearestEnemyDeploymentHexes[hex.id] = result;
        }

        return result;
    }

    public Hex GetNearestAlliedDeploymentHex(Hex hex, Unit unitToDeploy, Alliance alliance, bool excludeOccupiedHexes, GameState gameState)
    {
        Hex result = null;
        int shortest = Int32.MaxValue;

        // Candidates are the hexes where this unit may deploy. When excludeOccupiedHexes is true,
        // hexes whose slot for the unit's field is filled are skipped.
        List<Hex> allyHexes = GameDeployment.GetValidDeploymentHexes(unitToDeploy, true, gameState);
        if (allyHexes.Count > 0)
        {
            for (int j = 0; j < allyHexes.Count; j++)
            {
                if (!excludeOccupiedHexes || allyHexes[j].State(gameState).units[unitToDeploy.State(gameState).unitType.field] == null)
                {
                    int currentDistance = Map.GetHexDistance(allyHexes[j], hex);
                    if (currentDistance < shortest)
                    {
                        result = allyHexes[j];
                        shortest = currentDistance;
                    }
                }
            }
        }

        // Returns null when no candidate remains. DeployUnitsOffensively and
        // DeployUnitsDefensively each handle that case.
        return result;
    }
}
