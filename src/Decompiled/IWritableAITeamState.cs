/*
 * Settable view of an AI team: its task and its unit list can both be read and replaced.
 */
using System.Collections.Generic;

public interface IWritableAITeamState
{
	AITask task
	{
		get;
		set;
	}

	IList<Unit> units
	{
		get;
		set;
	}
}
