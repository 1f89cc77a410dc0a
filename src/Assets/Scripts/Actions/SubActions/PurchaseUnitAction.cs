/*
 * Buys a unit for a faction. It pays for the unit type and an optional transport, creates the unit
 * with no hex and marks it as a new purchase. It then grants starting experience from faction
 * specialisations, chosen by category or class. Only ids and the core value are stored, so the
 * action flattens to ints. PerformAndGetUnit does the work and returns the unit, while Perform
 * runs it and drops the result. The build trigger is checked in every state, but the UI is
 * notified only in a real game.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class PurchaseUnitAction : Action
    {
        private readonly int core;
        private readonly int factionId;
        private readonly int transportId;
        private readonly int unitTypeId;

        private PurchaseUnitAction() : base(ActionIds.action_purchase)
        {
            delay = 0;
        }

        public PurchaseUnitAction(int factionId, int unitTypeId, int transportId, int core) : this()
        {
            this.factionId = factionId;
            this.unitTypeId = unitTypeId;
            this.transportId = transportId;
            this.core = core;
        }

        /// <summary>
        /// This overload reads transport.id, so it needs a transport type object; the int overload
        /// accepts any transport id.
        /// </summary>
        public PurchaseUnitAction(Faction faction, UnitType unitType, UnitType transport, int core) : this(faction.id,
            unitType.id, transport.id, core)
        {
        }

        public override List<int> ToIntList()
        {
            // There are five entries: the fixed leading value 7, then faction id, unit type id,
            // transport id and core.
            var result = new List<int>();
            result.Add(7);
            result.Add(factionId);
            result.Add(unitTypeId);
            result.Add(transportId);
            result.Add(core);
            return result;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            PerformAndGetUnit(gameState, checkVisibility, visibilityAlliance);
            return false;
        }

        public Unit PerformAndGetUnit(GameState gameState, bool checkVisibility, global::Alliance visibilityAlliance)
        {
            var faction = App.game.scenario.GetFactionById(factionId);
            var unitType = App.GetUnitTypeById(unitTypeId);
            var transportType = App.GetUnitTypeById(transportId);

            // The unit type's cost, computed for this faction, is charged before the unit is
            // created.
            faction.ConsumeResources(GameProduction.GetUnitTypeCost(unitType, faction), gameState);

            // The unit is created with a null hex; the other literals are passed through as they
            // stand.
            var unit = App.game.CreateUnit(faction, unitType, (Hex) null, 2, 0, core, gameState, false);
            // The newPurchase flag is set in the supplied state.
            unit.SetState(gameState).newPurchase = true;

            // A transport is attached and paid for separately only when its id resolves to a type.
            if (transportType != null)
            {
                unit.SetState(gameState).transportOrganic = transportType;
                faction.ConsumeResources(GameProduction.GetUnitTypeCost(transportType, faction), gameState);
            }

            // The experience branches form one else-if chain, so a unit gets at most one branch's
            // bonus, and air is tested first.
            if (unit.State(gameState).unitType.category.IsCategory(App.categories.air))
            {
                // The aircraft_experience effect sets air units to 2 stars.
                if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                    GameSpecialisations.effects.aircraft_experience))
                {
                    GameExperience.SetExperienceStars(unit, 2, gameState);
                }

                // This branch counts the faction's living units whose core is not -1 and whose
                // class id is 6, 7 or 8. With fewer than 4 such units, 6 stars are added. A unit
                // with both air effects is first set to 2 stars and then gets 6 added.
                if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                    GameSpecialisations.effects.elite_air_groups))
                {
                    int airCount = 0;

                    var factionState = unit.faction.State(gameState);
                    for (var i = 0; i < factionState.units.Count; i++)
                    {
                        var compareUnit = factionState.units[i];
                        if (compareUnit.core != -1 && compareUnit.IsAlive(gameState))
                        {
                            if (compareUnit.state.unitType.uClass.id == 6 ||
                                compareUnit.state.unitType.uClass.id == 7 ||
                                compareUnit.state.unitType.uClass.id == 8)
                            {
                                airCount++;
                            }
                        }
                    }

                    if (airCount < 4)
                        GameExperience.AddExperienceStars(unit, 6, gameState);
                }
            }
            else if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval) &&
                     GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                         GameSpecialisations.effects.naval_experience))
            {
                GameExperience.SetExperienceStars(unit, 2, gameState);
            }
            else if (unit.State(gameState).unitType.uClass.id == 2)
            {
                // For class id 2, panzer_fibel takes precedence over tank_experience, giving 4
                // stars instead of 2.
                if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                    GameSpecialisations.effects.panzer_fibel))
                {
                    GameExperience.SetExperienceStars(unit, 4, gameState);
                }
                else if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                    GameSpecialisations.effects.tank_experience))
                {
                    GameExperience.SetExperienceStars(unit, 2, gameState);
                }
            }
            else if (unit.State(gameState).unitType.uClass.id == 0 &&
                     GameSpecialisations.HasFactionSpecialisationEffect(unit.faction,
                         GameSpecialisations.effects.infantry_experience))
            {
                // Units of class id 0 with infantry_experience are set to 2 stars.
                GameExperience.SetExperienceStars(unit, 2, gameState);
            }

            // The build trigger is checked in simulated states too, before the UI step.
            GameTriggers.CheckTriggers(gameState, Trigger.events.build);

            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitPurchased(unit);
            }

            return unit;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var otherPurchase = otherAction as PurchaseUnitAction;
            if (otherPurchase == null)
                return false;

            // The actions are equivalent only when the base comparison and all four stored fields
            // match.
            return base.EquivalentTo(otherPurchase) &&
                   factionId == otherPurchase.factionId &&
                   unitTypeId == otherPurchase.unitTypeId &&
                   transportId == otherPurchase.transportId &&
                   core == otherPurchase.core;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode*397) ^ factionId;
            hashCode = (hashCode*397) ^ unitTypeId;
            hashCode = (hashCode*397) ^ transportId;
            hashCode = (hashCode*397) ^ core;
            return hashCode;
        }
    }
}
