/*
 * Loads a scenario or editor session into the scene and drives the turn and phase cycle. Awake
 * registers the component in App, and Start links the UI and loads map data; in editor mode Start
 * also calls Continue itself. Continue sizes the per-alliance supply arrays, runs the new-game
 * initialisers and StartTurn on turn 0, pulls stray units out of AI teams and then sets ready.
 * During play, EndPhase decides whether to advance at once or to handle PBEM replay wrap-up.
 * StartPhase then closes the outgoing alliance's phase, moves currentAlliance on, calls StartTurn
 * when the order wraps to the starting alliance, and resets unit points. Most methods take a
 * GameState and touch UI or globals only when that state is not simulated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using ActionsNamespace;

/**
 * This is a co-ordinating class that groups together different game modes and scenes.
 */
public class ScenarioController:MonoBehaviour{
	/// <summary>
	/// Set in Continue when the action buffer holds entries past bufferPosition; playback then
	/// starts paused instead of live.
	/// </summary>
	public bool hasReplayData;
	/// <summary>
	/// controlAllAlliances is read by SetControlAll, and skipAI makes StartPhase queue a seed and
	/// end-phase action instead of running the AI. briefing is raised on a new game, or on turn 1
	/// of a multiplayer game when the player's alliance has not yet played.
	/// </summary>
	public bool controlAllAlliances, skipAI, briefing;
	/// <summary>
	/// False from Start until Continue finishes its last step.
	/// </summary>
	public bool ready;
	/// <summary>
	/// True while StartPhase runs on a non-simulated state; it is cleared just before OnPhaseStart
	/// is raised.
	/// </summary>
	public bool phaseProcessing;
	public GameObject UI;
	public Transform unitsContainer;
	/// <summary>
	/// Turn number recorded when EndPhase begins a victory check or when the player resigns.
	/// </summary>
	public int backupTurn;
	/// <summary>
	/// Next human alliance after the player's, stored together with backupTurn when the victory
	/// check starts.
	/// </summary>
	public Alliance backupPlayer;
	/// <summary>
	/// Once EndPhase sets this, every later EndPhase advances straight away, and StartPhase takes
	/// the PBEM wrap-up path instead of AI handling.
	/// </summary>
	public bool victoryCheck;
	
	
	/// <summary>
	/// Runs before any Start, so other components can reach App.scenarioController during their own
	/// Start. The TCP or PBEM helper that does not match the game type is dropped before the
	/// collection and asset unload.
	/// </summary>
	void Awake () {
		App.scenarioController = this;
		GC.Collect (GC.MaxGeneration, System.GCCollectionMode.Optimized);
		if (App.game.gameType != App.gameTypes.TCP) App.tcpip = null;
		if (App.game.gameType != App.gameTypes.PBEM) App.pbem = null;
		Resources.UnloadUnusedAssets ();
	}
	
	
	void Start () {
		LinkUI();
		print("**** NEW GAME LOAD ****");
		ready = false;
		victoryCheck = false;
		// Requires a GameObject at the path Scenario/Units to exist in the scene.
		unitsContainer = GameObject.Find("Scenario/Units").transform;
		// little hack to fix factionResources
		if (Files.CompareVersions(App.game.versionStart, "3.9.9") == "newer") {
			App.game.scenario.allAIGetStrengthDifficultyMod = true;
		}
		Replay.Init();
		if (App.mode == App.modes.editor) {
			// An editor session with no file name builds a fresh scenario from the default terrain
			// and seeds the localisation dictionary with a name and a placeholder description.
			if (App.game.fileName == GeneralUI.emptyString) {
				FilesNew.NewScenario (App.game.scenario.defaultTerrain);
				Localisation.scenarioDict.Add("scenario_name", App.game.scenario.fileName);
				Localisation.scenarioDict.Add("scenario_descr", Localisation.GetLocalText("no_description"));
			} else {
				Files.LoadIntoScene(App.game);
				if (App.mode == App.modes.editor) App.game.fileName = EditorUI.fileName;
			}
			GameTerritory.Setup();
			Continue();
			App.scenarioController.UI.SetActive(true);
		} else if (App.mode == App.modes.scenario) {
			ActionManager.Init ();
			// Every game type except single player gets a chat: TCP reuses the connection's game
			// chat and the others get a new Chat.
			if (App.game.gameType != App.gameTypes.SP) {
				if (App.game.gameType == App.gameTypes.TCP) {
					GeneralUI.gameUI.chat = App.tcpip.chatGame;
				} else {
					GeneralUI.gameUI.chat = new Chat (false);
				}
			}
			// A skirmish map is built in place, so only the file branch needs GameTerritory.Setup
			// here.
			if (App.game.scenario.skirmishMap != null) {
				App.game.scenario.skirmishMap.Build();
			} else {
				Files.LoadIntoScene(App.game);
				GameTerritory.Setup();
			}
		}
		// The map is completed only when no 3D map exists yet.
		if (App.map.map3D == null) App.map.Complete();
		
	}
	
	
	/// <summary>
	/// Called by Start in editor mode; in scenario mode it also prepares replay flags, new-game
	/// state, AI teams and alliance themes before marking the controller ready.
	/// </summary>
	public void Continue () {
		// Each of the three arrays gets one slot per alliance and is recreated on every call,
		// replacing any earlier regions.
		App.game.scenario.SetState(App.game.actualGameState).airfieldSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
		App.game.scenario.SetState(App.game.actualGameState).carrierSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
		App.game.scenario.SetState(App.game.actualGameState).tenderSupplyRegion = new SupplyRegion[App.game.scenario.alliances.Count];
		if (App.mode == App.modes.scenario) {
			bool newGame = false;
			hasReplayData = false;
			Replay.mode = Replay.modes.inactive;
			ActionManager.play = true;
			GameProduction.Init();
			// Turn 0 means the scenario has never started; StartTurn below increments it to 1.
			if (App.game.scenario.state.turn == 0) {
				newGame = true;
				briefing = true;
				App.game.versionStart = App.version;
				Init_Specialisations();
				Init_ScenarioAddAndRemoveUnits();
				Init_CampaignCarryOver();
				// Because turn is still 0, StartTurn only increments the turn and leaves this
				// deploy phase switched on.
				if (App.game.useFreeDeployment) App.game.scenario.SetState(App.game.actualGameState).deployPhase = true;
				StartTurn(App.game.actualGameState);
				foreach (Alliance alliance in App.game.scenario.alliances) {
					if (alliance.control == AllianceControl.type.ai) AI.Init(alliance);
				}
				if (App.game.gameType != App.gameTypes.SP) {
					if (App.game.gameType == App.gameTypes.PBEM) {
						// PBEM: match alliance index
						foreach (Player scenPlayer in App.game.scenario.players) {
							foreach (Player savePlayer in App.game.pbemGame.players) {
								if (savePlayer.name == scenPlayer.name && scenPlayer.alliance.team != null) {
									savePlayer.PbemTeamId = scenPlayer.alliance.team.id;
								}
							}
						}
					} else if (App.game.gameType == App.gameTypes.TCP) {
						// TCP: set player alliance (replacing alliance index)
						Debug.Log("TCP game " + App.game.scenario.players.Count);
						// The local alliance becomes the alliance of the scenario player whose id
						// equals the online player's id; with no match, playerAlliance keeps its
						// loaded value.
						foreach (Player player in App.game.scenario.players) {
							if (player.id == App.online.player.id) {
								Debug.Log("player alliance is " + player.allianceId);
								App.game.scenario.playerAlliance = App.game.scenario.GetAllianceById(player.allianceId);
							}
						}
					}
				}
			} else if (App.game.gameType != App.gameTypes.SP) {
				// A reloaded multiplayer game still on turn 1 shows the briefing when the current
				// alliance comes before the player's in phase order.
				if (App.game.scenario.state.turn == 1) {
					if (App.game.scenario.state.currentAlliance.GetPositionInPhaseOrder(App.game.scenario) < App.game.scenario.playerAlliance.GetPositionInPhaseOrder(App.game.scenario)) {
						briefing = true;
					}
					if (App.game.gameType != App.gameTypes.TCP) {
						Replay.SaveGameState();
					}
				}
			}
			// Entries beyond bufferPosition are actions not yet played, so play is stopped and the
			// replay waits paused.
			if (ActionManager.actionBuffer.Count > ActionManager.bufferPosition) {
				hasReplayData = true;
				ActionManager.play = false;
				Replay.mode = Replay.modes.paused;
			}
			// Each faction's index is rewritten to its list position, so later index lookups match
			// the list order.
			for (int i = 0; i < App.game.scenario.factions.Count; i++) {
				App.game.scenario.factions[i].index = i;
			}
			GameSpecialisations.Init();
			GameMovement.Init();
			// New-game setup runs only after the specialisation and movement systems are
			// initialised.
			if (newGame) OnNewScenarioStart();
			
			// Offending units are gathered first and removed after both loops, so the team unit
			// lists are not changed while they are being enumerated.
			List<Unit> unitsToRemoveFromAITeam = new List<Unit>();
			foreach (AITeam team in AI.teams) {
				foreach (Unit unit in team.state.units) {
					// This mismatch is only logged; the unit stays in the team unless one of the
					// checks below also matches.
					if (unit.state.team != team)
					{
						Debug.LogException(new Exception("ERROR: unit.state.team != team.  unit.id = " + unit.id + ", unit type = " + unit.state.unitType.name));
					}
					// A unit is removed when its faction belongs to another alliance, or when its
					// alliance is human-controlled.
					if (unit.faction.alliance.id != team.alliance.id)
					{
						unitsToRemoveFromAITeam.Add(unit);
						Debug.LogException(new Exception("WARNING: Removing unit (" + unit.state.unitType.name + ") from AI team with different alliance: Team id = " + unit.state.team.id + " Unit alliance = (" + unit.alliance.id + ") " + unit.alliance.name + " Team alliance = (" + unit.state.team.alliance.id + ") " + unit.state.team.alliance.name));
					}
					else if (unit.faction.alliance.control == AllianceControl.type.human)
					{
						unitsToRemoveFromAITeam.Add(unit);
						Debug.LogException(new Exception("WARNING: Removing unit (" + unit.state.unitType.name + ") from AI team because alliance is human: Team id = " + unit.state.team.id + " Unit alliance = (" + unit.alliance.id + ") " + unit.alliance.name));
					}
				}
			}
			foreach (Unit unit in unitsToRemoveFromAITeam)
			{
				unit.state.team.RemoveUnit(unit);
			}
			
			OnScenarioLoaded();
		}
		// Each alliance takes the theme of its first faction's type; an alliance with no factions
		// falls back to the first registered faction type.
		foreach (Alliance alliance in App.game.scenario.alliances) {
			if (alliance.factions.Count != 0) {
				alliance.theme = alliance.factions[0].factionType.theme;
			} else {
				Debug.Log("WARNING: Alliance " + alliance.id + " has no factions");
				alliance.theme = App.factionTypes[0].theme;
			}
		}
		Settings.Apply();
		ready = true;
	}
	
	/// <summary>
	/// Applies the scenario effect of every existing faction specialisation first. With a campaign
	/// loaded, it then copies each campaign player-faction specialisation into the scenario faction
	/// of the same type, unless that faction already has the type. Each copy gets a fresh id, is
	/// reassigned to the scenario faction and has its effect applied once.
	/// </summary>
	private void Init_Specialisations () {
		// add dependant specialisations, for eg "torpedo boats", "sortie from base", etc
		foreach (Alliance alliance in App.game.scenario.alliances) {
			for (int i = 0; i < alliance.factions.Count; i++) {
				Faction faction = alliance.factions[i];
				foreach (Specialisation spec in faction.specialisations) {
					GameSpecialisations.ApplyScenarioEffect(spec);
				}
			}
		}
		// "carry over" specialisations from campaign, where relevant
		if (App.game.campaign != null) {
			foreach (Faction campaignFaction in App.game.campaign.playerAlliance.factions) {
				Faction scenFaction = App.game.scenario.GetFactionByType(campaignFaction.factionType);
				if (scenFaction != null) {
					foreach (Specialisation spec in campaignFaction.specialisations) {
						if (!GameSpecialisations.HasFactionSpecialisationType(scenFaction, spec.type)) {
							Specialisation newSpec = spec.Clone();
							newSpec.AssignId(App.game.scenario.factions);
							newSpec.faction = scenFaction;
							scenFaction.specialisations.Add(newSpec);
							GameSpecialisations.ApplyScenarioEffect(newSpec);
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Units are collected into lists and changed only after the scan, so the scenario unit list is
	/// not modified while it is enumerated.
	/// </summary>
	private void Init_ScenarioAddAndRemoveUnits () {
		List<Unit> despawnUnits = new List<Unit>();
		List<Unit> ohkaUnitsTo = new List<Unit>();
		GameState gameState = App.game.actualGameState;
		// first, despawn empty carriers/tenders
		
		foreach (Unit unit in App.game.scenario.state.units)
		{
			// Containers (carriers and tenders) with empty cargo are despawned.
			if (unit.state.unitType.container && unit.state.cargo.Count == 0) despawnUnits.Add(unit);
			if (AbilitySwitch.HasUnitSwitchType(unit, AbilitySwitch.types.ohka, App.game.actualGameState)) ohkaUnitsTo.Add(unit);
			// Under free deployment, every core unit (core other than -1) is despawned. Its first
			// cost entry is added back to the faction's resources, and its command cost is added
			// to the faction's command entry for its category.
			if (App.game.useFreeDeployment && unit.core != -1)
			{
				despawnUnits.Add(unit);
				unit.faction.AddResources(unit.state.originalType.stats.costs[0], App.game.actualGameState);
				unit.faction.SetState(App.game.actualGameState).command[unit.state.unitType.category.id] += unit.GetCommandCost(App.game.actualGameState);
			}
		}
		foreach (Unit unit in despawnUnits) {
			unit.Remove(gameState);
		}
		// Each unit with the ohka switch changes to that switch type and gets one newly created
		// ohka unit in its cargo, marked as carried by it.
		foreach (Unit unit in ohkaUnitsTo) {
			unit.SwitchTo(unit.state.unitType.switchTypes[AbilitySwitch.types.ohka].unitType, App.game.actualGameState);
			unit.state.cargo.Add(App.game.CreateUnit(unit.faction, App.GetUnitTypeByName("ohka"), null, 1, -1, App.game.actualGameState, false));
			unit.state.cargo[0].SetState(App.game.actualGameState).carriedBy = unit;
		}
	}
	
	
	/// <summary>
	/// Commanders are copied before units, so each copied unit can find its commander by id in the
	/// scenario.
	/// </summary>
	private void Init_CampaignCarryOver () {
		if (App.game.campaign != null) {
			// carry over campaign alliance's commander states to new alliances (by id)
			App.game.scenario.campaignUnitIds = new Dictionary<Unit, int>();
			foreach (Commander comm in App.game.campaign.commanders) {
				Commander newComm = new Commander(comm.type, App.game.scenario.GetFactionByType(comm.faction.factionType));
				newComm.id = comm.id;
				newComm.state = (CommanderState)comm.state.Clone();
				App.game.scenario.SetState(App.game.actualGameState).commanders.Add(newComm);
			}
			// create units in new scenario, with corresponding ids/states
			foreach (Unit unit in App.game.campaign.units) {
				// The unit is created in the scenario faction of the same type, and its state is
				// then replaced by a full clone of the campaign state, with history cloned onto
				// the new unit.
				Unit newUnit = App.game.CreateUnit(App.game.scenario.GetFactionByType(unit.faction.factionType), unit.state.unitType, null, unit.state.status, unit.core, App.game.actualGameState, false);
				newUnit.state = unit.state.CloneAll();
				newUnit.history = unit.history.Clone(newUnit, false);
				Commander comm = unit.state.commander;
				// The cloned state still points at the campaign commander, so it is relinked to
				// the scenario copy, and that copy is pointed back at the new unit.
				if (comm != null) {
					newUnit.state.commander = App.game.scenario.GetCommanderById(comm.id, App.game.actualGameState);
					newUnit.state.commander.state.unit = newUnit;
				}
				newUnit.skin = unit.skin;
				// campaignUnitIds maps each new scenario unit back to its campaign unit id.
				App.game.scenario.campaignUnitIds.Add(newUnit, unit.id);
			}
			// carry over faction resources
			foreach (Faction fac in App.game.campaign.factions) {
				// Resources carry over only to factions whose type exists in the scenario.
				Faction newFac = App.game.scenario.GetFactionByType(fac.factionType);
				if (newFac != null) {
					newFac.AddResources(fac.state.resources, App.game.actualGameState);
				}
			}
			foreach (KeyValuePair<string, int> kvp in App.game.campaign.variables) {
				App.game.scenario.variablesCampaign.Add(kvp.Key, kvp.Value);
			}
		} else if (App.game.gameType == App.gameTypes.SP) {
			// apply core allowance (the AI will handle it when starting its turn)
			foreach (Faction faction in App.game.scenario.factions) {
				if (faction.alliance.control == AllianceControl.type.human) {
					faction.SetState(App.game.actualGameState).resources = faction.state.resources + faction.coreFunds;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Runs once when a new scenario begins, after specialisations and movement are initialised.
	/// </summary>
	public void OnNewScenarioStart () {
		Debug.Log("ON SCENARIO START");
		// A seed is recorded only in the starting alliance's phase with an empty buffer, so it
		// becomes the first buffered action. The clock's 64-bit tick count is cast to int, which
		// keeps its low 32 bits.
		if (App.game.scenario.state.currentAlliance.id == App.game.scenario.startingAlliance.id) {
			if (ActionManager.actionBuffer.Count == 0) {
				Debug.Log("ADD RANDOM SEED");
				int seed = (int)DateTime.Now.Ticks;
				Actions.RandomSeed(seed);
			}
		}
		GameState gameState = App.game.actualGameState;
		// territory owner
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			Hex hex = App.game.scenario.hexes[i];
			// For example, a hex with production 4 starts with strength 40; hexes with production
			// 0 or less keep their strength.
			if (hex.production > 0) hex.state.strength = hex.production * 10;
		}
		// bridgeheads
		GameConstructions.CreateBridges();
		// unit movement revert
		foreach (Alliance alliance in App.game.scenario.alliances) {
			GameTransports.RevertAllTransports(alliance, gameState);
		}
		// Every unit starts with full mp, ap and steps, no torpedoes and maximum fuel. Deployed
		// category 1 units of alliances other than the current one start with mp and steps at 0.
		foreach (Unit unit in App.game.scenario.state.units) {
			unit.SetState(gameState).mp = unit.state.unitType.stats.mp;
			unit.SetState(gameState).ap = unit.state.unitType.stats.ap;
			unit.SetState(gameState).steps = unit.state.unitType.stats.GetSteps(unit, gameState);
			unit.SetState(gameState).torpedos = 0;
			if (unit.IsDeployed() && unit.faction.alliance != App.game.scenario.state.currentAlliance) {
				if (unit.state.originalType.category.id == 1) {
					unit.SetState(gameState).mp = 0;
					unit.SetState(gameState).steps = 0;
				}
			}
			unit.SetState(gameState).fuel = GameSupply.GetMaxFuel(unit, gameState);
			if (unit.IsDeployed(gameState)) {
				unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
			}
			unit.ApplyStrengthDifficultyMod(App.game.actualGameState);
			// A unit counts as predeployed when it is placed, or carried by a placed unit.
			// StartTurn uses this flag to tell apart units placed during the deploy phase.
			if (unit.IsDeployed() || (unit.state.carriedBy != null && unit.state.carriedBy.IsDeployed())) {
				unit.predeployed = true;
			}
			if (unit.IsImported()) {
				unit.freshImport = true;
			}
		}
		// supply
		GameSupply.Init();
		// Init triggers fire after supply is set up and before line of sight is initialised.
		GameTriggers.CheckTriggers(gameState, Trigger.events.init);
		
		
		GameLOS.Init();
		GameRadarLOS.Init();
		// The replay snapshot is kept only for game types other than SP and TCP, and the recording
		// snapshot only when the file is not itself a recording.
		if (App.game.gameType != App.gameTypes.SP && App.game.gameType != App.gameTypes.TCP) {
			Replay.SaveGameState();
		}
		if (App.game.fileType != Game.types.recording) {
			Recording.SaveGameState();
		}
	}
	
	
	/// <summary>
	/// The recording snapshot is written only when none exists yet for this game and the file is
	/// not a recording.
	/// </summary>
	public void OnScenarioLoaded () {
		if (!Recording.DoesRecordingExist(App.game) && App.game.fileType != Game.types.recording) {
			Recording.SaveGameState();
		}
		GameTerritory.Setup();
		AI.neverRun = true;
		Pathfinding.pathfindingArrays.InitialiseArrays();
		Replay.SkipKicked();
		GeneralUI.gameUI.OnLoadingCompleted();
		App.map.cityPlateManager.CheckCityPlates(true);
	}
	
	
	public void StartPlay () {
		// The AI plays at start only for a non-human current alliance, and never while a recording
		// is being viewed.
		if (App.game.fileType != Game.types.recording && App.game.scenario.state.currentAlliance.control != AllianceControl.type.human) {
			AI.MakeTurn(App.game.scenario.state.currentAlliance);
		}
		GeneralUI.gameUI.OnPlayStart();
	}
	
	
	/// <summary>
	/// The turn counter advances when the turn is 0 or no deploy phase is active. Otherwise the
	/// deploy phase ends and the turn stays the same: with free deployment, turn 0 becomes 1 with
	/// deployment on, and the next wrap keeps turn 1 and ends deployment.
	/// </summary>
	public void StartTurn (GameState gameState) {
		if (App.game.scenario.State(gameState).turn == 0 || !App.game.scenario.State(gameState).deployPhase) {
			App.game.scenario.SetState(gameState).turn = App.game.scenario.State(gameState).turn + 1;
		} else {
			if (App.game.scenario.state.deployPhase) {
				if (!gameState.IsSimulated()) {
					// audio to indicate that deployment phase is over
					GeneralUI.gameUI.deployPhaseJustEnded = true;
				}
				// The units list is read under the state's reader lock, which the finally block
				// always releases.
				App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
				try{ 
					var units = App.game.scenario.State(gameState).units;
					for (int i = 0; i < units.Count; i++) {
						Unit unit = units[i];
						// Units placed during deployment whose faction has hidden_nests, and that
						// can entrench, set their hex's entrenchment to 10.
						if (!unit.predeployed && unit.IsDeployed(gameState) && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.hidden_nests) && GameEntrenchment.CanUnitEntrench(unit, gameState)) {
							unit.State(gameState).hex.SetState(gameState).entrenchment = 10;
						}
					}
				} finally {
					App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
				}
			} else {
				if (!gameState.IsSimulated()) {
					GeneralUI.gameUI.deployPhaseJustEnded = false;
				}
			}
			App.game.scenario.SetState(gameState).deployPhase = false;
			
			App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
			try{ 
				var units = App.game.scenario.State(gameState).units;
				for (int i = 0; i < units.Count; i++) {
					Unit unit = units[i];
					// Units placed during deployment now reveal their surroundings to their
					// alliance. Core units bought this deployment get a commissioned history entry
					// with the scenario name and date.
					if (!unit.predeployed && unit.IsDeployed(gameState)) {
						GameLOS.VisibilityIncreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState:gameState);
						GameRadarLOS.VisibilityIncreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState:gameState, temporarily:false);
						if (unit.core != -1 && unit.State(gameState).newPurchase) {
							unit.history.AddHistory(new List<string>(){"commissioned", "", Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.State(gameState).date.ToString()});
						}
						unit.SetState(gameState).newPurchase = false;
						if (!gameState.IsSimulated()) {
							unit.freshImport = false;
						}
					}
				}
			} finally {
				App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
			}
		}
		// game time
		if (!gameState.IsSimulated()) {
			foreach (Alliance alliance in App.game.scenario.alliances) {
				alliance.stats.UpdateStats(alliance);
			}
		}
		// Turn 1 keeps the starting date. A positive daysPerTurn advances that many days each
		// turn. A negative one advances one day when turn - 1 is a multiple of it: with -3, turn 4
		// gives 3 % -3 = 0 and advances, while turn 5 gives 4 % -3 = 1 and does not.
		if (App.game.scenario.State(gameState).turn > 1) {
			App.game.scenario.SetState(gameState).prevDate = App.game.scenario.State(gameState).date.Copy();
			if (App.game.scenario.daysPerTurn > 0) {
				App.game.scenario.SetState(gameState).date.AdvanceDays(App.game.scenario.daysPerTurn);
			} else if (App.game.scenario.daysPerTurn < 0 && (App.game.scenario.State(gameState).turn - 1) % App.game.scenario.daysPerTurn == 0) {
				App.game.scenario.SetState(gameState).date.AdvanceDays(1);
			}
			GameResources.EndTurn(gameState);
		}
	}
	
	
	public void EndTurn (GameState gameState) {
	}
	
	
	public void EndPhase (GameState gameState) {
		// EndTurn is called when the next alliance in order is the starting alliance, meaning the
		// round is complete.
		if (App.game.scenario.State(gameState).currentAlliance.GetNextAlliance().id == App.game.scenario.startingAlliance.id) {
			EndTurn(gameState);
		}
		// Simulated states, single player, TCP, recordings and an active victory check all advance
		// straight away; the branches below handle PBEM play.
		if (gameState.IsSimulated() || (App.game.gameType == App.gameTypes.SP) || App.game.gameType == App.gameTypes.TCP || App.game.fileType == Game.types.recording || victoryCheck) {
			StartPhase(gameState);
		} else if (App.game.scenario.state.currentAlliance.IsPlayerAlliance()) {
			// the next Actions (in the buffer) are player actions. the end of the phase has been reached
			if (Replay.mode == Replay.modes.inactive) {
				// no more player actions. ready for new action input
				print("WRAP UP REPLAY");
				// With playback finished in the player's phase, the current state is applied. If
				// the game is not over, StartPhase begins the victory-check pass; a game that is
				// over finalises the turn file and returns.
				Replay.ApplyCurrentGameState(App.game.fileName);
				if (App.game.scenario.playerAlliance.player.active) {
					if (!App.game.scenario.IsGameOver()) {
						backupTurn = App.game.scenario.state.turn;
						backupPlayer = App.game.scenario.playerAlliance.GetNextHumanAlliance(App.game.scenario);
						victoryCheck = true;
						StartPhase(gameState);
					} else {
						Replay.DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(App.game.fileName, false);
						return;
					}
				} else {
					// An inactive player alliance ends here through OnGameOver(0) without
					// advancing the phase.
					GeneralUI.gameUI.OnGameOver(0);
				}
			} else {
				if (ActionManager.skipKicked) {
					// someone was kicked, cut the last few actions and end phase early
					print("CUTTING KICKED DATA");
					ActionManager.skipKicked = false;
					// The buffer position and playback start move back three entries, and replay
					// pauses instead of advancing.
					Replay.playbackStartingPoint = ActionManager.bufferPosition - 3;
					ActionManager.bufferPosition -= 3;
					Replay.Pause ();
					return;
				}
				else StartPhase(gameState);
			}
		} else if (App.game.scenario.State(gameState).currentAlliance.id == App.game.scenario.playerAlliance.GetNextHumanAlliance(App.game.scenario).id) {
			// my own turn was played back and finished, now start entering next actions
			print ("cutting data from buffer");
			// cut the buffer data for efficiency reasons
			Replay.SaveGameState();
			// The player's own recorded phase has finished playing back; the snapshot is saved and
			// playback start points are moved so later replays skip the earlier buffer.
			Replay.playbackStartingPoint = ActionManager.bufferPosition - 3;
			Replay.playbackStartingAction = ActionManager.actionsPlayedCount - 2;
			StartPhase(gameState);
		} else {
			// next alliance is not my own, since that situation is covered above
			StartPhase(gameState);
		}
	}
	
	
	/// <summary>
	/// Territory capture by zone of control applies only from turn 2, and conceding runs only on
	/// the real state. Category 1 units of the given alliance that stayed idle lose all their
	/// steps.
	/// </summary>
	public void EndPhaseGameplay (Alliance alliance, GameState gameState) {
		if (App.game.scenario.State(gameState).turn > 1) {
			GameTerritory.CaptureZoC(App.game.scenario.State(gameState).currentAlliance, gameState);
		}
		if (!gameState.IsSimulated()) {
			GameTerritory.ConcedeInhospitable (App.game.scenario.State(gameState).currentAlliance, gameState);
			GameTerritory.AutoConcedeGaps (App.game.scenario.State(gameState).currentAlliance, gameState);
		}
		AbilitySwitch.RevertTypes(App.game.scenario.State(gameState).currentAlliance, gameState);
		
		App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
		try {
			var units = App.game.scenario.State(gameState).units;
			for (int i = 0; i < units.Count; i++) {
				// land unit efficiency
				if (units[i].faction.alliance.id == alliance.id && units[i].State(gameState).unitType.category.id == 1 && units[i].WasIdle(gameState)) {
					units[i].SetState(gameState).steps = 0;
				}
			}
		} finally {
			App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
		}
	}
	
	
	/// <summary>
	/// The outgoing alliance's end-of-phase gameplay runs before currentAlliance moves on, so it
	/// still acts on that alliance.
	/// </summary>
	public void StartPhase (GameState gameState) {
		if (!gameState.IsSimulated()) {
			phaseProcessing = true;
		}
		EndPhaseGameplay (App.game.scenario.State(gameState).currentAlliance, gameState);
		
		Alliance alliance = App.game.scenario.State(gameState).currentAlliance.GetNextAlliance();
		App.game.scenario.SetState(gameState).currentAlliance = alliance;
		if (alliance.id == App.game.scenario.startingAlliance.id) {
			StartTurn(gameState);
		}
		if (App.game.gameType == App.gameTypes.PBEM && alliance.player != null && !alliance.player.active) {
			print("PASSING NATIONS TO ALLY");
		}
		// While deploying, the per-phase systems and unit resets are skipped and only the turn
		// triggers below run.
		if (!App.game.scenario.State(gameState).deployPhase) {
			if (gameState.IsSimulated()) {
				// For a simulated state, SetState is touched on every hex before the phase systems
				// run.
				for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
					App.game.scenario.hexes[i].SetState(gameState);
				}
			}
			GameExitPoints.StartPhase (alliance, gameState);
			// unit movement revert
			GameTransports.RevertAllTransports(alliance, gameState);
			// submarine AI: add the "surface" action
			AbilitySubmarine.SurfaceDepletedSubs(alliance, gameState);
			// process points: add "exit" points to units that are in hexes that are process points
			GameCapturePoints.OnPhaseStart(alliance, gameState);
			// supply
			GameSupply.PhaseSupplyEffects(alliance, gameState);
			// commanders
			GameCommanders.PhaseStart (alliance, gameState);
			// efficiency
			GameEfficiency.UpdateEfficiency(alliance, gameState);
			// Efficiency, entrenchment and abilities update for the new alliance before its unit
			// points are reset.
			GameEntrenchment.UpdateEntrenchment(alliance, gameState);
			Abilities.StartPhase(alliance, gameState);
			
			App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
			try {
				var units = App.game.scenario.State(gameState).units;
				for (int i = 0; i < units.Count; i++) {
					// AP / MP
					if (units[i].faction.alliance.id == alliance.id) {
						UnitState unitState = (UnitState)units[i].SetState(gameState);
						unitState.mp = GameMovement.GetUnitMaxMP(units[i], gameState);
						if (units[i].IsDeployed(gameState)) {
							unitState.SetPrevHex(unitState.hex, gameState);
						}
						// Negative steps count a construction down. For example, steps -2 becomes
						// -1 with ap 0; on the next phase -1 becomes 0, the unit switches back to
						// its original type and regains full ap.
						if (unitState.steps <= -1) {
							// construction
							unitState.steps = unitState.steps + 1;
							unitState.ap = 0;
							if (unitState.steps == 0) {
								units[i].SwitchTo(unitState.originalType, gameState);
								unitState.ap = unitState.unitType.stats.ap;
								if (!gameState.IsSimulated()) {
									GeneralUI.gameUI.OnConstructionCompleted(units[i]);
								}
							}
						} else {
							// no construction
							unitState.steps = unitState.unitType.stats.GetSteps(units[i], gameState);
							unitState.ap = unitState.unitType.stats.ap;
						}
					}
					// other alliances
					else {
						// For other alliances, units under construction are left alone. A category
						// 1 unit gets 1 step and 1 ap only if its mp is still at full type mp,
						// otherwise 0 and 0; all other categories get 1 and 1.
						if (units[i].State(gameState).steps < 0) continue;
						if (units[i].State(gameState).unitType.category.id == 1) {
							UnitState unitState = (UnitState)units[i].SetState(gameState);
							if (unitState.mp == unitState.unitType.stats.mp) {
								unitState.steps = 1;
								unitState.ap = 1;
							} else {
								unitState.steps = 0;
								unitState.ap = 0;
							}
						} else {
							UnitState unitState = (UnitState)units[i].SetState(gameState);
							unitState.steps = 1;
							unitState.ap = 1;
						}
					}
				}
			} finally {
				App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
			}
			// Line of sight is refreshed after unit points are set.
			GameLOS.PhaseStart(alliance, gameState);
			GameRadarLOS.PhaseStart(alliance, gameState);
		}
		GameTriggers.CheckTriggers(gameState, Trigger.events.turn);
		
		if (!gameState.IsSimulated()) {
			// Victory conditions are checked only during live play of an unfinished game.
			if (!App.game.scenario.IsGameOver() && Replay.mode == Replay.modes.inactive) {
				GameVictoryConditions.CheckConditions(false);
			}
			if (victoryCheck) {
				// During a victory check, an alliance with id 2 or more that has no player or an
				// active player triggers the final save of the turn file, and the method returns
				// there.
				if (!App.game.scenario.IsGameOver() && alliance.id >= 2) {
					if (alliance.player == null || alliance.player.active) {
						// this is where the current game is saved, and a thread is spawned to produce the final .pbem.zip file for it.
						Replay.DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(App.game.fileName, true);
						return;
					}
				}
				// Any other alliance's phase is ended by queuing a seed and an end-phase action,
				// which repeats until the player's alliance is reached.
				if (alliance.id != App.game.scenario.playerAlliance.id && !App.game.scenario.IsGameOver()) {
					// not my alliance: next player replay phase (until my player is reached)
					ActionManager.AddAction (new RandomSeedAction ((int)DateTime.Now.Ticks));
					ActionManager.AddAction (new EndPhaseAction ());
					return;
				}
			}
			else {
				// An AI alliance runs only when CheckRunAI allows it and the game is not over;
				// with skipAI set, its phase is ended through queued actions instead.
				if (alliance.control == AllianceControl.type.ai) {
					if (AI.CheckRunAI(alliance) && !App.game.scenario.IsGameOver()) {
						if (skipAI || App.game.scenario.IsGameOver()) {
							Debug.Log("Skipping AI");
							ActionManager.AddAction (new RandomSeedAction ((int)DateTime.Now.Ticks));
							ActionManager.AddAction (new EndPhaseAction ());
						}
						else AI.MakeTurn (App.game.scenario.State(gameState).currentAlliance);
					}
				} else if (Replay.mode == Replay.modes.inactive && alliance.player != null && !alliance.player.active && alliance.GetNextHumanAlliance(App.game.scenario).id == App.game.scenario.playerAlliance.id) {
					Debug.Log("Ending turn for inactive human player");
					ActionManager.AddAction (new RandomSeedAction ((int)DateTime.Now.Ticks));
					ActionManager.AddAction (new EndPhaseAction ());
				}
			}
			phaseProcessing = false;
			GeneralUI.gameUI.OnPhaseStart(alliance);
		}
	}
	
	
	/// <summary>
	/// Marks the local player inactive; if no opposing players remain, the outcome is set to
	/// defeatMajor. TCP participants are told the player left, and the phase is then ended through
	/// queued actions.
	/// </summary>
	public void Resign () {
		App.game.scenario.playerAlliance.player.active = false;
		if (GameVictoryConditions.NoMoreOpposingPlayers()) {
			App.game.scenario.outcome = GameVictoryConditions.defeatMajor;
		}
		App.scenarioController.backupTurn = App.game.scenario.state.turn;
		if (App.game.gameType == App.gameTypes.TCP) {
			TCPData tcpData = new TCPData (TCPData.contents.leave);
			App.tcpip.SendParticipants(tcpData);
		}
		ActionManager.AddAction (new RandomSeedAction ((int)DateTime.Now.Ticks));
		ActionManager.AddAction (new EndPhaseAction ());
	}
	
	
	/// <summary>
	/// Acts only on the real state and on alliances with id 2 or more. It takes over the current
	/// alliance when controlAllAlliances is set, or in multiplayer when that alliance is an
	/// inactive human ally of the player.
	/// </summary>
	public void SetControlAll (GameState gameState) {
		if (!gameState.IsSimulated()) {
			Alliance alliance = App.game.scenario.state.currentAlliance;
			if (alliance.id >= 2) {
				if (controlAllAlliances || ((App.game.gameType != App.gameTypes.SP) && alliance.control == AllianceControl.type.human && !alliance.player.active && alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))) {
					ChangePlayerAlliance (alliance, true);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Animations are stopped before the switch. Each placed unit is then shown or hidden by its
	/// visibility to the new alliance, and the fog of war is refreshed.
	/// </summary>
	public void ChangePlayerAlliance (Alliance alliance, bool changeControl) {
		if (App.game.scenario.playerAlliance == alliance) return;                              // no changes
		Map.GetAnimationControl().TerminateAllAnimations();
		App.game.scenario.playerAlliance = alliance;
		// change alliance
		if (changeControl) {
			alliance.control = AllianceControl.type.human;
		}
		// update all unit visuals
		for (int i = 0; i < App.game.scenario.state.units.Count; i++) {
			Unit unit = App.game.scenario.state.units[i];
			if (unit.IsDeployed()) {
				if (GameLOS.IsUnitVisible(unit, alliance, App.game.actualGameState)) {
					GeneralUI.gameUI.OnUnitRevealed(unit, alliance);
				} else {
					GeneralUI.gameUI.OnUnitHidden(unit, alliance);
				}
			}
		}
        App.map.FoW.Update();
	}
	
	
	/// <summary>
	/// Moves every faction of the alliance to the first other alliance in its team; alliances with
	/// no team, or alone in their team, are left unchanged.
	/// </summary>
	public void PassControlToAlly (Alliance alliance) {
		if (alliance.team != null && alliance.team.alliances.Count > 1) {
			foreach (Alliance ally in alliance.team.alliances) {
				if (ally.id != alliance.id) {
					// save factions in an array to avoid sorting during foreach loop
					Faction[] factionsToChange = new Faction[alliance.factions.Count];
					for (int i = 0; i < alliance.factions.Count; i++) {
						factionsToChange[i] = alliance.factions[i];
					}
					// change factions to a different alliance
					for (int i = 0; i < factionsToChange.Length; i++) {
						factionsToChange[i].SetAlliance (ally);
					}
					break;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Scenario mode links and initialises the GameUI component, and editor mode links EditorUI;
	/// any other mode links nothing.
	/// </summary>
	private void LinkUI () {
		if (App.mode == App.modes.scenario) {
			GeneralUI.SetCurrentUI (UI.GetComponent<GameUI>());
			GeneralUI.gameUI.Init();
		} else if (App.mode == App.modes.editor) {
			GeneralUI.SetCurrentUI (UI.GetComponent<EditorUI>());
		}
	}
}
