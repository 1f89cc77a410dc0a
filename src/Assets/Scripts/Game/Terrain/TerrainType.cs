/*
 * Describes a terrain kind; its stats, rendered height and frozen-water state are worked out on
 * each call from the scenario's current climate and the map mode.
 */
using System;
using UnityEngine;

public class TerrainType
{
	[NonSerialized]
	public int id;

	public string name;

	public bool water;

	public bool freezable;

	public TerrainStats[] stats;

	public float height;

	public int variations;

	public int tiles;

	public bool orientated;

	public bool waterEdge;

	public string objectName;

	public DecorationType defaultDecoration;

	public bool noEditor;

	public bool placeName;

	public TerrainStats GetCurrentStats(GameState gameState)
	{
		// The stats array is indexed by climate id, so it needs one entry for every climate id, or
		// this lookup throws.
		return stats[App.game.scenario.State(gameState).climate.id];
	}

	public float GetHeight()
	{
		// Any map mode other than 0 flattens the terrain to height 0.
		if (Settings.mapMode == 0)
		{
			return height;
		}
		return 0f;
	}

	public bool IsUnfrozenWater(GameState gameState)
	{
		if (!water)
		{
			return false;
		}
		if (IsIce(gameState))
		{
			return false;
		}
		return true;
	}

	public bool IsIce(GameState gameState)
	{
		if (water && freezable && App.game.scenario.State(gameState).climate.frozen)
		{
			return true;
		}
		return false;
	}
}
