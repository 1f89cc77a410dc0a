/*
 * Gathers unit states by integer id from change sets, keeping the first state seen for each id.
 */
using System.Collections.Generic;

public class GameStateUnitDifference
{
	public Dictionary<int, UnitState> SimUnitStates = new Dictionary<int, UnitState>();

	public GameStateUnitDifference()
	{
	}

	public void AddChanges(Dictionary<int, UnitState> changedUnitStates)
	{
		if (changedUnitStates != null)
		{
			foreach (KeyValuePair<int, UnitState> pair in changedUnitStates)
			{
				// A later change set never replaces an id already recorded, and null input adds
				// nothing.
				if (!SimUnitStates.ContainsKey(pair.Key))
				{
					SimUnitStates [pair.Key] = pair.Value;
				}
			}
		}
	}
}
