/*
 * Getter-only view of a faction: its units, its command list, its resources and its income.
 */
using System.Collections.Generic;

public interface IReadOnlyFactionState
{
	IList<Unit> units
	{
		get;
	}

	IList<int> command
	{
		get;
	}

	int resources
	{
		get;
	}

	int income
	{
		get;
	}
}
