/*
 * Defines the abstract state-access contract that game logic goes through, a live implementation
 * of it, and an accumulator of changed states keyed by id. Callers read an entity's state with a
 * Get method and take a writable view with the matching Set method. ActualGameState answers both
 * with the state object held by the hex, unit, faction, commander, construction, AI team, scenario
 * or App.game itself, so every write lands directly in the running game. Id overloads resolve the
 * entity first and then delegate to the object overload.
 */
using System.Collections.Generic;

/// <summary>
/// Live-game implementation: it has no fields and reads everything from the entity objects and
/// App.game.
/// </summary>
public class ActualGameState : GameState
{
    public ActualGameState()
    {
    }

    /// <summary>
    /// Left empty, so the diff passed in is not touched and no unit states are collected.
    /// </summary>
    public override void GetChangedUnitStates(GameState ancestor, GameStateUnitDifference diff)
    {
    }

    /// <summary>
    /// Returning false marks this as the real game; the air-supply fuel code, for one, plays
    /// animations and records history only when this is false.
    /// </summary>
    public override bool IsSimulated()
    {
        return false;
    }

    public override bool UseRandomResults()
    {
        return true;
    }

    public override IReadOnlyHexState GetHexState(Hex hex)
    {
        return hex.state;
    }

    /// <summary>
    /// The chainedCall flag is ignored; both overloads return the hex's own state.
    /// </summary>
    public override IReadOnlyHexState GetHexState(Hex hex, bool chainedCall)
    {
        return hex.state;
    }

    /// <summary>
    /// Writable access is a cast of the object returned by GetHexState, so a state that does not
    /// also implement IWritableHexState makes this throw InvalidCastException. Every other Set
    /// method in this class except SetAITeamState uses the same cast.
    /// </summary>
    public override IWritableHexState SetHexState(Hex hex)
    {
        return (IWritableHexState)GetHexState(hex);
    }

    public override IReadOnlyHexState GetHexState(int id)
    {
        return GetHexState(Map.GetHexById(id));
    }

    public override IReadOnlyUnitState GetUnitState(Unit unit)
    {
        return unit.state;
    }

    public override IReadOnlyUnitState GetUnitState(Unit unit, bool chainedCall)
    {
        return unit.state;
    }

    public override IWritableUnitState SetUnitState(Unit unit)
    {
        return (IWritableUnitState)GetUnitState(unit);
    }

    public override IReadOnlyUnitState GetUnitState(int id)
    {
        // Passes this state into the scenario's id lookup, then reads the found unit's own state;
        // the commander and construction lookups below do the same, while the faction lookup takes
        // only the id.
        return GetUnitState(App.game.scenario.GetUnitById(id, this));
    }

    public override IReadOnlyFactionState GetFactionState(Faction faction)
    {
        return faction.state;
    }

    public override IWritableFactionState SetFactionState(Faction faction)
    {
        return (IWritableFactionState)GetFactionState(faction);
    }

    public override IReadOnlyFactionState GetFactionState(int id)
    {
        return GetFactionState(App.game.scenario.GetFactionById(id));
    }

    public override IReadOnlyCommanderState GetCommanderState(Commander commander)
    {
        return commander.state;
    }

    public override IWritableCommanderState SetCommanderState(Commander commander)
    {
        return (IWritableCommanderState)GetCommanderState(commander);
    }

    public override IReadOnlyCommanderState GetCommanderState(int id)
    {
        return GetCommanderState(App.game.scenario.GetCommanderById(id, this));
    }

    public override IReadOnlyConstructionState GetConstructionState(Construction construction)
    {
        return construction.state;
    }

    public override IWritableConstructionState SetConstructionState(Construction construction)
    {
        return (IWritableConstructionState)GetConstructionState(construction);
    }

    public override IReadOnlyConstructionState GetConstructionState(int id)
    {
        return GetConstructionState(App.game.scenario.GetConstructionById(id, this));
    }

    public override IReadOnlyAITeamState GetAITeamState(AITeam team)
    {
        return team.state;
    }

    /// <summary>
    /// team.state is returned without a cast, so its declared type already converts to
    /// IWritableAITeamState.
    /// </summary>
    public override IWritableAITeamState SetAITeamState(AITeam team)
    {
        return team.state;
    }

    public override IReadOnlyScenarioState GetScenarioState()
    {
        return App.game.scenario.state;
    }

    public override IWritableScenarioState SetScenarioState()
    {
        return (IWritableScenarioState)GetScenarioState();
    }

    public override IReadOnlyGameGlobalsState GetGameGlobalsState()
    {
        return App.game.globalStates;
    }

    public override IWritableGameGlobalsState SetGameGlobalsState()
    {
        return (IWritableGameGlobalsState)GetGameGlobalsState();
    }

    /// <summary>
    /// Both random methods draw through the writable view of the single App.game.globalStates
    /// object.
    /// </summary>
    public override int GetNextRandomInteger(int minValue, int maxValue)
    {
        return SetGameGlobalsState().GetNextRandomInteger(minValue, maxValue);
    }

    public override double GetNextRandomDouble()
    {
        return SetGameGlobalsState().GetNextRandomDouble();
    }
}

/// <summary>
/// For each kind of entity, Get returns a read-only view and Set a writable one; hexes, units,
/// factions, commanders and constructions can also be looked up by id. The two-argument Get
/// overloads add a chainedCall flag whose meaning is left to implementations.
/// </summary>
public abstract class GameState
{
    public abstract void GetChangedUnitStates(GameState ancestor, GameStateUnitDifference diff);
    public abstract bool IsSimulated();
    public abstract bool UseRandomResults();

    public abstract IReadOnlyHexState GetHexState(Hex hex);
    public abstract IReadOnlyHexState GetHexState(Hex hex, bool chainedCall);
    public abstract IWritableHexState SetHexState(Hex hex);
    public abstract IReadOnlyHexState GetHexState(int id);

    public abstract IReadOnlyUnitState GetUnitState(Unit unit);
    public abstract IReadOnlyUnitState GetUnitState(Unit unit, bool chainedCall);
    public abstract IWritableUnitState SetUnitState(Unit unit);
    public abstract IReadOnlyUnitState GetUnitState(int id);

    public abstract IReadOnlyFactionState GetFactionState(Faction faction);
    public abstract IWritableFactionState SetFactionState(Faction faction);
    public abstract IReadOnlyFactionState GetFactionState(int id);

    public abstract IReadOnlyCommanderState GetCommanderState(Commander commander);
    public abstract IWritableCommanderState SetCommanderState(Commander commander);
    public abstract IReadOnlyCommanderState GetCommanderState(int id);

    public abstract IReadOnlyConstructionState GetConstructionState(Construction construction);
    public abstract IWritableConstructionState SetConstructionState(Construction construction);
    public abstract IReadOnlyConstructionState GetConstructionState(int id);

    public abstract IReadOnlyAITeamState GetAITeamState(AITeam team);
    public abstract IWritableAITeamState SetAITeamState(AITeam team);

    public abstract IReadOnlyScenarioState GetScenarioState();
    public abstract IWritableScenarioState SetScenarioState();

    public abstract IReadOnlyGameGlobalsState GetGameGlobalsState();
    public abstract IWritableGameGlobalsState SetGameGlobalsState();

    public abstract int GetNextRandomInteger(int minValue, int maxValue);
    public abstract double GetNextRandomDouble();
}

/// <summary>
/// One dictionary per entity kind keyed by id, plus a single globals slot, filled by one or more
/// AddChanges calls.
/// </summary>
public class GameStateDifference
{
    public GameGlobalsState SimGameGlobalsState;
    public Dictionary<int, HexState> SimHexStates = new Dictionary<int, HexState>();
    public Dictionary<int, UnitState> SimUnitStates = new Dictionary<int, UnitState>();
    public Dictionary<int, FactionState> SimFactionStates = new Dictionary<int, FactionState>();
    public Dictionary<int, CommanderState> SimCommanderStates = new Dictionary<int, CommanderState>();
    public Dictionary<int, ConstructionState> SimConstructionStates = new Dictionary<int, ConstructionState>();

    /// <summary>
    /// Merges each non-null dictionary into the matching field, skipping ids already present, so
    /// the earliest state recorded for an id wins. For example, a first call with hex 5 mapped to A
    /// and a second with hex 5 mapped to B leave SimHexStates[5] as A. Null arguments are ignored.
    /// </summary>
    public void AddChanges(Dictionary<int, HexState> changedHexStates,
        Dictionary<int, UnitState> changedUnitStates,
        Dictionary<int, FactionState> changedFactionStates,
        Dictionary<int, CommanderState> changedCommanderStates,
        Dictionary<int, ConstructionState> changedConstructionStates,
        GameGlobalsState changedGameGlobalsState)
    {
        if (changedHexStates != null)
        {
            foreach (var kvp in changedHexStates)
            {
                if (!SimHexStates.ContainsKey(kvp.Key))
                {
                    SimHexStates[kvp.Key] = kvp.Value;
                }
            }
        }

        if (changedUnitStates != null)
        {
            foreach (var kvp in changedUnitStates)
            {
                if (!SimUnitStates.ContainsKey(kvp.Key))
                {
                    SimUnitStates[kvp.Key] = kvp.Value;
                }
            }
        }

        if (changedFactionStates != null)
        {
            foreach (var kvp in changedFactionStates)
            {
                if (!SimFactionStates.ContainsKey(kvp.Key))
                {
                    SimFactionStates[kvp.Key] = kvp.Value;
                }
            }
        }

        if (changedCommanderStates != null)
        {
            foreach (var kvp in changedCommanderStates)
            {
                if (!SimCommanderStates.ContainsKey(kvp.Key))
                {
                    SimCommanderStates[kvp.Key] = kvp.Value;
                }
            }
        }

        if (changedConstructionStates != null)
        {
            foreach (var kvp in changedConstructionStates)
            {
                if (!SimConstructionStates.ContainsKey(kvp.Key))
                {
                    SimConstructionStates[kvp.Key] = kvp.Value;
                }
            }
        }

        // The globals slot follows the same first-wins rule: once set, later non-null globals are
        // ignored, and a null argument never clears it.
        if (SimGameGlobalsState == null && changedGameGlobalsState != null)
        {
            SimGameGlobalsState = changedGameGlobalsState;
        }
    }
}
