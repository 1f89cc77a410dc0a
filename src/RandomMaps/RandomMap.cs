/*
 * Builds a random skirmish map by running a text script of semicolon-terminated commands against
 * the skirmish map's scenario. Generate seeds Unity's random generator from the map seed and
 * builds a root zone that holds every hex. It then runs the script and finally copies the scripted
 * resources, income and command points to every faction. RunScript strips comments, cuts the text
 * at semicolons and passes each command to ExecuteCommand, which dispatches on three syntaxes:
 * brace blocks, parenthesised calls and name=value assignments. A presets mode runs the same
 * parser but only reads the Presets block, so skirmishMap must be assigned before a full run.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RandomMap {
	/// <summary>
	/// Assigned by Generate and read by almost every command, so full script runs need it set
	/// first.
	/// </summary>
	public SkirmishMap skirmishMap;

	/// <summary>
	/// official takes precedence over mod when GetPath picks the folder the map lives in.
	/// </summary>
	public bool official;
	public bool mod;
	public string fileName;
	/// <summary>
	/// When set, RunScript reads the script from this stream instead of from disk, then closes it
	/// and sets it to null, so a later run falls back to the file.
	/// </summary>
	public MemoryStream stream;
	
	/// <summary>
	/// Only a Presets aspectRatio entry changes this, and a parsed value of zero is ignored.
	/// </summary>
	public float aspectRatio = 1;

	/// <summary>
	/// Indexed by UnitCategory id, so it holds three categories; filled by SetCommandPoints and
	/// scaled into each faction by GeneralInit.
	/// </summary>
	public int[] commandPoints = new int[3];
	public int resourcePoints;
	public int income;

	public bool positionPlayersByTeam = true;
	public bool MPOnly;
	public bool navalMap;
	/// <summary>
	/// Set by the SetDefaultSpreading command; the unset default is evenly.
	/// </summary>
	public spreadTypes defeatSpreadType = spreadTypes.evenly;


	protected RandomTerrainPatch terrainPatch;
	protected RandomConnectionPath connection;
	
	
	/// <summary>
	/// Keyed by zone id and rebuilt by InitZones on each Generate; the "_root" entry covers the
	/// whole map.
	/// </summary>
	public Dictionary<string, RandomTerrainZone> zones;


	public RandomMap() { }
	public RandomMap(MemoryStream stream) { this.stream = stream; }


	/// <summary>
	/// Each map is a folder named fileName under the base path; the trailing slash lets file names
	/// such as the script be appended directly.
	/// </summary>
	public string GetFullPath() { return GetPath() + fileName + "/"; }
	/// <summary>
	/// Checks official before mod, so a map flagged as both resolves to the content folder.
	/// </summary>
	public string GetPath() {
		if(official) { return App.contentFolder + "RandomMaps/"; }
		if(mod) { return App.mod.folder + "RandomMaps/"; }
		return App.docsFolder + "RandomMaps/";
	}
	/// <summary>
	/// Unlike GetPath, this chooses the mod folder whenever a mod is loaded, not by a per-map flag.
	/// </summary>
	public static string GetDefaultRoot(bool official) {
		if(official) { return App.contentFolder; }
		else if(App.mod != null) { return App.mod.folder; }
		return App.docsFolder;
	}

	public enum shapes {
		line,
		loop,
		blob,
		leaf,
	}
	public enum spreadTypes {
		notSet,
		random,
		evenly,
		circular,
	}

	/// <summary>
	/// Counts downward from -1, so AssignNextZoneId returns "-1", then "-2", and so on.
	/// </summary>
	int lastAutoZoneId = -1;





	/// <summary>
	/// Order matters: the seed is set first, skirmishMap is assigned before InitZones reads its
	/// hexes, and GeneralInit runs last because it copies values that script commands have just
	/// set.
	/// </summary>
	public void Generate(SkirmishMap skirmishMap) {

		float startTime = Time.realtimeSinceStartup;
		UnityEngine.Debug.Log("Start RM Generating (Seed = " + skirmishMap.seed + ")");
		// Seeding before any command runs means the same seed replays the same random draws
		// through the script.
		UnityEngine.Random.seed = skirmishMap.seed;

		this.skirmishMap = skirmishMap;


		InitZones();
		RunScript(false);
		

		GeneralInit();


		UnityEngine.Debug.Log("RM Generating Completed (" + (Time.realtimeSinceStartup - startTime) + "s)");
	}






	/// <summary>
	/// Creating a new dictionary drops zones left over from an earlier run; the root patch's list
	/// holds the same Hex objects as the scenario.
	/// </summary>
	void InitZones() {
		zones = new Dictionary<string, RandomTerrainZone>();

		RandomTerrainZone masterZone = new RandomTerrainZone("_root");
		zones.Add(masterZone.id, masterZone);

		RandomTerrainPatch masterPatch = new RandomTerrainPatch();
		masterPatch.hexes = new List<Hex>(skirmishMap.game.scenario.hexes.Length);
		for(int i = 0; i < skirmishMap.game.scenario.hexes.Length; i++) { masterPatch.hexes.Add(skirmishMap.game.scenario.hexes[i]); }
		masterPatch.zone = masterZone;
		masterZone.patches.Add(masterPatch);
	}
	
	/// <summary>
	/// Reads the script line by line, buffering text until a semicolon completes a command, so one
	/// command may span several lines.
	/// </summary>
	public virtual void RunScript(bool presets) { //presets - only command lines relevant to Designer getting basic info (e.g. supported players) are run
		StreamReader reader = null;
		if(stream != null) {
			reader = new StreamReader(stream);
		} else {
			reader = new StreamReader(GetFullPath() + "script" + App.extensionRandomMap);
		}

		bool inComment = false;
		string loadingCommand = string.Empty;
		string currentCommand = string.Empty;

		while(!reader.EndOfStream) {
			string newLine = reader.ReadLine();
			
			//comments
			if(inComment) {
				if(newLine.Contains("*/")) {
					loadingCommand += newLine.Substring(newLine.IndexOf("*/") + 2);
					inComment = false;
				} else {
					continue;
				}
			} else if(newLine.Contains("//")) {
				loadingCommand += newLine.Substring(0, newLine.IndexOf("//"));
			} else if(newLine.Contains("/*")) {
				if(newLine.Contains("*/")) {
					loadingCommand += newLine.Substring(0, newLine.IndexOf("/*")) + newLine.Substring(newLine.IndexOf("*/") + 2);
					inComment = false;
				} else {
					loadingCommand += newLine.Substring(0, newLine.IndexOf("/*"));
					inComment = true;
				}
			} else {
				loadingCommand += newLine;
			}

			// Runs every complete command in the buffer; e.g. "A(1);B(2);C" runs A(1) and B(2) and
			// leaves "C" waiting for its semicolon. Text with no final semicolon is never run.
			while(loadingCommand.Contains(";")) {
				int index = loadingCommand.IndexOf(";");
				currentCommand = loadingCommand.Substring(0, index);
				loadingCommand = loadingCommand.Substring(index + 1);

				ExecuteCommand(currentCommand, presets);
			}
		}

		// The stream is closed and cleared, so a stream-backed map can be run only once from
		// memory.
		reader.Close();
		if(stream != null) {
			stream.Close();
			stream = null;
		}
	}


	/// <summary>
	/// Commands that neither return early nor match a case fall through to the error log at the
	/// end.
	/// </summary>
	void ExecuteCommand(string command, bool presets) {
		if(command.Contains("{") == true) {
			string commandType = command.Substring(0, command.IndexOf("{")).Trim();
			// The body runs from the first { to the first }; entries split on commas and then on
			// =, so values cannot contain either character.
			string line = command.Substring(command.IndexOf("{") + 1, command.IndexOf("}") - (command.IndexOf("{") + 1));

			// In presets mode only the Presets block is read and other blocks are skipped
			// silently; in a full run the Presets block is skipped instead.
			if(presets && commandType == "Presets") {
				string[] lines = line.Split(new char[] { ',' });

				for(int i = 0; i < lines.Length; i++) {
					string[] args = lines[i].Split(new char[] { '=' });

					if(args[0].Trim() == "MPOnly") {
						MPOnly = true;
					} else if(args[0].Trim() == "navalOnly") {
						navalMap = true;
					} else if(args[0].Trim() == "aspectRatio") {
						float testAspectRatio = 0;
						// aspectRatio is only replaced by a non-zero number that parses.
						if(float.TryParse(args[1], out testAspectRatio)) {
							if(testAspectRatio != 0) {
								aspectRatio = testAspectRatio;
							}
						}
					}
				}
				return;
			} else if(presets) {
				return;
			} else if(commandType == "Presets") { 
				return;
			} else if(commandType == "TerrainPatch") {
				// Each block builds a fresh generator, applies its keys in order (a repeated key
				// overwrites the earlier one) and generates once all keys are read.
				RandomTerrainPatchGenerator generator = new RandomTerrainPatchGenerator(skirmishMap);

				string[] lines = line.Split(new char[] { ',' });
				for(int i = 0; i < lines.Length; i++) {
					string[] args = lines[i].Split(new char[] { '=' });

					if(args[0].Trim() == "name") {
						generator.name = args[1].Trim();
					} else if(args[0].Trim() == "numberOfPatches") {
						generator.numberOfPatches = int.Parse(args[1]);
					} else if(args[0].Trim() == "numberOfHexes") {
						generator.numberOfHexes = int.Parse(args[1]);
					} else if(args[0].Trim() == "sizePercent") {
						generator.sizePercent = int.Parse(args[1]);
					} else if(args[0].Trim() == "patchesPerPlayer") {
						generator.patchesPerPlayer = int.Parse(args[1]);
					} else if(args[0].Trim() == "spreading") {
						if(args[1].Trim() == "random") { generator.spreading = spreadTypes.random;
						} else if(args[1].Trim() == "evenly") { generator.spreading = spreadTypes.evenly;
						} else if(args[1].Trim() == "circular") { generator.spreading = spreadTypes.circular;
						}
					} else if(args[0].Trim() == "shape") {
						if(args[1].Trim() == "blob") { generator.shape = shapes.blob;
						} else if(args[1].Trim() == "leaf") { generator.shape = shapes.leaf;
						} else if(args[1].Trim() == "loop") { generator.shape = shapes.loop;
						} else if(args[1].Trim() == "line") { generator.shape = shapes.line;
						}
					} else if(args[0].Trim() == "minimumRadius") {
						generator.minimumRadius = int.Parse(args[1]);
					} else if(args[0].Trim() == "terrainType") {
						TerrainType terrainType = App.GetTerrainTypeByName(args[1].Trim());
						if(terrainType != null) {
							generator.terrainType = terrainType;
						}
					} else if(args[0].Trim() == "decoration") {
						DecorationType decorationType = App.GetDecorationTypeByName(args[1].Trim());
						if(decorationType != null) {
							generator.decorationType = decorationType;
						}
					} else if(args[0].Trim() == "zoneId") {
						int n = 0;
						// A numeric zone id is logged as an error and leaves zoneId unset; numeric
						// ids are the form AssignNextZoneId produces.
						if(int.TryParse(args[1].Trim(), out n)) {
							UnityEngine.Debug.Log("RM Script Error: Zone id \"" + args[1].Trim() + "\" is invalid, cannot be numerical");
						} else {
							generator.zoneId = args[1].Trim();
						}
					} else if(args[0].Trim() == "avoidZone") {
						// Only zones that already exist when this block runs can be avoided, so
						// they must come from earlier commands; unknown names are ignored.
						if(zones.ContainsKey(args[1].Trim())) {
							if(generator.avoidZones == null) { generator.avoidZones = new List<RandomTerrainZone>(); }
							generator.avoidZones.Add(zones[args[1].Trim()]);
						}
					} else if(args[0].Trim() == "parentZoneId") {
						int n = 0;
						if(int.TryParse(args[1].Trim(), out n)) {
							UnityEngine.Debug.Log("RM Script Error: Parent zone id \"" + args[1].Trim() + "\" is invalid, cannot be numerical");
						} else {
							generator.parentZoneId = args[1].Trim();
						}
					} else if(args[0].Trim() == "parentZoneMarginMin") {
						generator.parentZoneMarginMin = int.Parse(args[1]);
					} else if(args[0].Trim() == "parentZoneMarginMax") {
						generator.parentZoneMarginMax = int.Parse(args[1]);
					} else if(args[0].Trim() == "spreadPerPlayer") {
						generator.spreadPerPlayer = bool.Parse(args[1].Trim());
					} else if(args[0].Trim() == "minZoneDistance") {
						generator.minZoneDistance = int.Parse(args[1]);
					} else if(args[0].Trim() == "playerOwned") {
						generator.playerOwned = bool.Parse(args[1]);
					} else if(args[0].Trim() == "deployment") {
						// On first use all three category slots are set to -2; each "category
						// count" entry then overwrites one slot by category id.
						if(generator.deployment == null) {
							generator.deployment = new int[3];
							for(int c = 0; c < 3; c++) { generator.deployment[c] = -2; }
						}

						string[] deploymentArgs = args[1].Trim().Split(new char[] { ' ' });
						generator.deployment[App.GetUnitCategoryByName(deploymentArgs[0].Trim()).id] = int.Parse(deploymentArgs[1]);
					} else if(args[0].Trim() == "supply") {
						int supply = int.Parse(args[1]);
						// Clamped to 0..100, so 150 becomes 100 and -5 becomes 0.
						generator.supply = (byte)Mathf.Max(0, Mathf.Min(100, supply));
					} else if(args[0].Trim() == "capturePoint") {
						// primary maps to 1, secondary to 2 and capture to 0; other words leave
						// the value unchanged.
						if(args[1].Trim() == "primary") { generator.capturePoint = 1;
						} else if(args[1].Trim() == "secondary") { generator.capturePoint = 2;
						} else if(args[1].Trim() == "capture") { generator.capturePoint = 0;
						}
					} else if(args[0].Trim() == "borders") {
						string[] marginArgs = args[1].Trim().Split(new char[] { ' ' });
						// Needs four space-separated integers; fewer makes the indexing throw.
						int[] borderMargin = new int[] { int.Parse(marginArgs[0]), int.Parse(marginArgs[1]), int.Parse(marginArgs[2]), int.Parse(marginArgs[3]) };
						generator.borderMargin = borderMargin;
					} else if(args[0].Trim() == "center") {
						string[] marginArgs = args[1].Trim().Split(new char[] { ' ' });
						int[] centerMargin = new int[] { int.Parse(marginArgs[0]), int.Parse(marginArgs[1]), int.Parse(marginArgs[2]), int.Parse(marginArgs[3]) };
						generator.centerMargin = centerMargin;
					} else if(args[0].Trim() == "patchCentering") {
						// "false" stores -1; otherwise a percentage becomes a fraction clamped to
						// 0..1, e.g. 40 gives 0.4 and 250 gives 1.
						if(args[1].Trim() == "false") {
							generator.patchCentering = -1;
						} else {
							generator.patchCentering = Mathf.Max(0, Mathf.Min(1, int.Parse(args[1]) / 100f));
						}
					} else if(args[0].Trim() == "patchClumping") {
						if(args[1].Trim() == "false") {
							generator.patchClumping = -1;
						} else {
							generator.patchClumping = Mathf.Max(0, Mathf.Min(1, int.Parse(args[1]) / 100f));
						}
					}
				}

				generator.Generate();
				return;
			} else if(commandType == "ConnectionPath") {
				// This local shadows the connection field, so the field stays unset.
				RandomConnectionPath connection = new RandomConnectionPath(skirmishMap);
				string[] lines = line.Split(new char[] { ',' });

				for(int i = 0; i < lines.Length; i++) {
					string[] args = lines[i].Split(new char[] { '=' });

					if(args[0].Trim() == "track") {
						// pavedRoad sets roadType 1, dirtRoad sets roadType 0, and rail sets
						// railType 0 instead.
						if(args[1].Trim() == "pavedRoad") {
							connection.roadType = 1;
						} else if(args[1].Trim() == "dirtRoad") {
							connection.roadType = 0;
						} else if(args[1].Trim() == "rail") {
							connection.railType = 0;
						}
					} else if(args[0].Trim() == "defaultConnectionWidth") {
						string[] connectionWidthArgs = args[1].Trim().Split(new char[] { ' ' });
						// A single number sets both widths, so "3" becomes {3, 3}.
						if(connectionWidthArgs.Length == 2) {
							connection.defaultConnectionWidth = new int[] { int.Parse(connectionWidthArgs[0]), int.Parse(connectionWidthArgs[1]) };
						} else {
							connection.defaultConnectionWidth = new int[] { int.Parse(connectionWidthArgs[0]), int.Parse(connectionWidthArgs[0]) };
						}
					} else if(args[0].Trim() == "minimumRouteEfficiency") {
						connection.minimumRouteEfficiency = int.Parse(args[1]);
					} else if(args[0].Trim() == "connectPlayerPatches") {
						// Only the key's presence matters; any value after = is ignored.
						connection.connectPlayerPatches = true;
					} else if(args[0].Trim() == "connectTeamPatches") {
						connection.connectTeamPatches = true;
					} else if(args[0].Trim() == "connectZonePatches") {
						string[] connectZonePatchesArgs = args[1].Trim().Split(new char[] { ' ' });
						connection.connectZonePatches = new string[connectZonePatchesArgs.Length];
						int j = 0;
						foreach(string testZoneId in connectZonePatchesArgs) {
							connection.connectZonePatches[j] = testZoneId.Trim();
							j++;
						}
					} else if(args[0].Trim() == "terrainType") {
						connection.terrainType = App.GetTerrainTypeByName(args[1].Trim());
					} else if(args[0].Trim() == "replaceTerrainType") {
						string[] replacementArgs = args[1].Trim().Split(new char[] { ' ' });
						TerrainType searchTerrainType = App.GetTerrainTypeByName(replacementArgs[0].Trim());
						TerrainType replacementTerrainType = App.GetTerrainTypeByName(replacementArgs[1].Trim());
						if(connection.replaceTerrainType == null) { connection.replaceTerrainType = new Dictionary<TerrainType, TerrainType>(); }
						// Dictionary.Add throws if the same search terrain is listed twice in one
						// block.
						connection.replaceTerrainType.Add(searchTerrainType, replacementTerrainType);
					} else if(args[0].Trim() == "terrainPathCost") {
						string[] pathCostArgs = args[1].Trim().Split(new char[] { ' ' });
						TerrainType terrainType = App.GetTerrainTypeByName(pathCostArgs[0].Trim());
						int pathCost = int.Parse(pathCostArgs[1]);
						if(connection.terrainPathCost == null) { connection.terrainPathCost = new Dictionary<TerrainType, int>(); }
						connection.terrainPathCost.Add(terrainType, pathCost);
					}
				}

				connection.Generate();
				return;
			} else if(commandType == "Unit") {
				RandomUnits randomUnits = new RandomUnits(skirmishMap);
				string[] lines = line.Split(new char[] { ',' });

				for(int i = 0; i < lines.Length; i++) {
					string[] args = lines[i].Split(new char[] { '=' });
					if(args[0].Trim() == "type") { randomUnits.unitType = App.GetUnitTypeByName(args[1].Trim()); }
					if(args[0].Trim() == "transport") { randomUnits.transportType = App.GetUnitTypeByName(args[1].Trim());
					} else if(args[0].Trim() == "core") { randomUnits.core = 0;
					} else if(args[0].Trim() == "count") { randomUnits.count = int.Parse(args[1]);
					} else if(args[0].Trim() == "countPerPatch") { randomUnits.perPatch = bool.Parse(args[1]);
					} else if(args[0].Trim() == "zone") {
						if(zones.ContainsKey(args[1].Trim())) {
							randomUnits.zone = zones[args[1].Trim()];
						}
					} else if(args[0].Trim() == "experience") { randomUnits.experience = int.Parse(args[1]);
					} else if(args[0].Trim() == "entrenchment") { randomUnits.entrenchment = int.Parse(args[1]);
					} else if(args[0].Trim() == "visible") { randomUnits.visible = bool.Parse(args[1]);
					} else if(args[0].Trim() == "position") {
						if(args[1].Trim() == "center") { randomUnits.positionCenter = true;
						} else if(args[1].Trim() == "random") { randomUnits.positionCenter = false;
						}
					} else if(args[0].Trim() == "rotation") {
						// "random" is stored as -2; any other value must parse as an integer.
						if(args[1].Trim() == "random") { randomUnits.rotation = -2;
						} else { randomUnits.rotation = int.Parse(args[1]);
						}
					} else if(args[0].Trim() == "garrison") { randomUnits.garrison = bool.Parse(args[1]); }

				}
				randomUnits.Generate();
				return;
			}
			
		} else if(presets) {
			return;
		} else if(command.Contains("(") == true) {
			string commandType = command.Substring(0, command.IndexOf("(")).Trim();
			// Arguments run from the first ( to the first ) and are split on commas.
			string value = command.Substring(command.IndexOf("(") + 1, command.IndexOf(")") - (command.IndexOf("(") + 1));
			string[] values = value.Split(new char[] { ',' });

			if(commandType == "SetResourcePoints") {

				int testValue = 0;
				// An optional second argument also sets income, so SetResourcePoints(500, 50) sets
				// both.
				if(int.TryParse(values[0], out testValue)) { SetResourcePoints(testValue); }
				if(values.Length > 1) {
					if(int.TryParse(values[1], out testValue)) { SetIncome(testValue); }
				}
				return;
			} else if(commandType == "SetCommandPoints") {
				int testValue = 0;
				// The category name is lowercased before lookup; a bad number or unknown category
				// falls through to the error log.
				if(int.TryParse(values[1], out testValue)) {
					UnitCategory unitCategory = App.GetUnitCategoryByName(values[0].Trim().ToLower());
					if(unitCategory != null) {
						SetCommandPoints(unitCategory, testValue);
						return;
					}
				}
			} else if(commandType == "SetIncome") {
				int testValue = 0;
				if(int.TryParse(values[0], out testValue)) {
					SetIncome(testValue);
					return;
				}
			} else if(commandType == "SetOffmapAirSupply") {
				// Only true changes anything; false leaves each alliance's setting as is.
				for(int i = 0; i < skirmishMap.game.scenario.alliances.Count; i++) {
					if(bool.Parse(values[0]) == true) {
						skirmishMap.game.scenario.alliances[i].offMapAirSupply = 1;
					}
				}
				return;
			} else if(commandType == "SetBaseTerrain") {
				TerrainType terrainType = App.GetTerrainTypeByName(values[0].Trim().ToLower());
				if(terrainType != null) {
					SetBaseTerrain(terrainType);
					return;
				}
			} else if(commandType == "SetClimate") {
				// hot always uses the default climate and frozen always uses winter. cold uses
				// winter in months 11 to 3, and any other value uses winter in months 12 to 2, so
				// month 11 is winter under cold but default otherwise.
				if(values[0].Trim() == "hot") {
					skirmishMap.game.scenario.state.climate = App.defaultClimate;
				} else if(values[0].Trim() == "frozen") {
					skirmishMap.game.scenario.state.climate = App.GetClimateByName("winter");
				} else if(values[0].Trim() == "cold") {
					if(skirmishMap.game.scenario.state.date.month > 10 || skirmishMap.game.scenario.state.date.month < 4) {
						skirmishMap.game.scenario.state.climate = App.GetClimateByName("winter");
					} else  {
						skirmishMap.game.scenario.state.climate = App.defaultClimate;
					}
				} else {
					if(skirmishMap.game.scenario.state.date.month > 11 || skirmishMap.game.scenario.state.date.month < 3) {
						skirmishMap.game.scenario.state.climate = App.GetClimateByName("winter");
					} else {
						skirmishMap.game.scenario.state.climate = App.defaultClimate;
					}
				}
				return;
			} else if(commandType == "SetWeather") {
				// Values other than rain or snow leave the weather unchanged.
				if(values[0].Trim() == "rain") {
					skirmishMap.game.scenario.state.weather = (byte)GameWeather.GetWeatherTypeByName("rain").id;
				} else if(values[0].Trim() == "snow") {
					skirmishMap.game.scenario.state.weather = (byte)GameWeather.GetWeatherTypeByName("snow").id;
				}
				return;
			} else if(commandType == "SetDefaultSpreading") {
				if(values[0].Trim() == "random") { defeatSpreadType = spreadTypes.random;
				} else if(values[0].Trim() == "evenly") { defeatSpreadType = spreadTypes.evenly;
				} else if(values[0].Trim() == "circular") { defeatSpreadType = spreadTypes.circular;
				}
				return;
			}
		} else if(command.Contains("=") == true) {
			string name = command.Substring(0, command.IndexOf("=")).Trim();
			string value = command.Substring(command.IndexOf("=") + 1);

			// An integer "test=" assignment is accepted and has no effect; anything else is
			// logged.
			if(name == "test") {
				int testValue = 0;
				if(int.TryParse(value, out testValue)) {
					return;
				}
			}
		}

		// Reached by unknown commands and by calls whose arguments failed to parse or resolve.
		UnityEngine.Debug.Log("RM Script Error: Command not recognised \"" + command + "\"");
	}


	/// <summary>
	/// The decoration generator is only constructed here; its result is not kept.
	/// </summary>
	void GeneralInit() {
		new RandomDecorationGenerator(skirmishMap.game.scenario);

		for(int i = 0; i < skirmishMap.game.scenario.alliances.Count; i++) {
			for(int j = 0; j < skirmishMap.game.scenario.alliances[i].factions.Count; j++) {
				// Resources and income are scaled by the map's multiplier and cut to a multiple of
				// ten, e.g. 333 at 1.0 gives 330 and 500 at 1.5 gives 750.
				skirmishMap.game.scenario.alliances[i].factions[j].SetState(App.game.actualGameState).resources = (int)(resourcePoints * skirmishMap.GetResourceMultiplier()) - ((int)(resourcePoints * skirmishMap.GetResourceMultiplier())) % 10;
				skirmishMap.game.scenario.alliances[i].factions[j].SetState(App.game.actualGameState).income = (int)(income * skirmishMap.GetResourceMultiplier()) - ((int)(income * skirmishMap.GetResourceMultiplier())) % 10;
				for(int k = 0; k < App.unitCategories.Count; k++) {
					// Command points are scaled but not rounded to ten.
					skirmishMap.game.scenario.alliances[i].factions[j].SetState(App.game.actualGameState).command[k] = (int)(commandPoints[k] * skirmishMap.GetResourceMultiplier());
				}
			}
		}
	}


	//Commands

	public void SetResourcePoints(int value) {
		resourcePoints = value;
	}
	public void SetIncome(int value) {
		income = value;
	}
	/// <summary>
	/// category.id indexes the three-slot commandPoints array.
	/// </summary>
	public void SetCommandPoints(UnitCategory category, int value) {
		commandPoints[category.id] = value;
	}

	/// <summary>
	/// Overwrites the terrain of every hex, so later commands in the script draw on top of this
	/// base.
	/// </summary>
	public void SetBaseTerrain(TerrainType terrainType) {
		for(int i = 0; i < skirmishMap.game.scenario.hexes.Length; i++) {
			skirmishMap.game.scenario.hexes[i].SetTerrainType(terrainType);
		}
	}

	/// <summary>
	/// Returns the current counter, then moves it down; the first call returns "-1" and leaves the
	/// counter at -2.
	/// </summary>
	public string AssignNextZoneId() {
		lastAutoZoneId--;
		return (lastAutoZoneId + 1).ToString();
	}
}
