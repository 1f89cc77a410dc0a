/*
 * Handles rail transport for land units: listing the hexes reachable by rail, and deciding whether
 * a unit on the default rail type may switch back to its original type.
 */
using System.Collections.Generic;

public class GameRailMovement
{
	public GameRailMovement()
	{
	}
		
	public static List<Hex> GetUnitRailMoves(Unit unit, bool FoW, GameState gameState)
	{
		List<Hex> moves = new List<Hex>();

		if(!unit.State(gameState).unitType.category.IsCategory(App.categories.land))
			return moves;


		// Rail movement needs remaining steps and a start on a rail station hex that has a rail
		// type; it is priced with the default rail transport's movement points.
		if(unit.State(gameState).steps == 0 || !unit.State(gameState).hex.GetTerrainTypeStats(gameState).railStation || unit.State(gameState).hex.railType == -1)
			return moves;

		return GameMovement.GetUnitMoves(unit, App.defaultTransportRail, FoW, App.defaultTransportRail.stats.mp, true, gameState);
	}
	
	public static bool CanDerail(Unit unit, GameState gameState)
	{
		if(unit.State(gameState).unitType.id != App.defaultTransportRail.id)
			return false;

		if(unit.State(gameState).steps == 0)
			return false;
		
		// Light freight can leave the rail anywhere; other units need a station.
		if(unit.State(gameState).originalType.lightFreight)
			return true;

		if(unit.State(gameState).hex.GetTerrainTypeStats(gameState).railStation)
			return true;

		return false;
	}

	/// <summary>
	/// Same checks as CanDerail, returning 0 when allowed, -1 when the unit is not on rail, 1 with
	/// no steps and 2 away from a station.
	/// </summary>
	public static sbyte CanDerailPotential(Unit unit, GameState gameState)
	{
		if(unit.State(gameState).unitType.id != App.defaultTransportRail.id)
			return -1;

		if(unit.State(gameState).steps == 0)
			return 1;

		if(!unit.State(gameState).originalType.lightFreight && !unit.State(gameState).hex.GetTerrainTypeStats(gameState).railStation)
			return 2;

		return 0;
	}
	
	public static void Derail(Unit unit, GameState gameState)
	{
		// Does not check CanDerail itself, so callers must do so first.
		Actions.SwitchUnitType(unit, unit.State(gameState).originalType, AbilitySwitch.types.revert);
	}
}
