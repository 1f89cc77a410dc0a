using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class OnlineTests
{
	static int httpPort, lobbyPort;

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// The menu with Online's paths pointed at the server stand-ins (started once), or at a port nothing answers
	public static string Server()
	{
		return "http://127.0.0.1:" + httpPort + "/";
	}

	public static void ToMenu(bool server)
	{
		Start.ToMenu();
		App.PBEMContent.serial = null;
		UnityEngine.StandIn.Engine.LoadScene("Menu");
		Start.Frames(5);
		if (server && httpPort == 0)
		{
			httpPort = FreePort();
			lobbyPort = FreePort();
			GameServer.Start(httpPort, lobbyPort);
		}
		Online.server = "http://127.0.0.1:" + (server ? httpPort : FreePort()) + "/";
		App.online = new Online();
	}

	public static void WaitFor(System.Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			System.Threading.Thread.Sleep(20);
			Start.Frames(1);
		}
		Assert.True(done());
	}

	[Fact]
	public void TheNewsFromTheServerAreListedAndWithoutServerTheErrorShows()
	{
		ToMenu(true);
		Start.Click("tooltip_online_news");
		WaitFor(() => GeneralUI.menuUI.onlineNews.visible);
		Assert.Contains("Desert Skies mod released", Start.Texts());
		Start.Click("Close");

		ToMenu(false);
		Start.Click("tooltip_online_news");
		WaitFor(() => !GeneralUI.menuUI.onlineNews.connecting);
		Assert.False(GeneralUI.menuUI.onlineNews.visible);
		Start.Click("Multiplayer");
		Program.Run("mouse 650 468 0");
		WaitFor(() => Start.Texts().Contains("The server could not be reached."));
		Start.Click("OK");
	}

	[Fact]
	public void TheContentListShowsAndAnItemInstallsIntoTheDocsFolderAndIsDeleted()
	{
		ToMenu(true);
		Start.Click("tooltip_download_content");
		WaitFor(() => GeneralUI.menuUI.dlcPanel.visible);
		Assert.Contains("Desert Skies", Start.Texts());
		Assert.Contains("A mod with desert air units.", Start.Texts());
		Start.Click("install");
		WaitFor(() => File.Exists(Start.docs + "Mods/desert_skies/mod.txt"));
		Assert.Contains("Desert Skies", File.ReadAllText(Start.docs + "Mods/desert_skies/mod.txt"));
		WaitFor(() => Start.Texts().Contains("Restart needed"));
		Start.Click("OK");
		// each change of the item on the server (its newest file) offers the update, which installs it
		string item = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServerData/content/desert_skies/mod.txt");
		System.DateTime written = File.GetLastWriteTime(item);
		for (int change = 1; change <= 2; change++)
		{
			File.SetLastWriteTime(item, written.AddMinutes(change));
			Start.Click("Close");
			Start.Click("tooltip_download_content");
			WaitFor(() => Start.Texts().Contains("Update"));
			Start.Click("Update");
			WaitFor(() => Start.Texts().Contains("Restart needed"));
			Start.Click("OK");
			Assert.DoesNotContain("Update", Start.Texts());
		}
		File.SetLastWriteTime(item, written);
		Start.Click("Delete");
		Assert.False(Directory.Exists(Start.docs + "Mods/desert_skies"));
		Start.Click("Close");
	}

	// Multiplayer → Online: the serial check, then (once behind it) the login with the password typed
	static void OnlineOption()
	{
		Start.Click("Multiplayer");
		Program.Run("mouse 650 468");
		Program.Run("mouse 650 468 0");
	}

	// Behind the serial check (the test's own call): what a serial the server accepts would give, and the account registered
	public static void BehindSerialCheck(string login, string password)
	{
		App.PBEMContent.serial = "TEST-SERIAL";
		GeneralUI.menuUI.pbemPanel.initHandler.serialChecked = true;
		App.online.login = login;
		App.online.password = password;
		GeneralUI.menuUI.pbemPanel.initHandler.Register();
	}

	static void LogIn(string login, string password)
	{
		App.online.login = login;
		OnlineOption();
		Program.Run("type " + password);
		Start.Click("pbem_login");
		WaitFor(() => GeneralUI.menuUI.pbemPanel.visible);
		System.Threading.Thread.Sleep(100);
		WaitFor(() => !GeneralUI.menuUI.pbemPanel.refreshing);
	}

	[Fact]
	public void TheCreditsNamesFromTheServerListsShowAsBadgesOfTheirPlayers()
	{
		ToMenu(true);
		BehindSerialCheck("Tom Berg", "pw");
		LogIn("Tom Berg", "pw");
		Assert.Contains(GUIRecorderTips(), t => t == "tooltip_batch_0");
		Assert.Contains("Mia Roth", App.online.contributors);
		Start.Click("pbem_log_out");
	}

	static System.Collections.Generic.List<string> GUIRecorderTips()
	{
		return UnityEngine.StandIn.GUIRecorder.last.Select(c => c.tooltip).ToList();
	}

	[Fact]
	public void PbemEndsAtTheSerialCheckAndBehindItAGameIsLaunchedATurnUploadedAndDownloaded()
	{
		ToMenu(true);
		OnlineOption();
		WaitFor(() => Start.Texts().Contains("This copy has no serial number."));
		Start.Click("OK");
		Assert.False(GeneralUI.menuUI.pbemPanel.visible);

		BehindSerialCheck("bob", "pw2");
		BehindSerialCheck("Anna Weber", "pw1");
		LogIn("Anna Weber", "pw1");
		PbemPanel panel = GeneralUI.menuUI.pbemPanel;
		PBEMFunctions.IssueChallenge("CoastalClash", "", new Game(), 2, 4, 2, new System.Collections.Generic.List<Player>(), new Player[2], true, null);
		Start.Frames(1);
		Assert.Contains("Coastal Clash", Start.Texts());
		Start.Click("pbem_log_out");

		LogIn("bob", "pw2");
		PbemGame challenge = panel.games.Single(g => g.name == "CoastalClash");
		PBEMFunctions.AcceptChallenge(challenge.challengeId, "", challenge.miscDataCRC, 3, new Player[2], new Game(), challenge);
		panel.Refresh(PbemPanel.tabs.matches);
		PbemGame match = panel.games.Single(g => g.name == "CoastalClash");
		Assert.Equal(PbemGame.types.MATCH, match.type);
		Assert.Equal("Anna Weber", match.currentPlayer);
		Start.Click("pbem_log_out");

		LogIn("Anna Weber", "pw1");
		panel.Refresh(PbemPanel.tabs.matches);
		PBEMFunctions.DownloadMatch(panel.games.Single(g => g.name == "CoastalClash"));
		HotseatTests.ToMyTurn();
		Assert.Equal(App.gameTypes.PBEM, App.game.gameType);
		Assert.Equal("Anna Weber", App.game.scenario.playerAlliance.player.name);
		HotseatTests.EndTurn();
		WaitFor(() => GeneralUI.menuUI != null && GeneralUI.menuUI.pbemPanel.visible && (!GeneralUI.menuUI.onlineNews.connecting || GeneralUI.menuUI.onlineNews.visible));
		if (GeneralUI.menuUI.onlineNews.visible)
			Start.Click("Close");
		System.Threading.Thread.Sleep(100);
		WaitFor(() => !GeneralUI.menuUI.pbemPanel.refreshing);
		Start.Click("pbem_log_out");

		panel = GeneralUI.menuUI.pbemPanel;
		panel.initHandler.serialChecked = true;
		LogIn("bob", "pw2");
		panel.Refresh(PbemPanel.tabs.matches);
		match = panel.games.Single(g => g.name == "CoastalClash");
		Assert.Equal(1, match.turn);
		Assert.Equal("bob", match.currentPlayer);
		PBEMFunctions.DownloadMatch(match);
		HotseatTests.ToMyTurn();
		Assert.Equal("bob", App.game.scenario.playerAlliance.player.name);
		Assert.Same(App.game.scenario.playerAlliance, App.game.scenario.state.currentAlliance);
	}

	static void Both(SecondPlayer second, System.Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			System.Threading.Thread.Sleep(20);
			second.Run("frames 1");
			Start.Frames(1);
		}
		Assert.True(done());
	}

	// Multiplayer → Direct behind the serial check (the test's own call), the account registered at the games exchange, then the login
	public static void TcpLogIn(string login, string password, string wrongPassword = null)
	{
		TCPInit init = GeneralUI.menuUI.tcpPanel.initHandler;
		App.PBEMContent.serial = "TEST-SERIAL";
		init.serialChecked = true;
		App.online.login = login;
		App.online.password = password;
		init.Register();
		Start.Click("Multiplayer");
		Program.Run("mouse 900 468");
		Program.Run("mouse 900 468 0");
		if(wrongPassword != null)
		{
			// a wrong password: the server's refusal shows and the login screen is back
			Program.Run("type " + wrongPassword);
			Start.Click("pbem_login");
			WaitFor(() => Start.Texts().Contains("The login name or the password is wrong."));
			Start.Click("OK");
			Assert.False(GeneralUI.menuUI.tcpPanel.visible);
		}
		Program.Run("type " + password);
		Start.Click("pbem_login");
		WaitFor(() => GeneralUI.menuUI.tcpPanel.visible);
	}

	[Fact]
	public void TcpBehindTheSerialCheckTwoPlayersMeetInTheLobbyJoinOneGameChatAndAnActionOfOneReachesTheOther()
	{
		ToMenu(true);
		Start.Click("Multiplayer");
		Program.Run("mouse 900 468");
		Program.Run("mouse 900 468 0");
		WaitFor(() => Start.Texts().Contains("This copy has no serial number."));
		Start.Click("OK");
		Assert.False(GeneralUI.menuUI.tcpPanel.visible);

		System.AppDomain domain;
		SecondPlayer second = SecondPlayer.Create(out domain);
		second.ToMenu(Server());
		TcpLogIn("Lena Fuchs", "pw", "wrong");
		second.TcpLogIn("Paul Kranz", "pw");
		WaitFor(() => App.tcpip.players.Count == 2);
		Start.Frames(1);
		Assert.Contains("Paul Kranz", Start.Texts());

		second.Run("type hello from Paul");
		second.Run("key Return");
		WaitFor(() => App.tcpip.chatLobby.messages.Exists(m => m.text == "hello from Paul"));

		Start.Click("tcp_host_game");
		Assert.True(App.tcpip.hosting && App.tcpip.socketHost.Connected);
		WaitFor(() => GeneralUI.menuUI.tcpPanel.gameSetupPanel.visible && Start.Texts().Contains("Coastal Clash"));
		Both(second, () => second.Shows("CoastalClash"));
		second.Run("click CoastalClash");
		second.Run("click tcp_join_game");
		Both(second, () => App.tcpip.joinedTcpGame.players.Count == 2 && second.Shows("Lena Fuchs"));
		second.Run("click tooltip_move_slot");
		Both(second, () => App.tcpip.joinedTcpGame.players.Exists(p => p.name == "Paul Kranz" && p.allianceId == 3));
		second.Run("click chat");
		second.Run("type hello in the game");
		second.Run("key Return");
		second.Run("click ready");
		Both(second, () => App.tcpip.chatGame.messages.Exists(m => m.text == "hello in the game") && App.tcpip.AreAllPlayersReady());

		Start.Click("Launch");
		HotseatTests.ToMyTurn();
		second.ToGame();
		int infantry = Map.GetHex(5, 5).state.units[0].id;
		Assert.DoesNotContain(infantry, second.UnitsAt(6, 5));
		PlayTests.ClickHex(5, 5);
		PlayTests.ClickHex(6, 5);
		Both(second, () => second.UnitsAt(6, 5).Contains(infantry));
		Assert.Contains(infantry, Map.GetHex(6, 5).state.units.Where(u => u != null).Select(u => u.id));
		// a message to one's allies is not among the other side's messages, one to all is
		Program.Run("key C");
		Start.Click("Allies");
		Program.Run("type hold the line");
		Program.Run("key Return");
		Start.Click("All");
		Program.Run("type good luck");
		Program.Run("key Return");
		second.Run("click Continue");
		second.Run("key C");
		second.Run("click Messages");
		Both(second, () => second.Shows("1 Lena Fuchs: good luck"));
		Assert.False(second.Shows("1 Lena Fuchs: hold the line"));
		second.Leave();
		System.AppDomain.Unload(domain);
		WaitFor(() => App.tcpip.players.Count == 1);
		App.tcpip.DisconnectLobby();
	}
}
