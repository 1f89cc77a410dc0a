using System;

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

	public void Leave()
	{
		App.tcpip.DisconnectLobby();
	}
}
