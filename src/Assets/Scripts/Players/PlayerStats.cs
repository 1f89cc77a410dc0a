/*
 * Holds a player's game counts, ranking and medal ids, and derives experience stars from the
 * ranking.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerStats
{
	public int games;

	public int victories;

	public int defeats;

	public int ranking;

	public List<int> medals = new List<int>();

	/// <summary>
	/// Uses integer division, so a ranking of 250 gives 2 stars.
	/// </summary>
	public int GetXPStars()
	{
		return ranking / 100;
	}
}
