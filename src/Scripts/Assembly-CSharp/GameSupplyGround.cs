/*
 * Recomputes ground supply by flood-filling connected allied land hexes into supply regions. Each
 * region totals its production and the command costs of its land units, and can record each unit's
 * path back to the production hex that seeded it. Production hexes seed regions first, then any
 * unvisited inland land hex, until no seed remains. Dropped and coastal supply are then added to
 * output, and with applyEffects each top unit's supply and fuel follow its region's balance. The
 * region list is published only for a non-simulated state.
 */
using System.Collections.Generic;

public class GameSupplyGround
{
    /// <summary>
    /// Runs the full calculation, updating unit supply, fuel and supply paths.
    /// </summary>
    public static void CalcGroundSupply(GameState gameState)
    {
        CalcGroundSupply(gameState, true);
    }

    public static void CalcGroundSupply(GameState gameState, bool applyEffects)
    {
        // Regions are added in creation order with id equal to their index, which the coastal pass
        // relies on when indexing by id.
        List<SupplyRegion> regions = new List<SupplyRegion>();

        FragmentedArray<Hex> mapHexIDs = App.game.scenario.hexes;

        List<Hex> productionHexes = new List<Hex>(10);

        Dictionary<int, int> productionHexRegionSizes = new Dictionary<int, int>(10);

        // Seed candidates are non-airfield hexes with positive production. Their region size from
        // the earlier calculation is read here, before their turn data is reset below, and later
        // sizes the region's hex list.
        for (int i = 0; i < mapHexIDs.Length; i++)
        {
            if (mapHexIDs[i].GetProductionOutput(gameState) > 0 &&
                !mapHexIDs[i].GetTerrainTypeStats(gameState).airfield &&
                !mapHexIDs[i].GetTerrainTypeStats(gameState).airfield)
            {
                productionHexes.Add(mapHexIDs[i]);

                SupplyRegion region = mapHexIDs[i].State(gameState).region;

                if (region != null)
                {
                    productionHexRegionSizes[mapHexIDs[i].id] = region.size;
                }
            }
        }

        for (int i = 0; i < mapHexIDs.Length; i++)
        {
            IReadOnlyHexState hex = mapHexIDs[i].State(gameState);

            // Only hexes holding region or supply-path data from an earlier calculation are reset.
            if (hex.region != null || hex.isOnSupplyPath || hex.supplyPathCount != 0)
            {
                mapHexIDs[i].SetState(gameState).ClearTurnData(gameState);
            }
        }

        List<Hex> tunnels = null;

        // One flag per alliance, indexed by alliance id, so tunnel hexes are linked into a region
        // at most once per alliance per call.
        bool[] tunnelsAddedPerAlliance = new bool[App.game.scenario.alliances.Count];

        App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
        try
        {
            IList<Unit> units = App.game.scenario.State(gameState).units;

            // Tunnel positions are gathered under the reader lock, and the finally block releases
            // it even on an exception.
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].IsDeployed(gameState) && units[i].State(gameState).unitType.tunnel)
                {
                    if (tunnels == null)
                    {
                        tunnels = new List<Hex>();
                    }

                    tunnels.Add(units[i].State(gameState).hex);
                }
            }
        }
        finally
        {
            App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
        }

        Hex region_start_hex = null;

        // Per hex id, this holds the hex it was reached from during the fill; a seed points to
        // itself. A non-null entry also marks the hex as visited for every region of this call.
        Hex[] prevHeadHex = new Hex[App.game.scenario.hexes.Length];

        int compare_index = 0;

        // This work queue is reused for every region. checkHexCount, not Count, is its live
        // length, and slots are overwritten instead of cleared.
        List<Hex> checkHexes = new List<Hex>(720);

        int checkHexCount = 0;

        int regionCountPass2 = 0;

        // The loop ends at the break below once no seed hex remains.
        while (compare_index < App.game.scenario.hexes.Length)
        {
            bool foundPlayerProdHex = true;

            int regionProduction = 0;

            int regionConsumption = 0;

            region_start_hex = null;

            // Production hexes seed first. Each is removed from productionHexes when a fill
            // reaches it, so Count falls to zero.
            if (productionHexes.Count > 0)
            {
                region_start_hex = productionHexes[0];
            }
            else
            {
                // The fallback seed is the first unvisited hex that is not unfrozen water and not
                // on the map's outer row or column. foundPlayerProdHex false stops supply paths
                // from being recorded for that region.
                for (int i = 0; i < prevHeadHex.Length; i++)
                {
                    if (prevHeadHex[i] == null && !Map.GetHexById(i).GetTerrainType().IsUnfrozenWater(gameState) &&
                        App.game.scenario.hexes[i].x != 0 && App.game.scenario.hexes[i].x != App.map.mapHexWidth - 1 &&
                        App.game.scenario.hexes[i].y != 0 && App.game.scenario.hexes[i].y != App.map.mapHexHeight - 1)
                    {
                        region_start_hex = Map.GetHexById(i);
                        foundPlayerProdHex = false;
                        break;
                    }
                }

                if (region_start_hex == null)
                {
                    break;
                }
            }

            SupplyRegion supplyRegion = new SupplyRegion();

            if (checkHexes.Count == 0)
            {
                checkHexes.Add(region_start_hex);
            }
            else
            {
                checkHexes[0] = region_start_hex;
            }

            checkHexCount = 1;

            prevHeadHex[region_start_hex.id] = region_start_hex;

            int regionSize = 0;

            if (!productionHexRegionSizes.TryGetValue(region_start_hex.id, out regionSize))
            {
                regionSize = 0;
            }

            List<Hex> regionHexes = new List<Hex>(regionSize);

            // Breadth-first fill: j walks the queue while neighbours and tunnels append to it, so
            // every hex reached joins this region.
            for (int j = 0; j < checkHexCount; j++)
            {
                region_start_hex = checkHexes[j];

                regionHexes.Add(region_start_hex);

                region_start_hex.SetState(gameState).region = supplyRegion;

                int hexProductionValue = region_start_hex.GetProductionOutput(gameState);

                // A production hex reached by another region's fill is counted here and dropped
                // from the seed list, so it never starts its own region.
                if (hexProductionValue > 0 && !region_start_hex.GetTerrainTypeStats(gameState).airfield)
                {
                    regionProduction += hexProductionValue;
                    productionHexes.Remove(region_start_hex);
                }

                IReadOnlyHexState regionStartHex = region_start_hex.State(gameState);

                Unit regionStartHexTopUnit = region_start_hex.State(gameState).units[0];

                // Only the first unit on a hex counts, and only if it is a land unit allied to the
                // hex's owner.
                if (regionStartHexTopUnit != null &&
                    regionStartHexTopUnit.faction.alliance.IsAlliedToAlliance(regionStartHex.faction.alliance) &&
                    regionStartHexTopUnit.State(gameState).unitType.category.IsCategory(App.categories.land))
                {
                    if (!regionStartHexTopUnit.State(gameState).unitType.noSupply)
                    {
                        regionConsumption += regionStartHexTopUnit.GetCommandCost(gameState);

                        if (applyEffects)
                        {
                            IWritableUnitState unitState = regionStartHexTopUnit.SetState(gameState);

                            unitState.supplyPath.Clear();

                            // Walk parent links towards the seed. For fill order S, G, P, U with
                            // the unit on U, hz starts at P; P and G are flagged and their
                            // counters raised, and supplyPath receives G then S. A unit on the
                            // seed or next to it gets an empty path.
                            if (foundPlayerProdHex)
                            {
                                Hex hz = prevHeadHex[region_start_hex.id];

                                while (hz.id != prevHeadHex[hz.id].id)
                                {
                                    IWritableHexState hexState = hz.SetState(gameState);

                                    unitState.supplyPath.Add(prevHeadHex[hz.id]);

                                    hexState.isOnSupplyPath = true;
                                    hexState.supplyPathCount = ((IReadOnlyHexState)hexState).supplyPathCount + 1;

                                    hz = prevHeadHex[hz.id];

                                    // supplyPathUnits is kept only for the non-simulated state.
                                    if (!gameState.IsSimulated())
                                    {
                                        if (hexState.supplyPathUnits == null)
                                        {
                                            hexState.supplyPathUnits = new List<Unit>();
                                        }

                                        hexState.supplyPathUnits.Add(regionStartHexTopUnit);
                                    }
                                }
                            }
                        }
                    }

                    // The first time an alliance's top tunnel unit is reached, every
                    // still-unvisited tunnel hex allied to this hex is queued with this hex as
                    // parent. This joins those tunnel hexes to the current region.
                    if (tunnels != null && !tunnelsAddedPerAlliance[regionStartHex.faction.alliance.id])
                    {
                        if (regionStartHex.units[0].State(gameState).unitType.tunnel)
                        {
                            tunnelsAddedPerAlliance[regionStartHex.faction.alliance.id] = true;

                            for (int i = 0; i < tunnels.Count; i++)
                            {
                                if (prevHeadHex[tunnels[i].id] == null &&
                                    tunnels[i].State(gameState).faction.alliance.IsAlliedToAlliance(regionStartHex.faction.alliance))
                                {
                                    if (checkHexes.Count > checkHexCount)
                                    {
                                        checkHexes[checkHexCount] = tunnels[i];
                                    }
                                    else
                                    {
                                        checkHexes.Add(tunnels[i]);
                                    }

                                    checkHexCount++;

                                    prevHeadHex[tunnels[i].id] = region_start_hex;
                                }
                            }
                        }
                    }
                }

                Hex[] neighbours = region_start_hex.GetNeighboursArray();

                for (int k = 0; k < neighbours.Length; k++)
                {
                    // The fill expands to unvisited, non-water neighbours owned by a faction
                    // allied to the current hex's owner. Setting the parent on enqueue stops a hex
                    // from being queued twice.
                    if (prevHeadHex[neighbours[k].id] == null && !neighbours[k].GetTerrainType().IsUnfrozenWater(gameState))
                    {
                        Faction faction = neighbours[k].State(gameState).faction;

                        if (faction != null && faction.alliance.IsAlliedToAlliance(regionStartHex.faction.alliance))
                        {
                            if (checkHexes.Count > checkHexCount)
                            {
                                checkHexes[checkHexCount] = neighbours[k];
                            }
                            else
                            {
                                checkHexes.Add(neighbours[k]);
                            }

                            checkHexCount++;

                            prevHeadHex[neighbours[k].id] = region_start_hex;
                        }
                    }
                }
            }

            // These are the ground totals; output is raised afterwards by the dropped and coastal
            // passes.
            supplyRegion.size = regionHexes.Count;
            supplyRegion.id = regionCountPass2;
            supplyRegion.output = regionProduction;
            supplyRegion.consumption = regionConsumption;

            regions.Add(supplyRegion);

            regionCountPass2++;
        }

        // Dropped supply runs first, so the coastal pass already sees it when picking regions in
        // deficit, and the checks below include both.
        GameSupplyDropped.AddDroppedSupply(ref regions, gameState);
        GameSupplyCoastal.AddCoastalSupply(ref regions, gameState);

        for (int i = 0; i < App.game.scenario.hexes.Length; i++)
        {
            Hex hx = App.game.scenario.hexes[i];
            IReadOnlyHexState hy = hx.State(gameState);

            if (applyEffects)
            {
                Unit id = hy.units[0];

                if (id != null)
                {
                    UnitType ue = id.State(gameState).unitType;

                    // Only top units of category id 0 that need supply are updated.
                    if (!ue.noSupply && ue.category.id == 0)
                    {
                        if (id.faction.alliance.IsAlliedToAlliance(hy.faction.alliance) && hy.region != null)
                        {
                            // In a deficit, a unit with fuel burns one on its alliance's turn and
                            // stays at full supply. With no fuel it gets the output ratio, e.g.
                            // output 30 and consumption 40 give 75.
                            if (hy.region.consumption > hy.region.output)
                            {
                                if (id.State(gameState).fuel != 0)
                                {
                                    if (App.game.scenario.State(gameState).currentAlliance == id.faction.alliance)
                                    {
                                        id.SetState(gameState).fuel =
                                            id.State(gameState).fuel - 1;
                                    }

                                    id.SetState(gameState).supply = 100;
                                }
                                else
                                {
                                    id.SetState(gameState).supply =
                                        (hy.region.output * 100) / hy.region.consumption;
                                }
                            }
                            else
                            {
                                // In a surplus or balanced region, supply is full and fuel rises
                                // by one per own turn up to GetMaxFuel.
                                id.SetState(gameState).supply = 100;

                                if (id.State(gameState).fuel < GameSupply.GetMaxFuel(id, gameState) &&
                                    App.game.scenario.State(gameState).currentAlliance == id.faction.alliance)
                                {
                                    id.SetState(gameState).fuel =
                                        id.State(gameState).fuel + 1;
                                }
                            }
                        }
                        else
                        {
                            // A unit not allied to the hex's owner, or on a hex outside any
                            // region, gets no supply.
                            id.SetState(gameState).supply = 0;
                        }
                    }
                }
            }
        }

        // Simulated states compute the same data but leave App.game.scenario.regions untouched.
        if (!gameState.IsSimulated())
        {
            App.game.scenario.regions = regions;
        }
    }
}

/// <summary>
/// Totals for one connected area of allied land: id is its index in the region list and size its
/// hex count. output is production plus any dropped and coastal supply, and consumption is its
/// units' command cost.
/// </summary>
public class SupplyRegion
{
    public int id;
    public int size;
    public int output;
    public int consumption;

    public SupplyRegion()
    {
    }

    /// <summary>
    /// Copies all four fields.
    /// </summary>
    public SupplyRegion(SupplyRegion parent)
    {
        this.id = parent.id;
        this.output = parent.output;
        this.consumption = parent.consumption;
        this.size = parent.size;
    }

    /// <summary>
    /// Negative when the region is in deficit.
    /// </summary>
    public int SpareCapacity()
    {
        return this.output - this.consumption;
    }

    /// <summary>
    /// Changes to the copy leave this region's totals unchanged.
    /// </summary>
    public SupplyRegion Clone()
    {
        return new SupplyRegion(this);
    }
}
