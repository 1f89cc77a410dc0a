/*
 * A commander keeps its type, faction and a state object built in the constructor; per-game state
 * is read, written or cast to CommanderState through the given GameState.
 */
using UnityEngine;

public class Commander {
    public int id;
    public CommanderType type;
    public CommanderState state;
    public Faction faction;

    public Commander (CommanderType type, Faction faction) {
        this.type = type;
        this.faction = faction;
        this.state = new CommanderState(this);
    }

    public IReadOnlyCommanderState State(GameState gameState) {
        return gameState.GetCommanderState(this);
    }

    public IWritableCommanderState SetState(GameState gameState) {
        return gameState.SetCommanderState(this);
    }

    /// <summary>
    /// Same lookup as State, but cast to the concrete CommanderState so callers can reach members
    /// outside the read-only interface.
    /// </summary>
    public CommanderState AccessState(GameState gameState) {
        return (CommanderState)gameState.GetCommanderState(this);
    }
}
