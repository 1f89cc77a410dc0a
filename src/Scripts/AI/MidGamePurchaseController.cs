/*
 * Buys replacements for an AI team's lost units during a match and sends them into the field.
 * PurchaseUnits scans the team's alliance for dead units (grouped by the team they were on when
 * they died) and for living units that are neither deployed nor carried (grouped by current team).
 * It rebuys each dead unit's original type when its faction can afford it and has deployment
 * points for it. If anything was bought or is already waiting, a per-faction SkirmishAIBuilder
 * deploys the units towards the team's capture target or its centre. The lookup tables are created
 * lazily and kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class MidGamePurchaseController
{
    /// <summary>
    /// Builders are cached per faction id; each one is created and has its deploy points
    /// initialised once, on first use in PurchaseUnits.
    /// </summary>
    private Dictionary<int, SkirmishAIBuilder> aiBuilders;
    /// <summary>
    /// Entries are added by FindDeadUnits, and nothing in this class removes them.
    /// </summary>
    private Dictionary<int, List<Unit>> deadUnits;
    /// <summary>
    /// Filled by FindUndeployedUnits and never cleared here.
    /// </summary>
    private Dictionary<int, List<Unit>> undeployedUnits;

    //-------------------------------------------------

    public void FindDeadUnits(Alliance alliance, GameState gameState)
    {
        // Scans every faction in the alliance, so one call fills the lists for all of the
        // alliance's teams, not just the team being served.
        for (int i = 0; i < alliance.factions.Count; ++i)
        {
            var units = alliance.factions[i].State(gameState).units;
            for (int j = 0; j < units.Count; ++j)
            {
                if (units[j].IsDead(gameState))
                {
                    if (deadUnits == null)
                    {
                        deadUnits = new Dictionary<int, List<Unit>>();
                    }
                    List<Unit> teamUnits;
                    // Keyed by teamOnDeath rather than the unit's current team, so a loss counts
                    // against the team the unit died on.
                    if (!deadUnits.TryGetValue(units[j].teamOnDeath, out teamUnits))
                    {
                        teamUnits = new List<Unit>();
                        deadUnits[units[j].teamOnDeath] = teamUnits;
                    }
                    teamUnits.Add(units[j]);
                }
            }
        }
    }

    //-------------------------------------------------

    public void FindUndeployedUnits(Alliance alliance, GameState gameState)
    {
        for (int i = 0; i < alliance.factions.Count; ++i)
        {
            var units = alliance.factions[i].State(gameState).units;
            for (int j = 0; j < units.Count; ++j)
            {
                // All three tests must hold, so a unit riding in a transport is skipped and dead
                // units are left to FindDeadUnits.
                if (!units[j].IsDeployed(gameState) && units[j].IsAlive(gameState) && units[j].State(gameState).carriedBy == null)
                {
                    if (undeployedUnits == null)
                    {
                        undeployedUnits = new Dictionary<int, List<Unit>>();
                    }
                    List<Unit> teamUnits;
                    int teamId = units[j].State(gameState).team.id;
                    if (!undeployedUnits.TryGetValue(teamId, out teamUnits))
                    {
                        teamUnits = new List<Unit>();
                        undeployedUnits[teamId] = teamUnits;
                    }
                    teamUnits.Add(units[j]);
                }
            }
        }
    }

    //-------------------------------------------------

    public void PurchaseUnits(AITeam team, GameState gameState)
    {
        // Check if any of the units are undeployed

        bool purchasedUnit = (GetUndeployedUnits(team, gameState) != null);

        // Units already waiting undeployed also trigger the deployment step below, even if nothing
        // new is bought.
        var missingUnits = GetMissingUnits(team, gameState);

        if (missingUnits != null)
        {
            for (int i = 0; i < missingUnits.Count; ++i)
            {
                // The replacement uses the dead unit's original type and is bought for the dead
                // unit's own faction.
                UnitType unitType = missingUnits[i].State(gameState).originalType;

                if (TryPurchaseUnit(team, unitType, null, missingUnits[i].faction, gameState))
                {
                    Debug.Log(string.Format("Purchased unit of type: {0} for faction: {1}", unitType.name, missingUnits[i].faction));
                    purchasedUnit = true;
                }
                else
                {
                    Debug.Log(string.Format("Attempted to purchase unit of type: {0} for faction: {1}, but failed.", unitType, missingUnits[i].faction));
                }
            }
        }

        if (purchasedUnit)
        {
            // The builder's faction comes from the team's first unit, so the team must hold at
            // least one unit here.
            var f = team.State(gameState).units[0].faction;
            if (aiBuilders == null)
            {
                aiBuilders = new Dictionary<int, SkirmishAIBuilder>();
            }
            SkirmishAIBuilder aiBuilder;
            if (!aiBuilders.TryGetValue(f.id, out aiBuilder))
            {
                aiBuilder = new SkirmishAIBuilder(f);
                aiBuilders[f.id] = aiBuilder;
                aiBuilder.InitialiseDeployPoints(f, gameState);
            }
            Hex targetHex = null;
            var task = team.GetTask(gameState);
            // Deployment aims at the hex a capture task targets; with any other task it falls back
            // to the team's centre.
            if (task is CaptureHexTask)
            {
                targetHex = (task as CaptureHexTask).GetTarget();
            }
            else
            {
                targetHex = AITasks.GoToHex.GetTeamCentre(team, gameState);
            }
            aiBuilder.DeployUnitsOffensively(team, gameState, targetHex, true);
        }
    }

    //-------------------------------------------------

    public bool TryPurchaseUnit(AITeam team, UnitType type, UnitType transport, Faction faction, GameState gameState)
    {
        var success = false;
        // Both the cost check and the deployment-points check must pass; otherwise nothing is
        // bought and false is returned.
        if (GameProduction.CanAffordUnit(faction, type, transport, gameState) && GameDeployment.CanDeployUnitCP(faction, type, transport, gameState))
        {
            // A null transport is passed as -1.
            var purchaseUnitAction = new ActionsNamespace.PurchaseUnitAction(faction.id, type.id, transport == null ? -1 : transport.id, -1);

            // On a simulated state the purchase is applied there as well, so both the simulation
            // and the real game hold the new unit.
            if (gameState.IsSimulated())
            {
                purchaseUnitAction.Perform(gameState);
            }

            // The unit object always comes from the actual game state, whichever state was passed
            // in.
            var unit = purchaseUnitAction.PerformAndGetUnit(App.game.actualGameState, false, App.game.scenario.playerAlliance);

            team.AddUnit(unit);
            if (gameState.IsSimulated())
            {
                // In a simulation the team also records the unit in that state, alongside its own
                // record above.
                team.AddUnit(unit, gameState);
            }
            Debug.Log(string.Format("Unit purchased in TryPurchaseUnit. Id: {0}", unit.id));

            success = true;
        }
        return success;
    }

    //-------------------------------------------------

    public List<Unit> GetMissingUnits(AITeam team, GameState gameState)
    {
        FindDeadUnits(team.alliance, gameState);
        List<Unit> units;
        // Returns null rather than an empty list when the team has no dead units; otherwise it
        // returns the stored list itself.
        if (deadUnits == null || !deadUnits.TryGetValue(team.id, out units))
        {
            units = null;
        }
        return units;
    }

    //-------------------------------------------------

    public List<Unit> GetUndeployedUnits(AITeam team, GameState gameState)
    {
        FindUndeployedUnits(team.alliance, gameState);
        List<Unit> units;
        // Returns null when the team has no undeployed units, which PurchaseUnits relies on to
        // decide whether deployment is needed.
        if (undeployedUnits == null || !undeployedUnits.TryGetValue(team.id, out units))
        {
            units = null;
        }
        return units;
    }
}
