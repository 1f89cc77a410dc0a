/*
 * Reads a saved scenario archive and copies its terrain layer onto the hexes of the map already
 * loaded in the running game. The header section is read first to get the file's version, and
 * every later version comparison uses it. The scenario section is then walked field by field, with
 * most values read and discarded. Each field must be read exactly as it was written, or every
 * later read is misaligned. Per hex it applies terrain type, variation, escarpments, decorations,
 * constructions and previous owner, and skips rivers, roads, rails and the other per-hex values.
 */
using System.IO;
using System.Windows.Forms;
using UnityEngine;
using LitJson;


public class CopyTerrain
{
	/// <summary>
	/// With decorOnly set, terrain types and escarpments stay as they are, but decorations and
	/// constructions are still replaced.
	/// </summary>
	public static void Copy(string scenarioName, string path, bool decorOnly)
	{
		Game game = new Game();
		game.fileName = scenarioName;
		game.filePath = path;
		
		// The archive entry path is rootPath, filePath, the scenario folder name, then "/scenario"
		// plus the scenario extension.
		Stream stream = DotNetZip.Load(game.rootPath+game.filePath+scenarioName+"/scenario"+App.extensionScenario);
		long[] lengths = Files.LoadSectionsData(stream);

		long position = Files.GetSectionPosition(lengths, Files.sections.header);
		FilesHeader.Read(game, stream, position);

		BinaryReader reader = new BinaryReader(stream);
		stream.Position = Files.GetSectionPosition(lengths, Files.sections.scenario);

		//Scenario
		if (Files.CompareVersions(game.version, "1.8.4")=="newer")
		{
			// Each conditional read exists only in files from the given version onward, so
			// skipping a check would shift all later offsets.
			reader.ReadString();
		}
		if (Files.CompareVersions(game.version, "2.1.0")=="newer")
		{
			reader.ReadString();//description
		}
		if (Files.CompareVersions(game.version, "3.0.5")=="newer")
		{
			reader.ReadInt32();//baseAttackTime
		}

		reader.ReadInt32();//day
		reader.ReadInt32();//month
		reader.ReadInt32();//year
		if (Files.CompareVersions(game.version, "1.8.5")=="newer")
		{
			reader.ReadInt32();//turn
		}
		reader.ReadBoolean();//done
		reader.ReadByte();//outcome
		reader.ReadInt32();//outcomeScore
		if (Files.CompareVersions(game.version, "1.3.7")=="older")
		{
			reader.ReadInt32();//activeAlliance
		}

		//Alliances
		foreach (Alliance alliance in game.scenario.alliances)
		{
			// How many alliance records are skipped comes from the new Game's scenario, not from a
			// count in the stream.
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();

			if (Files.CompareVersions(game.version, "0.5.5")=="newer"
			&& Files.CompareVersions(game.version, "2.7.9")=="older")
			{
				// Files between 0.5.5 and 2.7.9 hold a length-prefixed int list per alliance, so
				// n=3 skips three more ints.
				int n = reader.ReadInt32();
				for (int i=0; i<n; i++)
				{
					reader.ReadInt32();
				}
			}

			reader.ReadByte();
		}

		//Factions
		int numFactions = reader.ReadInt32();
		Debug.Log(numFactions);
		for (int i=0; i<numFactions; i++)
		{
			reader.ReadInt32();
			reader.ReadInt32();
			reader.ReadInt32();
			for (int j=0; j<App.game.scenario.factions[0].state.command.Count; j++)
			{
				reader.ReadInt32();
			}
			reader.ReadInt32();//state.supply

			if (Files.CompareVersions(game.version, "1.2.5")=="newer")
			{
				reader.ReadInt32();//state.score
			}
			if (Files.CompareVersions(game.version, "2.2.7")=="newer")
			{
				reader.ReadBoolean();//state.surrendering
			}
			if (Files.CompareVersions(game.version, "2.4.0")=="newer")
			{
				reader.ReadInt32();//state.prestige
			}
	
			if (Files.CompareVersions(game.version, "2.7.8")=="newer")
			{
				int n = reader.ReadInt32();
				for (int j=0; j<n; j++)
				{
					reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadInt32();
				}
			}

			// Stats load into a throwaway object only to move the reader past them.
			FactionStats stats = new FactionStats(null);
			if (Files.CompareVersions(game.version, "1.3.8")=="newer")
			{
				stats.Load(reader, game.version);
			}
		}

		//Events happened
		reader.ReadByte();
		reader.ReadBoolean();
		if (Files.CompareVersions(game.version, "1.4.2")=="newer")
		{
			reader.ReadBoolean();
		}
		if (Files.CompareVersions(game.version, "1.7.0")=="newer")
		{
			reader.ReadBoolean();//additionalObjectivesEvent
		}
	
		//Map
		int width = reader.ReadInt32();
		int height = reader.ReadInt32();
		reader.ReadInt32();//numHexes
		if (Files.CompareVersions(game.version, "1.9.7")=="newer")
		{
			reader.ReadInt32();//tilted
		}

		// The loops run x outer and y inner, so the file's hex order is column by column. Width
		// and height come from the file and address hexes of the current map.
		for (int x=0; x<width; x++)
		{
			for (int y=0; y<height; y++)
			{
				Hex h = Map.GetHex(x, y);
				TerrainType t = App.GetTerrainTypeById(reader.ReadInt32());
				int v = reader.ReadInt32();
				if (!decorOnly)
				{
					h.SetTerrainType(t);
				}
				// Variation is set only when the hex's base type equals the saved type. With
				// decorOnly and a different terrain, the saved variation is dropped.
				if (h.GetBaseTerrainType()==t)
				{
					h.variation = v;
				}
				reader.ReadInt32();

				for (int i=0; i<h.rivers.Length; i++)
				{
					reader.ReadBoolean();
				}
				reader.ReadInt32();

				for (int i=0; i<h.roads.Length; i++)
				{
					reader.ReadBoolean();
				}
				reader.ReadInt32();

				for (int i=0; i<h.rails.Length; i++)
				{
					reader.ReadBoolean();
				}
				if (Files.CompareVersions(game.version, "5.9.9")=="newer")
				{
					// A value of -1 means no escarpments. Otherwise six booleans follow, one per
					// side, and they are read even when decorOnly discards them.
					int p = reader.ReadInt32();//number of escarpments
					if (p!=-1)
					{
						Pathfinding.hasEscarpments = true;
						if (!decorOnly)
						{
							h.escarpments = new bool[6];
						}
						for (int i=0; i<6; i++)
						{
							bool esc = reader.ReadBoolean();
							if (!decorOnly)
							{
								h.escarpments[i] = esc;
							}
						}
					}	
				}

				reader.ReadInt32();//trees
				reader.ReadInt32();//propCept

				int numDecs = reader.ReadInt32();
				// Clearing first means a hex saved with zero decorations ends up with none.
				h.decorations.Clear();
				for (int i=0; i<numDecs; i++)
				{
					DecorationType decType = App.GetDecorationTypeById(reader.ReadInt32());
					// Unknown or editor-hidden decoration types still use up their variation int
					// in the else branch.
					if (decType!=null && decType.noEditor==false)
					{
						Decoration dec = new Decoration();
						dec.type = decType;
						dec.variation = reader.ReadInt32();
						h.decorations.Add(dec);
					}
					else
					{
						reader.ReadInt32();
					}
				}

				// Existing constructions are replaced. Each new one gets its strength in the live
				// game state.
				h.state.constructions.Clear();
				int numConstructions = reader.ReadInt32();
				for (int i=0; i<numConstructions; i++)
				{
					Construction construction = new Construction();
					construction.hex = h;
					construction.type = GameConstructions.GetConstructionTypeById(reader.ReadInt32());
					construction.variation = reader.ReadInt32();
					construction.position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
					construction.angle = reader.ReadSingle();
					construction.SetState(App.game.actualGameState).strength = reader.ReadInt32();
 					h.state.constructions.Add(construction);
				}

				reader.ReadInt32();//resources
				reader.ReadInt32();//modifiers
 				// Files newer than 5.0.8 store the previous owner's faction id. Older ones fall
 				// back to the hex's current faction.
 				if (Files.CompareVersions(game.version, "5.0.8")=="newer")
 				{
					h.SetState(App.game.actualGameState).previousFaction = App.game.scenario.GetFactionById(reader.ReadInt32());
				}
				else
				{
					h.SetState(App.game.actualGameState).previousFaction = h.state.faction;
				}
			
				reader.ReadByte();//elevation
				reader.ReadInt32();
				reader.ReadInt32();
			}
		}
		stream.Close();
		
		Debug.Log("Terrain copied from "+game.rootPath+game.filePath+game.fileName);
	}
}
