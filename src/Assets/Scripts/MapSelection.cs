/*
 * Describes a selectable map; GetPath returns the random map's path when one is set, otherwise the
 * game's.
 */
using UnityEngine;

public class MapSelection
{
	public string name;
	public string descr;
	public string fileName;
	public bool official;
	public Texture2D preview;

	public Game game = null;
	public RandomMap randomMap = null;

	public string GetPath()
	{
		if (randomMap != null)
			return randomMap.GetPath();
		else
			return game.GetPath();
	}
}
