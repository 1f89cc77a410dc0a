using System;
using System.Collections.Generic;

public class UnitStats
{
	public int mp;
	public int ap;
	public int steps;
	public int fuel;
	public int strength;
	public int range;
	public int LOS;
	public int radar;
	public int shock;
	public int assault;
	public int bombardment;
	public int blast;
	public int[] costs = new int[Enum.GetValues(typeof(ResourceType)).Length];
	public int[] supply = new int[Enum.GetValues(typeof(App.categories)).Length];
	public int productionValue;
	public UnitCategory productionCategory;
	public CombatType attackType;
	public CombatType defenseType;
	public Date date;
	public Date expire;
	public List<Weapon> weapons = new List<Weapon>();
	public List<Defense> defenses = new List<Defense>();

	public int GetSteps(Unit unit, GameState gameState)
	{
		int result = steps;
		if (unit.State(gameState).commander != null)
		{
			result += unit.State(gameState).commander.type.stats.steps;
		}
		return result;
	}
}
