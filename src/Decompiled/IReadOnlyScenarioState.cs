/*
 * Getter-only view of scenario-wide state: current alliance, turn, current and previous date,
 * weather, night, deploy phase, the unit and commander lists, airfield, carrier and tender supply
 * regions, border hexes and climate.
 */
using System.Collections.Generic;
using System.Threading;

public interface IReadOnlyScenarioState
{
	Alliance currentAlliance
	{
		get;
	}

	int turn
	{
		get;
	}

	Date date
	{
		get;
	}

	Date prevDate
	{
		get;
	}

	int currentUnitId
	{
		get;
	}

	byte weather
	{
		get;
	}

	bool night
	{
		get;
	}

	bool deployPhase
	{
		get;
	}

	/// <summary>
	/// Exposes a System.Threading ReaderWriterLock that callers can take around reads and writes of
	/// this state.
	/// </summary>
	ReaderWriterLock rwl
	{
		get;
	}

	IList<Unit> units
	{
		get;
	}

	IList<Commander> commanders
	{
		get;
	}

	IList<SupplyRegion> airfieldSupplyRegion
	{
		get;
	}

	IList<SupplyRegion> carrierSupplyRegion
	{
		get;
	}

	IList<SupplyRegion> tenderSupplyRegion
	{
		get;
	}

	Reaction reaction
	{
		get;
	}

	IList<Hex> borderHexes
	{
		get;
	}

	Climate climate
	{
		get;
	}
}
