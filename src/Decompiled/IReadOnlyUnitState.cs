/*
 * Getter-only view of one unit's state. It covers current and original type, current and previous
 * hex, movement, action, strength and wound values, supply, its commander and AI team, transport
 * mode and transport types, cargo and carrier, naval weapon counters, and fuel. It is the read
 * half of a pair with IWritableUnitState. Callers holding only this interface get the list-valued
 * members (visible, detected, supplyPath, cargo, lastSeenTurn) as IList references.
 */
using System.Collections.Generic;

public interface IReadOnlyUnitState
{
	UnitType unitType
	{
		get;
	}

	UnitType originalType
	{
		get;
	}

	Hex hex
	{
		get;
	}

	Hex prevHex
	{
		get;
	}

	int prevHexMovePhase
	{
		get;
	}

	IList<bool> visible
	{
		get;
	}

	IList<bool> detected
	{
		get;
	}

	int mp
	{
		get;
	}

	int ap
	{
		get;
	}

	int strength
	{
		get;
	}

	int prevStrength
	{
		get;
	}

	int wounds
	{
		get;
	}

	int efficiency
	{
		get;
	}

	int experience
	{
		get;
	}

	int supply
	{
		get;
	}

	Commander commander
	{
		get;
	}

	bool transportMode
	{
		get;
	}

	UnitType transportOrganic
	{
		get;
	}

	UnitType transportNaval
	{
		get;
	}

	int status
	{
		get;
	}

	int turnDied
	{
		get;
	}

	int alliancePhaseKilledIn
	{
		get;
	}

	int lastAction
	{
		get;
	}

	AITeam team
	{
		get;
	}

	IList<Hex> supplyPath
	{
		get;
	}

	IList<Unit> cargo
	{
		get;
	}

	Unit carriedBy
	{
		get;
	}

	IList<int> lastSeenTurn
	{
		get;
	}

	int torpedos
	{
		get;
	}

	byte minesCooldown
	{
		get;
	}

	byte weaponCooldown
	{
		get;
	}

	Hex supplyDropoff
	{
		get;
	}

	int steps
	{
		get;
	}

	int fuel
	{
		get;
	}

	bool newPurchase
	{
		get;
	}
}
