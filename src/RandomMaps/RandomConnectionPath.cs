using System;
using System.Collections.Generic;
using UnityEngine;

	public class RandomConnectionPath
	{
		public int roadType = -1;
		public int railType = -1;
		public int riverType = -1;
		public bool connectPlayerPatches;
		public bool connectTeamPatches;
		public string[] connectZonePatches;
		public TerrainType terrainType = null;
		
		public Dictionary<TerrainType, TerrainType> replaceTerrainType = null;

		public Dictionary<TerrainType, int> terrainPathCost = null;
		
		public int[] defaultConnectionWidth;

		public Dictionary<TerrainType, int[]> terrainConnectionWidth = null;

		/// <summary>
		/// A value representing how efficient the path should be. The taffy pulling algorithm this uses 
		/// can produce sub-optimal paths and this allows you to specify to not allow paths which have 
		/// excessive looping. A path is only kept when no existing route joins its end points, or when its 
		/// length is no more than that route's length scaled by 100 / (100 + this value).
		/// </summary>
		public int minimumRouteEfficiency;
		
		List<List<Hex>> paths = new List<List<Hex>>();
		SkirmishMap skirmishMap;
		RandomMap rm;
		Scenario scenario;
		
		public RandomConnectionPath(SkirmishMap skirmishMap)
		{
			this.skirmishMap = skirmishMap;
		}
		
		public void Generate()
		{
			rm = skirmishMap.randomMap;
			scenario = skirmishMap.game.scenario;
			
			List<RandomTerrainPatch[]> patchPairs = new List<RandomTerrainPatch[]>();

			if (connectPlayerPatches)
			{
				List<RandomTerrainZone> playerZones = new List<RandomTerrainZone>();
				foreach (KeyValuePair<string,RandomTerrainZone> kvp in rm.zones)
				{
					if (kvp.Value.patches[0].alliance != null)
					{
						playerZones.Add(kvp.Value);
					}
				}
				connectZonePatches = new string[playerZones.Count];
				for (int i= 0; i < playerZones.Count; i++)
				{
					connectZonePatches[i] = playerZones[i].id;
				}
			}
			

			if (connectZonePatches != null)
			{
				List<RandomTerrainPatch> patches = new List<RandomTerrainPatch>();
				foreach (string zoneId in connectZonePatches)
				{
					if (rm.zones.ContainsKey(zoneId))
					{
						RandomTerrainZone zone = rm.zones[zoneId];
						foreach (RandomTerrainPatch patch in zone.patches)
						{
							patches.Add(patch);
						}
					}
				}

				foreach (RandomTerrainPatch patch1 in patches)
				{
					foreach (RandomTerrainPatch patch2 in patches)
					{
						if (patch1 != patch2)
						{
							//check if patchPair already included
							bool include = false;
							foreach (RandomTerrainPatch[] patchPair in patchPairs)
							{
								if (patchPair[0] == patch2 && patchPair[1] == patch1)
								{
									include = true;
									break;
								}
							}
							
							if (include)
							{
								continue;
							}
							
							RandomTerrainPatch[] pp = new RandomTerrainPatch[2] { patch1, patch2 };
							patchPairs.Add(pp);
						}
					}
				}
			}
			
			List<List<Hex>> connections = new List<List<Hex>>();

			foreach (RandomTerrainPatch[] patchPair in patchPairs)
			{
                List<Hex> path = FindConnectionPath(patchPair[0].center, patchPair[1].center);
				
				connections.Add(path);
			}
			
			while (connections.Count > 0)
			{
				List<Hex> shortestPath = null;
                int shortestPathLength = scenario.hexes.Length;
				foreach (List<Hex> path in connections)
				{
					if (path.Count < shortestPathLength)
					{
						shortestPath = path;
						shortestPathLength = path.Count;
					}
				}
				connections.Remove(shortestPath);
				
				
				int existingConnectionLength = CheckExistingPathLength(shortestPath[0], shortestPath[shortestPath.Count-1]);
				
				if (existingConnectionLength == -1 || shortestPath.Count <= existingConnectionLength*100/(100+minimumRouteEfficiency))
				{
					paths.Add(shortestPath);
					ApplyConnection(shortestPath);
				}
				//else skip this path
			}
			
            
            Optimise();
		}
		
		void Optimise()
		{
		}

        /// <summary>
        /// Applies the generated paths to the map definition.
        /// </summary>
        private void ApplyAll()
        {
	        foreach (List<Hex> path in paths)
	        {
		        ApplyConnection(path);
	        }
        }

        /// <summary>
        /// Given the needed calculations for how connections should be between terrain features, this 
        /// method produces the final outcome in positions on the map of a path that should connect 
        /// together the terrain features.
        /// </summary>
        /// <param name="path">Path.</param>
        private void ApplyConnection(List<Hex> path)
        {
            for (int i = 0; i < path.Count; i++)
            {
                Hex hex = path[i];
                TerrainType tt = hex.GetTerrainType();
				if (replaceTerrainType != null && replaceTerrainType.ContainsKey(tt))
				{
					hex.SetTerrainType(replaceTerrainType[tt]);
				}
				else if (terrainType != null)
				{
					hex.SetTerrainType(terrainType);
				}
				
                if (roadType != -1)
                {
                    if (hex.roadType < roadType)
                    {
                        hex.roadType = roadType;
                    }
                    if (i < path.Count-1)
                    {
                        hex.roads [hex.GetHexDirection (path [i + 1])] = true;
                        path [i+1].roads [path [i+1].GetHexDirection (hex)] = true;
                    }
                }
            }
        }
		
		public List<Hex> FindConnectionPath(Hex startHex, Hex destHex)
		{
			int hexCount = App.map.mapHexWidth * App.map.mapHexHeight;
			
			FragmentedArray<double> g_score = new FragmentedArray<double>(hexCount);// Distance from start along optimal path.
			FragmentedArray<double> h_score = new FragmentedArray<double>(hexCount);
			FragmentedArray<double> f_score = new FragmentedArray<double>(hexCount);// Estimated total distance from start to goal through y.
			FragmentedArray<double> greedy  = new FragmentedArray<double>(hexCount);
            FragmentedArray<Hex> came_from = new FragmentedArray<Hex>(hexCount);// here are the best paths to reach a node
            FragmentedArray<Hex>openset    = new FragmentedArray<Hex>(hexCount);// here are the hexes which cost for the path are evaluated
			FragmentedArray<bool> closedset = new FragmentedArray<bool>(hexCount); // here are not needed to be evaluated
			
			openset[startHex.id] = startHex;
			int opensetCount = 1;
			
			g_score[startHex.id] = 0; // Cost from start along best known path.
			// Estimated total cost from start to goal through y.
			h_score[startHex.id] = 0;
			f_score[startHex.id] = HeuristicCostEstimate(startHex,destHex);
			greedy[startHex.id] = f_score[startHex.id];
			
			
			while (opensetCount != 0)
			{
                Hex current = FindSmallest(openset, greedy); // the node in openset having the lowest f_score[] value
				if(current == destHex)
				{
					return ReconstructPath(came_from,destHex);
				}
				
                openset[current.id] = null; //openset contains only nodes, so it should be run throught FindSmallest function ONLY if opensetcount > 0
				opensetCount--;
				closedset[current.id] = true;
				
				double tentative_g_score = g_score[current.id];
				
                Hex[] n_array = current.GetNeighboursArray();
                for (int i = 0; i < n_array.Length; i++) {
                    if (n_array [i] != null) {
                        if (closedset[n_array [i].id])
                        {
                            continue; //CAUTIOUS!!! no need to run if node is already in closedset
                        }
						
                        double tentative_g_score2 = tentative_g_score;
                        double tentative_h_score2;
                        bool tentative_is_better2 = false;
                        
						double mc = 1;
						if (terrainPathCost != null && terrainPathCost.ContainsKey(n_array[i].GetTerrainType()))
						{
							mc = terrainPathCost[n_array[i].GetTerrainType()];
						}
						tentative_g_score2 += mc;
                        
                        if (openset[n_array [i].id] == null) // not openset, so new node need to be added to the openset
                        {
                            openset[n_array [i].id] = n_array [i];
                            opensetCount++;
                            h_score[n_array [i].id] = HeuristicCostEstimate(n_array[i],destHex);
                            tentative_is_better2 = true;
                        } else {
                            double g_score2 = g_score[n_array [i].id];
                            if (tentative_g_score2 < g_score2)
                            {
                                tentative_is_better2 = true;
                            }
                        }
                        if (tentative_is_better2)
                        {
                            came_from[n_array [i].id] = current; //path improvement
                            g_score[n_array [i].id] = tentative_g_score2;
                            tentative_h_score2 = h_score[n_array [i].id];
                            
                            greedy[n_array [i].id] = tentative_g_score2 + tentative_h_score2; //here is the GREEDY strategy!!!
                        }
                    }
                }
			}
			return new List<Hex>();
			
		}
		
		public int CheckExistingPathLength(Hex startHex, Hex destHex)
		{
			int hexCount = App.map.mapHexWidth * App.map.mapHexHeight;
			
			FragmentedArray<double> g_score = new FragmentedArray<double>(hexCount);// Distance from start along optimal path.
			FragmentedArray<double> h_score = new FragmentedArray<double>(hexCount);
			FragmentedArray<double> f_score = new FragmentedArray<double>(hexCount);// Estimated total distance from start to goal through y.
			FragmentedArray<double> greedy  = new FragmentedArray<double>(hexCount);
            FragmentedArray<Hex> came_from = new FragmentedArray<Hex>(hexCount);// here are the best paths to reach a node
            FragmentedArray<Hex>openset    = new FragmentedArray<Hex>(hexCount);// here are the hexes which cost for the path are evaluated
			FragmentedArray<bool> closedset = new FragmentedArray<bool>(hexCount); // here are not needed to be evaluated
			
			openset[startHex.id] = startHex;
			int opensetCount = 1;
			
			g_score[startHex.id] = 0; // Cost from start along best known path.
			// Estimated total cost from start to goal through y.
			h_score[startHex.id] = 0;
			f_score[startHex.id] = HeuristicCostEstimate(startHex,destHex);
			greedy[startHex.id] = f_score[startHex.id];
			
			
			while (opensetCount != 0)
			{
                Hex current = FindSmallest(openset, greedy); // the node in openset having the lowest f_score[] value
				if(current == destHex)
				{
					return ReconstructPath(came_from,destHex).Count;
				}
				
                openset[current.id] = null; //openset contains only nodes, so it should be run throught FindSmallest function ONLY if opensetcount > 0
				opensetCount--;
				closedset[current.id] = true;
				
				double tentative_g_score = g_score[current.id];
				
                Hex[] n_array = current.GetNeighboursArray();
                for (int i = 0; i < n_array.Length; i++) {
                    if (n_array [i] != null) {
                        if (closedset[n_array [i].id])
                        {
                            continue; //CAUTIOUS!!! no need to run if node is already in closedset
                        }

						if (terrainType != null && n_array[i].GetTerrainType().id != terrainType.id)
						{
							continue;
						}
						if (n_array[i].roadType < roadType)
						{
							continue;
						}
						if (n_array[i].riverType < riverType)
						{
							continue;
						}
						if (n_array[i].railType < railType)
						{
							continue;
						}

						
                        double tentative_g_score2 = tentative_g_score;
                        double tentative_h_score2;
                        bool tentative_is_better2 = false;

						double mc = 1;
						if (terrainPathCost != null && terrainPathCost.ContainsKey(n_array[i].GetTerrainType()))
						{
							mc = terrainPathCost[n_array[i].GetTerrainType()];
						}
						tentative_g_score2 += mc;
                        
                        if (openset[n_array [i].id] == null) // not openset, so new node need to be added to the openset
                        {
                            openset[n_array [i].id] = n_array [i];
                            opensetCount++;
                            h_score[n_array [i].id] = HeuristicCostEstimate(n_array[i],destHex);
                            tentative_is_better2 = true;
                        } else {
                            double g_score2 = g_score[n_array [i].id];
                            if (tentative_g_score2 < g_score2)
                            {
                                tentative_is_better2 = true;
                            }
                        }
                        if (tentative_is_better2)
                        {
                            came_from[n_array [i].id] = current; //path improvement
                            g_score[n_array [i].id] = tentative_g_score2;
                            tentative_h_score2 = h_score[n_array [i].id];
                            
                            greedy[n_array [i].id] = tentative_g_score2 + tentative_h_score2; //here is the GREEDY strategy!!!
                        }
                    }
                }
			}
			return -1;
		}
		
        private List<Hex> ReconstructPath(FragmentedArray<Hex> came_from, Hex current_node)
        {
            return ReconstructPath(came_from, current_node, 1);
        }
		
        private List<Hex> ReconstructPath(FragmentedArray<Hex> came_from, Hex current_node, int pathLength)
        {
            if ((current_node.id < came_from.Length) && (came_from[current_node.id] != null))
            {
                List<Hex> result = ReconstructPath(came_from, came_from[current_node.id], pathLength + 1);
                result.Add(current_node);
                return result;
            }
            else
            {
                List<Hex> result1 = new List<Hex>(pathLength);
                result1.Add(current_node);
                return result1;
            }
        }

		private Hex FindSmallest(FragmentedArray<Hex> openset, FragmentedArray<double> f_score)
		{
			Hex lowest = null;
            double smallest_value = double.PositiveInfinity;
			
			for (int i = 0; i < openset.Length; i++)
			{
				if (openset [i] != null)
				{
					double compare_val = f_score [openset [i].id];
					if (compare_val < smallest_value)
					{
						lowest = openset [i];
						smallest_value = f_score [openset [i].id];
					}
				}
			}
			return lowest;
		}
		
		private double HeuristicCostEstimate(Hex startHex, Hex destHex)
		{
			return Map.GetDistance(startHex,destHex)*minMoveCost;
		}
		
		
		const double minMoveCost = 1;
		
	}
	
	public class RandomDecoration
	{
		public DecorationType decoration = null;
		public int variation;
		//when none are set can be on any terrain
		public List<TerrainType> requirement = null;
		public List<TerrainType> terrainTypes = null; //if one of these the decoration can appear
		public List<TerrainType>[] adjacent = null; //if adjacent contains any of the nominated terrain types

		public bool noRiver = false; //not allowed if hex has a river on it already
		
		public RandomDecoration()
		{
		}
		
		public bool IsValidForHex (Hex hex)
		{
			if (decoration == null)
			{
				return false;
			}
			
			if (noRiver && hex.riverType != -1)
			{
				return false;
			}

			if (terrainTypes != null)
			{
				bool isValid = false;
				foreach (TerrainType tt in terrainTypes)
				{
					if (hex.GetTerrainType().id == tt.id)
					{
						isValid = true;
						break;
					}
				}
				if (!isValid)
				{
					return false;
				}
			}
			
			if (adjacent != null)
			{
				bool adjacentValid = false;
				for (int i = 0; i < 6; i++)
				{
					if (adjacent[i] != null)
					{
						foreach (TerrainType tt in adjacent[i])
						{
							if ((hex.links[i] != null && hex.links[i].GetTerrainType().id == tt.id))
							{
								adjacentValid = true;
								break;
							}
						}
						if (adjacentValid)
						{
							break;
						}
					}
				}
				
				if (!adjacentValid)
				{
					return false;
				}
			}
			
			return true;
		}
	}
