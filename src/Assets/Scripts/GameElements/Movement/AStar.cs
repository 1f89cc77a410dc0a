/*
 * Holds the per-search state for an A* pathfinding pass: score arrays, zone values, parent links,
 * open and closed sets, a size limit and the range of open-set indices in use.
 */
using UnityEngine;

public struct AStarArrays
{
	public FragmentedArray<double> g_score;

	public FragmentedArray<double> g_score_mp_only;

	public FragmentedArray<double> h_score;

	public FragmentedArray<double> f_score;

	public FragmentedArray<int> zoc;

	public FragmentedArray<Hex> came_from;

	public FragmentedArray<Hex> openset;

	public FragmentedArray<bool> closedset;

	public int maxSize;

	public int minOpenSetIndex;

	public int maxOpenSetIndex;

	/// <summary>
	/// Widens the tracked open-set range so it includes index; for example, with min 5 and max 9,
	/// index 3 gives min 3 and max stays 9.
	/// </summary>
	internal void SetMaxMinOpenSetIndex(int index)
	{
		if (minOpenSetIndex > index)
		{
			minOpenSetIndex = index;
		}
		if (maxOpenSetIndex < index)
		{
			maxOpenSetIndex = index;
		}
	}
}
