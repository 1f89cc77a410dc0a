/*
 * Lets the user reserve a game setup slot for another player by name. Show records the slot and
 * resets the icon and search state. Search looks up the name's "avatar" custom data and, if one is
 * set, loads that avatar; Confirm then builds a Player with that name and texture and passes it to
 * SetSlotPlayer before hiding. Any edit to the name clears the search result, so Confirm only
 * appears for the text that was actually found.
 */
using UnityEngine;

public class ReservedPlayerPanel : MonoBehaviour {
	public bool visible = false;
	public Texture2D atlas;
	public Texture2D emptyAvatar;
	public Texture2D icon;
	public Texture2D buttonBg;
	string playerName = string.Empty;
	int posX;
	int posY;
	bool playerFound;
	int slot;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle editStyle;

	void Start() {
		posX = (Screen.width-715)/2;
  		// Centres the 715 by 240 panel on screen.
  		posY = (Screen.height-240)/2;
	}

	/// <summary>
	/// The slot is kept until Confirm passes it to SetSlotPlayer.
	/// </summary>
	public void Show(int slot){
		this.slot = slot;
		icon = emptyAvatar;
		playerFound = false;
		visible = true;
	}

	public void Hide(){
		visible = false;
	}

	void OnGUI() {
		if (visible) {
			GUI.depth = 0;
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240), atlas, new Rect(0.19238281f, 0f, 0.6982422f, 0.234375f));
			GUI.Label(new Rect(posX+236, posY+32, 444, 20), Localisation.GetLocalText("reserve_title"), titleStyle);
			GUI.Label(new Rect(posX+236, posY+60, 444, 100), Localisation.GetLocalText("reserve_text"), textStyle);
			GUI.DrawTexture(new Rect(posX+28, posY+34, 170, 170), icon, ScaleMode.ScaleAndCrop, false, 0f);
			GUI.DrawTextureWithTexCoords(new Rect(posX+14, posY+19, 197, 202), atlas, new Rect(0, 0, 0.19238281f, 0.19726562f));
			string newName = GUI.TextField(new Rect(posX+236,posY+127,444,24), playerName, editStyle);
			// Without this reset, Confirm could attach a found avatar to a different, unchecked
			// name.
			if (newName != playerName) {
				playerFound = false;
				icon = emptyAvatar;
			}
			playerName = newName;
			GUI.DrawTexture(new Rect(posX+223,posY+172,232,44), buttonBg, ScaleMode.ScaleAndCrop, true, 0f);
			// With an empty name neither Search nor Confirm is drawn; Cancel still is.
			if (playerName != string.Empty) {
				if (playerFound) {
					if (GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("confirm"), GeneralUI.instance.mainButton)) {
						Player p = new Player();
						p.name = playerName;
						// The slot player gets the loaded texture itself, not an avatar id.
						p.avatar = icon;
						GeneralUI.menuUI.pbemPanel.gameSetupPanel.SetSlotPlayer(slot, p);
						Hide();
					}
				}
				else {
					if (GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("search"), GeneralUI.instance.mainButton)) {
						// The "-1" default makes a name with no stored avatar count as not found.
						int avatarId = int.Parse(PBEMFunctions.GetCustomData(playerName, "avatar", "-1"));
						if (avatarId != -1) {
							icon = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_"+avatarId+".png", false, false);
							playerFound = true;
						}
						else {
							GeneralUI.instance.tutorialPopup.ShowAlways("player_not_found");
						}
					}
				}
			}
			// Cancel hides without touching the slot.
			if (GUI.Button(new Rect(posX+225, posY+174, 228, 40), Localisation.GetLocalText("cancel"), GeneralUI.instance.mainButton)) {
				Hide();
			}
		}
	}
}
