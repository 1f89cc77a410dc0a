using System.Collections.Generic;

public class SimulatedGameState : GameState
{
    public GameState parent;
    public bool endTurnActionRequired;
    public int pathsCut;
    public double relaxedHeuristic;

    protected ActionsNamespace.Action lastAction;
    protected Dictionary<int, HexState> hexStates = new Dictionary<int, HexState>();
    protected Dictionary<int, UnitState> unitStates = new Dictionary<int, UnitState>();
    protected Dictionary<int, FactionState> factionStates = new Dictionary<int, FactionState>();
    protected Dictionary<int, CommanderState> commanderStates = new Dictionary<int, CommanderState>();
    protected Dictionary<Construction, ConstructionState> constructionStates = new Dictionary<Construction, ConstructionState>();
    protected Dictionary<int, AITeamState> aiTeamStates = new Dictionary<int, AITeamState>();
    protected ScenarioState scenarioState;
    protected GameGlobalsState gameGlobalsState;
    protected Dictionary<int, int> damageToIgnore = new Dictionary<int, int>();

    public SimulatedGameState(GameState parent)
    {
        this.parent = parent;
        SimulatedGameState simulatedParent = parent as SimulatedGameState;
        if (simulatedParent != null)
        {
            endTurnActionRequired = simulatedParent.endTurnActionRequired;
            pathsCut = simulatedParent.pathsCut;
        }
    }

    public void InitialiseHexStateDictionary(int capacity)
    {
        if (capacity <= hexStates.Count)
        {
            return;
        }
        Dictionary<int, HexState> states = new Dictionary<int, HexState>(capacity);
        foreach (var kvp in hexStates)
        {
            states.Add(kvp.Key, kvp.Value);
        }
        hexStates = states;
    }

    public void SetLastAction(ActionsNamespace.Action action)
    {
        lastAction = action;
    }

    public ActionsNamespace.Action GetLastAction()
    {
        GameState state;
        return GetLastAction(out state);
    }

    // the last action performed in this state or its simulated ancestors, and the state it was performed in
    public ActionsNamespace.Action GetLastAction(out GameState state)
    {
        SimulatedGameState current = this;
        while (current != null)
        {
            if (current.lastAction != null)
            {
                state = current;
                return current.lastAction;
            }
            current = current.parent as SimulatedGameState;
        }
        state = null;
        return null;
    }

    public void IgnoreDamage(Unit unit, int damage)
    {
        int value;
        damageToIgnore.TryGetValue(unit.id, out value);
        damageToIgnore[unit.id] = value + damage;
    }

    public int GetDamageToIgnore(Unit unit)
    {
        int value;
        damageToIgnore.TryGetValue(unit.id, out value);
        SimulatedGameState simulatedParent = parent as SimulatedGameState;
        if (simulatedParent != null)
        {
            value += simulatedParent.GetDamageToIgnore(unit);
        }
        return value;
    }

    public override void GetChangedUnitStates(GameState ancestor, GameStateUnitDifference diff)
    {
        if (ancestor == this)
        {
            return;
        }
        diff.AddChanges(unitStates);
        if (parent != ancestor)
        {
            parent.GetChangedUnitStates(ancestor, diff);
        }
    }

    public override bool IsSimulated()
    {
        return true;
    }

    public override bool UseRandomResults()
    {
        return false;
    }

    public override IReadOnlyHexState GetHexState(Hex hex)
    {
        return GetHexState(hex, false);
    }

    public override IReadOnlyHexState GetHexState(Hex hex, bool chainedCall)
    {
        HexState state;
        if (hexStates.TryGetValue(hex.id, out state))
        {
            return state;
        }
        return parent.GetHexState(hex, true);
    }

    public override IWritableHexState SetHexState(Hex hex)
    {
        HexState state;
        if (!hexStates.TryGetValue(hex.id, out state))
        {
            state = (HexState)((HexState)parent.GetHexState(hex, true)).Clone();
            hexStates[hex.id] = state;
        }
        return state;
    }

    public override IReadOnlyHexState GetHexState(int id)
    {
        return GetHexState(Map.GetHexById(id));
    }

    public override IReadOnlyUnitState GetUnitState(Unit unit)
    {
        return GetUnitState(unit, false);
    }

    public override IReadOnlyUnitState GetUnitState(Unit unit, bool chainedCall)
    {
        UnitState state;
        if (unitStates.TryGetValue(unit.id, out state))
        {
            return state;
        }
        return parent.GetUnitState(unit, true);
    }

    public override IWritableUnitState SetUnitState(Unit unit)
    {
        UnitState state;
        if (!unitStates.TryGetValue(unit.id, out state))
        {
            state = (UnitState)((UnitState)parent.GetUnitState(unit, true)).Clone();
            unitStates[unit.id] = state;
        }
        return state;
    }

    public override IReadOnlyUnitState GetUnitState(int id)
    {
        return GetUnitState(App.game.scenario.GetUnitById(id, this));
    }

    public override IReadOnlyFactionState GetFactionState(Faction faction)
    {
        FactionState state;
        if (factionStates.TryGetValue(faction.id, out state))
        {
            return state;
        }
        return parent.GetFactionState(faction);
    }

    public override IWritableFactionState SetFactionState(Faction faction)
    {
        FactionState state;
        if (!factionStates.TryGetValue(faction.id, out state))
        {
            state = (FactionState)((FactionState)parent.GetFactionState(faction)).Clone();
            factionStates[faction.id] = state;
        }
        return state;
    }

    public override IReadOnlyFactionState GetFactionState(int id)
    {
        return GetFactionState(App.game.scenario.GetFactionById(id));
    }

    public override IReadOnlyCommanderState GetCommanderState(Commander commander)
    {
        CommanderState state;
        if (commanderStates.TryGetValue(commander.id, out state))
        {
            return state;
        }
        return parent.GetCommanderState(commander);
    }

    public override IWritableCommanderState SetCommanderState(Commander commander)
    {
        CommanderState state;
        if (!commanderStates.TryGetValue(commander.id, out state))
        {
            state = (CommanderState)((CommanderState)parent.GetCommanderState(commander)).Clone();
            commanderStates[commander.id] = state;
        }
        return state;
    }

    public override IReadOnlyCommanderState GetCommanderState(int id)
    {
        return GetCommanderState(App.game.scenario.GetCommanderById(id, this));
    }

    public override IReadOnlyConstructionState GetConstructionState(Construction construction)
    {
        ConstructionState state;
        if (constructionStates.TryGetValue(construction, out state))
        {
            return state;
        }
        return parent.GetConstructionState(construction);
    }

    public override IWritableConstructionState SetConstructionState(Construction construction)
    {
        ConstructionState state;
        if (!constructionStates.TryGetValue(construction, out state))
        {
            state = (ConstructionState)((ConstructionState)parent.GetConstructionState(construction)).Clone();
            constructionStates[construction] = state;
        }
        return state;
    }

    public override IReadOnlyConstructionState GetConstructionState(int id)
    {
        return GetConstructionState(App.game.scenario.GetConstructionById(id, this));
    }

    public override IReadOnlyAITeamState GetAITeamState(AITeam team)
    {
        AITeamState state;
        if (aiTeamStates.TryGetValue(team.id, out state))
        {
            return state;
        }
        return parent.GetAITeamState(team);
    }

    public override IWritableAITeamState SetAITeamState(AITeam team)
    {
        AITeamState state;
        if (!aiTeamStates.TryGetValue(team.id, out state))
        {
            state = (AITeamState)((AITeamState)parent.GetAITeamState(team)).Clone();
            aiTeamStates[team.id] = state;
        }
        return state;
    }

    public override IReadOnlyScenarioState GetScenarioState()
    {
        if (scenarioState != null)
        {
            return scenarioState;
        }
        return parent.GetScenarioState();
    }

    public override IWritableScenarioState SetScenarioState()
    {
        if (scenarioState == null)
        {
            scenarioState = (ScenarioState)((ScenarioState)parent.GetScenarioState()).Clone();
        }
        return scenarioState;
    }

    public override IReadOnlyGameGlobalsState GetGameGlobalsState()
    {
        if (gameGlobalsState != null)
        {
            return gameGlobalsState;
        }
        return parent.GetGameGlobalsState();
    }

    public override IWritableGameGlobalsState SetGameGlobalsState()
    {
        if (gameGlobalsState == null)
        {
            gameGlobalsState = (GameGlobalsState)((GameGlobalsState)parent.GetGameGlobalsState()).Clone();
        }
        return gameGlobalsState;
    }

    public override int GetNextRandomInteger(int minValue, int maxValue)
    {
        return SetGameGlobalsState().GetNextRandomInteger(minValue, maxValue);
    }

    public override double GetNextRandomDouble()
    {
        return SetGameGlobalsState().GetNextRandomDouble();
    }
}
