/*
 * Shows one warning from the end-turn chain as a modal panel, and remembers the step that raised
 * it and the step that comes next. Cancel focuses the camera on the flagged hex or unit and closes
 * the panel, so the turn stays open. Continue closes the panel and calls PreEndTurn.Run with the
 * next step, which resumes the chain. While the panel is visible, cursor and camera controls are
 * switched off on every frame.
 */
using UnityEngine;

public class PreTurnPopup : MonoBehaviour
{
	public bool visible;
	public Texture2D atlas;
	public Texture2D buttonBg;
	private int posX;
	private int posY;
	private string title;
	private string text;
	private Texture2D image;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	private string mode;
	private string nextMode;
	private Hex hex;
	private Unit unit;

	void Start ()
	{
		// Centres the 715 by 240 panel horizontally, and vertically within the screen height minus
		// centerHeight.
		posX = (Screen.width - 715) / 2;
		posY = (Screen.height - 240 - GeneralUI.gameUI.centerHeight) / 2;
		// The panel starts hidden until PreEndTurn calls Show.
		gameObject.SetActive (false);
	}
	
	public void Show (string setModeTo)
	{
		Show (setModeTo, null, null);
	}

	public void Show (string setModeTo, Unit focusUnit)
	{
		Show (setModeTo, null, focusUnit);
	}

	/// <summary>
	/// The overloads that take only a unit pass a null hex, so Cancel falls back to selecting the
	/// unit.
	/// </summary>
	public void Show (string setModeTo, Hex focusHex, Unit focusUnit)
	{
		visible = true;
		gameObject.SetActive (visible);
		hex = focusHex;
		unit = focusUnit;
		mode = setModeTo;

		// Frees the previous icon before loading the one named icon_ followed by the mode.
		Resources.UnloadAsset (image);
		image = (Texture2D)Resources.Load ("Graphics/UI/DialogIcons/icon_" + setModeTo);
		// nextMode follows the order in PreEndTurn.Run, except that automoves leads on to
		// destination; any mode not listed keeps the previous nextMode, title and text.
		switch (mode) {
		case "sonar":
			nextMode = "automoves";
			title = "warning_sonar_title";
			text = "warning_sonar_text";
			break;
		case "automoves":
			nextMode = "destination";
			title = "warning_automoves_title";
			text = "warning_automoves_text";
			break;
		case "destination":
			nextMode = "fuel";
			title = "warning_destination_title";
			text = "warning_destination_text";
			break;
		case "unmoved":
			nextMode = "chat";
			title = "warning_unmoved_units_title";
			text = "warning_unmoved_units_text";
			break;
		case "transports":
			nextMode = "unmoved";
			title = "warning_unmoved_transports_title";
			text = "warning_unmoved_transports_text";
			break;
		case "fuel":
			nextMode = "transports";
			title = "warning_low_fuel_title";
			text = "warning_low_fuel_text";
			break;
		case "chat":
			nextMode = "done";
			title = "warning_chat_title";
			text = "warning_chat_text";
			break;
		}
	}

	public void Hide ()
	{
		visible = false;
		gameObject.SetActive (visible);
	}

	public void RunNext ()
	{
		Hide ();
		PreEndTurn.Run (nextMode);
	}

	void Update ()
	{
		if (visible) {
			// Set again on every frame, so the map stays frozen for as long as the panel is open.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}
	
	void OnGUI ()
	{
		if (visible) {
			GUI.depth = -49;
			// The panel background and the icon frame come from fixed UV rectangles of the shared
			// atlas.
			GUI.DrawTextureWithTexCoords (new Rect (posX, posY, 715, 240), atlas, new Rect (0.19238281f, 0, 0.6982422f, 0.234375f));
			GUI.Label (new Rect (posX + 236, posY + 32, 444, 20), Localisation.GetLocalText (title), titleStyle);
			GUI.Label (new Rect (posX + 236, posY + 60, 444, 100), Localisation.GetLocalText (text), textStyle);
			GUI.DrawTexture (new Rect (posX + 28, posY + 34, 170, 170), image, ScaleMode.ScaleAndCrop, false);
			
			GUI.DrawTextureWithTexCoords (new Rect (posX + 14, posY + 19, 197, 202), atlas, new Rect (0, 0, 0.19238281f, 0.19726562f));
			GUI.DrawTexture(new Rect((posX+223), (posY+172), 232, 44), buttonBg, ScaleMode.ScaleAndCrop, true, 0);
			if (GUI.Button (new Rect (posX + 225, posY + 174, 228, 40), Localisation.GetLocalText ("cancel"), GeneralUI.instance.mainButton)) {
				if (hex != null) {
					App.map.cameraControl.LookAt (hex);
				} else if (unit != null) {
					CursorActions.SetSelectedUnit (unit);
					App.map.cameraControl.LookAt (unit.state.hex);
				}
				if (mode == "sonar") {
					GeneralUI.instance.tutorialPopup.Show ("automatic_sonar", 0);
				}
				// unit_sleep is shown only when the unit_cycling call returns false.
				if (mode == "unmoved" && !GeneralUI.instance.tutorialPopup.Show ("unit_cycling", 1)) {
					GeneralUI.instance.tutorialPopup.Show ("unit_sleep", 1);
				}
				// Hiding without RunNext leaves myTurn as it was, so the player keeps playing this
				// turn.
				Hide ();
			}
			if (GUI.Button (new Rect (posX + 465, posY + 174, 228, 40), Localisation.GetLocalText ("continue"), GeneralUI.instance.mainButton)) {
				RunNext ();
			}
		}
	}
}
