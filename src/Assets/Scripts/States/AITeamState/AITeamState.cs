/*
 * Holds an AI team's unit list and current task as a cloneable state, readable through a read-only
 * interface and changeable through a writable one.
 */
using System.Collections;
using System.Collections.Generic;

public class AITeamState : ObjectState, IWritableAITeamState, IReadOnlyAITeamState
{
	private AITeam team;

	protected IList<Unit> _units;

	protected AITask _task;

	public AITeamState(AITeam team) {
		this.team = team;
		units = new List<Unit>();
	}

	public AITeamState(AITeamState state) {
		team = state.GetAITeam();
		// The copy gets a new list, so adding or removing units in it leaves the source state's
		// list unchanged.
		units = new List<Unit>(state.units);
		task = state.task;
	}

	public IList<Unit> units {
		get {
			return _units;
		}
		set {
			_units = value;
		}
	}
	IList<Unit> IReadOnlyAITeamState.units {
		get {
			return _units;
		}
	}

	public AITask task {
		get {
			return _task;
		}
		set {
			_task = value;
		}
	}

	public AITeam GetAITeam() {
		return team;
	}

	public override object Clone() {
		return new AITeamState(this);
	}
}
