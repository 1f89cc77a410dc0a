/*
 * Grows one patch of hexes of a single terrain type from a starting hex, in the line, loop or blob
 * shape the generator asks for. The generator sets center and then calls Init, which reads the
 * shape, target size, terrain type and allowed hexes from it and fills hexes, terrain and borders.
 * The generator's CompletePatch then paints each hex from the terrain and variation maps. The
 * borders list has two meanings: CollectBorderHexes fills it with outside neighbours, while Init
 * uses it for patch hexes that still touch free ground.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomTerrainPatch
{
	public string id = string.Empty;
	public Hex center;
	public List<Hex> hexes = new List<Hex>();
	/// <summary>
	/// Every hex that Init adds to the patch gets an entry here, and CompletePatch looks up each
	/// hex in hexes by key.
	/// </summary>
	public Dictionary<Hex,TerrainType> terrain = new Dictionary<Hex,TerrainType>();
	/// <summary>
	/// CompletePatch uses a fixed variation from here when a hex has one, and otherwise picks a
	/// random variation.
	/// </summary>
	public Dictionary<Hex,int> variation = new Dictionary<Hex, int>();
	public List<Hex> borders = new List<Hex>();
	public Alliance alliance;
	public RandomTerrainZone zone;

	public RandomTerrainPatch()
	{
	}

	public bool IsHexInPatch(Hex hex) 
	{
		return hexes.Contains(hex);
	}

	/// <summary>
	/// Each neighbour of a patch hex that is not itself in the patch is listed once. The Contains
	/// checks are linear, so the cost grows with the square of the patch size.
	/// </summary>
	public void CollectBorderHexes()
	{
		borders.Clear();

		foreach(Hex h in hexes)
		{
			Hex[] neighbours = h.GetNeighboursArray();

			foreach(Hex n in neighbours)
			{
				if(!borders.Contains(n) && !hexes.Contains(n))
					borders.Add(n);
			}
		}
	}

	/// <summary>
	/// Returns true only when the patch ends with exactly numberOfHexes hexes, so a blob that runs
	/// out of allowed room reports failure.
	/// </summary>
	public bool Init(RandomTerrainPatchGenerator generator)
	{
		Hex center = this.center;
		bool[] hexesUsed = new bool[App.game.scenario.hexes.Length];
		bool[] borderUsed = new bool[App.game.scenario.hexes.Length];
		int n = 0;

		//create random sized patch
		if(generator.shape == RandomMap.shapes.line)
		{
			// The line grows from two ends, dir1 and the index three further on, taking turns.
			// Trace with 3 hexes: c+dir1, then c+dir2, then one more dir1 step beyond c+dir1. The
			// starting hex itself is never added.
			int dir1 = Random.Range(0, 3);
			int dir2 = 3 + dir1;
			int direction = dir1;

			Hex h1 = this.center;
			Hex h2 = this.center;
			bool flip = false;
			center = h1;



			while(n < generator.numberOfHexes)
			{
				Hex h = center.allNeighbours[direction];
				n++;
				
				hexesUsed[h.id] = true;
				hexes.Add(h);
				terrain.Add(h, generator.terrainType);
					
				flip = !flip;
				if(flip)
				{
					h1 = h;
					direction = dir2;
					center = h2;
				}
				else
				{
					h2 = h;
					direction = dir1;
					center = h1;
				}

			}
		}

		//create patch in a loop
		else if(generator.shape == RandomMap.shapes.loop)
		{
			// Each pass adds at most one hex to borders, so the loop stops with borders.Count
			// equal to numberOfHexes.
			while(borders.Count < generator.numberOfHexes)
			{
				n++;
				hexesUsed[center.id] = true;
				hexes.Add(center);

				bool hasBorder = false;
				foreach(Hex h in center.allNeighbours)
				{
					//remove borders that dont need to be borders anymore
					if(borders.Contains(h))
					{
						bool border = false;
						foreach(Hex h2 in h.allNeighbours)
						{
							if(!hexes.Contains(h2))
							{
								border = true;
								break;
							}
						}

						if(!border)
							borders.Remove(h);
					}

					//find border hexes
					else if(!hexes.Contains(h))
					{
						hasBorder = true;
					}
				}

				//add new border hexes
				if(hasBorder)
					borders.Add(center);
				

				// Picks the edge hex nearest the original this.center; the local center moves each
				// pass, but this.center does not. On a tie the earlier list entry wins, which
				// keeps growth roughly round.
				int bestDistance = 1000000;
				Hex bestHex = null;
				for(int i=0;i<borders.Count;i++)
				{
					int dist = Map.GetHexDistance(this.center, borders[i]);
					if(dist < bestDistance)
					{
						bestHex = borders[i];
						bestDistance = dist;
					}
				}

				//get random valid neightbour from the closest border hex
				List<Hex> ng = new List<Hex>();
				foreach(Hex h in bestHex.allNeighbours)
				{
					if(!hexes.Contains(h))
					{
						ng.Add(h);
					}
				}

				center = ng[Random.Range(0, ng.Count)];
			}

			// Only the outline is kept, so the patch becomes a ring. Its center is moved onto a
			// random ring hex, which is where the generator later places names, capture points and
			// supply.
			hexes = borders;
			this.center = hexes[Random.Range(0, hexes.Count)];
			foreach(Hex h in borders)
			{
				terrain.Add(h, generator.terrainType);
			}
		}

		//create patch in an irregular shape
		else if(generator.shape == RandomMap.shapes.blob)
		{
			// Same growth as the loop shape, except that only generator.validHexes count as free
			// ground, and every grown hex is kept with its terrain.
			while(hexes.Count < generator.numberOfHexes)
			{
				n++;
				hexesUsed[center.id] = true;
				hexes.Add(center);
				terrain.Add(center, generator.terrainType);

				bool hasBorder = false;
				foreach(Hex h in center.allNeighbours)
				{
					//remove borders that dont need to be borders anymore
					if(borders.Contains(h))
					{
						bool border = false;
						foreach(Hex h2 in h.allNeighbours)
						{
							if(generator.validHexes.Contains(h2) && !hexes.Contains(h2))
							{
								border = true;
								break;
							}
						}
						
						if(!border)
							borders.Remove(h);
					}
					
					//find border hexes
					else if(generator.validHexes.Contains(h) && !hexes.Contains(h))
					{
						hasBorder = true;
					}
				}
				
				//add new border hexes
				if(hasBorder)
					borders.Add(center);


				int bestDistance = 1000000;
				Hex bestHex = null;
				for(int i=0;i<borders.Count;i++)
				{
					int dist = Map.GetHexDistance(this.center, borders[i]);
					if(dist < bestDistance)
					{
						bestHex = borders[i];
						bestDistance = dist;
					}
				}

				// No edge hex touches free valid ground any more, so growth stops short and Init
				// returns false.
				if(bestHex != null)
				{
					//get random valid neightbour from the closest border hex
					List<Hex> ng = new List<Hex>();
					foreach(Hex h in bestHex.allNeighbours)
					{
						if(!hexes.Contains(h) && generator.validHexes.Contains(h))
						{
							ng.Add(h);
						}
					}
					
					center = ng[Random.Range(0, ng.Count)];
				}
				else
				{
					break;
				}
			}
		}

		if(hexes.Count == generator.numberOfHexes)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
