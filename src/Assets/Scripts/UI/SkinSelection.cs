/*
 * Lets the player pick a skin for one unit from the global skin list, filtered to the unit's
 * category and faction type. Show builds the filtered list and preselects the unit's current skin.
 * OnGUI draws a preview with wrapping previous and next buttons. Confirm, or Enter, applies the
 * choice, and Clear removes the skin. Both go through helpers that write either to a deployed
 * unit's visuals or to the unit's own skin field. The static helpers look skins up by id or name
 * and decide whether a unit can take skins at all.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinSelection : MonoBehaviour {

	public bool visible;
	
	public Texture2D background;
	public Texture2D atlas;
	
	public Texture2D iconOfficial;
	public Texture2D iconCustom;
	
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle checkStyle;
	
	private int posX;
	private int posY;

	private Unit unit;
	private List<Skin> skins;
	private int selectedIndex;

	private string skinName;
	
	void Start()
	{
		// On screens 1024 pixels or taller the panel sits 60 pixels above true centre, since the
		// extra 120 is halved.
		posX = (Screen.width - background.width) / 2;
		
		if (Screen.height >= 1024)
			posY = (Screen.height - background.height - 120) / 2;
		else
			posY = (Screen.height - background.height) / 2;
		
		gameObject.SetActive(false);
	}

	public void Show(Unit unit) {
				
		visible = true;
		this.unit = unit;
		gameObject.SetActive(true);
		skins = GetValidSkins(unit);

		// Keeps the unit's current skin selected when it is still valid, otherwise the first skin,
		// or -1 when the list is empty.
		if (unit.skin != null && skins.Contains(unit.skin))
			selectedIndex = skins.IndexOf(unit.skin);
		else if (skins.Count > 0)
			selectedIndex = 0;
		else
			selectedIndex = -1;
	}

	public void Hide() {
		visible = false;
		gameObject.SetActive(false);
		
		skins.Clear();
		skins = null;
	}
		
	void Update() {		
		if (visible) {
			// Reasserted every frame so cursor and camera input stay blocked while the picker is
			// open.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;							
		}
	}
	
	// Draw skin selection
	void OnGUI() {
		
		if (visible) {
			
			// A lower depth draws this GUI above panels with higher depth values.
			GUI.depth = -15;
			
			GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background);

			GUI.Label(new Rect(posX + 28, posY + 29, 228, 24), Localisation.GetLocalText("select_skin"), GeneralUI.instance.tabStyle);

			GUI.DrawTexture(new Rect(posX + 56, posY + 67, 170, 170), skins[selectedIndex].texture, ScaleMode.ScaleAndCrop, false, 0f);
			// The atlas frame is drawn after the preview so it sits on top of it.
			GUI.DrawTextureWithTexCoords(new Rect(posX + 42, posY + 51, 197, 202), atlas, new Rect(0, 0, 0.19238281f, 0.19726562f));

			if (skins[selectedIndex].official)
				GUI.DrawTexture (new Rect (posX + 107, posY + 252, 18, 19), iconOfficial);
			else
				GUI.DrawTexture (new Rect (posX + 107, posY + 252, 18, 19), iconCustom);

			// The counter is one-based, e.g. index 0 of 3 skins shows "1/3".
			GUI.Label(new Rect(posX + 151, posY + 250, 30, 24), (selectedIndex + 1) + "/" + skins.Count, GeneralUI.instance.tabStyle);
			GUI.Label(new Rect(posX + 28, posY + 285, 228, 40), GetSkinName(skins[selectedIndex]), GeneralUI.instance.textCenterStyle);

            // Buttons

            if (GUI.Button(new Rect(posX + 30, posY + 282, 42, 46), GeneralUI.emptyString, GeneralUI.instance.metalButtonPrev)) {
				selectedIndex--;
				
				// Both buttons wrap: previous from 0 goes to the last skin, and next from the last
				// goes back to 0.
				if (selectedIndex < 0)
					selectedIndex = skins.Count - 1;
			}
			if (GUI.Button(new Rect(posX + 210, posY + 282, 42, 46), GeneralUI.emptyString, GeneralUI.instance.metalButtonNext)) {
				selectedIndex++;
				
				if (selectedIndex == skins.Count)
					selectedIndex = 0;
			}

			if (GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("confirm"), GeneralUI.instance.mainButton))
				ApplySkin();

			// Enter applies the selection the same way as the confirm button.
			if (Event.current.isKey) {
				if (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return) {
					ApplySkin();
				}
			}

            if (GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("clear"), GeneralUI.instance.mainButton)) {
				// Clearing reopens the unit's info panel and plays a sound before closing.
				ClearSkin();
				GeneralUI.gameUI.infoPanel.Show(unit);
				SoundPlayer.Play (0);
				Hide();
			}
		}
	}
	
	void ApplySkin() {
		// A deployed unit gets the skin through its visual style; an undeployed one only stores it
		// for later.
		if (unit.IsDeployed ())
			unit.visuals.visualStyle.SetSkin (skins [selectedIndex]);
		else
			unit.skin = skins [selectedIndex];
		
		Hide ();
	}
	
	/// <summary>
	/// Unlike ApplySkin, this does not hide the picker, so the caller must.
	/// </summary>
	void ClearSkin() {
		if (unit.IsDeployed ())
			unit.visuals.visualStyle.ClearSkin ();
		else
			unit.skin = null;
	}
	
	/// <summary>
	/// Official skins use a localised name keyed by id; custom skins show their stored name.
	/// </summary>
	public static string GetSkinName(Skin skin) {
		if (skin.official)
			return Localisation.GetLocalText("skin_" + skin.id);
		return skin.name;
	}

    /// <summary>
    /// Linear search returning the first match, or null if none.
    /// </summary>
    public static Skin GetSkinById(int id)
    {
        for (int i = 0; i < App.skins.Count; i++)
            if (App.skins[i].id == id)
                return App.skins[i];
        return null;
    }
    
    /// <summary>
    /// Both the name and the official flag must match.
    /// </summary>
    public static Skin GetSkinByName(string name, bool official) {
		for (int i = 0; i < App.skins.Count; i++)
			if (App.skins[i].name == name && App.skins[i].official == official)
				return App.skins[i];
		return null;
	}

    public static bool UnitHasValidSkins(Unit unit)
    {

		// Forbid units without correct manpower class
        if (unit.state.unitType.uClass.id == 0 || unit.state.unitType.category.id != 0)
            return false;
		
        // Delegates to GetValidSkins, so any unit passing the class check still needs at least one
        // matching skin.
        List<Skin> validSkins = GetValidSkins(unit);
        if (validSkins.Count == 0)
            return false;

        return true;
    }
    
    /// <summary>
    /// A skin with no category fits any category, and a skin with no faction types fits every
    /// faction. Otherwise it is added once for each listed faction type matching the unit's, so a
    /// repeated entry adds the skin twice.
    /// </summary>
    public static List<Skin> GetValidSkins(Unit unit) {
        List<Skin> validSkins = new List<Skin>();

		foreach(Skin skin in App.skins) {
			
			// Check category type
			if (skin.category != null && skin.category.id!=unit.state.unitType.category.id)
				continue;

			if (skin.factionTypes != null)
			{
				// Check faction skin type
				foreach(FactionType factionType in skin.factionTypes) {
					if (unit.faction.factionType.id == factionType.id) {
						validSkins.Add(skin);
					}
				}
			}
			else
			{
                validSkins.Add(skin);
            }
		}
		return validSkins;
	}
}
