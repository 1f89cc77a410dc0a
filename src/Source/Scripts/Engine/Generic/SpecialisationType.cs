/*
 * Holds the data for one specialisation: the faction types it belongs to, its categories, level,
 * cost, date, the specialisations it requires and unlocks, and its effect.
 */
using System.Collections.Generic;

public class SpecialisationType
{
	public List<FactionType> factionTypes = new List<FactionType>();
	public int id;
	public bool[] categories;
	public string name;
	public int level;
	public int cost;
	public Date date;
	public List<SpecialisationType> requires;
	public List<SpecialisationType> unlocks;
	public GameSpecialisations.effects effect;

	/// <summary>
	/// Starts with a date of zero and three category flags, all false.
	/// </summary>
	public SpecialisationType()
	{
		this.date = new Date(0f, 0, 0);
		this.categories = new bool[3];
	}
}
