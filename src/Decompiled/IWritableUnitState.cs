/*
 * Write half of the unit state. Scalars are set-only, so their current values must be read through
 * IReadOnlyUnitState. The visible, detected, supplyPath and cargo lists have both getter and
 * setter, so they can be edited in place or replaced. lastSeenTurn is get-only, so only its
 * contents change. There is no prevHex setter: the previous hex is assigned through SetPrevHex,
 * which also takes the GameState, while prevHexMovePhase has its own setter.
 */
using System.Collections.Generic;

public interface IWritableUnitState
{
	UnitType unitType
	{
		set;
	}

	UnitType originalType
	{
		set;
	}

	Hex hex
	{
		set;
	}

	int prevHexMovePhase
	{
		set;
	}

	IList<bool> visible
	{
		get;
		set;
	}

	IList<bool> detected
	{
		get;
		set;
	}

	int mp
	{
		set;
	}

	int ap
	{
		set;
	}

	int strength
	{
		set;
	}

	int prevStrength
	{
		set;
	}

	int wounds
	{
		set;
	}

	int efficiency
	{
		set;
	}

	int experience
	{
		set;
	}

	int supply
	{
		set;
	}

	Commander commander
	{
		set;
	}

	bool transportMode
	{
		set;
	}

	UnitType transportOrganic
	{
		set;
	}

	UnitType transportNaval
	{
		set;
	}

	int status
	{
		set;
	}

	int turnDied
	{
		set;
	}

	int alliancePhaseKilledIn
	{
		set;
	}

	int lastAction
	{
		set;
	}

	AITeam team
	{
		set;
	}

	IList<Hex> supplyPath
	{
		get;
		set;
	}

	IList<Unit> cargo
	{
		get;
		set;
	}

	Unit carriedBy
	{
		set;
	}

	IList<int> lastSeenTurn
	{
		get;
	}

	int torpedos
	{
		set;
	}

	byte minesCooldown
	{
		set;
	}

	byte weaponCooldown
	{
		set;
	}

	Hex supplyDropoff
	{
		set;
	}

	int steps
	{
		set;
	}

	int fuel
	{
		set;
	}

	bool newPurchase
	{
		set;
	}

	void SetPrevHex(Hex hex, GameState gameState);
}
