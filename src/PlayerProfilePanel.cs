/*
 * Draws a modal player profile panel through Unity's immediate-mode GUI, redrawn each OnGUI call
 * while visible is set. Show stores the player, loads their avatar and an XP star icon, and sets
 * pbemPanel.refreshing; Hide clears both flags. When the profile belongs to the logged-in user,
 * arrow buttons cycle avatarId past commander types flagged noAvatar and reload the avatar
 * textures at once. The new choice is persisted only when Close is pressed and avatarChanged is
 * set.
 */
using UnityEngine;


public class PlayerProfilePanel : MonoBehaviour
{
	public bool visible = false;
	public Texture2D atlas;
	public Texture2D medalBox;
	public Texture2D avatarFrame;
	Texture2D avatar = null;
	Texture2D xpIcon;
	Texture2D[] medals;
	public Player player;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle nameStyle;
	public GUIStyle nameShadowStyle;
	public GUIStyle prevAvatarButton;
	public GUIStyle nextAvatarButton;
	int[] achievements;
	int[] stats;
	int posX;
	int posY;
	bool avatarChanged;
	public PbemPanel pbemPanel;


	public void Show(Player p) {
		player = p;
		// Releases the previous player's avatar texture before the field is replaced.
		LoadAsset.Unload(avatar);
		avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_"+p.avatarId+".png", false, false);
		Resources.UnloadAsset(xpIcon);
		// The star count picks the resource name, e.g. 3 stars loads "Graphics/UI/stars_3".
		xpIcon = (Texture2D)Resources.Load("Graphics/UI/stars_"+player.stats.GetXPStars());
		visible = true;
		pbemPanel.refreshing = true;
	}

	public void Hide(){
		visible = false;
		pbemPanel.refreshing = false;
	}

	void Start() {
		// Centres the 715-pixel panel, e.g. a 1280-wide screen gives (1280-715)/2 = 282.
		posX = (Screen.width-715)/2;
  		if (Screen.height >= 1024) {
  			// A 1024-high screen gives (1024-240-320)/2 = 232.
  			posY = (Screen.height-240-320)/2;
  		}
  		else {
  			posY = (Screen.height-240-160)/2;
  		}

		medalBox.wrapMode = TextureWrapMode.Repeat;
		medals = new Texture2D[5];
		// Loads medal1 to medal5 into indices 0 to 4.
		for (int i=0; i<5; i++) medals[i] = (Texture2D)Resources.Load("Graphics/UI/Achievements/medal"+(i+1));


		pbemPanel = GeneralUI.menuUI.pbemPanel;

	}

	void OnGUI() {
		if (visible) {
			GUI.depth = 0;
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240), atlas, new Rect(0.19238281f, 0f, 0.6982422f, 0.234375f));
			GUI.DrawTexture(new Rect(posX+28, posY+34, 170, 170), avatar, ScaleMode.ScaleAndCrop);
			GUI.DrawTexture(new Rect(posX+14, posY+19, 197, 202), avatarFrame, ScaleMode.ScaleAndCrop);
			// The shadow is drawn first in the same rect so the name label lands on top of it.
			GUI.Label(new Rect(posX+14, posY+24, 197, 20), player.name, nameShadowStyle);
			GUI.Label(new Rect(posX+14, posY+24, 197, 20), player.name, nameStyle);

            // Only the user's own profile shows the avatar arrows.
            if (player.name == App.online.login) {
				if (GUI.Button(new Rect(posX+38, posY+163, 25, 32), new GUIContent("", "tooltip_previous_avatar"), prevAvatarButton)) {
					// Steps at least once and keeps stepping while the type has noAvatar; with 5
					// types, id 0 wraps to 4.
					do {
						player.avatarId--;
						if (player.avatarId < 0) player.avatarId = App.commanderTypes.Count - 1;
					}
					while (App.commanderTypes[player.avatarId].noAvatar);

					// The online avatar and the panel's copy are both reloaded so each shows the
					// new choice.
					LoadAsset.Unload(App.online.avatar);
					App.online.avatar = LoadAsset.LoadContentTexture ("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
					LoadAsset.Unload(avatar);
					avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
					// Saving is deferred to Close; clicking back and forth only changes memory
					// until then.
					avatarChanged = true;
				}
				if (GUI.Button(new Rect(posX+163, posY+163, 25, 32), new GUIContent("", "tooltip_next_avatar"), nextAvatarButton)) {
					// Steps forward and wraps past the last index back to 0.
					do {
						player.avatarId++;
						if (player.avatarId > App.commanderTypes.Count - 1) player.avatarId = 0;
					}
					while (App.commanderTypes[player.avatarId].noAvatar);

					LoadAsset.Unload(App.online.avatar);
					App.online.avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
					LoadAsset.Unload(avatar);
					avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
					avatarChanged = true;
				}
			}

			if (GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton)) {
                if (avatarChanged)
                {

                    Debug.Log("change");
					App.online.player.avatarId = player.avatarId;
					Settings.avatar = player.avatarId;
					Settings.Save();
                    // The "avatar" custom data key is what ReservedPlayerPanel's search reads.
                    PBEMFunctions.SetCustomData(player.name, "avatar", player.avatarId.ToString());
					avatarChanged = false;
				}
                Hide();
			}

			// GUI.tooltip holds the hovered control's tooltip text, e.g. "tooltip_next_avatar".
			Tooltip.Set(GUI.tooltip);
		}
	}
}
