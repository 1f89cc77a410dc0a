using UnityEngine;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
	public enum modes { none, selection, addchat, viewchat, briefing, turnreport, replay, ai, upload }
	public modes mode;

	public bool myTurn;

	public int mainWidth = 1024;
	public int mainHeight = 160;
	public int centerWidth = 584;
	public int centerHeight = 146;
	public int posX;
	public int posY;

	public GameUITemplate UItemplate;
	public GameObject smallTemplate;
	public GameObject largeTemplate;

	public Unit selectedUnit;
	public UnitType selectedUnitType;
	public Commander selectedCommander;
	public Hex selectedHex;
	public Unit hoveredUnit;
	public UnitType hoveredUnitType;
	public bool selectPurchased;

	public int actionButton = 0;
	public int selectButton = 0;

	public Dictionary<Hex, HexActionMarker> actionMarkers = new Dictionary<Hex, HexActionMarker>();
	public GameObject hexMarkerPrefab;
	public GameObject deployMarker;
	public GameObject deployRedMarker;
	public GameObject enterWaterMarker;
	public GameObject escapeMarker;
	public GameObject targetMarker;
	public GameObject torpedoMarker;
	public GameObject AAFireMarker;
	public GameObject friendlySupport;
	public GameObject enemySupport;
	public GameObject commanderEmblem;

	public UnitAbilities abilities;
	public CombatType abilityCombatType;
	public MovePathArrow movePathArrow;
	public int lastMovePathMP;

	public ForceManager forceManager;
	public ArrowPointerManager arrowPointers;
	public Chat chat;
	public string chatText = GeneralUI.emptyString;

	public Minimap minimap;
	public TopUI topUI;
	public TurnReportPanel turnReport;
	public AnnouncementPopup announcement;
	public EventPanel eventPanel;
	public InfoPanel infoPanel;
	public TerrainInfoPanel terrainInfo;
	public PreTurnPopup preTurnPopup;
	public PrognosisManager prognosisManager;
	public NewEquipmentPanel newEquipmentPanel;
	public RenamePanel renamePanel;
	public SerialPrompt serialPrompt;
	public CommanderBoxes commanderBoxes;

	public bool deployPhaseJustEnded;
	public bool noMoreMoves;
	public bool hasAirUnits;

	public GUIStyle fieldButton0;
	public GUIStyle fieldButton1;
	public GUIStyle[] styleFlag24;
	public string turnTooltip = "tooltip_end_turn";

	public void Prepare()
	{
		forceManager = new ForceManager();
		arrowPointers = new ArrowPointerManager();
		abilities = new UnitAbilities();
		movePathArrow = new MovePathArrow();
		chat = new Chat(false);

		GameObject template = smallTemplate;
		if (Screen.width >= 1280 && Screen.height >= 960)
		{
			template = largeTemplate;
		}
		UItemplate = template.GetComponent<GameUITemplate>();
		template.SetActive(true);
		GeneralUI.popupHeightOffset = mainHeight;
	}

	public void Init()
	{
		mode = modes.selection;
		myTurn = false;

		styleFlag24 = new GUIStyle[App.factionTypes.Count];
		foreach (FactionType type in App.factionTypes)
		{
			styleFlag24[type.id] = new GUIStyle();
			styleFlag24[type.id].normal.background = type.flag24;
		}

		Settings.SetRightClickActions(Settings.rightClickActions);
	}

	System.Collections.IEnumerator Start()
	{
		yield return null;
		App.map.cameraControl.Init();
		App.map.cameraControl.enabled = true;
		if (App.scenarioController.briefing)
		{
			mode = UItemplate is GameUILarge ? modes.turnreport : modes.briefing;
		}
		App.scenarioController.StartPlay();
	}

	void Update()
	{
		if (UItemplate != null && UItemplate.visible && Input.mousePosition.y < mainHeight)
		{
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}

	public void CallGUI()
	{
		topUI.callGUI();

		if (myTurn && UItemplate.visible && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape)
		{
			if (selectedCommander != null)
			{
				OnCommanderDeselect();
			}
			else if (selectedUnit != null)
			{
				CursorActions.DeselectUnit();
			}
		}
	}

	public static int GetAirSupplyReserve(UnitType unitType, GameState gameState, Alliance alliance)
	{
		if (unitType.carrierClasses != null && unitType.carrierClasses[0].id == 13)
		{
			return App.game.scenario.State(gameState).carrierSupplyRegion[alliance.id].SpareCapacity();
		}
		return App.game.scenario.State(gameState).airfieldSupplyRegion[alliance.id].SpareCapacity();
	}

	// Markers

	public void AddMarker(GameObject prefab, HexActionMarker.Types type, Hex hex)
	{
		if (actionMarkers.ContainsKey(hex))
		{
			Destroy(actionMarkers[hex].gameObject);
			actionMarkers.Remove(hex);
		}
		GameObject obj = (GameObject)Instantiate(prefab, hex.coordinates, Quaternion.identity);
		obj.SetActive(true);
		HexActionMarker marker = obj.GetComponent<HexActionMarker>();
		if (marker == null)
		{
			marker = obj.AddComponent<HexActionMarker>();
		}
		marker.type = type;
		actionMarkers.Add(hex, marker);
	}

	public void ClearMarkers()
	{
		foreach (HexActionMarker marker in actionMarkers.Values)
		{
			Destroy(marker.gameObject);
		}
		actionMarkers.Clear();
		abilityCombatType = null;
	}

	public void DisplayAttackRange(Unit unit, int range)
	{
		foreach (Hex hex in Map.GetHexesInRange(unit.state.hex, range))
		{
			if (!actionMarkers.ContainsKey(hex))
			{
				AddMarker(hexMarkerPrefab, HexActionMarker.Types.potential, hex);
			}
		}
	}

	private void DisplayUnitActions(Unit unit)
	{
		ClearMarkers();
		if (unit == null || !myTurn || unit.faction.alliance.id != App.game.scenario.playerAlliance.id)
		{
			return;
		}
		GameState gameState = App.game.actualGameState;
		if (!unit.IsDeployed())
		{
			foreach (Hex hex in GameDeployment.GetValidDeploymentHexes(unit, true, gameState))
			{
				AddMarker(deployMarker, HexActionMarker.Types.deploy, hex);
			}
			return;
		}
		if (App.game.scenario.state.deployPhase)
		{
			return;
		}
		foreach (Hex hex in unit.state.steps > 0 ? GameMovement.GetUnitMoves(unit, true, false, gameState) : new List<Hex>())
		{
			AddMarker(hexMarkerPrefab, HexActionMarker.Types.move, hex);
		}
		foreach (Hex hex in GameRailMovement.GetUnitRailMoves(unit, true, gameState))
		{
			AddMarker(hexMarkerPrefab, HexActionMarker.Types.rail, hex);
		}
		foreach (Hex hex in GameEmbark.GetUnitEmbarks(unit, gameState))
		{
			AddMarker(enterWaterMarker, HexActionMarker.Types.embark, hex);
		}
		foreach (Hex hex in GameEmbark.GetUnitDisembarks(unit, gameState) ?? new List<Hex>())
		{
			AddMarker(deployMarker, HexActionMarker.Types.disembark, hex);
		}
		foreach (Hex hex in GameTargetting.GetUnitTargets(unit, gameState))
		{
			AddMarker(targetMarker, HexActionMarker.Types.attack, hex);
		}
		foreach (Hex hex in GameTransports.CanUseTransport(unit, gameState) ? GameMovement.GetTransportMoves(unit, true, gameState) : new List<Hex>())
		{
			if (!actionMarkers.ContainsKey(hex))
			{
				AddMarker(hexMarkerPrefab, HexActionMarker.Types.transport, hex);
			}
		}
		foreach (Hex hex in GameSurfaceMovement.GetMoves(unit, true, gameState))
		{
			if (!actionMarkers.ContainsKey(hex))
			{
				AddMarker(hexMarkerPrefab, HexActionMarker.Types.surface, hex);
			}
		}
		if (unit.state.unitType.tunneling && unit.state.steps > 0)
		{
			List<Hex> exits = new List<Hex>();
			bool entrance = false;
			foreach (Unit tunnel in App.game.scenario.State(gameState).units)
			{
				if (!tunnel.IsDeployed() || !tunnel.state.unitType.tunnel || !tunnel.IsAlliedToAlliance(unit.faction.alliance))
				{
					continue;
				}
				if (Map.GetHexDistance(tunnel.state.hex, unit.state.hex) == 1)
				{
					entrance = true;
				}
				else
				{
					exits.AddRange(tunnel.state.hex.GetNeighboursArray());
				}
			}
			foreach (Hex hex in exits)
			{
				if (entrance && hex.state.units[unit.state.unitType.field] == null && unit.state.unitType.CanEnterHex(hex, gameState) && !actionMarkers.ContainsKey(hex))
				{
					AddMarker(hexMarkerPrefab, HexActionMarker.Types.tunnel, hex);
				}
			}
		}
		Reaction reaction = App.game.scenario.State(gameState).reaction;
		if (reaction != null && reaction.unit == unit && (GameReactions.IsTypeAdvance(gameState) || GameReactions.IsTypeASW(gameState)))
		{
			foreach (Hex hex in reaction.hexes)
			{
				AddMarker(GameReactions.IsTypeASW(gameState) ? targetMarker : hexMarkerPrefab, GameReactions.IsTypeASW(gameState) ? HexActionMarker.Types.ASW : HexActionMarker.Types.advance, hex);
			}
		}
		lastMovePathMP = unit.state.mp;
	}

	public void UpdateUnitVisualsOnHex(Hex hex)
	{
		for (int i = 0; i < hex.state.units.Count; i++)
		{
			if (hex.state.units[i] != null)
			{
				hex.state.units[i].visuals.UpdatePlates();
			}
		}
		minimap.UpdateHex(hex);
	}

	// Panels and selection

	public void HideMainPanels()
	{
		UItemplate.HideMainPanels();
		infoPanel.Hide();
		terrainInfo.Hide();
		turnReport.Hide();
	}

	public bool CanOpenChat()
	{
		return App.game.gameType != App.gameTypes.SP && (mode == modes.selection || mode == modes.addchat || mode == modes.viewchat);
	}

	public bool HasUnitActions(Unit unit)
	{
		if (!unit.IsDeployed())
		{
			return false;
		}
		return (unit.state.steps > 0 && GameMovement.GetUnitMoves(unit, true, false, App.game.actualGameState).Count > 0) || GameTargetting.GetUnitTargets(unit, App.game.actualGameState).Count > 0;
	}

	private List<Unit> GetActiveUnits()
	{
		List<Unit> units = new List<Unit>();
		foreach (Faction faction in App.game.scenario.playerAlliance.factions)
		{
			foreach (Unit unit in faction.state.units)
			{
				if (unit.sleep == 0 && HasUnitActions(unit))
				{
					units.Add(unit);
				}
			}
		}
		return units;
	}

	public void SelectActiveUnit(string direction)
	{
		List<Unit> units = GetActiveUnits();
		noMoreMoves = units.Count == 0;
		if (noMoreMoves)
		{
			return;
		}
		int index = selectedUnit == null ? -1 : units.IndexOf(selectedUnit);
		if (direction == "previous")
		{
			index = index <= 0 ? units.Count - 1 : index - 1;
		}
		else
		{
			index = (index + 1) % units.Count;
		}
		CursorActions.SetSelectedUnit(units[index]);
		App.map.cameraControl.LookAt(units[index].state.hex);
	}

	private void UpdateFlags()
	{
		hasAirUnits = false;
		foreach (Faction faction in App.game.scenario.playerAlliance.factions)
		{
			foreach (Unit unit in faction.state.units)
			{
				if (unit.IsDeployed() && unit.state.unitType.field == 1)
				{
					hasAirUnits = true;
				}
			}
		}
		noMoreMoves = myTurn && GetActiveUnits().Count == 0;
		turnTooltip = App.game.scenario.state.deployPhase ? "tooltip_end_deployment" : "tooltip_end_turn";
	}

	private void RefreshSelection()
	{
		if (selectedUnit != null)
		{
			if (selectedUnit.IsDead())
			{
				CursorActions.DeselectUnit();
			}
			else
			{
				DisplayUnitActions(selectedUnit);
				abilities.Update(selectedUnit);
				UItemplate.OnSelectionChange(selectedUnit);
			}
		}
		UpdateFlags();
	}

	private void OnBoardChange(Hex from, Hex to)
	{
		if (from != null)
		{
			minimap.UpdateHex(from);
		}
		if (to != null)
		{
			minimap.UpdateHex(to);
		}
		RefreshSelection();
	}

	public void OnUnitSelect(Unit unit)
	{
		selectedUnit = unit;
		selectedUnitType = unit == null ? null : unit.state.unitType;
		selectedCommander = null;
		selectPurchased = false;
		prognosisManager.Hide();
		DisplayUnitActions(unit);
		abilities.Update(unit);
		UItemplate.OnUnitAbilitiesUpdate();
		if (unit != null && infoPanel.visible)
		{
			infoPanel.Show(unit);
		}
	}

	public void OnUnitSelect(UnitType unitType)
	{
		selectedUnit = null;
		selectedUnitType = unitType;
		selectedCommander = null;
		ClearMarkers();
		abilities.Update(null);
		UItemplate.OnSelectionChange(unitType);
	}

	public void OnUnitDeselect()
	{
		selectedUnit = null;
		selectedUnitType = null;
		ClearMarkers();
		prognosisManager.Hide();
		abilities.Update(null);
		movePathArrow.Clear(GameMovement.MovementTypes.land);
		UItemplate.OnSelectionChange((Unit)null);
	}

	public void OnHexSelect(Hex hex)
	{
		selectedHex = hex;
		if (terrainInfo.visible)
		{
			terrainInfo.Show(hex);
		}
	}

	public void OnHexDeselect()
	{
		selectedHex = null;
		terrainInfo.Hide();
	}

	public void OnHoverHex(Hex hex)
	{
		if (selectedUnit != null && hex != null && actionMarkers.ContainsKey(hex))
		{
			HexActionMarker.Types type = actionMarkers[hex].type;
			if (type == HexActionMarker.Types.attack)
			{
				prognosisManager.Show(selectedUnit, hex, 0);
				return;
			}
			if (type == HexActionMarker.Types.bombard)
			{
				prognosisManager.Show(selectedUnit, hex, (int)Combat.type.bombard);
				return;
			}
		}
		prognosisManager.Hide();
	}

	public void OnCommanderSelect(Commander commander)
	{
		selectedCommander = commander;
		ClearMarkers();
		foreach (Unit unit in commander.faction.state.units)
		{
			if (unit.IsDeployed() && unit.state.commander == null)
			{
				AddMarker(deployMarker, HexActionMarker.Types.attach, unit.state.hex);
			}
		}
		UItemplate.OnSelectionChange(commander);
	}

	public void OnCommanderDeselect()
	{
		selectedCommander = null;
		ClearMarkers();
		if (selectedUnit != null)
		{
			DisplayUnitActions(selectedUnit);
			UItemplate.OnSelectionChange(selectedUnit);
		}
		else
		{
			UItemplate.OnSelectionChange();
		}
	}

	// Callbacks of the actions and rules

	public void OnUnitMove(Unit unit, Hex from, List<Hex> path, List<Unit> cutUnits, int efficiencyLost, bool visible)
	{
		movePathArrow.Clear(GameMovement.MovementTypes.land);
		prognosisManager.Hide();
		OnBoardChange(from, path[path.Count - 1]);
	}

	public void OnUnitAttack(List<List<int>> results, bool assault, bool reaction)
	{
		OnUnitAttack(results, assault, reaction, 0);
	}

	public void OnUnitAttack(List<List<int>> results, bool assault, bool reaction, int specialAttack)
	{
		prognosisManager.Hide();
		foreach (List<int> result in results)
		{
			Unit unit = App.game.scenario.GetUnitById(result[Combat.unitId], App.game.actualGameState);
			if (unit != null && unit.state.hex != null)
			{
				minimap.UpdateHex(unit.state.hex);
			}
		}
		RefreshSelection();
	}

	public void OnActionFailed(Unit unit, Hex hex)
	{
		App.map.cameraControl.LookAt(hex);
		OnBoardChange(unit.state.hex, hex);
	}

	public void OnUnitDeath(Unit unit, Unit carrier, Hex hex)
	{
		if (selectedUnit == unit)
		{
			CursorActions.DeselectUnit();
		}
		if (hex != null)
		{
			minimap.UpdateHex(hex);
		}
		UpdateFlags();
	}

	public void OnUnitRemoved(Unit unit, Hex hex)
	{
		OnUnitDeath(unit, null, hex);
	}

	public void OnUnitUndeploy(Unit unit, Hex hex)
	{
		OnBoardChange(hex, null);
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, false);
	}

	public void OnUnitDeploy(Unit unit, Unit oldCarrier, Hex hex, Hex prevHex, bool selectUnit)
	{
		forceManager.AddUnit(unit);
		if (selectUnit && unit.faction.alliance.id == App.game.scenario.playerAlliance.id)
		{
			selectedUnit = unit;
		}
		OnBoardChange(prevHex, hex);
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, true);
	}

	public void OnUnitPurchased(Unit unit)
	{
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, false);
		OnResourcesChange(unit.faction, 0);
		if (selectPurchased && unit.faction.alliance.id == App.game.scenario.playerAlliance.id)
		{
			CursorActions.SetSelectedUnit(unit);
		}
	}

	public void OnUnitSold(Alliance alliance)
	{
		UItemplate.UnitQueueRefresh(-1, alliance, false);
	}

	public void OnUnitDisband(Unit unit)
	{
		if (selectedUnit == unit)
		{
			CursorActions.DeselectUnit();
		}
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, false);
		UpdateFlags();
	}

	public void OnUnitRevived(Unit unit)
	{
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, false);
		RefreshSelection();
		if (selectPurchased && unit.faction.alliance.id == App.game.scenario.playerAlliance.id)
		{
			CursorActions.SetSelectedUnit(unit);
		}
	}

	public void OnUnitEmbark(Unit unit, Hex from, Hex to)
	{
		OnBoardChange(from, to);
	}

	public void OnUnitDisembark(Unit unit, Hex from, Hex to)
	{
		OnBoardChange(from, to);
	}

	public void OnUnitAmphibious(Unit unit, Hex from, Hex to)
	{
		OnBoardChange(from, to);
	}

	public void OnUnitAirDrop(Unit unit, Hex hex)
	{
		OnBoardChange(unit.state.prevHex, hex);
	}

	public void OnUnitLanding(Unit unit, Unit carrier)
	{
		OnBoardChange(unit.state.prevHex, carrier.state.hex);
	}

	public void OnUnitAdvance(Unit unit, Hex hex)
	{
		OnBoardChange(unit.state.prevHex, hex);
	}

	public void OnUnitTunnel(Unit unit)
	{
		OnBoardChange(unit.state.prevHex, unit.state.hex);
	}

	public void OnUnitSwap(Unit unit1, Unit unit2)
	{
		OnBoardChange(unit1.state.hex, unit2.state.hex);
	}

	public void OnUnitStorage(Unit unit, Unit carrier)
	{
		if (selectedUnit == unit)
		{
			CursorActions.DeselectUnit();
		}
		OnBoardChange(unit.state.prevHex, carrier.state.hex);
	}

	public void OnConstructUnit(Unit unit, Hex hex, Unit construction)
	{
		OnBoardChange(unit.state.hex, hex);
	}

	public void OnConstructionCompleted(Unit unit)
	{
		OnBoardChange(unit.state.hex, null);
	}

	public void OnBridgeBuilt(Unit unit, Hex hex)
	{
		OnBoardChange(hex, null);
	}

	public void OnBridgeDestroyed(Unit unit, Hex hex)
	{
		OnBoardChange(hex, null);
	}

	public void OnLayMine(Unit unit, Hex hex)
	{
		OnBoardChange(hex, unit.state.hex);
	}

	public void OnMinesCleared(Unit unit, Unit mine)
	{
		OnBoardChange(mine.state.hex, unit.state.hex);
	}

	public void OnSonarPulse(Unit unit)
	{
		OnBoardChange(unit.state.hex, null);
	}

	public void OnUnitRepair(Unit unit, int strength)
	{
		App.map.effectManager.PlayValueText(0, unit.state.hex.position + new Vector3(0f, 0.7f, 0f), Quaternion.identity, "+" + strength);
		RefreshSelection();
	}

	public void OnUnitRepair(Unit target, Unit healer, int strength)
	{
		OnUnitRepair(target, strength);
	}

	public void OnUnitRepairWounds(Unit unit, int points)
	{
		OnUnitRepair(unit, points);
	}

	public void OnUnitUpgrade(Unit unit)
	{
		if (unit.IsDeployed())
		{
			UpdateUnitVisualsOnHex(unit.state.hex);
		}
		UItemplate.UnitQueueRefresh(-1, unit.faction.alliance, false);
		RefreshSelection();
	}

	public void OnUnitSwitchType(Unit unit, UnitType unitType)
	{
		if (unit.IsDeployed())
		{
			UpdateUnitVisualsOnHex(unit.state.hex);
		}
		RefreshSelection();
	}

	public void OnUnitStatsChange(Unit unit)
	{
		if (unit.IsDeployed())
		{
			UpdateUnitVisualsOnHex(unit.state.hex);
		}
		RefreshSelection();
	}

	public void OnMedalAwarded(Unit unit, int medal)
	{
		OnUnitStatsChange(unit);
	}

	public void OnAttachOhka(Unit unit)
	{
		OnUnitStatsChange(unit);
	}

	public void OnDetachOhka(Unit unit, Hex hex)
	{
		OnBoardChange(unit.state.hex, hex);
	}

	public void OnCommanderAttach(Commander commander)
	{
		selectedCommander = null;
		ClearMarkers();
		RefreshSelection();
		commanderBoxes.Show();
	}

	public void OnCommanderDetach(Commander commander, Unit unit)
	{
		OnUnitStatsChange(unit);
		commanderBoxes.Show();
	}

	public void OnUnitRevealed(Unit unit, Alliance alliance)
	{
		if (unit.IsDeployed())
		{
			minimap.UpdateHex(unit.state.hex);
		}
	}

	public void OnUnitHidden(Unit unit, Alliance alliance)
	{
		if (hoveredUnit == unit)
		{
			hoveredUnit = null;
			hoveredUnitType = null;
		}
		OnUnitRevealed(unit, alliance);
	}

	public void OnUnitDetected(Unit unit, Alliance alliance)
	{
		OnUnitRevealed(unit, alliance);
	}

	public void OnUnitUndetected(Unit unit, Alliance alliance)
	{
		OnUnitHidden(unit, alliance);
	}

	public void OnCommandPointsChange(Faction faction)
	{
		OnCommandPointsChange(faction, 0);
	}

	public void OnCommandPointsChange(Faction faction, int change)
	{
		if (faction.alliance.id == App.game.scenario.playerAlliance.id)
		{
			UItemplate.UnitQueueRefresh(-1, faction.alliance, false);
		}
	}

	public void OnResourcesChange(Faction faction, int amount)
	{
		if (amount != 0 && faction.alliance.id == App.game.scenario.playerAlliance.id && App.game.scenario.State(App.game.actualGameState).currentAlliance.id == faction.alliance.id)
		{
			App.map.effectManager.PlayValueText(2, App.map.cameraControl.transform.position, Quaternion.identity, (amount > 0 ? "+" : GeneralUI.emptyString) + amount + "a");
		}
	}

	public void OnSupplyDisplay(bool enabled)
	{
		UItemplate.OnSupplyDisplay(enabled);
	}

	public void OnWeatherChange()
	{
		RefreshSelection();
	}

	public void OnLoadingCompleted()
	{
		foreach (Unit unit in App.game.scenario.state.units)
		{
			if (unit.IsDeployed())
			{
				forceManager.AddUnit(unit);
			}
		}
		minimap.visible = true;
		UpdateFlags();
	}

	public void OnPlayStart()
	{
		if (App.game.fileType == Game.types.recording || App.scenarioController.hasReplayData)
		{
			mode = modes.replay;
		}
		UItemplate.Show();
		OnPhaseStart(App.game.scenario.state.currentAlliance);
	}

	public void OnPhaseStart(Alliance alliance)
	{
		myTurn = alliance.id == App.game.scenario.playerAlliance.id && alliance.control == AllianceControl.type.human && Replay.mode == Replay.modes.inactive && !App.game.scenario.IsGameOver();
		CursorActions.DeselectUnit();
		UItemplate.OnPhaseStart(alliance);
		if (myTurn)
		{
			if (App.game.scenario.state.deployPhase)
			{
				UItemplate.OnDeploymentPhase();
			}
			eventPanel.Show(true);
			commanderBoxes.Show();
		}
		else
		{
			commanderBoxes.Hide();
		}
		UpdateFlags();
	}

	public void OnGameOver()
	{
		int outcome = App.game.scenario.outcome;
		myTurn = false;
		CursorActions.DeselectUnit();
		HideMainPanels();
		if (App.game.scenario.skirmishMap != null)
		{
			eventPanel.Add("victory", "victory_" + outcome + "_title", "victory_" + outcome + "_text", "victory_" + outcome, true);
		}
		else
		{
			string key = "outcome_" + App.game.scenario.playerAlliance.id + "_" + outcome;
			eventPanel.Add("outcome", key + "_title", key + "_text", "outcome_" + outcome, true);
		}
	}

	public void OnGameOver(int outcome)
	{
		App.game.scenario.outcome = outcome;
		OnGameOver();
	}

	public void OnScenarioExit()
	{
		ClearMarkers();
		prognosisManager.Hide();
		UItemplate.OnExit();
		forceManager.list.Clear();
	}
}
