/*
 * Writable faction view: units and command lists can be read or replaced, while resources and
 * income are set-only.
 */
using System.Collections.Generic;

public interface IWritableFactionState
{
	IList<Unit> units
	{
		get;
		set;
	}

	IList<int> command
	{
		get;
		set;
	}

	int resources
	{
		set;
	}

	int income
	{
		set;
	}
}
