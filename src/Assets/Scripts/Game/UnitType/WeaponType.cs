/*
 * Describes a weapon type: the categories and combat types it can hit, plus a two-value range.
 */
using System.Collections.Generic;

public class WeaponType {
	public int id;
	public string name;

	public List<UnitCategory> categories = new List<UnitCategory>();
	public List<CombatType> targets = new List<CombatType>();

	public int ui = -1;

	public int[] range = new int[2];

}
