/*
 * Bundles the working buffers of a move search: a double and a bool FragmentedArray, a hex list
 * and a size bound.
 */
using System.Collections.Generic;

using C5;

public struct MovesArrays
{
	public FragmentedArray<double> closed_cost;

	public FragmentedArray<bool> closed_added;

    public List<Hex> hexesToCheck;

    public int maxSize;
}
