/*
 * Getter-only view of an AI team: its task and its list of units.
 */
using System.Collections.Generic;

public interface IReadOnlyAITeamState
{
	AITask task
	{
		get;
	}

	IList<Unit> units
	{
		get;
	}
}
