/*
 * Shows a pre-game panel for a hotseat match with the current player's name and avatar, the
 * scenario name and the turn count, and lets the user start play or go back. Show must run before
 * the panel is drawn, because OnGUI reads the game, player, turn and avatar it sets. Clicking Play
 * or pressing Enter sets confirm, which hides the panel and starts the game in hotseat mode.
 * Cancel hides it and reopens the hotseat panel.
 */
using UnityEngine;

public class HotseatLaunchPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D backgroundImage;
	public Texture2D atlas;

	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle textRightStyle;
	public GUIStyle textCenterStyle;

	public string fileName;
	public string filePath;

	private int posX = 100;
	private int posY = 100;
	
	private Player player;
	private Texture2D playerAvatarImage;
	private int playerId;
	private int turn;
	
	private bool confirm;
	
	private Game game;
    
	public void Show(Game setGame)
	{
		visible = true;
		game = setGame;
		
		// Loads the saved game's header first, so the scenario, alliance and state read below are
		// available.
		Files.LoadHeader(game);
		
		player = game.scenario.playerAlliance.player;
		
		turn = game.scenario.state.turn;
		
		// The shown turn is one higher when the player's alliance is the starting one; for
		// example, state turn 3 shows as 4.
		if (game.scenario.playerAlliance.id == game.scenario.startingAlliance.id)
		{
			turn += 1;
		}
		
		Localisation.LoadScenario(Scenario.GetDefaultRoot(game.scenario.official) + "/Scenarios/" + game.scenario.fileName + "/");

        // Passes the avatar from an earlier Show to Unload before it is replaced. On the first
        // call the field is still null.
        LoadAsset.Unload(playerAvatarImage);
		playerAvatarImage = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false);
	}
	
	public void Hide()
	{
		visible = false;
	}
	
	void Start()
	{
		// Centres the background on screen. For example, a 1024-pixel-wide screen and a
		// 300-pixel-wide image give posX 362.
		posX = (Screen.width - backgroundImage.width) / 2;
		posY = (Screen.height - backgroundImage.height) / 2;	
	}
	
	void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		
		GUI.depth = 1;
		GUI.DrawTexture(new Rect(posX, posY, backgroundImage.width, backgroundImage.height), backgroundImage, ScaleMode.ScaleToFit, true);

		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), player.name,titleStyle);

		GUI.Label(new Rect(posX + 33, posY + 267, 210, 20), Localisation.GetLocalScenarioText("scenario_name"),textCenterStyle);
		GUI.Label(new Rect(posX + 43, posY + 294, 208, 30), Localisation.GetLocalText("files_turn") + ":",textStyle);
		// Shares its row with the "files_turn" label and is right-aligned, so the label and the
		// "turn/limit" value sit at opposite ends.
		GUI.Label(new Rect(posX + 33, posY + 294, 208, 30), turn + "/" + game.scenario.turnLimit, textRightStyle);		

		GUI.DrawTexture(new Rect(posX + 56, posY + 67, 170, 170), playerAvatarImage, ScaleMode.ScaleToFit, false);
		GUI.DrawTextureWithTexCoords(new Rect(posX + 42, posY + 51, 197, 202), atlas, new Rect(0f, 0f, 0.19238281F, 0.19726562F));

		if(GUI.Button(new Rect(posX + 28, posY + 341, 228, 40), Localisation.GetLocalText("play"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			confirm = true;
		}		
		
		// Enter on either keyboard confirms the same way as the Play button. Every GUI event is
		// checked.
		if(Event.current.isKey)
		{
			if(Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return)
			{
				confirm = true;
			}
		}		
		
		// Checked after both inputs so that the click and the key lead to one path. Hide runs
		// first so the panel stops drawing once loading starts.
		if(confirm)
		{		
			Hide();
			game.LoadAndPlay(App.gameTypes.hotseat, false);
		}		
		
		if(GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("cancel"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
			
			GeneralUI.menuUI.hotseatPanel.Show();
		}		
	}
}
