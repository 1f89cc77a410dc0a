/*
 * Holds the shared networking state for lobby and game sessions: one socket each for the lobby and
 * the host, the known and logged-out players, the chats and the joined game. Connection, ping,
 * send and receive steps are virtual and empty here, so subclasses supply the socket work, while
 * SendLobby and SendHost only pick which socket goes to Send. The non-virtual helpers acknowledge
 * packets, number outgoing data and look up or mark players.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

public class TCPIP
{
	/// <summary>
	/// Seconds; TCPPinger.Start turns its interval into milliseconds by multiplying by 1000.
	/// </summary>
	public const int pingIntervals = 30; // in seconds	
	public const int hostPingInterval = 10;
	public const int refreshLobbyInterval = 20;
	public bool hosting = false;
	
	public Socket socketLobby;
	public IPAddress lobbyIP;
	public int lobbyPort = 10000;
	
	public Socket socketHost;
	public IPAddress hostIP;
	public int hostPort = 10000;
	
	public TCPTransferHandler transmitter;
	
	int currentDataID = 0;

	public Player hostPlayer;
	public List<TCPTransmission> dataPacksToSend = new List<TCPTransmission>();
	/// <summary>
	/// GetPlayerName and GetPlayerById search this list by id, and the first match wins if ids
	/// repeat.
	/// </summary>
	public List<Player> players = new List<Player>();		
	public List<Player> loggedOutPlayers = new List<Player>();
	public Chat chatLobby;
	public Chat chatGame;
	
	public TCPGame joinedTcpGame;
	
	public TCPPinger pinger;
	
	public TCPIP()
	{
		
	}
	
	// Host
	public virtual void HostLobby()
	{
	}

	public virtual void OnAcceptCompleted(System.IAsyncResult result)
	{
	}	
	
	public virtual void HostGame() // Host Game
	{
	}
	
	// Others
	public virtual void ConnectLobby()
	{
		// Main GameRow Connection
	}
	
	public virtual void ConnectHost()
	{
		// Host connection
	}
	
	public virtual void OnConnectLobbyCompleted(System.IAsyncResult result)
	{
		
	}
	
	public virtual void OnConnectHostCompleted(System.IAsyncResult result)
	{
		
	}
	
	public virtual void JoinGame(TCPGame tcpGame)
	{
		
	}
	
	public virtual void GetAllPlayers()
	{
	}
	
	public virtual void PingLobby()
	{
	}
	
	public virtual void PingHost()
	{
	}
	
	public virtual void OnReceiveCompleted( System.IAsyncResult result )
	{
	}
	
	public virtual void Send(TCPData data, Socket socket)
	{
	}

	public void SendLobby( TCPData data )
	{
		Send( data, socketLobby );
	}
	
	public void SendHost( TCPData data )
	{
		Send( data, socketHost );
	}
	
	public virtual void SendParticipants( TCPData data)
	{
	}

	public virtual void OnSendCompleted(System.IAsyncResult result )
	{
    }
			
	public virtual void DisconnectLobby()
	{
	}

	public virtual void DisconnectHost()
	{
		
	}
	
	public virtual void RequestPlayerSlot(int slot)
	{

	}

	public static IPAddress IPStringToIPAddress(string ip)
	{
		return IPAddress.Parse(ip);
	}
	
	/// <summary>
	/// Pre-increments, so the first ID handed out is 1 and each call gives the next one.
	/// </summary>
	public int GetNextDataID()
	{
		currentDataID++;
		return currentDataID;
	}
	
	public void ConfirmReceive(TCPData receivedData, Socket socket )
	{
		// Acknowledgements are not themselves answered, which keeps two peers from confirming each
		// other's confirmations forever; the reply carries the received packet's id as bytes.
		if (receivedData.content != TCPData.contents.received)
		{
			TCPData sendData = new TCPData(TCPData.contents.received);
			sendData.data = System.BitConverter.GetBytes( receivedData.id );
			Send(sendData, socket );
		}
	}
	
	public void AddNewPlayer(Player player)
	{
		players.Add(player);
		player.SetBatch();
		// remove the ability to change the avatar of other players
		if (App.online.player != player)
			player.avatarId = -1;
	}

	public bool AreAllPlayersReady()
	{
		// Needs joinedTcpGame to be set; with no players it reports true.
		for (int i=0; i<joinedTcpGame.players.Count; i++)
		{
			Player player = joinedTcpGame.players[i];
			if (player.tcp.ready == false)
				return false;
		}
		return true;
	}
	public void SetAllPlayersReady(bool setting)
	{
		for (int i=0; i<joinedTcpGame.players.Count; i++)
		{
			Player player = joinedTcpGame.players[i];
			// The local player's ready flag is left untouched.
			if (player != App.online.player)
				player.tcp.ready = setting;
		}
	}
	
	public string GetPlayerName(int id)
	{
		foreach (Player player in players)
			if (player.id == id)
				return player.name;
		// An unknown id yields an empty name rather than null, unlike GetPlayerById.
		return string.Empty;
	}
	
	public Player GetPlayerById(int id)
	{
		foreach (Player player in players)
			if (player.id == id)
				return player;
		return null;
	}
}
