using System;
using System.Collections.Generic;

//generic scenario class, for missions and skirmish games
public class Scenario
{
	//flag for official scenario
	public bool official = false;
	//filename of scenario file
	public string fileName = GeneralUI.emptyString;
	//if skirmish, type of the map
	public SkirmishMap skirmishMap;

	//true if scenario has been designed for old models so it needs to avoid any model assigned after a certain date
	public bool invalidSkirmishModels = false;

	//flag to indicate that each computer player will get a handicap mod on its strength
	public bool allAIGetStrengthDifficultyMod = false;

	//mod used by scenario, either the default game or a mod
	public string mod;

	//sub-path to the filename
	public string filePath = GeneralUI.emptyString;

	//array of all game hexes
	public FragmentedArray<Hex> hexes;

	//array of players
	public List<Player> players = new List<Player>();

	//array of teams
	public List<Team> teams = new List<Team>();

	//array of initial alliances
	public List<Alliance> alliances = new List<Alliance>();

	//array of all factions
	public List<Faction> factions = new List<Faction>();

	//alliance of local human player during the game
	public Alliance playerAlliance;

	//alliance at the start of the game, needed if someone goes defeated during the game
	public Alliance startingAlliance;

	//array of all triggers
	public List<Trigger> triggers = new List<Trigger>();

	//array of folders for triggers
	public List<TriggerFolder> folders = new List<TriggerFolder>();

	//scenario dimentions for terrain maps
	public int mapHexWidth;
	public int mapHexHeight;

	//array of all capture points
	public List<CapturePoint> capturePoints = new List<CapturePoint>();

	//array of deployment hexes outside the main map for ground units
	public List<DeployPoint> deployPoints = new List<DeployPoint>();

	//array of exit hexes off the main map for ground units
	public List<ExitPoint> exitPoints = new List<ExitPoint>();

	//default turn limit
	public int turnLimit = 10;

	//number of days per game turn
	public int daysPerTurn = 1;

	//the default terrain type scenario is played on
	public TerrainType defaultTerrain;

	//the scenario outcome, -1 while not set
	public int outcome = -1;

	//scenario variables that govern scenario flow, trigger variables are checked in triggers and set with set variable effect
	public Dictionary<string, int> variablesScenario = new Dictionary<string, int>();

	//campaign variables
	public Dictionary<string, int> variablesCampaign = new Dictionary<string, int>();

	public string nextBranch;

	//id generation counters for dynamic data
	public int currentFolderId = 1;

	//used to link unit data between campaign and scenario
	public Dictionary<Unit, int> campaignUnitIds;

	public int currentFactionId;
	public int currentTriggerId;
	public int currentObjectiveId;
	public int currentEffectId;

	public byte focusedField;
	public bool allowFreeDeployment;
	public bool sharedFlags;

	//flag for victory execution on the final turn
	public bool playToLimit;

	//no upkeep if flag is set to FALSE
	public bool useUpkeep;

	public byte ambient;

	//if trigger from giveWin effect was fired in interactive game
	public bool giveWin;

	public bool noFoW;

	public ScenarioState state;

	public Map map;

	public List<SupplyRegion> regions = new List<SupplyRegion>();

	public Scenario(string name)
	{
		fileName = name;
		state = new ScenarioState();
	}

	public Scenario()
	{
		state = new ScenarioState();
	}

	public Scenario(bool official)
	{
		this.official = official;
		state = new ScenarioState();
	}

	public string GetFullPath()
	{
		string root;
		if (official) root = App.contentFolder; else if (App.mod != null && App.mod.uniqueScenarios) root = App.mod.folder; else root = App.docsFolder;
		return root + filePath;
	}

	//returns a root path for given scenario file type
	public static string GetDefaultRoot(bool official)
	{
		if (official) return App.contentFolder; else if (App.mod != null && App.mod.uniqueScenarios) return App.mod.folder; else return App.docsFolder;
	}

	//scenario variable setter
	public void SetScenarioVariable(string name, int val)
	{
		if (variablesScenario.ContainsKey(name)) variablesScenario[name] = val; else variablesScenario.Add(name, val);
	}

	//scenario variable getter
	public int GetVariableScenario(string name)
	{
		if (variablesScenario.ContainsKey(name)) return variablesScenario[name]; else return 0;
	}

	//campaign variable setter
	public void SetCampaignVariable(string name, int val)
	{
		if (variablesCampaign.ContainsKey(name)) variablesCampaign[name] = val; else variablesCampaign.Add(name, val);
	}

	//campaign variable getter
	public int GetVariableCampaign(string name)
	{
		if (variablesCampaign.ContainsKey(name)) return variablesCampaign[name]; else return 0;
	}

	public Player GetPlayerById(int id)
	{
		for (int j = 0; j < players.Count; j++)
		{
			if (players[j].id == id) return players[j];
		}
		return null;
	}

	public Player GetPlayerByName(string name)
	{
		for (int j = 0; j < players.Count; j++)
		{
			if (players[j].name == name) return players[j];
		}
		return null;
	}

	public Alliance GetAllianceById(int id)
	{
		for (int j = 0; j < alliances.Count; j++)
		{
			if (alliances[j].id == id) return alliances[j];
		}
		return null;
	}

	public Alliance GetAllianceByName(string aName)
	{
		for (int j = 0; j < alliances.Count; j++)
		{
			if (alliances[j].name == aName) return alliances[j];
		}
		return null;
	}

	//faction id getter
	public int AssignNextFactionId()
	{
		currentFactionId++;
		return currentFactionId - 1;
	}

	public Faction GetFactionById(int id)
	{
		for (int j = 0; j < factions.Count; j++)
		{
			if (factions[j].id == id) return factions[j];
		}
		return null;
	}

	public Faction GetFactionByType(FactionType type)
	{
		for (int j = 0; j < factions.Count; j++)
		{
			if ((object)factions[j].factionType == (object)type) return factions[j];
		}
		return null;
	}

	public Faction GetFactionByName(string factionName)
	{
		for (int j = 0; j < factions.Count; j++)
		{
			if (factions[j].factionType.name == factionName) return factions[j];
		}
		return null;
	}

	public Unit GetUnitById(int id, GameState gameState)
	{
		App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
		try
		{
			for (int j = 0; j < State(gameState).units.Count; j++)
			{
				if (State(gameState).units[j].id == id) return State(gameState).units[j];
			}
		}
		finally
		{
			App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
		}
		return null;
	}

	public Commander GetCommanderById(int id, GameState gameState)
	{
		for (int j = 0; j < State(gameState).commanders.Count; j++)
		{
			if (State(gameState).commanders[j].id == id) return State(gameState).commanders[j];
		}
		return null;
	}

	public Construction GetConstructionById(int id, GameState gameState)
	{
		for (int j = 0; j < hexes.Length; j++)
		{
			foreach (Construction construction in hexes[j].State(gameState).constructions)
			{
				if (construction.id == id) return construction;
			}
		}
		return null;
	}

	//exit the scenario and return back to map
	public void Exit()
	{
		//if campaign record outcome and stats
		if (outcome != -1)
		{
			if (App.game.campaign != null)
			{
				App.game.campaign.previousDifficulty = App.game.difficulty;

				if (campaignUnitIds == null) App.game.campaign.units.Clear(); //if we dont have ids
				foreach (Faction faction in App.game.campaign.factions)
				{
					faction.state.units.Clear();
				}
				List<Unit> campaignUnit = new List<Unit>();

				//fill the destroyed unit fillers on factions and upkeep on each unit
				foreach (Unit unit in state.units)
				{
					if (unit.core == -1) //an auxiliary commander
					{
						if (unit.state.commander != null) GameCommanders.DetachCommanderInstant(unit.state.commander, App.game.actualGameState);
						continue;
					}

					//reset some flags
					unit.predeployed = false;
					unit.sleep = 0;

					if (!unit.IsDead())
					{
						unit.SetState(App.game.actualGameState).cargo.Clear(); //clear cargo

						//set the unit undeployed if not out of game
						if (unit.IsDeployed()) unit.Undeploy(App.game.actualGameState);
						else
						{
							unit.SetState(App.game.actualGameState).carriedBy = null;

							//mark exited unit to be added again
							if (unit.IsExited()) unit.SetState(App.game.actualGameState).status = 1;
						}

						//also consume his resources and reset his supply
						unit.SetState(App.game.actualGameState).mp = unit.state.unitType.stats.mp;
						unit.SetState(App.game.actualGameState).ap = unit.state.unitType.stats.ap;
						unit.SetState(App.game.actualGameState).steps = unit.state.unitType.stats.GetSteps(unit, App.game.actualGameState);
						unit.SetState(App.game.actualGameState).lastAction = 0;
						unit.SetEfficiency(100, App.game.actualGameState);
						GameSupply.ResetUnitSupply(unit, App.game.actualGameState);
					}
					else
					{
						unit.state.status = 5;
					}
					unit.SetState(App.game.actualGameState).SetPrevHex(null, App.game.actualGameState);
					unit.SetState(App.game.actualGameState).efficiency = 100;

					//convert any switch-altered units to their original type
					if (AbilitySwitch.HasUnitTypeSwitchType(unit.state.originalType, AbilitySwitch.types.amphibious)
					&& unit.state.originalType.category.id == 1) unit.SetState(App.game.actualGameState).originalType = unit.state.originalType.switchTypes[AbilitySwitch.types.amphibious].unitType;
					unit.SetState(App.game.actualGameState).unitType = unit.state.originalType;

					unit.history.murderer = null;

					//copy stats
					Unit originalUnit = App.game.campaign.GetUnitById(GetCampaignUnitId(unit));
					if (originalUnit != null)
					{
						for (int j = 0; j < unit.history.kills.Length; j++)
						{
							unit.history.kills[j] += originalUnit.history.kills[j];
							unit.history.damage[j] += originalUnit.history.damage[j];
						}
						unit.history.casualties += originalUnit.history.casualties;
						unit.history.battles += originalUnit.history.battles;
					}

					//assign campaign core and faction here
					Faction newFaction = App.game.campaign.GetFactionByType(unit.faction.factionType);
					if (newFaction != null)
					{
						foreach (Core core in App.game.campaign.cores)
						{
							if (core.factions.Contains(newFaction))
							{
								unit.faction = newFaction;
								campaignUnit.Add(unit);
								newFaction.state.units.Add(unit);
							}
						}
					}
				}
				App.game.campaign.units = campaignUnit;

				//set some fund to campaign factions
				foreach (Faction faction in playerAlliance.factions)
				{
					foreach (Core core in App.game.campaign.cores)
					{
						foreach (Faction newFaction in core.factions)
						{
							if (faction.factionType.id == newFaction.factionType.id)
							{
								newFaction.state.resources = faction.state.resources;
								newFaction.state.resources += faction.auxInvestements * 50 / 100;
								if (turnLimit - state.turn > 0) newFaction.state.resources += faction.state.income * (turnLimit - state.turn);

								//also update spec pts
								newFaction.specialisationPoints += faction.specialisationPoints;
								newFaction.specialisationPointsIncrement = faction.specialisationPoints;
								break;
							}
						}
					}
				}

				//transit commander to campaign
				App.game.campaign.commanders.Clear();
				foreach (Commander commander in State(App.game.actualGameState).commanders)
				{
					Faction newFaction = App.game.campaign.GetFactionByType(commander.faction.factionType);
					foreach (Core core in App.game.campaign.cores)
					{
						if (core.factions.Contains(newFaction))
						{
							commander.faction = newFaction;
							App.game.campaign.commanders.Add(commander);
						}
					}
				}

				//copy scenario variables to campaign vars
				foreach (KeyValuePair<string, int> entry in variablesCampaign)
				{
					if (App.game.campaign.variables.ContainsKey(entry.Key)) App.game.campaign.variables[entry.Key] = entry.Value;
					else App.game.campaign.variables.Add(entry.Key, entry.Value);
				}
			}
		}

		if (App.mode != App.modes.editor) GeneralUI.gameUI.OnScenarioExit();

		if (App.game.campaign != null && IsGameOver())
		{
			App.mode = App.modes.campaign;
			UnityEngine.Application.LoadLevel("Campaign");
		}
		else
		{
			App.mode = App.modes.menu;
			UnityEngine.Application.LoadLevel("Menu");
		}
	}

	public Objective GetObjectiveById(int id)
	{
		for (int i = 0; i < alliances.Count; i++)
		{
			for (int j = 0; j < alliances[i].objectives.Count; j++)
			{
				if (alliances[i].objectives[j].id == id) return alliances[i].objectives[j];
			}
			for (int j = 0; j < alliances[i].objectives2.Count; j++)
			{
				if (alliances[i].objectives2[j].id == id) return alliances[i].objectives2[j];
			}
		}
		return null;
	}

	//get a unit id from campaign scenario
	public int GetCampaignUnitId(Unit unit)
	{
		if (App.game.campaign != null) //only for campaign
		{
			if (campaignUnitIds != null) //if we have the dict
			{
				if (campaignUnitIds.ContainsKey(unit)) return campaignUnitIds[unit];
			}
			else return -2;
		}
		return -1;
	}

	//returns true if the game is in the outcome state
	public bool IsGameOver()
	{
		return outcome != -1;
	}

	public IReadOnlyScenarioState State(GameState gameState)
	{
		return gameState.GetScenarioState();
	}

	public IWritableScenarioState SetState(GameState gameState)
	{
		return gameState.SetScenarioState();
	}

	public ScenarioState AccessState( GameState gameState )
	{
		return (ScenarioState)gameState.GetScenarioState();
	}
}
