using System.IO;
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
	public static void ToMenu(bool server)
	{
		Start.ToMenu();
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
		Start.Click("Delete");
		Assert.False(Directory.Exists(Start.docs + "Mods/desert_skies"));
		Start.Click("Close");
	}
}
