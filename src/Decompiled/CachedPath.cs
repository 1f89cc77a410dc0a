/*
 * Groups a hex path with the units blocking it and two integer values.
 */
using System.Collections.Generic;

public struct CachedPath
{
	public List<Hex> path;

	public int mpOut;

	public List<Unit> blockingUnits;

	public int efficiency;
}
