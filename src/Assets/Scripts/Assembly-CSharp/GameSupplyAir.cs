/*
 * Computes an alliance's air supply in three pools: one for hexes with airfields plus ordinary air
 * producers, one for carrier-class producers and one for launcher-class producers. When effects
 * are applied it also burns or refills aircraft fuel and sets each eligible aircraft's supply
 * percentage. A first pass over hexes and units sums each pool's output and consumption while
 * handling fuel; a second stage turns shortfalls into percentages and moves surplus from
 * better-supplied pools to poorer ones; a final pass writes those percentages to units. The three
 * SupplyRegion totals are then stored in the scenario state under the alliance id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameSupplyAir
{
    public static void CalcAirSupply(Alliance alliance, GameState gameState)
    {
        CalcAirSupply(alliance, gameState, true);
    }

    /// <summary>
    /// With applyEffects false, fuel, damage and unit supply are left alone, but the three regions
    /// are still computed and written into the scenario state.
    /// </summary>
    public static void CalcAirSupply(Alliance alliance, GameState gameState, bool applyEffects)
    {
        SupplyRegion airfieldSupplyRegion = new SupplyRegion();
        SupplyRegion tenderSupplyRegion = new SupplyRegion();
        SupplyRegion carrierSupplyRegion = new SupplyRegion();

        // Airfield hexes owned by any faction allied to the alliance add their production to the
        // airfield pool; hexes producing zero or less are skipped.
        for (int h = 0; h < App.game.scenario.hexes.Length; h++)
        {
            Hex hex = App.game.scenario.hexes[h];

            if (hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance) &&
                hex.GetTerrainTypeStats(gameState).airfield && hex.GetProductionOutput(gameState) > 0)
            {
                airfieldSupplyRegion.output += hex.GetProductionOutput(gameState);
            }
        }

        for (int i = 0; i < alliance.factions.Count; i++)
        {
            IList<Unit> units = alliance.factions[i].State(gameState).units;

            for (int k = 0; k < units.Count; k++)
            {
                IReadOnlyUnitState unit = units[k].State(gameState);
                UnitType unitType = unit.unitType;

                // Deployed producers whose production category id is 2 feed a pool chosen by unit
                // class: airCarrier to the carrier pool, airLauncher to the tender pool, anything
                // else to the airfield pool.
                if (units[k].IsDeployed(gameState) && unitType.stats.productionValue > 0 &&
                    unitType.stats.productionCategory.id == 2)
                {
                    if (unitType.uClass.airCarrier)
                    {
                        carrierSupplyRegion.output += units[k].GetSupplyProduction(App.categories.air, gameState);
                    }
                    else if (unitType.uClass.airLauncher)
                    {
                        tenderSupplyRegion.output += units[k].GetSupplyProduction(App.categories.air, gameState);
                    }
                    else
                    {
                        airfieldSupplyRegion.output += units[k].GetSupplyProduction(App.categories.air, gameState);
                    }
                }

                // Fuel is handled only for living aircraft with a positive fuel stat; an
                // undeployed aircraft refuels, a deployed one burns one point per call.
                if (applyEffects && units[k].IsAlive(gameState) && GameSupplyAir.UnitIsAircraftWithFuel(units[k], gameState))
                {
                    if (GameSupplyAir.AircraftRefueling(units[k], gameState))
                    {
                        // Refilling aboard a carrying unit whose type is not a container first
                        // credits that carrier with experience equal to the missing fuel, e.g. max
                        // 10 and current 4 gives 6.
                        if (unit.fuel < unit.unitType.stats.fuel && unit.carriedBy != null &&
                            !unit.carriedBy.State(gameState).unitType.container)
                        {
                            GameExperience.CarrierRefuelExperience(unit.carriedBy, unit.unitType.stats.fuel - unit.fuel, gameState);
                        }

                        // Read again after the experience call so the refill test uses the current
                        // state rather than the reference taken earlier.
                        unit = units[k].State(gameState);

                        if (unit.fuel < unit.unitType.stats.fuel)
                        {
                            units[k].SetState(gameState).fuel = GameSupply.GetMaxFuel(units[k], gameState);
                        }
                    }
                    else
                    {
                        UnitState adjustedUnitState = (UnitState)units[k].SetState(gameState);
                        adjustedUnitState.fuel = unit.fuel - 1;

                        // This test reads unit, the state obtained before SetState; once fuel is
                        // below zero it is set to 0 and the aircraft takes
                        // GetAircraftFuelEmptyDamage, e.g. 30 at strength 50 or 20 at strength 20.
                        if (unit.fuel < 0)
                        {
                            adjustedUnitState.fuel = 0;

                            units[k].Damage(GetAircraftFuelEmptyDamage(units[k], gameState), gameState);

                            // Only in the live game and only when the unit's strength is gone: the
                            // outOfFuel animation plays at its previous hex if the player's
                            // alliance can see it, and a crashed history entry dated
                            // day/month/year is logged.
                            if (!gameState.IsSimulated() && units[k].state.strength <= 0)
                            {
                                if (units[k].state.prevHex.state.IsVisible(App.game.scenario.playerAlliance))
                                {
                                    units[k].visuals.animations.SetAnimation("outOfFuel",
                                        new List<int> { units[k].State(gameState).prevHex.id, -1, 0 });
                                }

                                units[k].history.AddHistory(
                                new List<string> { "crashed", string.Empty, Localisation.GetLocalScenarioText("scenario_name"),
                                Mathf.Floor(App.game.scenario.State(gameState).date.day) + "/" + App.game.scenario.State(gameState).date.month +
                                "/" + App.game.scenario.State(gameState).date.year });

                                // Skipping the rest of the loop keeps the destroyed aircraft out
                                // of the consumption totals; in a simulated state this is never
                                // reached, so the unit is still counted.
                                continue;
                            }
                        }
                    }
                }

                // Units of category id 2 that need supply and are deployed, or carried by a
                // deployed unit, consume: carrier planes from the carrier pool, sea planes from
                // the tender pool, the rest from the airfield pool.
                if (unit.unitType.category.id == 2 && !unit.unitType.noSupply)
                {
                    if (units[k].IsDeployed(gameState) ||
                        (unit.carriedBy != null && unit.carriedBy.IsDeployed(gameState)))
                    {
                        if (unit.unitType.carrierPlane)
                        {
                            carrierSupplyRegion.consumption += units[k].GetAirSupply(gameState);
                        }
                        else if (unit.unitType.seaPlane)
                        {
                            tenderSupplyRegion.consumption += units[k].GetAirSupply(gameState);
                        }
                        else
                        {
                            airfieldSupplyRegion.consumption += units[k].GetAirSupply(gameState);
                        }
                    }
                }
            }
        }

        // Percentages are computed and applied only when offMapAirSupply is zero; otherwise unit
        // supply values stay as they were.
        if (alliance.offMapAirSupply == 0)
        {
            // airfieldSupplyPercentage is derived from the carrier pool and later given to carrier
            // planes, while navalPercentage comes from the airfield pool and goes to all other
            // aircraft; each starts at 100 and drops only when its pool consumes more than it
            // produces.
            int airfieldSupplyPercentage = 100;
            int seaPlanePercentage = 100;
            int navalPercentage = 100;

            // Integer division: tender output 30 against consumption 60 gives 50.
            if (tenderSupplyRegion.consumption > tenderSupplyRegion.output)
            {
                seaPlanePercentage = Mathf.Min(100, (tenderSupplyRegion.output * 100) / tenderSupplyRegion.consumption);
            }

            if (carrierSupplyRegion.consumption > carrierSupplyRegion.output)
            {
                airfieldSupplyPercentage = Mathf.Min(100, (carrierSupplyRegion.output * 100) / carrierSupplyRegion.consumption);
            }

            int extraTenderSupply = 0;

            // Reached only when tenders fell below 100 percent while carriers are better off.
            // Tenders get their consumption-weighted share of pooled carrier and tender output,
            // minus their own output. Example: carrier 100 produced and 50 used, tender 10
            // produced and 50 used, gives 110 / (100/50) - 10 = 45, leaving both at min(100, 110)
            // = 100.
            if (airfieldSupplyPercentage > seaPlanePercentage)
            {
                extraTenderSupply = Mathf.CeilToInt(Mathf.Abs(((carrierSupplyRegion.output + tenderSupplyRegion.output) /
                    ((float)(carrierSupplyRegion.consumption + tenderSupplyRegion.consumption) / (float)tenderSupplyRegion.consumption)) -
                    tenderSupplyRegion.output));

                if (carrierSupplyRegion.consumption > 0)
                {
                    airfieldSupplyPercentage = Mathf.Min(100, ((carrierSupplyRegion.output - extraTenderSupply) * 100) / carrierSupplyRegion.consumption);
                }

                seaPlanePercentage = Mathf.Min(100, ((tenderSupplyRegion.output + extraTenderSupply) * 100) / tenderSupplyRegion.consumption);
            }

            if (airfieldSupplyRegion.consumption > airfieldSupplyRegion.output)
            {
                navalPercentage = (airfieldSupplyRegion.output * 100) / airfieldSupplyRegion.consumption;
            }

            // If the airfield pool is better off than either ship-based pool, extraCarrierSupply
            // is the carrier-plus-tender share of all output, weighted by consumption, minus what
            // carriers and tenders produce. Example: airfield 100 produced and 50 used, carrier 0
            // produced and 50 used, no tender use, gives 100 / (100/50) - 0 = 50, so carrier
            // planes rise from 0 to 100 while the airfield figure stays at min(100, 50*100/50) =
            // 100.
            if (navalPercentage > airfieldSupplyPercentage || navalPercentage > seaPlanePercentage)
            {
                int extraCarrierSupply = Mathf.CeilToInt(Mathf.Abs(((airfieldSupplyRegion.output + carrierSupplyRegion.output + tenderSupplyRegion.output) /
                      ((float)(airfieldSupplyRegion.consumption + carrierSupplyRegion.consumption + tenderSupplyRegion.consumption) /
                              (float)(carrierSupplyRegion.consumption + tenderSupplyRegion.consumption))) -
                                         (carrierSupplyRegion.output + tenderSupplyRegion.output)));

                if (airfieldSupplyRegion.consumption > 0)
                {
                    navalPercentage = Mathf.Min(100, ((airfieldSupplyRegion.output - extraCarrierSupply) * 100) / airfieldSupplyRegion.consumption);
                }

                // The tenders' remaining shortfall caps extraTenderAirSupply, their weighted share
                // of carrier output plus the airfield transfer; that amount is then subtracted
                // from the carrier figure below.
                int tenderSeaConsumption = tenderSupplyRegion.consumption - tenderSupplyRegion.output - extraTenderSupply;

                int extraTenderAirSupply = Mathf.Min(tenderSeaConsumption, Mathf.CeilToInt((tenderSupplyRegion.output + carrierSupplyRegion.output + extraCarrierSupply) /
                        ((float)(carrierSupplyRegion.consumption + tenderSupplyRegion.consumption) / (float)tenderSupplyRegion.consumption) -
                                            (tenderSupplyRegion.output + extraTenderSupply)));

                if (tenderSupplyRegion.consumption > 0)
                {
                    seaPlanePercentage = Mathf.Min(100, ((tenderSupplyRegion.output + extraTenderSupply + extraTenderAirSupply) * 100) / tenderSupplyRegion.consumption);
                }

                if (carrierSupplyRegion.consumption > 0)
                {
                    airfieldSupplyPercentage = Mathf.Min(100, (((carrierSupplyRegion.output - extraTenderSupply + extraCarrierSupply) -
                            extraTenderAirSupply) * 100) / carrierSupplyRegion.consumption);
                }
            }

            // The final pass applies the same category, noSupply and deployment filter as the
            // consumption count.
            if (applyEffects)
            {
                for (int i = 0; i < alliance.factions.Count; i++)
                {
                    IList<Unit> units = alliance.factions[i].State(gameState).units;

                    for (int k = 0; k < units.Count; k++)
                    {
                        if (units[k].State(gameState).unitType.category.id == 2 &&
                            !units[k].State(gameState).unitType.noSupply)
                        {
                            if (units[k].IsDeployed(gameState) ||
                            (units[k].State(gameState).carriedBy != null && units[k].State(gameState).carriedBy.IsDeployed(gameState)))
                            {
                                if (units[k].State(gameState).unitType.carrierPlane)
                                {
                                    units[k].SetState(gameState).supply = airfieldSupplyPercentage;
                                }
                                else if (units[k].State(gameState).unitType.seaPlane)
                                {
                                    units[k].SetState(gameState).supply = seaPlanePercentage;
                                }
                                else
                                {
                                    units[k].SetState(gameState).supply = navalPercentage;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Stored per alliance id whether or not effects were applied or off-map supply was set.
        App.game.scenario.SetState(gameState).airfieldSupplyRegion[alliance.id] = airfieldSupplyRegion;
        App.game.scenario.SetState(gameState).carrierSupplyRegion[alliance.id] = carrierSupplyRegion;
        App.game.scenario.SetState(gameState).tenderSupplyRegion[alliance.id] = tenderSupplyRegion;
    }

    /// <summary>
    /// Aircraft with a fuel stat of 0 fail this test, so they never burn, refill or crash.
    /// </summary>
    public static bool UnitIsAircraftWithFuel(Unit unit, GameState gameState)
    {
        return unit.State(gameState).unitType.category.IsCategory(App.categories.air) && unit.State(gameState).unitType.stats.fuel > 0;
    }

    public static bool AircraftRefueling(Unit unit, GameState gameState)
    {
        return !unit.IsDeployed(gameState);
    }

    /// <summary>
    /// Capped at 30 and at current strength, so the damage never exceeds what the unit has left.
    /// </summary>
    public static int GetAircraftFuelEmptyDamage(Unit unit, GameState gameState)
    {
        return Mathf.Min(30, unit.State(gameState).strength);
    }
}
