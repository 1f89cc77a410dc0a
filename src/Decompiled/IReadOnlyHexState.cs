/*
 * Getter-only view of one hex: units, per-index visibility and radar lists, owning and previous
 * faction, strength, entrenchment, supply region, ZoC list, supply path data, capture time,
 * constructions and an abandoned flag. IsVisible answers the visibility question for a single
 * alliance.
 */
using System.Collections.Generic;

public interface IReadOnlyHexState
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
		get;
	}

    Faction previousFaction
	{
		get;
	}

	int strength
	{
		get;
	}

	int entrenchment
	{
		get;
	}

	SupplyRegion region
	{
		get;
	}

	IList<int> ZoC
	{
		get;
	}

	bool isOnSupplyPath
	{
		get;
	}

	int supplyPathCount
	{
		get;
	}

	IList<Unit> supplyPathUnits
	{
		get;
	}

	int captureTime
	{
		get;
	}

	IList<Construction> constructions
	{
		get;
	}

	bool wasAbandoned
	{
		get;
	}

	bool IsVisible(Alliance alliance);
}
