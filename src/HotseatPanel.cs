/*
 * Lists the hotseat save files from the active mod's folder, or else the documents folder, and
 * shows each one's human alliance count, turn and file time. The user can pick a save to delete or
 * continue, start a new game, or close the panel. Refresh rebuilds two parallel lists, games and
 * gamesList, that share indexes, so rows must be added and removed from both together. SelectGame
 * reloads the chosen header and fills avatars in the order of its human players, which OnGUI then
 * reads by a running counter. Show always calls Refresh, so the list reflects the disk each time
 * it opens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class HotseatPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D background;

	public Texture2D selectBar;
    public Texture2D frame;

	public GUIStyle gameStyle;
	public GUIStyle blankStyle;
	public GUIStyle sectionStyle;
    public GUIStyle nameStyle;
    public GUIStyle nameShadowStyle;
	
	private List<Texture2D> avatars = new List<Texture2D>();
	
	private List<Game> games = new List<Game>();
	private List<List<string>> gamesList = new List<List<string>>();
	
	/// <summary>
	/// Number of rows drawn at once; scrollPos picks which slice of the list fills them.
	/// </summary>
	private int maxFiles = 15;
	
	private int posX;
	private int posY;
    
    public Texture2D colour_marker;

	private int selectedSlot = 0;
	private Game selectedGame = null;
	
	private Texture2D scenarioThumbnail;
	
	private float scrollPos;
	
	public HotseatLaunchPanel launchPanel;
	public GameSetupPanel gameSetupPanel;
	
	public void Show()
	{
		visible = true;
		
		Refresh();
	}
	
	public void Hide()
	{
		visible = false;
	}
	
	void Start()
	{
		// Centres the panel horizontally, and vertically on short screens.
		posX = (Screen.width - background.width) / 2;
		if (Screen.height >= 1024)
		{
			// On tall screens the panel sits 60 px above centre: for a height of 1080 and a
			// background of 760, the top is (1080-760-120)/2 = 100 instead of 160.
			posY = (Screen.height - background.height - 120) / 2;
		}
		else
		{
			posY = (Screen.height - background.height) / 2;
		}

		gameSetupPanel.Init();
	}

	public void Refresh()
	{
		games.Clear();
		gamesList.Clear();
		
		string folder = App.docsFolder;
		if (App.mod != null)
		{
			folder = App.mod.folder;
		}		
		
		string subFolder = "SaveGames/Hotseat/";
		
		DirectoryInfo info = new DirectoryInfo(folder+subFolder);
		
		FileInfo[] files = info.GetFiles("*"+App.extensionSave);
		
		// Each file becomes a Game with its header loaded, plus a row of three display strings at
		// the same index.
		for (int i = 0; i < files.Length; ++i)
		{				
			Game g = new Game(files[i].Name, subFolder, folder);
			games.Add(g);
			Files.LoadHeader(g);				
			
            List<string> ls = new List<string>();

            // This counts human-controlled alliances, not players, although the column is headed
            // as players.
            int countPlayers = 0;			
				
			foreach (Alliance alliance in g.scenario.alliances)
            {
                if (alliance.control == AllianceControl.type.human)
                {
                    countPlayers ++;
                }
            }

            ls.Add(countPlayers.ToString());
			ls.Add(g.scenario.state.turn.ToString());
			ls.Add(files[i].LastWriteTime.ToString());
            gamesList.Add(ls);
			
			// Selects the first save only when nothing is selected, so an existing selection keeps
			// its slot across a refresh.
			if (selectedGame == null)
			{
				SelectGame(0);
			}
		}
	}
	
	void OnGUI()
	{	
		if (!visible)
		{
			return;
		}
		
		GUI.depth = 1;
		GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleToFit, true);
		
		GUI.Label(new Rect(posX + 23, posY + 27, 174, 39), Localisation.GetLocalText("pbem_all_games"), GeneralUI.instance.tabStyle);
		
		GUI.Label(new Rect(posX + 74, posY + 85, 275, 20), Localisation.GetLocalText("pbem_game_name"), sectionStyle);
		
		GUI.Label(new Rect(posX + 374, posY + 85, 275, 20), Localisation.GetLocalText("hotseat_players"), sectionStyle);
		GUI.Label(new Rect(posX + 474, posY + 85, 275, 20), Localisation.GetLocalText("hotseat_turn"), sectionStyle);
		GUI.Label(new Rect(posX + 764, posY + 85, 275, 20), Localisation.GetLocalText("hotseat_date"), sectionStyle);		
		
		// Select bar
		if(selectedGame != null)
		{
			// Converts the absolute slot into a visible row: slot 20 with scrollPos 8 gives row
			// 12, drawn at y offset 111 + 23*12 = 387.
			int view = selectedSlot - (int)scrollPos;
			if (view >= 0 && view < maxFiles)
			{
				GUI.DrawTexture(new Rect(posX + 36, posY + 111 + 23 * view, 915, 22), selectBar, ScaleMode.StretchToFill, true, 0);
			}
		}

		if(selectedGame != null)
		{				
            // Counts human players drawn so far; it indexes avatars, which SelectGame filled in
            // this same order, and spaces the portraits 240 px apart.
            int n = 0;

			foreach (Player player in selectedGame.scenario.players)
			{
                if ( player.alliance.control == AllianceControl.type.human )
                {
                    GUI.DrawTexture(new Rect(posX + 43 + 240 * n, posY + 505, 170, 170), avatars[n], ScaleMode.ScaleToFit, false);

                    GUI.DrawTexture(new Rect(posX + 29 + 240 * n, posY + 489, 197, 202), frame, ScaleMode.ScaleToFit, true);
                    
                    // set player avatar name label
                    GUI.Label(new Rect(posX + 29 + 240 * n, posY + 494, 197, 20), player.name, nameShadowStyle);
                    // Drawn over the shadow label in the same rect to give the name a drop shadow.
                    GUI.Label(new Rect(posX + 29 + 240 * n, posY + 494, 197, 20), player.name, nameStyle);
                    
                    n++;
                }
            }
			
			List<string> gameProperties = gamesList[selectedSlot];
			
			// DELETE
			if(GUI.Button(new Rect(posX + 268, posY + 694, 228, 40), Localisation.GetLocalText("delete_hotseat"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				// The file is deleted only if the popup confirms, through this callback; the path
				// is built the same way as in Refresh.
				GeneralUI.popupDialog.Show("delete_savegame_title", "delete_savegame_descr", string.Empty, delegate() {
				
					File.Delete((App.mod != null ? App.mod.folder : App.docsFolder) + "SaveGames/Hotseat/" + selectedGame.fileName);
					
					games.RemoveAt(selectedSlot);
					gamesList.RemoveAt(selectedSlot);
					
					// Clearing the selection lets Refresh select slot 0 again if any save remains.
					selectedGame = null;
					selectedSlot = -1;
					Refresh();
				});
			}
			
			// PLAY
			if(GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), Localisation.GetLocalText("continue_hotseat"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				Hide();
				launchPanel.Show(selectedGame);
			}
	    }
		
		// The scroll range covers every row, with a visible span of up to maxFiles rows.
		scrollPos = GeneralUI.scrollBarDefault.Vertical (posX + 953, posY + 107, 917, 354, 0, gamesList.Count, scrollPos, Mathf.Min(maxFiles, gamesList.Count));
		
		// List of games to be played
		for (int n = 0; n < Mathf.Min(games.Count, maxFiles); n++)
		{
			// nn is the shared index into games and gamesList for this visible row.
			int nn = n + (int)scrollPos;
			
			List<string> gameProperties = gamesList[nn];
			
			GUI.Label(new Rect(posX + 74, posY + 113 + 23 * n, 275, 20), games[nn].fileName, gameStyle);
			GUI.Label(new Rect(posX + 374, posY + 113 + 23 * n, 275, 20), gameProperties[0], gameStyle);
			GUI.Label(new Rect(posX + 474, posY + 113 + 23 * n, 275, 20), gameProperties[1], gameStyle);
			GUI.Label(new Rect(posX + 764, posY + 113 + 23 * n, 275, 20), gameProperties[2], gameStyle);
			
			
			// An invisible button over the whole row, with the same rect as the select bar, makes
			// the row clickable.
			if (GUI.Button(new Rect(posX + 36, posY + 111 + 23 * n, 915, 22), string.Empty, blankStyle))
			{
				SelectGame(nn);
				SoundPlayer.Play(SoundPlayer.enums.uiSelect);
			}
		}
		
		if(GUI.Button(new Rect(posX + 513, posY + 694, 228, 40), Localisation.GetLocalText("new_hotseat"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			
			gameSetupPanel.Show();
			Hide();
		}
		
		if(GUI.Button(new Rect(posX + 20, posY + 694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
		
		// To deselect clicking outside of list
		GUI.Button(new Rect(posX, posY, background.width, background.height), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
	}
	
	/// <summary>
	/// Loads the slot's header again and replaces the avatars with one texture per human player,
	/// named by avatarId.
	/// </summary>
	public void SelectGame(int slot)
	{
		selectedSlot = slot;
		selectedGame = games[slot];
		
		Files.LoadHeader(selectedGame);
		
		avatars.Clear();
		
		foreach (Player player in selectedGame.scenario.players)
		{
			if(player.alliance.control == AllianceControl.type.human)
			{
				avatars.Add(LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + player.avatarId + ".png", false, false));
			}
		}	
	}
}
