/*
 * Brings a unit back into play inside the given game state. Perform looks the unit up by id and
 * switches it to the stored type. It then refills its steps, AP, MP, strength, efficiency and
 * fuel, cuts its experience and charges the faction the unit's cost. The faction's specialisations
 * can then raise the unit's experience to a minimum star level. ToIntList writes the action as a
 * tag followed by the three ids that the int constructor takes back, in the same order.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class ReviveAction : Action
    {
        /// <summary>
        /// Percentage of experience a non-imported unit keeps. For example, 250 experience becomes
        /// 250 * 30 / 100 = 75, with integer division.
        /// </summary>
        public const int REVIVE_EXPERIENCE_RECOVERY = 30;

        private readonly int unitId;
        private readonly UnitType unitType;
        /// <summary>
        /// -1 means no transport type; Perform then leaves transportOrganic untouched.
        /// </summary>
        private readonly int transportTypeId = -1;

        /// <summary>
        /// Sets the action id and a zero delay; both public constructors chain through here.
        /// </summary>
        private ReviveAction() : base(ActionIds.action_revive)
        {
            delay = 0f;
        }

        public ReviveAction(int unitId, int unitTypeId, int transportTypeId) : this()
        {
            this.unitId = unitId;
            // The int form resolves the type at construction, while the transport is kept as an id
            // and resolved only in Perform.
            unitType = App.GetUnitTypeById(unitTypeId);
            this.transportTypeId = transportTypeId;
        }

        public ReviveAction(Unit unit, UnitType unitType, UnitType transportType) : this()
        {
            unitId = unit.id;
            this.unitType = unitType;
            if (transportType != null)
            {
                transportTypeId = transportType.id;
            }
            else
            {
                transportTypeId = -1;
            }
        }

        public override List<int> ToIntList()
        {
            var values = new List<int>(3);
            // Layout is tag 31, unit id, unit type id, transport type id, matching the argument
            // order of the int constructor.
            values.Add(31);
            values.Add(unitId);
            values.Add(unitType.id);
            values.Add(transportTypeId);
            return values;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            // The unit is looked up by id in the state passed in, so the same action can run
            // against simulated and actual states.
            Unit unit = App.game.scenario.GetUnitById(unitId, gameState);

            unit.SwitchTo(unitType, gameState);
            // originalType is set to the revive type, so the unit's base type becomes the type it
            // was revived as.
            unit.SetState(gameState).originalType = unitType;

            if (transportTypeId != -1) unit.SetState(gameState).transportOrganic = App.GetUnitTypeById(transportTypeId);

            // Steps are computed after SwitchTo because GetSteps takes the unit, which by then
            // carries the new type.
            unit.SetState(gameState).steps = unitType.stats.GetSteps(unit, gameState);
            unit.SetState(gameState).ap = unitType.stats.ap;
            unit.SetState(gameState).mp = unitType.stats.mp;
            unit.SetState(gameState).strength = 100;
            unit.SetState(gameState).efficiency = 100;

            // Imported units keep their full experience; all other units drop to
            // REVIVE_EXPERIENCE_RECOVERY percent.
            if (!unit.IsImported())
            {
                unit.SetState(gameState).experience = unit.State(gameState).experience * REVIVE_EXPERIENCE_RECOVERY / 100;
            }

            unit.SetState(gameState).status = 1;
            unit.predeployed = false;

            // The cost is read after the switch and the stat refill, so it is priced on the
            // revived state.
            int cost = GameProduction.GetUnitCost(unit, gameState);
            unit.faction.ConsumeResources(cost, gameState);
            // A torpedo value of -1 on the type marks a type without torpedoes; other types come
            // back with zero torpedoes.
            if (unit.State(gameState).unitType.torpedos != -1) unit.SetState(gameState).torpedos = 0;
            unit.SetState(gameState).fuel = GameSupply.GetMaxFuel(unit, gameState);

            // Specialisations only raise units below two stars. The first matching branch wins:
            // air, then naval, then class 2, then class 0. Class 2 gets four stars with
            // panzer_fibel, or two with tank_experience.
            if (GameExperience.GetExperienceStars(unit, gameState) < 2)
            {
                if (unit.State(gameState).unitType.category.IsCategory(App.categories.air)
                    && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.aircraft_experience))
                {
                    GameExperience.SetExperienceStars(unit, 2, gameState);
                }
                else if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval)
                         && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.naval_experience))
                {
                    GameExperience.SetExperienceStars(unit, 2, gameState);
                }
                else if (unit.State(gameState).unitType.uClass.id == 2)
                {
                    if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.panzer_fibel))
                    {
                        GameExperience.SetExperienceStars(unit, 4, gameState);
                    }
                    else if (GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.tank_experience))
                    {
                        GameExperience.SetExperienceStars(unit, 2, gameState);
                    }
                }
                else if (unit.State(gameState).unitType.uClass.id == 0 &&
                    GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.infantry_experience))
                {
                    GameExperience.SetExperienceStars(unit, 2, gameState);
                }
            }

            // Simulated states skip the UI callback and the history entry, so AI look-ahead leaves
            // no visible trace.
            if (!gameState.IsSimulated())
            {
                GeneralUI.gameUI.OnUnitRevived(unit);
                unit.history.murderer = null;
                unit.history.AddHistory(new List<string>
                {
                    "revived",
                    GeneralUI.emptyString,
                    Localisation.GetLocalScenarioText("scenario_name"),
                    App.game.scenario.State(gameState).date.ToString()
                });
            }

            // Perform always returns false, whatever checkVisibility is.
            GameTriggers.CheckTriggers(gameState);

            return false;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            var action = otherAction as ReviveAction;
            if (action == null) return false;
            // transportTypeId is not part of equivalence, so two revives that differ only in
            // transport compare equal.
            return base.EquivalentTo(action) && unitId == action.unitId && Equals(unitType, action.unitType);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                // The multiply-by-397-then-XOR hash combine runs unchecked, so overflow wraps
                // instead of throwing.
                hashCode = (hashCode * 397) ^ unitId;
                hashCode = (hashCode * 397) ^ (unitType != null ? unitType.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
