/*
 * Describes a defense type, with the categories and combat types it counters, and pairs a defense
 * type with a signed value.
 */
using System.Collections.Generic;

public class DefenseType {
	public int id;
	public string name;

	public int ui = -1;

	public List<UnitCategory> categories = new List<UnitCategory>();
	public List<CombatType> counters = new List<CombatType>();
}

public class Defense {
	public DefenseType defenseType;
	public sbyte val;
}
