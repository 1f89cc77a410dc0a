/*
 * Write half of the scenario state. The unit list is only replaced wholesale through the units
 * setter, and single units go through AddUnit and RemoveUnit, which also take the GameState.
 * Unlike most members, date is both readable and writable. commanders is handed out as a concrete
 * List for in-place changes.
 */
using System.Collections.Generic;

public interface IWritableScenarioState
{
	Alliance currentAlliance
	{
		set;
	}

	int turn
	{
		set;
	}

	Date date
	{
		get;
		set;
	}

	Date prevDate
	{
		set;
	}

	int currentUnitId
	{
		set;
	}

	byte weather
	{
		set;
	}

	bool night
	{
		set;
	}

	bool deployPhase
	{
		set;
	}

	List<Unit> units
	{
		set;
	}

	void AddUnit(Unit unit, GameState gameState);

	void RemoveUnit(Unit unit, GameState gameState);

	List<Commander> commanders
	{
		get;
	}

	IList<SupplyRegion> airfieldSupplyRegion
	{
		get;
		set;
	}

	IList<SupplyRegion> carrierSupplyRegion
	{
		get;
		set;
	}

	IList<SupplyRegion> tenderSupplyRegion
	{
		get;
		set;
	}

	Reaction reaction
	{
		set;
	}

	IList<Hex> borderHexes
	{
		get;
		set;
	}

	Climate climate
	{
		set;
	}
}
