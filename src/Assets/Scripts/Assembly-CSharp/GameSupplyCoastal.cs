/*
 * Adds the supply output of deployed naval units with coastal supply to the land supply regions
 * next to them. A first scan, under the scenario's reader lock, gives each such ship a drop-off
 * hex and collects those ships in a list. The drop-off is an allied non-water neighbour, with an
 * embarkable one preferred when the ship is in a port. Three passes then settle the list in order:
 * ships bordering exactly one allied region, then ships bordering exactly one region in deficit,
 * then the rest, which feed their neediest neighbouring region. AddProductionToRegion does the
 * crediting.
 */
using System.Collections.Generic;

public class GameSupplyCoastal
{
    /// <summary>
    /// Multiplier on a ship's supply production when it sits in a port and drops off onto an
    /// embarkable hex. The result is truncated to int, so a production of 7 adds 10, not 10.5.
    /// </summary>
    private const float PORT_SUPPLY_FACTOR = 1.5f;

    /// <summary>
    /// The regions list is indexed directly by region id, so id must equal list position. Each ship
    /// credits at most one region. A ship with no allied region neighbour adds nothing and ends
    /// with a null drop-off.
    /// </summary>
    public static void AddCoastalSupply(ref List<SupplyRegion> regions, GameState gameState)
    {
        List<Unit> shipsWithMultipleCoastalSupplyRegions = null;

        // The reader lock (timeout -1 waits without limit) covers only the unit scan and drop-off
        // assignment. The finally block releases it even if a lookup throws, and the region passes
        // below run without it.
        App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
        try
        {
            IList<Unit> units = App.game.scenario.State(gameState).units;

            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].IsDeployed(gameState) && units[i].State(gameState).unitType.category.IsCategory(App.categories.naval)
                            && units[i].State(gameState).unitType.uClass.coastalSupply)
                {
                    // Clearing last calculation's drop-off means a ship no longer beside allied
                    // land ends with none. It also lets the port branch tell its first match from
                    // later ones.
                    units[i].SetState(gameState).supplyDropoff = null;

                    Hex[] neighbours = units[i].State(gameState).hex.GetNeighboursArray();

                    // In a port, the scan continues past the first allied land neighbour, which
                    // becomes the provisional drop-off. The first later neighbour that is
                    // embarkable replaces it and ends the scan.
                    if (units[i].State(gameState).hex.GetTerrainTypeStats(gameState).port)
                    {
                        for (int k = 0; k < neighbours.Length; k++)
                        {
                            if (neighbours[k] != null && !neighbours[k].GetTerrainType().IsUnfrozenWater(gameState) &&
                                neighbours[k].State(gameState).faction.alliance.IsAlliedToAlliance(units[i].faction.alliance))
                            {
                                if (units[i].State(gameState).supplyDropoff == null)
                                {
                                    units[i].SetState(gameState).supplyDropoff = neighbours[k];

                                    if (shipsWithMultipleCoastalSupplyRegions == null)
                                    {
                                        shipsWithMultipleCoastalSupplyRegions = new List<Unit>();
                                    }

                                    // Each ship is added once, at its first allied land neighbour.
                                    // The list is created lazily, so it stays null when no ship
                                    // qualifies.
                                    shipsWithMultipleCoastalSupplyRegions.Add(units[i]);
                                }
                                else
                                {
                                    if (neighbours[k].GetTerrainTypeStats(gameState).embarkable)
                                    {
                                        units[i].SetState(gameState).supplyDropoff = neighbours[k];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside a port, the first allied non-water neighbour wins.
                        for (int k = 0; k < neighbours.Length; k++)
                        {
                            if (neighbours[k] != null && !neighbours[k].GetTerrainType().IsUnfrozenWater(gameState) &&
                                neighbours[k].State(gameState).faction.alliance.IsAlliedToAlliance(units[i].faction.alliance))
                            {
                                units[i].SetState(gameState).supplyDropoff = neighbours[k];

                                if (shipsWithMultipleCoastalSupplyRegions == null)
                                {
                                    shipsWithMultipleCoastalSupplyRegions = new List<Unit>();
                                }

                                shipsWithMultipleCoastalSupplyRegions.Add(units[i]);
                                break;
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
        }

        // No ship borders allied land, so no region changes.
        if (shipsWithMultipleCoastalSupplyRegions == null)
        {
            return;
        }

        // First pass: resolve ships whose region-bearing allied neighbours all belong to one
        // region. regionID stays -1 with no such neighbour and takes the region's id while matches
        // agree. It becomes -2 at a second region, e.g. neighbours in regions 3, 3, 5 give 3, 3,
        // then -2.
        for (int i = 0; i < shipsWithMultipleCoastalSupplyRegions.Count; i++)
        {
            int regionID = -1;

            Hex[] neighbours = shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetNeighboursArray();

            for (int k = 0; k < neighbours.Length; k++)
            {
                if (neighbours[k] != null && neighbours[k].State(gameState).faction.alliance.IsAlliedToAlliance(
                    shipsWithMultipleCoastalSupplyRegions[i].faction.alliance) &&
                    neighbours[k].State(gameState).region != null)
                {
                    if (regionID == -1 || regionID == neighbours[k].State(gameState).region.id)
                    {
                        regionID = neighbours[k].State(gameState).region.id;

                        // The drop-off from the scan above is still set here, so only a port
                        // ship's embarkable neighbour in the chosen region replaces it.
                        if (shipsWithMultipleCoastalSupplyRegions[i].State(gameState).supplyDropoff == null)
                        {
                            shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                        }
                        else
                        {
                            if (shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetTerrainTypeStats(gameState).port &&
                                neighbours[k].GetTerrainTypeStats(gameState).embarkable)
                            {
                                shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                            }
                        }
                    }
                    else
                    {
                        regionID = -2;
                        break;
                    }
                }
            }

            // Resolved ships are credited and removed, and i-- revisits the index the next ship
            // shifted into. Unresolved ships lose their drop-off, so the next pass starts from
            // null.
            if (regionID > -1)
            {
                AddProductionToRegion(shipsWithMultipleCoastalSupplyRegions[i], regions[regionID], gameState);
                shipsWithMultipleCoastalSupplyRegions.RemoveAt(i);
                i--;
            }
            else
            {
                shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = null;
            }
        }

        // Second pass: same rule, but only neighbouring regions whose consumption exceeds output
        // count. A ship touching several regions of which exactly one is short therefore feeds
        // that one.
        for (int i = 0; i < shipsWithMultipleCoastalSupplyRegions.Count; i++)
        {
            int regionID = -1;

            Hex[] neighbours = shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetNeighboursArray();
            
            for (int k = 0; k < neighbours.Length; k++)
            {
                SupplyRegion region = neighbours[k] == null ? null : neighbours[k].State(gameState).region;

                if (region != null && neighbours[k].State(gameState).faction.alliance.IsAlliedToAlliance(
                    shipsWithMultipleCoastalSupplyRegions[i].faction.alliance)
                    && region.consumption > region.output)
                {
                    if (regionID == -1 || regionID == neighbours[k].State(gameState).region.id)
                    {
                        regionID = neighbours[k].State(gameState).region.id;

                        if (shipsWithMultipleCoastalSupplyRegions[i].State(gameState).supplyDropoff == null)
                        {
                            shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                        }
                        else
                        {
                            if (shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetTerrainTypeStats(gameState).port &&
                                neighbours[k].GetTerrainTypeStats(gameState).embarkable)
                            {
                                shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                            }
                        }
                    }
                    else
                    {
                        regionID = -2;
                        break;
                    }
                }
            }

            if (regionID > -1)
            {
                AddProductionToRegion(shipsWithMultipleCoastalSupplyRegions[i], regions[regionID], gameState);
                shipsWithMultipleCoastalSupplyRegions.RemoveAt(i);
                i--;
            }
            else
            {
                shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = null;
            }
        }

        // Final pass for the remaining ships: choose the allied neighbouring region with the
        // lowest output minus consumption, starting from a 999999 sentinel. With regions at 10-4=6
        // and 3-5=-2, the ship feeds the -2 region. On a tie, a port ship switches to an
        // embarkable neighbour. Ships stay in the list since it is not read again.
        for (int i = 0; i < shipsWithMultipleCoastalSupplyRegions.Count; i++)
        {
            int regionID = -1;
            int smallestProduction = 999999;

            Hex[] neighbours = shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetNeighboursArray();

            for (int k = 0; k < neighbours.Length; k++)
            {
                SupplyRegion region = neighbours[k] == null ? null : neighbours[k].State(gameState).region;

                if (region != null && neighbours[k].State(gameState).faction.alliance.IsAlliedToAlliance(
                    shipsWithMultipleCoastalSupplyRegions[i].faction.alliance))
                {
                    if (region.output - region.consumption < smallestProduction)
                    {
                        regionID = neighbours[k].State(gameState).region.id;
                        smallestProduction = region.output - region.consumption;
                        shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                    }
                    else if (region.output - region.consumption == smallestProduction &&
                        shipsWithMultipleCoastalSupplyRegions[i].State(gameState).hex.GetTerrainTypeStats(gameState).port && 
                        neighbours[k].GetTerrainTypeStats(gameState).embarkable)
                    {
                        regionID = neighbours[k].State(gameState).region.id;
                        shipsWithMultipleCoastalSupplyRegions[i].SetState(gameState).supplyDropoff = neighbours[k];
                    }
                }
            }

            // regionID is still -1 only when no allied neighbour has a region; such a ship adds
            // nothing.
            if (regionID > -1)
            {
                AddProductionToRegion(shipsWithMultipleCoastalSupplyRegions[i], regions[regionID], gameState);
            }
        }
    }

    /// <summary>
    /// Every caller sets supplyDropoff before calling, and it is read here without a null check.
    /// The 1.5 bonus needs both a port hex under the ship and an embarkable drop-off; otherwise the
    /// plain production is added.
    /// </summary>
    private static void AddProductionToRegion(Unit ship, SupplyRegion region, GameState gameState)
    {
        if (ship.State(gameState).hex.GetTerrainTypeStats(gameState).port && ship.State(gameState).supplyDropoff.GetTerrainTypeStats(gameState).embarkable)
        {
            region.output += (int)(ship.GetSupplyProduction(gameState) * PORT_SUPPLY_FACTOR);
        }
        else
        {
            region.output += ship.GetSupplyProduction(gameState);
        }
    }
}
