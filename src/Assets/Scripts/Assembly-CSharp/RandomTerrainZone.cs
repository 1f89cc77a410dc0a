/*
 * A named region made of terrain patches and linked into a parent chain; membership checks test
 * the zone's own patches and can widen to every ancestor.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomTerrainZone
{
	public string id = string.Empty;
	public RandomTerrainZone parent;
	public List<RandomTerrainZone> children = new List<RandomTerrainZone>();
	public List<RandomTerrainPatch> patches = new List<RandomTerrainPatch>();
	public Hex center;
	public bool overwritable;

	public RandomTerrainZone(string id)
	{
		this.id = id;
	}
	
	public bool IsHexInZone(Hex hex) 
	{
		foreach(RandomTerrainPatch p in patches)
		{
			if(p.IsHexInPatch(hex))
				return true;
		}

		return false;
	}

	public bool IsHexInZoneHierarchy(Hex hex) 
	{
		if(IsHexInZone(hex))
			return true;

		if(parent != null)
			return parent.IsHexInZoneHierarchy(hex);

		return false;
	}

	public bool IsChildOf(RandomTerrainZone zone)
	{
		// Walks up the whole parent chain, so any ancestor counts, not only the direct parent.
		if(zone == parent)
			return true;
		
		if(parent != null)
			return parent.IsChildOf(zone);
		
		return false;
	}
}
