/*
 * Adds the supply produced by deployed air-category producers to the region of the hex each stands
 * on, provided that hex is not unfrozen water and is held by an ally of the unit's faction. The
 * scenario state's reader lock is held for the whole unit scan.
 */
using System.Collections.Generic;

public class GameSupplyDropped
{
    private const float PORT_SUPPLY_FACTOR = 1.5f;

    public static void AddDroppedSupply(ref List<SupplyRegion> regions, GameState gameState)
    {
        App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
        try
        {
            IList<Unit> units = App.game.scenario.State(gameState).units;

            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].IsDeployed(gameState) && units[i].State(gameState).unitType.category.IsCategory(App.categories.air)
                            && units[i].State(gameState).unitType.stats.productionValue > 0)
                {
                    Hex hex = units[i].State(gameState).hex;

                    if (!hex.GetTerrainType().IsUnfrozenWater(gameState) &&
                        hex.State(gameState).faction.alliance.IsAlliedToAlliance(units[i].faction.alliance))
                    {
                        hex.State(gameState).region.output += units[i].GetSupplyProduction(gameState);
                    }
                }
            }
        }
        finally
        {
            // Releasing in finally frees the lock even if the scan throws.
            App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
        }
    }
}
