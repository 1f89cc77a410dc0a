/*
 * Owns the forecast badges: one main Prognosis for the hovered target, and temporary mini badges
 * for each hex a unit could attack from a given hex. The main badge's support markers are kept in
 * markers and destroyed on each new Show and on Hide. Mini badges stay in prognosises until
 * ClearPotential destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrognosisManager : MonoBehaviour
{
	public Texture2D prognosisIcon;
	public Texture2D prognosisMiniIcon;
	public GUIStyle prognosisFont;
	public Prognosis main;
	public List<GameObject> markers = new List<GameObject>();
	private List<GameObject> prognosises = new List<GameObject>();
	
	public void Show (Unit attackingUnit, Hex hex, int specialAttack)
	{
		ClearMarkers ();
		main.Show (attackingUnit, attackingUnit.state.hex, hex, specialAttack);
	}
	
	public void Hide ()
	{
		main.Hide ();
		if (markers.Count > 0) {
			ClearMarkers ();
		}
	}

	private void ClearMarkers ()
	{
		foreach (GameObject marker in markers) {
			Destroy (marker);
		}
		markers.Clear ();
	}
	
	public void ShowPotential (Unit attackingUnit, Hex from, int specialAttack, int efficiency)
	{
		ShowPotential (attackingUnit, attackingUnit.state.unitType, from, specialAttack, efficiency);
	}
	
	public void ShowPotential (Unit attackingUnit, UnitType unitType, Hex from, int specialAttack, int efficiency)
	{
		// A null list means there are no targets, and no badges are created.
		List<Hex> targets = GameTargetting.GetUnitTargetsNullable (attackingUnit, unitType, App.game.actualGameState, from, false, false);
		if (targets != null) {
			// Type, efficiency and mp are written to a simulated state built from the actual one,
			// not to the actual state.
			SimulatedGameState gameState = new SimulatedGameState (App.game.actualGameState);
			if (efficiency < 0) {
				efficiency = 0;
			}
			attackingUnit.SetState (gameState).unitType = unitType;
			attackingUnit.SetState (gameState).SetPrevHex(attackingUnit.State (gameState).hex, gameState);
			attackingUnit.SetState (gameState).efficiency = efficiency;
			attackingUnit.SetState (gameState).mp = GeneralUI.gameUI.lastMovePathMP;
			foreach (Hex hex in targets) {
				GameObject prognosisObj = new GameObject ();
				// The unit's hex in the simulated state is set back to from before each badge is
				// computed.
				attackingUnit.SetState (gameState).hex = from;
				Prognosis prognosis = prognosisObj.AddComponent<Prognosis> ();
				prognosis.Init (attackingUnit, from, hex, gameState);
				prognosises.Add (prognosisObj);
			}
		}
	}

	public void ClearPotential ()
	{
		foreach (GameObject prognosis in prognosises) {
			Destroy (prognosis);
		}
		prognosises.Clear ();
	}
}
