using System.Collections.Generic;
using System.Linq;

public class ForceManager
{
	public List<Unit> list = new List<Unit>();
	
	public void RemoveUnit(Unit unit)
	{
		list.Remove(unit);
	}

	public void AddUnit(Unit unit)
	{
		// Grow the list by one slot first; the search loop stops before this empty last slot, so
		// it is never read.
		list.Add(null);
		int insert = list.Count - 1;
		// Keeps the list ordered by faction id, then class id, then sortingIndex; a unit equal on
		// all three goes after the existing ones.
		for (int x = 0; x < list.Count - 1; x++)
		{
			if (list[x].faction.id > unit.faction.id)
			{
				insert = x;
				break;
			}
			else if (list[x].faction.id == unit.faction.id)
			{
				if (list[x].state.originalType.uClass.id > unit.state.originalType.uClass.id)
				{
					insert = x;
					break;
				}
				else if (list[x].state.originalType.uClass.id == unit.state.originalType.uClass.id)
				{
					if (list[x].state.originalType.sortingIndex > unit.state.originalType.sortingIndex)
					{
						insert = x;
						break;
					}
				}
			}
		}

		// Move all following items down to make room.		
		for (int x = list.Count - 1; x > insert; x--)
		{
			list[x] = list[x - 1];
		}

		// Put the new unit in the place we found.
		list[insert] = unit;
	}

	public void SortUnitsList(ref List<Unit> units)
	{
        // Sorts a list of units by unit sort order.
        List<Unit> sortedUnits = new List<Unit>(units.Count);

        int order = 0;
        int unitsLeftToSort = units.Count;
        while (unitsLeftToSort > 0)
        {
            for (int x = 0; x < units.Count; ++x)
            {
                var unit = units[x];
                if (unit.state.originalType.uClass.id == App.unitClasses[order].id)
                {
                    // Found a unit with our sorting order, pop it from the units list, and put it in the sorted list
                    sortedUnits.Add(unit);
                    units.RemoveAt(x);
                    // Step back so the item RemoveAt shifted into slot x is checked too.
                    --x;
                    --unitsLeftToSort;
                }
            }
            ++order;
        }

        // The caller's list is now empty; ref hands back the units grouped in App.unitClasses
        // order.
        units = sortedUnits;
	}
}
