using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using LitJson;

public static class PBEMFunctions
{
	const string dateFormat = "yyyy-MM-dd HH:mm:ss";

	static JsonData Call(string request)
	{
		JsonData jd = HTTP.StreamToJson(HTTP.Get(App.online.pbem_path + request, true));
		if (jd == null)
		{
			return null;
		}
		int errorCode = int.Parse((string)jd[0]["ErrorCode"]);
		if (errorCode != 0)
		{
			Online.SetError("pbem_error_" + errorCode);
			return null;
		}
		return jd;
	}

	static string Escape(string text)
	{
		return Uri.EscapeDataString(text ?? string.Empty);
	}

	// Lists
	public static void ListMatches()
	{
		JsonData jd = Call("list_matches.php");
		if (jd != null)
		{
			ReadGames(jd, PbemGame.types.MATCH);
			App.pbem.ongoingGames = jd.Count - 1;
		}
	}

	public static void ListChallenges(string filter)
	{
		JsonData jd = Call("list_challenges.php?filter=" + filter);
		if (jd != null)
		{
			ReadGames(jd, PbemGame.types.CHALLENGE);
			App.pbem.openChallenges = jd.Count - 1;
		}
	}

	static void ReadGames(JsonData jd, PbemGame.types type)
	{
		for (int i = 1; i < jd.Count; i++)
		{
			JsonData data = jd[i];
			PbemGame game = new PbemGame();
			game.type = type;
			game.challengeId = int.Parse((string)data["challengeId"]);
			game.instanceId = int.Parse((string)data["instanceId"]);
			game.name = (string)data["name"];
			game.fileName = game.name;
			game.mod = (string)data["mod"];
			game.official = (string)data["official"] == "1";
			game.skirmish = (string)data["skirmish"] == "1";
			game.password = (string)data["password"] == "1";
			game.invited = int.Parse((string)data["invited"]);
			game.turn = int.Parse((string)data["turn"]);
			game.currentPlayer = (string)data["currentPlayer"];
			game.playerMax = int.Parse((string)data["playerMax"]);
			game.date = DateTime.ParseExact((string)data["date"], dateFormat, CultureInfo.InvariantCulture);
			game.changed = DateTime.ParseExact((string)data["changed"], dateFormat, CultureInfo.InvariantCulture);
			game.gameOver = (string)data["gameOver"] == "1";
			game.claimable = (string)data["claimable"] == "1";
			game.miscData = (string)data["miscData"];
			game.miscDataCRC = (string)data["miscDataCRC"];
			ReadMiscData(game);

			JsonData players = data["players"];
			for (int j = 0; j < players.Count; j++)
			{
				Player player = new Player(int.Parse((string)players[j]["id"]));
				player.allianceId = player.id;
				player.name = (string)players[j]["name"];
				player.PbemTeamId = int.Parse((string)players[j]["team"]);
				player.active = (string)players[j]["active"] == "1";
				game.players.Add(player);
			}

			game.rootPath = game.official ? App.contentFolder : App.docsFolder;
			game.filePath = "Scenarios/";
			game.exists = game.skirmish || Directory.Exists(game.rootPath + game.filePath + game.fileName);

			GeneralUI.menuUI.pbemPanel.games.Add(game);
		}
	}

	// Settings of a challenge: difficulty;combatRandomising;quickExperience;useFreeDeployment;mapSize;day/month/year;factionId,r,g,b|...
	static string WriteMiscData(Game game, SkirmishMap skirmishMap)
	{
		string miscData = game.difficulty + ";" + (game.combatRandomising ? 1 : 0) + ";" + (game.quickExperience ? 1 : 0) + ";" + (game.useFreeDeployment ? 1 : 0);
		if (skirmishMap != null)
		{
			miscData += ";" + skirmishMap.GetSize() + ";" + skirmishMap.date.day + "/" + skirmishMap.date.month + "/" + skirmishMap.date.year + ";";
			for (int i = 2; i < game.scenario.alliances.Count; i++)
			{
				Alliance alliance = game.scenario.alliances[i];
				if (i > 2)
				{
					miscData += "|";
				}
				miscData += alliance.factions[0].factionType.id + "," + alliance.color.r.ToString(CultureInfo.InvariantCulture) + "," + alliance.color.g.ToString(CultureInfo.InvariantCulture) + "," + alliance.color.b.ToString(CultureInfo.InvariantCulture);
			}
		}
		return miscData;
	}

	static void ReadMiscData(PbemGame game)
	{
		string[] split = game.miscData.Split(';');
		game.difficulty = byte.Parse(split[0]);
		game.combatRandomising = split[1] == "1";
		game.quickExperience = split[2] == "1";
		game.useFreeDeployment = split[3] == "1";
		if (split.Length > 5)
		{
			game.mapSize = int.Parse(split[4]);
			string[] date = split[5].Split('/');
			game.mapDate = new Date(float.Parse(date[0], CultureInfo.InvariantCulture), int.Parse(date[1]), int.Parse(date[2]));
			string[] slots = split[6].Split('|');
			game.playerFactions = new FactionType[slots.Length];
			game.playerColors = new Color[slots.Length];
			for (int i = 0; i < slots.Length; i++)
			{
				string[] values = slots[i].Split(',');
				game.playerFactions[i] = App.GetFactionTypeById(int.Parse(values[0]));
				game.playerColors[i] = new Color(float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture), float.Parse(values[3], CultureInfo.InvariantCulture));
			}
		}
	}

	static string GetCRC(string text)
	{
		uint crc = 0xffffffff;
		foreach (byte b in System.Text.Encoding.UTF8.GetBytes(text))
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1;
			}
		}
		return (~crc).ToString();
	}

	// Challenges
	public static void IssueChallenge(string fileName, string password, Game game, int maxHumanPlayers, int allianceCount, int allianceId, List<Player> players, Player[] slotPlayer, bool official, SkirmishMap skirmishMap)
	{
		string reservations = string.Empty;
		for (int i = 0; i < slotPlayer.Length && i < allianceCount - 2; i++)
		{
			if (slotPlayer[i] != null && slotPlayer[i] != App.online.player)
			{
				reservations += (reservations == string.Empty ? string.Empty : ",") + (i + 2) + ":" + slotPlayer[i].name;
			}
		}

		string miscData = WriteMiscData(game, skirmishMap);
		Call("issue_challenge.php?name=" + Escape(fileName) + "&mod=" + Escape(App.mod != null ? App.mod.name : string.Empty)
			+ "&official=" + (official ? 1 : 0) + "&skirmish=" + (skirmishMap != null ? 1 : 0) + "&password=" + Escape(password)
			+ "&slot=" + allianceId + "&playerMax=" + maxHumanPlayers + "&reservations=" + Escape(reservations)
			+ "&miscData=" + Escape(miscData) + "&miscDataCRC=" + GetCRC(miscData));

		GeneralUI.menuUI.pbemPanel.Refresh();
	}

	public static void AcceptChallenge(int challengeId, string password, string miscDataCRC, int allianceId, Player[] slotPlayer, Game game, PbemGame pbemGame)
	{
		JsonData jd = Call("accept_challenge.php?challengeId=" + challengeId + "&password=" + Escape(password) + "&miscDataCRC=" + miscDataCRC + "&slot=" + allianceId);

		GeneralUI.menuUI.pbemPanel.Refresh();

		if (jd != null && pbemGame.players.Count + 1 == pbemGame.playerMax)
		{
			GeneralUI.menuUI.pbemPanel.challengeReadyId = challengeId;
		}
	}

	public static void CancelChallenge(int challengeId)
	{
		Call("cancel_challenge.php?challengeId=" + challengeId);
		GeneralUI.menuUI.pbemPanel.Refresh();
	}

	public static void LeaveChallenge(int challengeId)
	{
		Call("leave_challenge.php?challengeId=" + challengeId);
		GeneralUI.menuUI.pbemPanel.Refresh();
	}

	// Matches
	public static void DownloadMatch(PbemGame pbemGame)
	{
		PbemPanel pbemPanel = GeneralUI.menuUI.pbemPanel;
		pbemPanel.connectingPanel.Show();

		Game game;
		if (pbemGame.turn == 0)
		{
			game = new Game(pbemGame.fileName, pbemGame.filePath, pbemGame.rootPath);
			Files.LoadHeader(game);
			game.scenario.players.Clear();
			foreach (Player player in pbemGame.players)
			{
				player.SetAlliance(game.scenario.GetAllianceById(player.allianceId));
				game.scenario.players.Add(player);
			}
			game.difficulty = pbemGame.difficulty;
			game.combatRandomising = pbemGame.combatRandomising;
			game.quickExperience = pbemGame.quickExperience;
			game.useFreeDeployment = pbemGame.useFreeDeployment;
		}
		else
		{
			Stream stream = HTTP.Get(App.online.pbem_path + "download_match.php?instanceId=" + pbemGame.instanceId);
			if (stream == null)
			{
				pbemPanel.connectingPanel.Hide();
				return;
			}
			game = new Game((MemoryStream)stream);
			UpdateGamePlayers(game, pbemGame);
		}
		game.pbemGame = pbemGame;

		pbemPanel.connectingPanel.Hide();
		pbemPanel.launchGame = game;
	}

	public static void UpdateGamePlayers(Game game, PbemGame pbemGame)
	{
		foreach (Player player in pbemGame.players)
		{
			Player scenarioPlayer = game.scenario.GetPlayerById(player.id);
			if (scenarioPlayer != null)
			{
				scenarioPlayer.name = player.name;
				scenarioPlayer.active = player.active;
				scenarioPlayer.PbemTeamId = player.PbemTeamId;
			}
		}
	}

	public static void UploadMatch(string fileName, string nextPlayer, int turn, int gameOver, int resigned)
	{
		JsonData jd = HTTP.StreamToJson(HTTP.Post(App.online.pbem_path + "upload_match.php?instanceId=" + App.game.pbemGame.instanceId
			+ "&fileName=" + Escape(fileName) + "&nextPlayer=" + Escape(nextPlayer) + "&turn=" + turn + "&gameOver=" + gameOver + "&resigned=" + resigned,
			App.game.stream.ToArray()));

		if (jd != null && (string)jd[0]["ErrorCode"] == "0")
		{
			Replay.mode = Replay.modes.completed;
		}
		else
		{
			Online.SetError("pbem_error_upload", delegate
			{
				App.online.errorMessage = GeneralUI.emptyString;
				new Thread(() => { UploadMatch(fileName, nextPlayer, turn, gameOver, resigned); }).Start();
			});
		}
	}

	public static void MarkMatchViewed(int instanceId)
	{
		Call("mark_viewed.php?instanceId=" + instanceId);
	}

	public static void KickPlayer(PbemGame pbemGame)
	{
		Call("kick_player.php?instanceId=" + pbemGame.instanceId + "&player=" + Escape(pbemGame.currentPlayer));
		GeneralUI.menuUI.pbemPanel.Refresh();
	}

	// Player data
	public static string GetCustomData(string login, string key, string defaultValue)
	{
		Stream stream = HTTP.Get(App.online.pbem_path + "get_custom_data.php?login=" + Escape(login) + "&key=" + Escape(key), false);
		if (stream == null)
		{
			return defaultValue;
		}
		string value = new StreamReader(stream).ReadLine();
		stream.Close();
		if (string.IsNullOrEmpty(value))
		{
			return defaultValue;
		}
		return value.Trim();
	}

	public static void SetCustomData(string login, string key, string value)
	{
		Call("set_custom_data.php?login=" + Escape(login) + "&key=" + Escape(key) + "&value=" + Escape(value));
	}
}
