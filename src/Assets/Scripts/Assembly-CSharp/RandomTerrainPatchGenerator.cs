/*
 * Places one or more terrain patches on a skirmish random map and applies their effects. Generate
 * turns percentages into hex counts and margins, filters the map down to validHexes, and then
 * positions the patches by the chosen spreading rule. Each patch's Init reads numberOfHexes,
 * shape, terrainType and validHexes back from this object. CompletePatch then paints terrain and
 * decorations, attaches the patch to a zone, and adds capture points, supply, ownership and deploy
 * points. currentAlliance is shared state that PositionPatches sets before each CompletePatch.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomTerrainPatchGenerator
{
	const int maxLineHexCount = 3;
	
	public string name;
	public int numberOfPatches = 1;
	public int sizePercent;
	public TerrainType terrainType;
	public RandomMap.shapes shape = RandomMap.shapes.blob;
	public int capturePoint = -1;
	
	public float patchClumping = 0.2f;
	public float patchCentering = 0.2f;
	public int brushSize = 1;
	
	/// <summary>
	/// Percentages of map size. Index 0 and 1 scale by width and cut low and high x; index 2 and 3
	/// scale by height and cut low and high y.
	/// </summary>
	public int[] borderMargin = new int[4];
	public int[] centerMargin = new int[4];
	
	public string zoneId = string.Empty;
	public string parentZoneId = GeneralUI.emptyString;
	public int parentZoneMarginMin = -1;
	public int parentZoneMarginMax = -1;
	public List<RandomTerrainZone> avoidZones;
	public RandomTerrainZone parentZone;

	List<RandomTerrainPatch> patches = new List<RandomTerrainPatch>();
	SkirmishMap skirmishMap;
	RandomMap rm;
	Scenario scenario;
	int currentPatch;

	int[] hexBorderMargin = new int[4];
	int[] hexCenterMargin = new int[4];

	int currentDirection = -1;
	int prevActualDirection = -1;
	Alliance currentAlliance;
	int lineHexCount = 1;
	RandomTerrainZone zone;

	public bool scalePatchCount;
	public bool scaleHexCount;
	public int minimumRadius;

	public int numberOfHexes;
	public List<Hex> validHexes = new List<Hex>();

	public RandomMap.spreadTypes spreading;
	public bool playerOwned;
	public int playerOwnedWidth;

	public TerrainType edgeTerrainType;
	public int edgeTerrainCoverage;
	public int edgeTerrainClumping;
	public int edgeTerrainWidth;

	public DecorationType decorationType;

	public int[] deployment;
	public byte supply;
	public int spacing;
	public int padding;
	public int patchesPerPlayer;

	public int minZoneDistance;

	public bool spreadPerPlayer;

	public RandomTerrainPatchGenerator(SkirmishMap skirmishMap)
	{
		this.skirmishMap = skirmishMap;
	}

	public void Generate()
	{
		Debug.Log ("generate patches");

		rm = skirmishMap.randomMap;
		scenario = skirmishMap.game.scenario;

		// A generator without its own spread rule takes the random map's default.
		if(spreading == RandomMap.spreadTypes.notSet)
			spreading = rm.defeatSpreadType;

		// The patch count must be known first, because GetNumberOfHexes divides sizePercent among
		// the patches.
		numberOfPatches = GetNumberOfPatches ();
		numberOfHexes = GetNumberOfHexes();

		// Integer scaling: with a width of 40 and a margin of 10, hexes with x below 4 are
		// excluded.
		hexBorderMargin[0] = borderMargin[0] * scenario.mapHexWidth / 100;
		hexBorderMargin[1] = borderMargin[1] * scenario.mapHexWidth / 100;
		hexBorderMargin[2] = borderMargin[2] * scenario.mapHexHeight / 100;
		hexBorderMargin[3] = borderMargin[3] * scenario.mapHexHeight / 100;
		
		hexCenterMargin[0] = centerMargin[0] * scenario.mapHexWidth / 100;
		hexCenterMargin[1] = centerMargin[1] * scenario.mapHexWidth / 100;
		hexCenterMargin[2] = centerMargin[2] * scenario.mapHexHeight / 100;
		hexCenterMargin[3] = centerMargin[3] * scenario.mapHexHeight / 100;

		GetValidHexes ();
		
		// With fewer valid hexes than patches, nothing is placed at all.
		if(validHexes.Count < numberOfPatches)
		{
			return;
		}
		
		PositionPatches ();
	}

	RandomTerrainZone HandleZone(RandomTerrainPatch patch)
	{
		int dummy = 0;
		// An empty or numeric id means a fresh zone. zoneId is then overwritten with the assigned
		// id, so later patches from this generator find that zone in rm.zones and join it, unless
		// the assigned id itself parses as an integer.
		if(zoneId == string.Empty || int.TryParse(zoneId, out dummy))
		{
			zoneId = rm.AssignNextZoneId ();
			zone = new RandomTerrainZone(zoneId);
			rm.zones.Add(zoneId, zone);
			zone.parent = parentZone;
			parentZone.children.Add(zone);
		}
		else if(rm.zones.ContainsKey(zoneId))
		{
			zone = rm.zones[zoneId];
		}
		else
		{
			zone = new RandomTerrainZone(zoneId);
			rm.zones.Add(zoneId, zone);
			zone.parent = parentZone;
			parentZone.children.Add(zone);
		}

		patch.zone = zone;
		zone.patches.Add(patch);

		if(playerOwned)
			patch.alliance = currentAlliance;

		return zone;
	}

	int GetNumberOfPatches()
	{
		int n = numberOfPatches;
		// With 4 alliances and 2 patches per player, this gives (4 - 2) * 2 = 4 patches. The first
		// two alliances are left out, matching the index of 2 + i / patchesPerPlayer used in
		// PositionPatches.
		if(patchesPerPlayer > 0)
			n = (scenario.alliances.Count - 2) * patchesPerPlayer;

		return n;
	}

	int GetNumberOfHexes()
	{
		int n = numberOfHexes;

		if (numberOfHexes == 0) 
		{
			if(sizePercent != 0)
			{
				// Example: a 40x30 map has 1200 hexes, so the count is 1200 - 80 - 60 + 2 = 1062.
				// With sizePercent 30 and 3 patches, each patch gets 10%, which is 106 hexes.
				// Integer division means a sizePercent of 10 over 3 patches gives 3% each.
				int percent = sizePercent / numberOfPatches;
				int totalHexCount = scenario.hexes.Length - scenario.mapHexWidth * 2 - scenario.mapHexHeight * 2 + 2;
				n = totalHexCount * percent / 100;
			}
			else
			{
				n = 1;
			}
		}
		return n;
	}

	void AddCapturePoint(Hex hex)
	{
		if(capturePoint != -1)
		{
			GameCapturePoints.Add(hex,capturePoint);
		}
	}

	void SetSupply(Hex hex)
	{
		if(supply != 0)
		{
			hex.production = supply;
		}
	}

	void SetOwner(RandomTerrainPatch patch, Hex hex)
	{
		if(playerOwned)
		{
			// A width of 0 gives the whole patch to the alliance; otherwise only hexes within that
			// distance of the patch center are given.
			if(playerOwnedWidth == 0 || Map.GetHexDistance(patch.center, hex) <= playerOwnedWidth)
			{
				hex.state.faction = currentAlliance.factions[0];
			}
		}
	}

	void AddDeployPoint(Hex hex)
	{
		if(deployment != null)
		{
			// deployment holds one entry per unit category id 0 to 2, and -2 means that category
			// is left out. The default value ends as the last entry that is not -2.
			int defaultValue = -2;
			List<Alliance> available;
			available = new List<Alliance>(){ currentAlliance };

			List<UnitCategory> cats = new List<UnitCategory> ();
			for (int i = 0; i < 3; i++) 
			{
				if(deployment[i] != -2)
				{
					defaultValue = deployment[i];
					cats.Add(App.GetUnitCategoryById(i));
				}
			}

			GameDeployment.AddDeployPoint(hex, available, null, new List<int>(){ -1 }, cats, defaultValue, 0);

			// The first deploy hex given to an alliance becomes its base, unless a base is already
			// set.
			if(skirmishMap.bases[currentAlliance.id] == null) 
			{
				skirmishMap.bases[currentAlliance.id] = hex; 
			}
		}
	}

	public bool IsHexValidForPatch(Hex hex)
	{
		if(!validHexes.Contains(hex))
			return false;

		foreach(RandomTerrainPatch p in patches)
		{
			if(p.hexes.Contains(hex))
				return false;
		}
		return true;
	}

	void GetValidHexes()
	{
		// A missing or unknown parent id falls back to the "_root" zone, which skips every zone
		// check below.
		if(parentZoneId != GeneralUI.emptyString && rm.zones.ContainsKey(parentZoneId))
			parentZone = rm.zones[parentZoneId];
		else
			parentZone = rm.zones["_root"];

		// valid is indexed by hex.id, so each id must lie between 0 and hexes.Length - 1.
		bool[] valid = new bool[scenario.hexes.Length];
		for(int i=0;i<scenario.hexes.Length;i++)
		{
			Hex hex = scenario.hexes[i];
			bool failed = false;

			if(hex.x < hexBorderMargin[0])
				continue;

			if(hex.x > scenario.mapHexWidth - 1 - hexBorderMargin[1])
				continue;

			if(hex.y < hexBorderMargin[2])
				continue;

			if(hex.y > scenario.mapHexHeight - 1 - hexBorderMargin[3])
				continue;

			// This rejects a box around the map middle. With a width of 40 and hexCenterMargin[0]
			// and [1] at 2, x from 18 to 21 is inside the box. With all margins at 0, the box is
			// empty.
			if(hex.x < (scenario.mapHexWidth / 2) + hexCenterMargin[0] && hex.x > (scenario.mapHexWidth / 2) - 1 - hexCenterMargin[1] && hex.y < (scenario.mapHexHeight / 2) + hexCenterMargin[2] && hex.y > (scenario.mapHexHeight / 2) - 1 - hexCenterMargin[3])
				continue;

			if(parentZone.id != "_root")
			{
				if(!parentZone.IsHexInZone(hex))
					continue;

				// Rejects the hex if any hex within parentZoneMarginMin of it appears in the
				// borders list of a parent-zone patch.
				if(parentZoneMarginMin != -1)
				{
					//validate so that no hex within range of this hex is outside of the parent zone
					List<Hex> valid2 = Map.GetHexesInRange(hex, parentZoneMarginMin);
					foreach(Hex h in valid2)
					{
						foreach(RandomTerrainPatch p in parentZone.patches)
						{
							if(p.borders.Contains(h))
							{
								failed = true;
								break;
							}
						}

						if(failed)
							break;
					}

					if(failed)
						continue;
				}

				// Requires at least one hex within parentZoneMarginMax of it to appear in such a
				// borders list.
				if(parentZoneMarginMax != -1)
				{
					//validate so that at least one hex within range of this hex is outside of the parent zone
					List<Hex> valid2 = Map.GetHexesInRange(hex, parentZoneMarginMax);
					bool oneInParent = false;
					foreach(Hex h in valid2)
					{
						foreach(RandomTerrainPatch p in parentZone.patches)
						{
							if(p.borders.Contains(h))
							{
								oneInParent = true;
								break;
							}
						}

						if(oneInParent)
							break;
					}
					
					if(!oneInParent)
						continue;
				}
			}

			if(avoidZones != null)
			{
				foreach(RandomTerrainZone z in avoidZones)
				{
					if(z.IsHexInZone(hex))
					{
						failed = true;
						break;
					}
				}
			}

			if(failed)
				continue;

			valid[hex.id] = true;
		}

		// Hexes already used by sibling zones under the same parent, plus padding hexes around
		// them, are removed, even if they passed the filters above.
		foreach(RandomTerrainZone z in parentZone.children)
		{
			foreach(RandomTerrainPatch p in z.patches)
			{
				foreach(Hex hex in p.hexes)
				{
					valid[hex.id] = false;

					if(padding > 0)
					{
						List<Hex> invalid = Map.GetHexesInRange(hex, padding);
						foreach(Hex h in invalid)
						{
							valid[h.id] = false;
						}
					}
				}
			}
		}

		// Rebuilt in scenario.hexes order, so the random picks below depend only on the map order
		// and the random seed.
		for(int i=0;i<scenario.hexes.Length;i++)
		{
			Hex hex = scenario.hexes[i];
			if(valid[hex.id])
			{
				validHexes.Add(hex);
			}
		}
	}
	
	void PositionPatches()
	{
		if(spreading == RandomMap.spreadTypes.random)
		{
			// Each patch gets one try at a random valid center, and failed patches are dropped, so
			// there may be fewer patches than numberOfPatches.
			for(int i=0;i<numberOfPatches;i++)
			{
				RandomTerrainPatch patch = new RandomTerrainPatch();
				patch.center = validHexes[UnityEngine.Random.Range(0, validHexes.Count)];
				if(patch.Init(this))
				{
					patches.Add(patch);
				}
			}
		}
		else if(spreading == RandomMap.spreadTypes.circular)
		{
			// Places patches evenly around one ring of hexes centred on the map middle. The ring
			// radius is drawn from the range of distances that the valid hexes cover.
			Hex middle = Map.GetHex(scenario.mapHexWidth/2, scenario.mapHexHeight/2);
			int minRange = 100000;
			int maxRange = 0;

			foreach(Hex h in validHexes)
			{
				int range = Map.GetHexDistance(middle, h);
				if(range > maxRange)
					maxRange = range;

				if(range < minRange)
					minRange = range;
			}

			List<int> rings = new List<int>(maxRange-minRange);
			for(int r=0;r<=maxRange-minRange;r++)
			{
				rings.Add(minRange + r);
			}

			int ring = rings[Random.Range(0, rings.Count)];
			rings.Remove(ring);

			bool success = false;
			while(!success)
			{
				int k1 = middle.x;
				int k2 = middle.y + ring;
				int count = ring * 6;
				int n = 0;


				// A radius of 0 gives a one-entry array holding the middle hex itself, since none
				// of the side branches run.
				Hex[] ringHexes = new Hex[Mathf.Max(1, ring * 6)];

				// Walks the six sides of the ring, ring hexes per side, starting straight out from
				// the middle. The checks on odd and even k1 follow the column offset of the hex
				// grid.
				do
				{
					ringHexes[n] = Map.GetHex(k1, k2);

					if(n < count / 6)
					{
						k1++;

						if(k1 % 2 != 0) 
						{ 
							k2 = k2 + 0; 
						} 
						else 
						{
							k2 = k2 - 1;
						}
					}
					else if(n < count / 6 * 2)
					{
						k2--;
					}
					else if(n < count / 6 * 3)
					{
						k1--;

						if(k1 % 2 != 0) 
						{ 
							k2 = k2 + 0; 
						} 
						else 
						{
							k2 = k2 - 1;
						}
					}
					else if(n < count / 6 * 4)
					{
						k1--;

						if(k1 % 2 == 0) 
						{ 
							k2 = k2 + 0; 
						} 
						else 
						{
							k2 = k2 + 1;
						}
					}
					else if(n < count / 6 * 5)
					{
						k2++;
					}
					else if(n < count / 6 * 6)
					{
						k1++;

						if(k1 % 2 == 0) 
						{ 
							k2 = k2 - 0; 
						} 
						else 
						{
							k2 = k2 + 1;
						}
					}

					n++;
				}
				while(n < ringHexes.Length);

				// Patches are spaced length / count apart from a random start. For example, a ring
				// of radius 4 has 24 hexes; with 3 patches and a start of 5, the centers are at
				// indices 5, 13 and 21.
				n = UnityEngine.Random.Range(0, ringHexes.Length);
				int tries = 0;
				int space = ringHexes.Length / numberOfPatches;
				do
				{
					currentAlliance = null;
					success = true;
					for(int i=0;i<numberOfPatches;i++)
					{
						Hex h = ringHexes[(n + space * i) % ringHexes.Length];
						bool patchSet = false;
						if(h != null && validHexes.Contains(h))
						{
							RandomTerrainPatch patch = new RandomTerrainPatch();
							patch.center = h;
							if(patch.Init(this))
							{
								patches.Add(patch);
								patchSet = true;
							}
						}

						// Any failed placement throws away the whole set and shifts the start by
						// one hex before the next try.
						if(!patchSet)
						{
							success = false;
							tries++;
							n++;
							patches.Clear();
							break;
						}
					}

					// After space tries, every start offset between spaced slots has been tried,
					// so this ring is given up.
					if(tries >= space)
					{
						break;
					}
				}
				while(!success);

				if(success)
				{
					continue;
				}
				else 
				{
					if(rings.Count > 0)
					{
						ring = rings[Random.Range(0, rings.Count)];
						rings.Remove(ring);
					}
					else
					{
						// The patches are cleared on every failure, so this path completes no
						// patches.
						Debug.Log("RM Script Warning: Failed to generate all patches");
						break;
					}
				}

			}
		}
		else if(spreading == RandomMap.spreadTypes.evenly)
		{
			// This branch places a single patch at a random valid hex, whatever numberOfPatches
			// says.
			RandomTerrainPatch patch = new RandomTerrainPatch();
			patch.center = validHexes[UnityEngine.Random.Range(0, validHexes.Count)];
			if(patch.Init(this))
			{
				patches.Add(patch);
			}
		}

		// playerOwned needs patchesPerPlayer above zero here. Patches 0 and 1 go to alliance 2,
		// and patches 2 and 3 go to alliance 3, when there are two per player.
		for(int i=0;i<patches.Count;i++)
		{
			if(playerOwned)
				currentAlliance = scenario.alliances[2 + (i / patchesPerPlayer)];
			
			CompletePatch(patches[i]);
		}
	}

	void CompletePatch(RandomTerrainPatch patch)
	{
		if(name != null)
			patch.center.customName = name;

		// Every patch hex has an entry in patch.terrain from Init, so the lookup by hex finds it.
		foreach(Hex hex in patch.hexes) 
		{
			if(terrainType != null)
			{
				int terrainVariation = 0;
				if(patch.variation.ContainsKey(hex))
				{
					terrainVariation = patch.variation[hex];
				}
				else
				{
					terrainVariation = UnityEngine.Random.Range(0, patch.terrain[hex].variations);
				}

				hex.SetTerrainType(patch.terrain[hex], terrainVariation);
			}

			// An explicit decoration replaces the hex's decorations; otherwise the terrain's
			// default decoration is used; with neither, existing decorations stay.
			if(decorationType != null)
			{
				Decoration decoration = new Decoration();
				decoration.type = decorationType;
				decoration.variation = UnityEngine.Random.Range(0, decorationType.variations);
				hex.decorations = new List<Decoration>(){ decoration } ;
			}
			else if(terrainType != null && terrainType.defaultDecoration != null)
			{
				Decoration decoration = new Decoration();
				decoration.type = terrainType.defaultDecoration;
				decoration.variation = UnityEngine.Random.Range(0, terrainType.defaultDecoration.variations);
				hex.decorations = new List<Decoration>(){ decoration };
			}
		}

		// HandleZone must run before ownership and deploy points only so that the zone and
		// alliance are recorded; all of these steps read currentAlliance, which PositionPatches
		// set for this patch.
		HandleZone(patch);
		AddCapturePoint(patch.center);
		SetSupply(patch.center);

		foreach(Hex hex in patch.hexes) 
		{
			SetOwner(patch, hex);
			AddDeployPoint(hex);
		}
	}

}
