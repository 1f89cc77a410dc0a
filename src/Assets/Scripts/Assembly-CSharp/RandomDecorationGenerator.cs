/*
 * Places at most one random decoration on each hex of a scenario. ReadDecorations parses entries
 * from a text file, FilterDecorations drops entries whose required terrain appears nowhere on the
 * map, and Generate picks uniformly among the remaining entries that each hex accepts. The
 * constructor runs the whole pass at once, so the scenario's hexes must already have their
 * terrain.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RandomDecorationGenerator
{
	List<RandomDecoration> decorations;
	Scenario scenario;

	public RandomDecorationGenerator(Scenario scenario)
	{
		this.scenario = scenario;
		Generate();
	}

	public void Generate()
	{
		ReadDecorations();
		FilterDecorations();

		for(int i=0;i<scenario.hexes.Length;i++)
		{
			Hex hex = scenario.hexes[i];
			List<RandomDecoration> valid = new List<RandomDecoration>();
			foreach(RandomDecoration d in decorations)
			{
				if(d.IsValidForHex(hex))
					valid.Add(d);
			}

			// Hexes that no entry accepts stay undecorated; with int bounds Random.Range excludes
			// the upper bound, so the index runs from 0 to valid.Count - 1.
			if(valid.Count > 0)
			{
				RandomDecoration decoration = valid[UnityEngine.Random.Range(0, valid.Count)];
				Decoration d = new Decoration();
				d.type = decoration.decoration;
				d.variation = decoration.variation;
				hex.decorations.Add(d);
			}
		}
	}

	public void ReadDecorations()
	{
		decorations = new List<RandomDecoration> ();
		StreamReader reader = new StreamReader (App.TryModPath ("RandomMaps/decorations.txt"));
		// Counts every line, skipped ones too, so logged line numbers match the file.
		int lineCount = 0;
		string line;
		RandomDecoration decoration = null;

		while (!reader.EndOfStream) 
		{
			line = reader.ReadLine ();
			lineCount++;

			if (line != string.Empty && !line.StartsWith (App.comment)) 
			{
				// A line starting with "[" opens a new entry, and every key line after it fills
				// that most recent entry.
				if (line [0].ToString () == "[")
				{
					decoration = new RandomDecoration ();
					decorations.Add (decoration);
				}
				else
				{
					string[] tokens = line.Split ("=" [0]);
					if (tokens [0].Trim () == "type") 
					{
						decoration.decoration = App.GetDecorationTypeByName (tokens [1].Trim ());
					} 
					else if (tokens [0].Trim () == "variation") 
					{
						decoration.variation = int.Parse (tokens [1]);
					}
					else if (tokens [0].Trim () == "requirement") 
					{
						string[] types = tokens [1].Trim ().Split ("," [0]);
						foreach (string type in types) 
						{
							TerrainType t = App.GetTerrainTypeByName (type.Trim ());
							if (t != null) 
							{
								// Lists are created only when a name resolves, so null means no
								// known terrain was given; unknown names are logged and skipped.
								if (decoration.requirement == null)
									decoration.requirement = new List<TerrainType> ();

								decoration.requirement.Add (t);
							} 
							else 
							{
								Debug.Log ("Decorations: Unknown terrain type at line " + lineCount + " (" + type.Trim () + ")");
							}
						}
					}
					else if (tokens [0].Trim () == "terrain")
					{
						string[] types = tokens [1].Trim ().Split ("," [0]);
						foreach (string type in types) 
						{
							TerrainType t = App.GetTerrainTypeByName (type.Trim ());
							if (t != null) 
							{
								if (decoration.terrainTypes == null)
									decoration.terrainTypes = new List<TerrainType> ();

								decoration.terrainTypes.Add (t);
							} 
							else 
							{
								Debug.Log ("Decorations: Unknown terrain type at line " + lineCount);
							}
						}
					}
					else if (tokens [0].Trim () == "adjacent") 
					{
						// A numeric token selects one of six directions, and the names after it go
						// into that direction's list: "2,X,Y,5,Z" puts X and Y in direction 2 and
						// Z in direction 5, and names before any number go to direction 0.
						string[] types = tokens [1].Split ("," [0]);
						if (decoration.adjacent == null)
							decoration.adjacent = new List<TerrainType>[6];

						int direction = 0;
						foreach (string type in types) 
						{
							int i = 0;
							if (int.TryParse (type, out i)) 
							{
								direction = i;
							} 
							else 
							{
								TerrainType t = App.GetTerrainTypeByName (type.Trim ());
								if (t != null) 
								{
									if (decoration.adjacent [direction] == null)
										decoration.adjacent [direction] = new List<TerrainType> ();

									decoration.adjacent [direction].Add (t);
								} 
								else 
								{
									Debug.Log ("Decorations: Unknown terrain type at line " + lineCount);
								}
							}
						}
					} 
					else if (tokens [0].Trim () == "noRiver")
					{
						// Only the key matters; any value is ignored.
						decoration.noRiver = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps an entry only if some hex on the map has one of its required terrain types; entries
	/// with no requirement are kept.
	/// </summary>
	void FilterDecorations()
	{
		//remove decorations with unavailable requiremets
		for(int i=0;i<decorations.Count;i++)
		{
			RandomDecoration d = decorations[i];
			if(d.requirement != null)
			{
				bool hasRequirement = false;
				for(int j=0;j<scenario.hexes.Length;j++)
				{
					if(d.requirement.Contains(scenario.hexes[j].GetTerrainType()))
					{
						hasRequirement = true;
						break;
					}
				}

				if(!hasRequirement)
				{
					decorations.RemoveAt(i);
					// Step back so the element that shifted into slot i is still checked.
					i--;
				}
			}
		}
	}
}
