/// <summary>
/// Decides when a unit may take its organic transport form and turns deployed units back into their
/// original type. CanUseTransport and IsValidTransportMove test a possible switch; the second asks
/// GameMovement for the moves the transport type could make with its full mp. RevertAllTransports
/// undoes the switch for one alliance, then recomputes movement points, action points and both
/// kinds of visibility, and tells the UI when the state is live.
/// </summary>
public class GameTransports
{
	public static bool CanUseTransport(Unit unit, GameState gameState)
	{
		IReadOnlyUnitState unitState = unit.State(gameState);
		// All four must hold: at least one step, some supply, an organic transport assigned, and a
		// unit class that is not itself a transport.
		if (unitState.steps > 0 && unitState.supply > 0 && unitState.transportOrganic != null && !unitState.unitType.uClass.transport)
		{
			return true;
		}
		return false;
	}

	public static bool IsValidTransportMove(Unit unit, Hex hex, bool FoW, GameState gameState)
	{
		if (!unit.IsDeployed())
		{
			return false;
		}
		// Moves are computed for the transport type at its full stats.mp, not at the unit's
		// remaining mp.
		System.Collections.Generic.List<Hex> unitMoves = GameMovement.GetUnitMoves(unit, unit.State(gameState).transportOrganic, FoW, unit.State(gameState).transportOrganic.stats.mp, false, gameState);
		for (int index = 0; index < unitMoves.Count; index++)
		{
			if (unitMoves[index].id == hex.id)
			{
				return true;
			}
		}
		return false;
	}

	public static void RevertAllTransports(Alliance alliance, GameState gameState)
	{
		for (int index1 = 0; index1 < alliance.factions.Count; index1++)
		{
			System.Collections.Generic.IList<Unit> units = alliance.factions[index1].State(gameState).units;
			for (int index2 = 0; index2 < units.Count; index2++)
			{
				Unit unit = units[index2];
				// A unit is skipped when it is not deployed, has no transport, is not currently in
				// transport form, or has an original type that cannot enter its current hex; in
				// that last case it stays transported.
				if (!unit.IsDeployed(gameState) || unit.State(gameState).transportOrganic == null || !(unit.State(gameState).transportOrganic == unit.State(gameState).unitType) || !unit.State(gameState).originalType.CanEnterHex(unit.State(gameState).hex, gameState))
				{
					continue;
				}
				if (App.scenarioController.ready)
				{
					// Fog of war is moved from the transport type to the original type before
					// SwitchTo, while unitType still holds the transport.
					GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).hex, unit, unit.State(gameState).originalType, unit.State(gameState).unitType, unit.alliance, gameState);
				}
				unit.SwitchTo(unit.State(gameState).originalType, gameState);
				// mp and ap are reset after the switch, so GetUnitMaxMP and the action points
				// reflect the original type.
				unit.SetState(gameState).mp = GameMovement.GetUnitMaxMP(unit, gameState);
				unit.SetState(gameState).ap = unit.State(gameState).originalType.stats.ap;
				GameLOS.UpdateUnitVisibility(unit, gameState);
				GameRadarLOS.UpdateUnitVisibility(unit, gameState);
				if (!gameState.IsSimulated() && App.scenarioController.ready)
				{
					GeneralUI.gameUI.OnUnitSwitchType(unit, unit.State(gameState).originalType);
				}
			}
		}
	}
}
