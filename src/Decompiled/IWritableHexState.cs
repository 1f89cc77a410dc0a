/*
 * Write half of the hex state. Scalar members are set-only, so reading them needs
 * IReadOnlyHexState. The units, visibility, radar, ZoC and constructions lists are get-only, so
 * they are changed in place, while supplyPathUnits can also be replaced. ClearTurnData takes the
 * GameState.
 */
using System.Collections.Generic;

public interface IWritableHexState
{
	IList<Unit> units
	{
		get;
	}

	IList<int> visibility
	{
		get;
	}

	IList<int> radar
	{
		get;
	}

	Faction faction
	{
		set;
	}

	Faction previousFaction
	{
		set;
	}

	int strength
	{
		set;
	}

	int entrenchment
	{
		set;
	}

	SupplyRegion region
	{
		set;
	}

	IList<int> ZoC
	{
		get;
	}

	bool isOnSupplyPath
	{
		set;
	}

	int supplyPathCount
	{
		set;
	}

	IList<Unit> supplyPathUnits
	{
		get;
		set;
	}

	int captureTime
	{
		set;
	}

	IList<Construction> constructions
	{
		get;
	}

	bool wasAbandoned
	{
		set;
	}

	void ClearTurnData(GameState gameState);
}
