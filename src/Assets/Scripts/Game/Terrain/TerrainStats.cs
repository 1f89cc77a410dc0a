/*
 * Holds one terrain kind's values for colour, concealment, combat bonuses, disruption,
 * disembarking, cover, line of sight and site flags such as port, airfield and rail station. Clone
 * returns an independent copy, so later edits to either object don't reach the other.
 */
using UnityEngine;

public class TerrainStats
{
	public Color color;

	public bool conceals;

	public float offensive_bonus = 1f;

	public float defensive_bonus = 1f;

	public int disruption;

	public int disembark = 50;

	public byte cover;

	public bool port;

	public bool airfield;

	public bool embarkable;

	public bool railStation;

	public bool deployPoint;

	public bool inhospitable;

	public bool noEntrench;

	public byte[] LOS = new byte[3] { 1, 1, 1 };

	public bool glow;

	public TerrainStats Clone()
	{
		TerrainStats terrainStats = new TerrainStats();
		terrainStats.color = color;
		terrainStats.conceals = conceals;
		terrainStats.offensive_bonus = offensive_bonus;
		terrainStats.defensive_bonus = defensive_bonus;
		terrainStats.disruption = disruption;
		terrainStats.disembark = disembark;
		terrainStats.cover = cover;
		terrainStats.port = port;
		terrainStats.airfield = airfield;
		terrainStats.embarkable = embarkable;
		terrainStats.railStation = railStation;
		terrainStats.deployPoint = deployPoint;
		terrainStats.inhospitable = inhospitable;
		terrainStats.noEntrench = noEntrench;
		// A new three-element array is built so the copy never shares its LOS array with the
		// source. Clone reads only indices 0 to 2, so a LOS array shorter than three entries
		// throws here.
		terrainStats.LOS = new byte[3] { LOS[0], LOS[1], LOS[2] };
		terrainStats.glow = glow;
		return terrainStats;
	}
}
