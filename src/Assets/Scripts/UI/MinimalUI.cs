/*
 * Each GUI pass draws an empty-action button centred on the selected unit's screen position, but
 * only when that unit belongs to the player's alliance.
 */
using UnityEngine;

public class MinimalUI : GameUITemplate {
	public Unit selectedUnit;
	
	// Use this for initialization
	private void Start () {
		
	}
	
	private void OnGUI() {
		selectedUnit = CursorActions.GetSelectedUnit();
		if(selectedUnit != null && selectedUnit.faction.alliance.id == App.game.scenario.playerAlliance.id) {
			Vector3 screenPos = Camera.main.WorldToScreenPoint(selectedUnit.unitObject.transform.position);
			if(GUI.Button(new Rect(screenPos[0]-20, Screen.height-screenPos[1]-20, 40, 40), "Qu")) {
			}
		}
	}
}
