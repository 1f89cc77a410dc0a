using System;
using System.Linq;

// A second player on this machine: the game started once more in its own application domain (its own statics), driven like the first.
public class SecondPlayer : MarshalByRefObject
{
	public static SecondPlayer Create(out AppDomain domain)
	{
		domain = AppDomain.CreateDomain("SecondPlayer", null, AppDomain.CurrentDomain.SetupInformation);
		return (SecondPlayer)domain.CreateInstanceAndUnwrap(typeof(SecondPlayer).Assembly.FullName, typeof(SecondPlayer).FullName);
	}

	public void ToMenu(string server)
	{
		Start.ToMenu();
		Online.server = server;
		App.online = new Online();
	}

	public void TcpLogIn(string login, string password)
	{
		OnlineTests.TcpLogIn(login, password);
	}

	public void Run(string line)
	{
		Program.Run(line);
	}

	public bool Shows(string text)
	{
		return Start.Texts().Contains(text) || UnityEngine.StandIn.GUIRecorder.last.Exists(c => c.tooltip == text);
	}

	// Past the loading screen and the briefing into the game
	public void ToGame()
	{
		for (int i = 0; i < 300 && !(UnityEngine.StandIn.Engine.sceneName == "Game" && App.scenarioController != null && App.scenarioController.ready && !Start.Texts().Contains("Continue")); i++)
		{
			if (Start.Texts().Contains("Continue"))
				Program.Run("click Continue");
			Start.Frames(1);
		}
	}

	public int[] UnitsAt(int x, int y)
	{
		return Map.GetHex(x, y).state.units.Where(u => u != null).Select(u => u.id).ToArray();
	}

	public void Leave()
	{
		App.tcpip.DisconnectLobby();
	}
}
