/*
 * Keeps one saved set of unit and hex states so a change can be rolled back. Set replaces the
 * saved set with CloneAll results, Add appends to it, and both mark it available. Confirm writes
 * the saved states back onto their units and hexes, then refreshes visuals, minimap, borders,
 * selection and fog of war. After Disable or a finished Confirm, Confirm does nothing until the
 * next Set or Add.
 */
using UnityEngine;
using System.Collections.Generic;

public class Undo {
	
	public static bool available;
	private static List<UnitState> units = new List<UnitState>();
	private static List<HexState> hexes = new List<HexState>();
	
	private static List<CommanderState> commanders = null;
	private static List<ConstructionState> constructions = null;
	private static List<FactionState> factions = null;
	private static ScenarioState scenario = null;

	public static void Add(List<UnitState> units, List<HexState> hexes){
		// Passing add as true skips Clear, so several calls can build up one restore point.
		Set( units, hexes, null, null, null, null, true );
	}

	public static void Set(List<UnitState> units, List<HexState> hexes){
		Set( units, hexes, null, null, null, null, false );
	}
	
	public static void Set(List<UnitState> unitStates, List<HexState> hexStates, List<CommanderState> commanderStates, List<ConstructionState> constructionStates, List<FactionState> factionStates, ScenarioState scenarioState, bool add){
		available = true;
		if(!add) {
			Clear();
		}
		if(unitStates != null) {
			foreach(UnitState state in unitStates){
				units.Add(state.CloneAll());
			}
		}
		if(hexStates != null) {
			foreach(HexState state in hexStates){
				hexes.Add(state.CloneAll());
			}
		}
	}
	
	public static void Disable(){
		available = false;
	}
	
	public static void Confirm(){
		if(available){
			// Cleared first so the restore runs once per snapshot, because the stored objects
			// become the live states.
			available = false;
			foreach(UnitState us in units){
				us.GetUnit().state = us;
				us.GetUnit().visuals.transform.position = us.GetUnit().state.hex.position;
				us.GetUnit().visuals.UpdatePlates();
				us.GetUnit().visuals.UpdatePlateExperience();
			}
			List<Hex> hexList = new List<Hex>();
			foreach(HexState hs in hexes){
				hs.GetHex().state = hs;
				hexList.Add(hs.GetHex());
				GeneralUI.gameUI.minimap.UpdateHex(hs.GetHex());				
			}
			// Borders are recalculated in one pass after every hex state has been restored.
			App.map.borderLines.CalculateBorderChanges(hexList, true);
			GeneralUI.gameUI.OnUnitSelect(GeneralUI.gameUI.selectedUnit);
			App.map.FoW.Update();
		}
	}
	
	public static void Clear() {
		units.Clear();
		hexes.Clear();
	}
}
