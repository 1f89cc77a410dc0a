/*
 * Keeps one pending reaction on the scenario state for a given GameState, made of a type, an
 * acting unit, an anchor hex and a list of hexes. Reads go through scenario.State, while replacing
 * or clearing the reaction goes through scenario.SetState. List edits change the existing reaction
 * in place. GetReactionHexes, RemoveReactionHex and the two-argument AddReactionHex read the
 * reaction without a null check, so a reaction must be set before they are called.
 */
using System.Collections.Generic;

public static class GameReactions
{
	public static List<Hex> GetReactionHexes(GameState gameState)
	{
		return App.game.scenario.State(gameState).reaction.hexes;
	}
	
	public static Hex GetReactionHex(GameState gameState)
	{
		if(App.game.scenario.State(gameState).reaction != null)
			return App.game.scenario.State(gameState).reaction.hex;

		return null;
	}
	
	public static void SetReaction(ReactionNamespace.type type, Unit unit, Hex hex, GameState gameState)
	{
		// Wraps the single hex in a new list so both overloads build the reaction the same way.
		SetReaction(type, unit, new List<Hex>(){hex}, gameState);
	}
	
	public static void SetReaction(ReactionNamespace.type type, Unit unit, List<Hex> hexes, GameState gameState)
	{
		App.game.scenario.SetState(gameState).reaction = new Reaction(type, unit, hexes);
	}

    public static void AddReactionHex(Hex hex, GameState gameState)
    {
        // Passing type current appends to the existing reaction and reuses its unit.
        AddReactionHex(ReactionNamespace.type.current, App.game.scenario.State(gameState).reaction.unit, hex, gameState);
    }
	public static void AddReactionHex(ReactionNamespace.type type, Unit unit, Hex hex, GameState gameState)
	{
		if(type != ReactionNamespace.type.current)	// unspecified type indicates should add to current reaction, if valid instead of creating a new one
			if(App.game.scenario.State(gameState).reaction == null || type != App.game.scenario.State(gameState).reaction.type)	// if no type specified or type doesnt match current reaction, create new reaction
			{
				// Example: with an advance reaction set, adding asw hex A replaces it, giving
				// hexes [A] and hex A. Adding asw hex B next gives [A, B] and leaves hex at A.
				App.game.scenario.SetState(gameState).reaction = new Reaction(type, unit, new List<Hex>());
				App.game.scenario.State(gameState).reaction.hex = hex;
			}
		App.game.scenario.State(gameState).reaction.hexes.Add(hex);
	}
	
	public static void RemoveReactionHex(Hex hex, GameState gameState)
	{
		// Removes only the first equal entry and leaves the anchor hex as it is.
		App.game.scenario.State(gameState).reaction.hexes.Remove(hex);
	}
	
	public static bool IsReactionUnit(Unit unit, GameState gameState)
	{
		// Matches by id, so a different Unit object with the same id counts as the reaction unit.
		if(App.game.scenario.State(gameState).reaction != null && App.game.scenario.State(gameState).reaction.unit != null && App.game.scenario.State(gameState).reaction.unit.id == unit.id)
			return true;
		return false;
	}
	
	public static void ClearReaction(GameState gameState)
	{
		// Afterwards GetReactionHex returns null and every IsType check returns false.
		App.game.scenario.SetState(gameState).reaction = null;
	}
	
	public static bool IsTypeAdvance(GameState gameState)
	{
		if(App.game.scenario.State(gameState).reaction != null && App.game.scenario.State(gameState).reaction.type == ReactionNamespace.type.advance)
			return true;
		return false;
	}
	
	public static bool IsTypeASW(GameState gameState)
	{
		if(App.game.scenario.State(gameState).reaction != null && App.game.scenario.State(gameState).reaction.type == ReactionNamespace.type.asw)
			return true;
		return false;
	}

	public static bool IsTypeFlyBy(GameState gameState)
	{
		if(App.game.scenario.State(gameState).reaction != null && App.game.scenario.State(gameState).reaction.type == ReactionNamespace.type.flyBy)
			return true;
		return false;
	}
}
