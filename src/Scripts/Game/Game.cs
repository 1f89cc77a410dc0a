/*
 * Holds one loaded or new game: its file location, version, type, data stream and the scenario or
 * campaign it contains, and drives the switch into play or editing scenes. LoadAndPlay reads the
 * header and loads the stream. It then rewrites some older multiplayer saves with a skipped-turn
 * record, and picks a scene by whether a scenario or a campaign is set. The CreateUnit overloads
 * funnel into one method that builds a unit, registers it with the scenario or campaign and its
 * faction, and deploys it, with AssignOpenUnitId supplying ids. Per-state globals are reached
 * through the GameState passed in.
 */
using System.IO;
using UnityEngine;

public class Game {

	public enum types {
		scenario,
		savegame,
		recording,
		campaign
	}

	public string version = App.version;
	public string versionStart = App.version;
	public App.gameTypes gameType = App.gameTypes.empty;
	public types fileType;
	public string fileName = GeneralUI.emptyString;
	public string filePath = GeneralUI.emptyString;
	public string rootPath = GeneralUI.emptyString;
	public string mod;
	public Content content;
	public bool official;
	public bool loaded;
	public int difficulty = 2;
	public MemoryStream stream;
	public MemoryStream recording;
	public bool quickExperience;
	public bool useFreeDeployment;
	public bool combatRandomising = true;
	public Scenario scenario;
	public Campaign campaign;
	public PbemGame pbemGame;
	public bool headerLoaded;
	/// <summary>
	/// The actualGameState property below is only another name for this field.
	/// </summary>
	public GameState visibleGameState = new ActualGameState();
	public GameGlobalsState globalStates = new GameGlobalsState();

	public Game() {

	}

	public Game(string fileAndPath, string root) {
		// Splits on '/' and takes the last segment as the file name. Example: "maps/a/b.sav" gives
		// fileName "b.sav" and filePath "maps/a/". A path with no '/' gives an empty filePath.
		string[] params2 = fileAndPath.Split("/"[0]);
		fileName = params2[params2.Length - 1];
		filePath = fileAndPath.Substring(0, fileAndPath.Length - fileName.Length);
		rootPath = root;
	}

	public Game(string file, string path, string root) {
		fileName = file;
		filePath = path;
		rootPath = root;
	}

	public Game(string file, string path, bool official, Mod mod) {
		fileName = file;
		filePath = path;
		this.official = official;
	}

	/// <summary>
	/// The header is read from the stream during construction.
	/// </summary>
	public Game(MemoryStream stream) {
		this.stream = stream;
		Files.LoadHeader(this);
	}

	public GameState actualGameState {
		get { return visibleGameState; }
		set { visibleGameState = value; }
	}

	/// <summary>
	/// Joins rootPath and filePath with no separator added, so filePath must begin where rootPath
	/// ends.
	/// </summary>
	public string GetPath() {
		return (rootPath + filePath);
	}

	public void LoadAndPlay(bool reloadHeader) {
		LoadAndPlay(App.gameTypes.SP, false, reloadHeader);
	}

	public void LoadAndPlay(bool editor, bool reloadHeader) {
		LoadAndPlay(App.gameTypes.SP, editor, reloadHeader);
	}

	public void LoadAndPlay(App.gameTypes MPmode, bool reloadHeader) {
		LoadAndPlay(MPmode, false, reloadHeader);
	}

	public void LoadAndPlay(App.gameTypes MPmode, bool editor, bool reloadHeader) {
		// Clearing headerLoaded forces the header read further down.
		if (reloadHeader) {
			headerLoaded = false;
		}
		// Disable scenario
		if (App.mode == App.modes.scenario) {
			GameObject.Find("Scenario").SetActive(false);
			App.map.cameraControl.cameraFocusTransform.gameObject.SetActive(false);
			App.scenarioController.ready = false;
			GeneralUI.gameUI.OnScenarioExit();
		}
		else if (App.mode == App.modes.editor) {
			GameObject.Find("Scenario").SetActive(false);
			GameObject.Find("CameraControl").GetComponent<CameraControl>().cameraFocusTransform.gameObject.SetActive(false);
			App.scenarioController.ready = false;
			GeneralUI.editorUI.gameObject.SetActive(false);
		}
		// Load
		GeneralUI.InitLoading(fileType != types.campaign);
		// This is set before the checks below, which read App.game.scenario rather than
		// this.scenario.
		App.game = this;
		if (fileType != types.campaign) {
			// Load header
			if (headerLoaded == false) {
				Files.LoadHeader(this);
			}
			// Display file version
			Debug.Log("File version: " + versionStart);
			// Set the stream, from external file if necessary
			if ((fileName != null) && (stream == null)) {
				if (App.mode != App.modes.editor && (scenario == null || fileType != types.scenario)) {
					stream = (MemoryStream)Files.LoadWithPasswordCheck(fileName, GetPath());
				}
				else {
					stream = (MemoryStream)Files.LoadWithPasswordCheck("scenario" + App.extensionScenario, GetPath() + fileName + "/");
				}
			}
			// Set game type
			if (gameType == App.gameTypes.MP) { gameType = MPmode; }
			// Only do things existing save games, not new game
			if (fileType != types.recording && (App.game.scenario != null && App.game.scenario.state.turn != 0)) {
				if (Files.CompareVersions(version, "1.9.0") == "newer" && Files.CompareVersions(version, App.skipVersion) != "newer") {
					long[] sectionData = Files.LoadSectionsData(stream);
					// For files newer than 3.3.1, the recording section is copied out using length
					// entry 9 of the section table and the replay is read. A recording file is
					// then written to the Replays folder, and a notice is flagged for the UI.
					if (Files.CompareVersions(version, "3.3.1") == "newer") {
						// Get recording as separate file
						recording = new MemoryStream();
						sectionData = Files.LoadSectionsData(stream);
						Functions.CopyStream(stream, recording, Files.GetSectionPosition(sectionData, Files.sections.recording), sectionData[9]);
						// Load replay contents
						FilesReplay.Read(this, stream, Files.GetSectionPosition(sectionData, Files.sections.replay));
						// Save out as PDN
						Recording.Save(App.docsFolder + "Replays/" + Localisation.GetLocalText("legacy_recording_file_name") + App.extensionRecording);
						GeneralUI.legacyReplayNotification = true;
					}
					// Only for MP games
					if (gameType != App.gameTypes.empty) {
						Debug.Log("Skip MP replay");
						System.IO.MemoryStream newStream = new MemoryStream();
						// Save old chat
						long oldChatPos = Files.GetSectionPosition(sectionData, Files.sections.chat);
						Functions.CopyStream(stream, newStream, oldChatPos, sectionData[6]);
						// Save new skip
						MemoryStream skipStream = new MemoryStream();
						Functions.CopyStream(stream, skipStream, Files.GetSectionPosition(sectionData, Files.sections.skip), sectionData[8]);
						// Between 3.3.1 and 3.3.8 the copied skip section carries its own section
						// table, and entries 7 and 9 of that table give the byte count cut from
						// its end.
						if (Files.CompareVersions(version, "3.3.1") == "newer" && Files.CompareVersions(version, "3.3.8") == "older") {
							long[] skip2SectionData = Files.LoadSectionsData(skipStream);
							skipStream.SetLength(skipStream.Length - skip2SectionData[7] - skip2SectionData[9]);
						}
						// Add on the rest of replay
						skipStream.Position = skipStream.Length;
						Functions.CopyStream(newStream, skipStream);
						Files.ChangeSectionsData(skipStream, Files.sections.chat, newStream.Length);
						// Save new info
						skipStream.Position = skipStream.Length;
						MemoryStream newSkipStream = FilesReplay.SkippedTurn();
						Functions.CopyStream(newSkipStream, skipStream);
						Files.ChangeSectionsData(skipStream, Files.sections.replay, newSkipStream.Length);
						// Replace the stream
						stream.Close();
						stream = skipStream;
						stream.Position = 0;
						Files.LoadHeader(this);
						if (App.mode != App.modes.editor) {
							// Hack for a test player with maps made from 373/374
							if (Application.isEditor && pbemGame.GetPlayerByName("playtester") != null && scenario.GetPlayerByName("playtester") == null) {
								for (int i = 0; i < scenario.players.Count; i++) {
									scenario.players[i].name = pbemGame.players[i].name;
								}
							}
							// Assign players
							PBEMFunctions.UpdateGamePlayers(this, pbemGame);
						}
					}
				}
			}
		}
		// Load with correct game mode
		if (scenario != null) {
			if (editor) {
				App.mode = App.modes.editor;
				Application.LoadLevel("Editor");
			}
			else {
				App.mode = App.modes.scenario;
				Application.LoadLevel("Game");
			}
		}
		else {
			if (editor) {
				App.mode = App.modes.campaignEditor;
				Application.LoadLevel("CampaignEditor");
			}
			else {
				App.mode = App.modes.campaign;
				Application.LoadLevel("Campaign");
			}
		}
	}

	public void StartExistingScenario(string file, string path, string root, bool official, Mod mod) {
		fileName = file;
		filePath = path;
		rootPath = root;
		fileType = types.scenario;
		this.official = official;
		// Only the mod's name is kept, and a null mod leaves the previous value in place.
		if (mod != null) {
			this.mod = mod.name;
		}
		// reloadHeader is true, so any header left over from an earlier load is read again.
		LoadAndPlay(App.gameTypes.SP, false, true);
	}

	public void RestartScenario() {
		// Clearing the stream makes LoadAndPlay read the file again instead of reusing the data
		// already played.
		stream = null;
		StartExistingScenario(scenario.fileName, scenario.filePath, Scenario.GetDefaultRoot(scenario.official), official, App.mod);
	}

	public void StartNewScenario(string name, int width, int height) {
		// Terrain type id 0 serves as the default terrain.
		StartNewScenario(name, width, height, App.GetTerrainTypeById(0));
	}

	public void StartNewScenario(string name, int width, int height, TerrainType terrainType) {
		// The new scenario replaces any campaign, and its state's climate takes the app default.
		GeneralUI.InitLoading(false);
		campaign = null;
		scenario = new Scenario(name);
		scenario.fileName = name;
		scenario.mapHexWidth = width;
		scenario.mapHexHeight = height;
		scenario.defaultTerrain = terrainType;
		scenario.state.climate = App.defaultClimate;
		App.mode = App.modes.editor;
		Application.LoadLevel("Editor");
	}

	public void StartNewCampaign() {
		GeneralUI.InitLoading(false);
		scenario = null;
		campaign = new Campaign();
		// The official flag is taken from the new campaign.
		official = campaign.official;
		App.mode = App.modes.campaignEditor;
		Application.LoadLevel("CampaignEditor");
	}

	public Unit CreateUnit(Faction faction, UnitType unitType, Hex hex, int status, int core, GameState gameState, bool forCampaign) {
		// These overloads fill missing arguments with id -1 (assign a new id), no transport type
		// and facing 0.
		return (CreateUnit(-1, faction, unitType, null, hex, status, 0, core, gameState, forCampaign));
	}

	public Unit CreateUnit(int id, Faction faction, UnitType unitType, Hex hex, int status, int core, GameState gameState, bool forCampaign) {
		return (CreateUnit(id, faction, unitType, null, hex, status, 0, core, gameState, forCampaign));
	}

	public Unit CreateUnit(int id, Faction faction, UnitType unitType, UnitType transportType, Hex hex, int status, int core, GameState gameState, bool forCampaign) {
		return (CreateUnit(id, faction, unitType, transportType, hex, status, 0, core, gameState, forCampaign));
	}

	public Unit CreateUnit(Faction faction, UnitType unitType, Hex hex, int status, int facing, int core, GameState gameState, bool forCampaign) {
		return (CreateUnit(-1, faction, unitType, null, hex, status, facing, core, gameState, forCampaign));
	}

	public Unit CreateUnit(int id, Faction faction, UnitType unitType, Hex hex, int status, int facing, int core, GameState gameState, bool forCampaign) {
		return (CreateUnit(id, faction, unitType, null, hex, status, facing, core, gameState, forCampaign));
	}

	public Unit CreateUnit(int id, Faction faction, UnitType unitType, UnitType transportType, Hex hex, int status, int facing, int core, GameState gameState, bool forCampaign) {
		// Hex units are stored per unitType.field, so units of different fields can share a hex.
		// When the slot is already occupied, this is logged and the unit is placed on hex (0,0)
		// instead.
		if (hex != null && hex.State(gameState).units[unitType.field] != null) {
			Debug.Log("error: Trying to create unit (" + unitType.name + ") on occupied hex (" + hex.State(gameState).units[unitType.field].State(gameState).unitType.name + ") [" + hex.x + "," + hex.y + "]");
			hex = Map.GetHex(0, 0);
		}
		// Unit
		Unit unit = new Unit();
		// Id
		if (id == -1) {
			AssignOpenUnitId(unit, gameState);
		}
		else {
			unit.id = id;
		}
		// Basic
		unit.faction = faction;
		unit.SetState(gameState).unitType = unitType;
		unit.SetState(gameState).originalType = unitType;
		unit.SetState(gameState).transportOrganic = transportType;
		// Stats
		unit.SetState(gameState).mp = unitType.stats.mp;
		unit.SetState(gameState).ap = unitType.stats.ap;
		unit.SetState(gameState).steps = unitType.stats.GetSteps(unit, gameState);
		unit.SetState(gameState).fuel = unitType.stats.fuel;
		// torpedos is set to 0 only for types whose torpedos value is not -1.
		if (unitType.torpedos != -1) {
			unit.SetState(gameState).torpedos = 0;
		}
		unit.stats = new UnitStats();
		// Status
		unit.core = core;
		unit.SetState(gameState).status = status;
		// Add to lists
		if (!forCampaign) {
			scenario.SetState(gameState).AddUnit(unit, gameState);
		}
		else {
			campaign.units.Add(unit);
		}
		unit.faction.SetState(gameState).units.Add(unit);
		// Deploy
		if (hex != null) {
			unit.Deploy(hex, (byte)facing, gameState);
		}
		// Force manager lists are updated only for states that are not simulated, only outside
		// campaign creation, and only in scenario or editor mode.
		if (!gameState.IsSimulated() && !forCampaign) {
			if (App.mode == App.modes.scenario) {
				GeneralUI.gameUI.forceManager.AddUnit(unit);
			}
			else if (App.mode == App.modes.editor) {
				GeneralUI.editorUI.forceManager.AddUnit(unit);
			}
		}
		return (unit);
	}

	public void AssignOpenUnitId(Unit unit, GameState gameState) {
		// Get id
		if (App.mode == App.modes.campaign) {
			// Find open unit id
			int unused = 0;
			for (int i = 0; i < App.game.campaign.units.Count; i++) {
				if (App.game.campaign.units[i].id == unused) {
					unused++;
					i = -1;
				}
			}
			unit.id = unused;
		}
		else {
			// Otherwise the scenario counter is post-incremented: a counter of 5 gives id 5 and
			// leaves 6. The mode test reads App.mode, not the state passed in.
			unit.id = App.game.scenario.State(gameState).currentUnitId;
			App.game.scenario.SetState(gameState).currentUnitId = unit.id + 1;
		}
	}

	/// <summary>
	/// Exits through the scenario when one is set, and otherwise through the campaign.
	/// </summary>
	public void Exit() {
		// Exit
		if (App.game.scenario != null) {
			App.game.scenario.Exit();
		}
		else {
			App.game.campaign.Exit();
		}
	}

	/// <summary>
	/// State gives read-only globals and SetState gives writable ones, while AccessState casts the
	/// read result to the concrete GameGlobalsState.
	/// </summary>
	public IReadOnlyGameGlobalsState State(GameState gameState) {
		return gameState.GetGameGlobalsState();
	}

	public IWritableGameGlobalsState SetState(GameState gameState) {
		return gameState.SetGameGlobalsState();
	}

	public GameGlobalsState AccessState(GameState gameState) {
		return (GameGlobalsState)gameState.GetGameGlobalsState();
	}
}
