/*
 * Holds a faction's unit list, a list of command integers, resources and income as a cloneable
 * state; the read-only and writable views return the same backing lists.
 */
using System.Collections;
using System.Collections.Generic;

public class FactionState : ObjectState, IWritableFactionState, IReadOnlyFactionState
{
	private Faction faction;

	protected IList<Unit> _units;
	protected IList<int> _command;

	public FactionState(Faction faction) {
		this.faction = faction;
		units = new List<Unit>();
		// A fresh faction gets three zeroed command slots in an int array, which serves as an
		// IList but cannot grow or shrink.
		command = new int[3];
		resources = 0;
		income = 0;
	}

	public FactionState(FactionState state) {
		faction = state.GetFaction();
		units = new List<Unit>(state.units);
		// The copy's command list is a resizable List with the same values, unlike the fixed array
		// of a fresh state.
		command = new List<int>(state.command);
		resources = state.resources;
		income = state.income;
	}

	public IList<Unit> units {
		get {
			return _units;
		}
		set {
			_units = value;
		}
	}
	IList<Unit> IReadOnlyFactionState.units {
		get {
			return _units;
		}
	}

	public IList<int> command {
		get {
			return _command;
		}
		set {
			_command = value;
		}
	}
	IList<int> IReadOnlyFactionState.command {
		get {
			return _command;
		}
	}

	public int resources { get; set; }

	public int income { get; set; }

	public Faction GetFaction() {
		return faction;
	}

	public override object Clone() {
		return new FactionState(this);
	}
}
