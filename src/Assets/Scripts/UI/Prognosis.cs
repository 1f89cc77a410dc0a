/*
 * Computes and draws a combat forecast badge over a target hex, with damage to the defender on the
 * left and damage to the attacker on the right. Show gets a damage report from
 * Combat.CalculateDamage, sums the visible parts for each side, turns the sums into short text,
 * then places the badge at the hex's screen position. The main instance, held by PrognosisManager,
 * draws the large badge, sets the combat pointer, spawns support markers and triggers tutorials.
 * Other instances draw a mini badge for each potential target. Markers go into the manager's list
 * so that it can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Prognosis : MonoBehaviour
{
	public int posX;
	public int posY;
	/// <summary>
	/// Index 0 holds the damage dealt to the defender; index 1 holds the damage taken by the
	/// attacker.
	/// </summary>
	public int[] results = new int[2];
	public string[] textResults = new string[2];
	private Unit attacker;
	private Unit defender;
	private bool update;
	private bool visible;
	private Vector3 screenCoords;
	private Hex hoveredHex;
	public bool main = false;
	private PrognosisManager prognosisManager;

	void Awake ()
	{
		// Read in Awake, so GeneralUI.gameUI must already hold the manager when this component is
		// created.
		prognosisManager = GeneralUI.gameUI.prognosisManager;
	}
	
	public void Init (Unit attackingUnit, Hex fromHex, Hex hex)
	{
		Init (attackingUnit, fromHex, hex, App.game.actualGameState);
	}

	/// <summary>
	/// A plain forecast with no special attack, computed against the given state, which may be
	/// simulated.
	/// </summary>
	public void Init (Unit attackingUnit, Hex fromHex, Hex hex, GameState gameState)
	{
		Show (attackingUnit, fromHex, hex, 0, gameState);
	}

	public void Show (Unit attackingUnit, Hex fromHex, Hex hex, int specialAttack)
	{
		Show (attackingUnit, fromHex, hex, specialAttack, App.game.actualGameState);
	}

	public void Show (Unit attackingUnit, Hex fromHex, Hex hex, int specialAttack, GameState gameState)
	{
		visible = true;
		gameObject.SetActive (true);
		results[0] = 0;
		results[1] = 0;
		hoveredHex = hex;
		attacker = attackingUnit;
		
		// A bombard targets the unit at index 1 of the hex's unit list instead of asking
		// GameTargetting.
		if (specialAttack == (int)GameAction.chargeTypes.bombard) {
			defender = hoveredHex.state.units [1];
		} else {
			defender = GameTargetting.GetValidTargetOnHex (attacker, hoveredHex, fromHex, App.game.actualGameState);
			// If the player's alliance cannot see the target, the badge shows question marks and
			// no damage is calculated.
			if (defender != null && !GameLOS.IsUnitVisible (defender, App.game.scenario.playerAlliance, App.game.actualGameState)) {
				textResults [0] = "?";
				textResults [1] = "?";
				SetToTargetPosition (); 
				return; 
			}
		}
		
		bool enemySupportShown = false;
		bool friendlySupportShown = false;
		// In each part, index 0 is a unit whose visibility to the player decides whether the part
		// counts, index 2 is the unit hit (-1 for none), and index 4 is the amount added to that
		// side.
		List<List<int>> damageReport = Combat.CalculateDamage (attacker, defender, fromHex, hoveredHex, false, specialAttack, 0, true, gameState);
		foreach (List<int> damagePart in damageReport) {
			if (damagePart [2] != -1) {
				Unit unit = App.game.scenario.GetUnitById (damagePart [0], App.game.actualGameState);
				if (unit.state.visible [App.game.scenario.playerAlliance.id]) {
					if (defender != null && App.game.scenario.GetUnitById (damagePart [2], App.game.actualGameState).id == defender.id) {
						results [0] += damagePart [4];
					} else if (App.game.scenario.GetUnitById (damagePart [2], App.game.actualGameState).id == attacker.id) {
						results [1] += damagePart [4];
					}
					// Only the main badge marks contributing units that are neither attacker nor
					// defender. Allied ones get the friendly marker and others the enemy marker,
					// and each kind triggers its tutorial once per call.
					if (main && damagePart [0] != -1 && damagePart [0] != attacker.id) {
						if (defender == null || damagePart [0] != defender.id) {
							Unit friendOrFoe = App.game.scenario.GetUnitById (damagePart [0], App.game.actualGameState);
							if (friendOrFoe.faction.alliance.IsAlliedToAlliance (App.game.scenario.playerAlliance)) {
								AddMarker (GeneralUI.gameUI.friendlySupport, friendOrFoe.State (App.game.actualGameState).hex);
								if (!friendlySupportShown) {
									friendlySupportShown = true;
									GeneralUI.instance.tutorialPopup.Show ("outflank_bonus", 1);
								}
							} else {
								AddMarker (GeneralUI.gameUI.enemySupport, friendOrFoe.State (App.game.actualGameState).hex);
								if (!enemySupportShown) {
									enemySupportShown = true;
									GeneralUI.instance.tutorialPopup.Show ("support_units", 1);
								}
							}
						}
					}
				}
			}
		}
		if (main) {
			GeneralUI.instance.tutorialPopup.Show ("prognosis", 0);
			if (attacker.state.unitType.category.id == (int)App.categories.air && defender != null && defender.state.unitType.category.id == (int)App.categories.air && defender.GetVisualStrength (App.game.actualGameState) <= 5) {
				if (GeneralUI.instance.tutorialPopup.Show ("air_combat", 3)) {
					GeneralUI.instance.tutorialPopup.Show ("air_combat_2", 3);
				}
			}
			if (specialAttack == (int)GameAction.chargeTypes.torpedo && defender.state.efficiency < 100) {
				GeneralUI.instance.tutorialPopup.Show ("torpedo_moving_target", 3);
			}
		}
		// With a single part, its index 5 value replaces the defender sum and nothing is clamped;
		// otherwise negative sums are raised to zero.
		if (damageReport.Count == 1) {
			results [0] = damageReport [0] [5];
		} else {
			if (results [0] < 0) {
				results [0] = 0;
			}
			if (results [1] < 0) {
				results [1] = 0;
			}
		}
		// The editor shows raw numbers. Builds show tens capped at 10, with a plus when the
		// remainder is 5 or more: 37 becomes 3+, 95 becomes 9+, and 120 becomes 10 with no plus.
		if (Application.isEditor) {
			textResults [0] = results [0].ToString ();
			textResults [1] = results [1].ToString ();
		} else {
			textResults [0] = Mathf.Min (10, results [0] / 10).ToString ();
			textResults [1] = Mathf.Min (10, results [1] / 10).ToString ();
			if (results [0] < 100 && results [0] % 10 >= 5) {
				textResults [0] += "+";
			}
			if (results [1] < 100 && results [1] % 10 >= 5) {
				textResults [1] += "+";
			}
		}
		SetToTargetPosition ();
	}

	public void Hide ()
	{
		if (visible) {
			visible = false;
			gameObject.SetActive (false);
		}
	}
	
	void OnGUI ()
	{
		if (visible) {
			GUI.depth = 200;
			// Recomputed while the camera zoom is changing, so the badge stays over its hex.
			if (App.map.cameraControl.totalZoomChange != 0) {
				SetToTargetPosition ();
			}
			if (main) { 
				GUI.DrawTexture (new Rect (posX, posY, prognosisManager.prognosisIcon.width, prognosisManager.prognosisIcon.height), prognosisManager.prognosisIcon, ScaleMode.ScaleAndCrop, true, 0);
				GUI.DrawTexture (new Rect (posX + 2, posY + 11, 16, 11), attacker.faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				if (defender != null) {
					GUI.DrawTexture (new Rect (posX + 82, posY + 11, 16, 11), defender.faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				} else {
					// With no defender, the flag shown is that of the faction that holds the hex.
					GUI.DrawTexture (new Rect (posX + 82, posY + 11, 16, 11), hoveredHex.State (App.game.actualGameState).faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				}
				GUI.Label (new Rect (posX + 2, posY + 39, 16, 16), textResults [0], prognosisManager.prognosisFont);
				GUI.Label (new Rect (posX + 82, posY + 39, 16, 16), textResults [1], prognosisManager.prognosisFont);
				MousePointer.Set ((int)MousePointer.states.combat);
			} else {
				GUI.DrawTexture (new Rect (posX, posY, prognosisManager.prognosisMiniIcon.width, prognosisManager.prognosisMiniIcon.height), prognosisManager.prognosisMiniIcon, ScaleMode.ScaleAndCrop, true, 0);
				GUI.DrawTexture (new Rect (posX + 19, posY + 18, 16, 11), attacker.faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				if (defender != null) {
					GUI.DrawTexture (new Rect (posX + 65, posY + 18, 16, 11), defender.faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				} else {
					GUI.DrawTexture (new Rect (posX + 65, posY + 18, 16, 11), hoveredHex.State (App.game.actualGameState).faction.factionType.flag16, ScaleMode.ScaleAndCrop, true, 0);
				}
				GUI.Label (new Rect (posX + 19, posY + 34, 16, 12), textResults [0], prognosisManager.prognosisFont);
				GUI.Label (new Rect (posX + 65, posY + 34, 16, 12), textResults [1], prognosisManager.prognosisFont);
			}
		}
	}

	void SetToTargetPosition ()
	{
		// GUI coordinates run down from the top, so the screen y is flipped. The large icon's size
		// is used for centring, even for mini badges.
		screenCoords = Camera.main.WorldToScreenPoint (hoveredHex.position);
		posX = (int)screenCoords [0] - prognosisManager.prognosisIcon.width / 2;
		posY = Screen.height - (int)screenCoords [1] - prognosisManager.prognosisIcon.height / 2;
	}

	void AddMarker (GameObject marker, Hex hex)
	{
		// Spawned at the hex's coordinates and added to the manager's list, so that ClearMarkers
		// can destroy it.
		GameObject newMarker = Instantiate (marker, hex.coordinates, Quaternion.identity) as GameObject;
		newMarker.SetActive (true);
		prognosisManager.markers.Add (newMarker);
	}
}
