using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class TCPRouter : TCPIP
{
	public TCPRouter()
	{
		transmitter = new TCPTransferHandler();
	}

	// Lobby
	public override void GetAllPlayers()
	{
		try
		{
			socketLobby = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socketLobby.Connect(new IPEndPoint(lobbyIP, lobbyPort));

			App.online.player.name = App.online.login;
			TCPData login = new TCPData(TCPData.contents.login);
			login.data = Encoding.ASCII.GetBytes(App.online.login);
			Send(login, socketLobby);

			TCPData answer = transmitter.Receive(socketLobby);
			if (answer != null && answer.content == TCPData.contents.players)
			{
				UpdateLobbyPlayers(answer.data);
			}
		}
		catch (Exception exception)
		{
			Debug.Log("TCP Lobby Exception: " + exception.ToString());
			if (socketLobby != null)
			{
				socketLobby.Close();
				socketLobby = null;
			}
		}
	}

	public override void ConnectLobby()
	{
		if (socketLobby == null)
		{
			GetAllPlayers();
		}
		if (socketLobby == null)
		{
			return;
		}
		Socket socket = socketLobby;
		new Thread(() => { Receive(socket); }) { IsBackground = true }.Start();

		pinger = new TCPPinger();
		TCPPinger newPinger = pinger;
		new Thread(() => { newPinger.Start(pingIntervals); }) { IsBackground = true }.Start();
	}

	public override void DisconnectLobby()
	{
		DisconnectHost();
		if (pinger != null)
		{
			pinger.Stop();
			pinger = null;
		}
		if (socketLobby != null)
		{
			Send(new TCPData(TCPData.contents.logout), socketLobby);
			socketLobby.Close();
			socketLobby = null;
		}
		players.Clear();
	}

	// Games
	public override void HostGame()
	{
		hosting = true;
		joinedTcpGame = new TCPGame();
		joinedTcpGame.hostingPlayer = App.online.player;
		ConnectHost();
		if (socketHost == null)
		{
			DisconnectHost();
			return;
		}
		GeneralUI.menuUI.tcpPanel.gameSetupPanel.PrepareShow(true, joinedTcpGame);
	}

	public override void JoinGame(TCPGame tcpGame)
	{
		hosting = false;
		joinedTcpGame = new TCPGame();
		joinedTcpGame.hostingPlayer = tcpGame.hostingPlayer;
		hostIP = tcpGame.ip;
		hostPort = tcpGame.port;
		ConnectHost();
		if (socketHost == null)
		{
			DisconnectHost();
			return;
		}
		GeneralUI.menuUI.tcpPanel.gameSetupPanel.SetTCPGame(joinedTcpGame);
		GeneralUI.menuUI.tcpPanel.gameSetupPanel.Show(false, joinedTcpGame);
	}

	public override void ConnectHost()
	{
		try
		{
			socketHost = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socketHost.Connect(new IPEndPoint(hostIP, hostPort));

			TCPData join = new TCPData(TCPData.contents.join);
			join.data = BitConverter.GetBytes(joinedTcpGame.hostingPlayer.id);
			Send(join, socketHost);

			Socket socket = socketHost;
			new Thread(() => { Receive(socket); }) { IsBackground = true }.Start();
		}
		catch (Exception exception)
		{
			Debug.Log("TCP Host Exception: " + exception.ToString());
			if (socketHost != null)
			{
				socketHost.Close();
				socketHost = null;
			}
		}
	}

	public override void DisconnectHost()
	{
		if (socketHost != null)
		{
			Send(new TCPData(TCPData.contents.logout), socketHost);
			socketHost.Close();
			socketHost = null;
		}
		joinedTcpGame = null;
		hosting = false;
	}

	public override void RequestPlayerSlot(int slot)
	{
		TCPData data = new TCPData(TCPData.contents.slot);
		data.data = BitConverter.GetBytes(slot);
		SendHost(data);
	}

	public override void PingLobby()
	{
		Send(new TCPData(TCPData.contents.ping), socketLobby);
	}

	public override void PingHost()
	{
		Send(new TCPData(TCPData.contents.ping), socketHost);
	}

	// Transfer
	public override void Send(TCPData data, Socket socket)
	{
		if (socket == null)
		{
			return;
		}
		data.id = GetNextDataID();
		data.sender = App.online.player.id;
		transmitter.Send(new TCPTransmission(data, socket));
	}

	public override void SendParticipants(TCPData data)
	{
		Send(data, socketHost);
	}

	void Receive(Socket socket)
	{
		try
		{
			TCPData data;
			while ((data = transmitter.Receive(socket)) != null)
			{
				if (socket == socketLobby)
				{
					ReceiveLobby(data);
				}
				else
				{
					ReceiveGame(data);
				}
			}
		}
		catch (Exception exception)
		{
			Debug.Log("TCP Receive Exception: " + exception.Message);
		}
	}

	void ReceiveLobby(TCPData data)
	{
		if (data.content == TCPData.contents.players)
		{
			UpdateLobbyPlayers(data.data);
		}
		else if (data.content == TCPData.contents.settings)
		{
			GeneralUI.menuUI.tcpPanel.UpdateGame(data.sender, data.data);
		}
		else if (data.content == TCPData.contents.chat)
		{
			chatLobby.AddTCP(data);
		}
	}

	void ReceiveGame(TCPData data)
	{
		GameSetupPanel gameSetupPanel = GeneralUI.menuUI != null ? GeneralUI.menuUI.tcpPanel.gameSetupPanel : null;
		Player player = GetPlayerById(data.sender);

		if (data.content == TCPData.contents.join)
		{
			if (hosting && player != null)
			{
				SendParticipants(joinedTcpGame.TCPGetSettings());
				SendParticipants(gameSetupPanel.AddPlayer(player));
			}
		}
		else if (data.content == TCPData.contents.logout)
		{
			if (hosting && player != null && gameSetupPanel != null)
			{
				SendParticipants(gameSetupPanel.RemovePlayer(player));
			}
		}
		else if (data.content == TCPData.contents.settings)
		{
			gameSetupPanel.TCPSetSettings(data.data);
		}
		else if (data.content == TCPData.contents.players)
		{
			gameSetupPanel.TCPSetPlayers(data.data);
		}
		else if (data.content == TCPData.contents.ready)
		{
			if (player != null)
			{
				player.tcp.ready = data.data[0] == 1;
				if (hosting)
				{
					SendParticipants(joinedTcpGame.TCPGetPlayers());
				}
			}
		}
		else if (data.content == TCPData.contents.slot)
		{
			if (hosting && player != null && gameSetupPanel.AssignSlot(player, BitConverter.ToInt32(data.data, 0)))
			{
				SendParticipants(joinedTcpGame.TCPGetPlayers());
			}
		}
		else if (data.content == TCPData.contents.launch)
		{
			gameSetupPanel.launch = true;
		}
		else if (data.content == TCPData.contents.chat)
		{
			chatGame.AddTCP(data);
		}
		else if (data.content == TCPData.contents.action)
		{
			ActionManager.AddAction(data.data);
		}
		else if (data.content == TCPData.contents.leave)
		{
			if (player != null)
			{
				player.active = false;
			}
		}
	}

	void UpdateLobbyPlayers(byte[] bytes)
	{
		int pos = 0;
		App.online.player.id = BitConverter.ToInt32(bytes, pos);
		pos += 4;
		int count = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		List<int> ids = new List<int>();
		for (int i = 0; i < count; i++)
		{
			int id = BitConverter.ToInt32(bytes, pos);
			pos += 4;
			int length = BitConverter.ToInt32(bytes, pos);
			pos += 4;
			string name = Encoding.ASCII.GetString(bytes, pos, length);
			pos += length;

			ids.Add(id);
			if (GetPlayerById(id) == null)
			{
				Player player = App.online.player;
				if (id != App.online.player.id)
				{
					player = Player.NewTCPPlayer();
					player.id = id;
					player.name = name;
				}
				AddNewPlayer(player);
			}
		}

		for (int i = players.Count - 1; i >= 0; i--)
		{
			if (!ids.Contains(players[i].id))
			{
				loggedOutPlayers.Add(players[i]);
				players.RemoveAt(i);
			}
		}
	}
}
