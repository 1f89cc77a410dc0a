using UnityEngine;
using System;
using System.Collections.Generic;

public class TCPPanel : MonoBehaviour
{
	public bool visible = false;

	public Texture2D background;
	public Texture2D selectBar;

	public GUIStyle gameStyle;
	public GUIStyle blankStyle;
	public GUIStyle sectionStyle;

	public GameSetupPanel gameSetupPanel;
	public TCPInit initHandler;
	public ConnectingPanel connectingPanel;

	public List<TCPGame> games = new List<TCPGame>();
	public TCPGame selectedGame;

	ChatBox chatBox;
	string chatText = GeneralUI.emptyString;
	bool updateChat;

	int maxGames = 15;
	int posX;
	int posY;

	public void Init()
	{
		posX = (Screen.width - 1024) / 2;
		if (Screen.height >= 1024)
		{
			posY = (Screen.height - 768 - 120) / 2;
		}
		else
		{
			posY = (Screen.height - 768) / 2;
		}

		chatBox = new ChatBox(App.tcpip.chatLobby, posX + 36, posY + 420, 600, 240, 12);
		gameSetupPanel.Init();
	}

	public void Show(bool refresh)
	{
		visible = true;
		if (refresh)
		{
			RemoveOldGames();
		}
	}

	public void Hide()
	{
		visible = false;
	}

	public void OnChatMessageAdded()
	{
		updateChat = true;
		gameSetupPanel.updateChat = true;
	}

	public void UpdateGame(int hostId, byte[] data)
	{
		lock (games)
		{
			TCPGame tcpGame = null;
			foreach (TCPGame game in games)
			{
				if (game.hostingPlayer.id == hostId)
				{
					tcpGame = game;
				}
			}
			if (tcpGame == null)
			{
				Player host = App.tcpip.GetPlayerById(hostId);
				if (host == null)
				{
					return;
				}
				tcpGame = new TCPGame();
				tcpGame.hostingPlayer = host;
				games.Add(tcpGame);
			}
			tcpGame.UpdateFromData(data);
			tcpGame.lastUpdate = DateTime.Now;
		}
	}

	void RemoveOldGames()
	{
		lock (games)
		{
			games.RemoveAll(game => (DateTime.Now - game.lastUpdate).TotalSeconds > TCPIP.refreshLobbyInterval || !App.tcpip.players.Contains(game.hostingPlayer));
			if (!games.Contains(selectedGame))
			{
				selectedGame = null;
			}
		}
	}

	void Update()
	{
		if (!visible)
		{
			return;
		}

		RemoveOldGames();

		if (updateChat)
		{
			updateChat = false;
			chatBox.UpdateChat();
		}
	}

	void OnGUI()
	{
		if (!visible || gameSetupPanel.visible)
		{
			return;
		}

		GUI.depth = 1;
		GUI.DrawTexture(new Rect(posX, posY, 1024, 768), background, ScaleMode.ScaleToFit, true);

		GUI.Label(new Rect(posX + 23, posY + 27, 174, 39), Localisation.GetLocalText("pbem_all_games"), GeneralUI.instance.tabStyle);
		GUI.Label(new Rect(posX + 74, posY + 85, 275, 20), Localisation.GetLocalText("pbem_game_name"), sectionStyle);
		GUI.Label(new Rect(posX + 474, posY + 85, 275, 20), Localisation.GetLocalText("pbem_players"), sectionStyle);
		GUI.Label(new Rect(posX + 764, posY + 85, 275, 20), Localisation.GetLocalText("tcp_lobby_players"), sectionStyle);

		TCPGame[] listedGames;
		lock (games)
		{
			listedGames = games.ToArray();
		}
		for (int n = 0; n < Mathf.Min(listedGames.Length, maxGames); n++)
		{
			TCPGame tcpGame = listedGames[n];
			if (tcpGame == selectedGame)
			{
				GUI.DrawTexture(new Rect(posX + 36, posY + 111 + 23 * n, 700, 22), selectBar, ScaleMode.StretchToFill, true, 0);
			}
			GUI.Label(new Rect(posX + 74, posY + 113 + 23 * n, 395, 20), tcpGame.fileName, gameStyle);
			GUI.Label(new Rect(posX + 474, posY + 113 + 23 * n, 250, 20), tcpGame.hostingPlayer.name + " (" + tcpGame.playerMax + ")", gameStyle);
			if (GUI.Button(new Rect(posX + 36, posY + 111 + 23 * n, 700, 22), new GUIContent(GeneralUI.emptyString, tcpGame.fileName), blankStyle))
			{
				SoundPlayer.Play(SoundPlayer.enums.uiSelect);
				selectedGame = tcpGame;
			}
		}

		Player[] lobbyPlayers = App.tcpip.players.ToArray();
		for (int n = 0; n < lobbyPlayers.Length; n++)
		{
			GUI.Label(new Rect(posX + 764, posY + 113 + 23 * n, 230, 20), lobbyPlayers[n].name, gameStyle);
		}

		chatBox.Display();
		chatText = GUI.TextField(new Rect(posX + 34, posY + 664, 600, 20), chatText, GeneralUI.instance.editStyle);
		if (chatText.Length > 256)
		{
			chatText = chatText.Substring(0, 256);
		}
		if (chatText != string.Empty && (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return))
		{
			App.tcpip.chatLobby.Add(App.online.player, chatText, "#all");
			chatText = string.Empty;
		}

		if (GUI.Button(new Rect(posX + 20, posY + 694, 228, 40), Localisation.GetLocalText("pbem_log_out"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			App.tcpip.DisconnectLobby();
			Hide();
		}

		if (GUI.Button(new Rect(posX + 513, posY + 694, 228, 40), Localisation.GetLocalText("tcp_host_game"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			App.tcpip.HostGame();
		}

		if (selectedGame != null && GUI.Button(new Rect(posX + 761, posY + 694, 228, 40), Localisation.GetLocalText("tcp_join_game"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			App.tcpip.JoinGame(selectedGame);
		}

		Tooltip.Set(GUI.tooltip);
		GUI.Button(new Rect(posX, posY, 1024, 768), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
	}
}
