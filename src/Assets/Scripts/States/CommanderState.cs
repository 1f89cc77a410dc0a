/*
 * Holds a commander's current unit, a time counter and a status byte as a cloneable state.
 */
using System;

public class CommanderState : ObjectState, IWritableCommanderState, IReadOnlyCommanderState
{
	private Commander commander;

	/// <summary>
	/// A fresh state starts with time and status at zero and no unit assigned.
	/// </summary>
	public CommanderState(Commander commander) {
		this.commander = commander;
		time = 0;
		status = 0;
	}

	public CommanderState(CommanderState state) {
		commander = state.GetCommander();
		unit = state.unit;
		time = state.time;
		status = state.status;
	}

	public Unit unit { get; set; }

	public int time { get; set; }

	public Byte status { get; set; }

	public Commander GetCommander() {
		return commander;
	}

	public override object Clone() {
		return new CommanderState(this);
	}
}
