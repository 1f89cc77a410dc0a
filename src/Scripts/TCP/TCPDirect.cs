/*
 * Runs a direct TCP lobby where one machine hosts and others join. The host listens and accepts
 * clients asynchronously; each client is sent the current game settings and gets its own receive
 * loop. A joining client connects once, sends a login message and then reads from that one socket.
 * Every incoming message goes to OnReceiveCompleted, which passes it to the game UI or action
 * queue. When hosting, it also relays the message or a reply to the other clients. Each receive
 * callback starts the next receive, so each socket always has exactly one read outstanding.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Slot 0 of connectionList has a different role per side: the listening socket when hosting, or
/// the socket to the host when joined. Loops over clients therefore start at index 1.
/// </summary>
public class TCPDirect : TCPIP
{
	/// <summary>
	/// Per-socket record; playerName is filled when a login arrives on that socket.
	/// </summary>
	class ConnectionInfo
	{
		public Socket socket;
		public int playerId;
		public string playerName;
	}

	/// <summary>
	/// Shared by the accept, receive and send callbacks, which may run on socket worker threads
	/// rather than Unity's main thread.
	/// </summary>
	List<ConnectionInfo> connectionList = new List<ConnectionInfo>();

	public TCPDirect()
	{
		
	}
	
	// Host
	public override void HostLobby()
	{
		// lobby setup
		try
		{
			// Set before the listener is added, because receive handling uses this flag to decide
			// whether to relay messages.
			hosting = true;
			
			ConnectionInfo connectionInfo = new ConnectionInfo();
			connectionInfo.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			connectionList.Add(connectionInfo);

			IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, hostPort);
			connectionInfo.socket.Bind(endPoint);
			// The backlog is the SocketOptionName.MaxConnections enum value cast to int.
			connectionInfo.socket.Listen((int)SocketOptionName.MaxConnections);
			// Accepting is self-renewing: each OnAcceptCompleted calls BeginAccept again.
			connectionInfo.socket.BeginAccept(OnAcceptCompleted, null);
			HostGame();
			Debug.Log("socket opened");
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Host Exception: " + exception.ToString() );
		}
	}

	public override void OnAcceptCompleted(System.IAsyncResult result)
	{
		try
		{
			Debug.Log("new socket accepted");
			ConnectionInfo connectionInfo = new ConnectionInfo();
			// Completes the accept on the listener in slot 0, which yields a new socket for the
			// client.
			connectionInfo.socket = connectionList[0].socket.EndAccept(result);
			connectionList.Add(connectionInfo);

			// Re-arming before the sends means a failure in the steps below still leaves the host
			// able to accept later clients.
			connectionList[0].socket.BeginAccept(OnAcceptCompleted, null);

			TCPBuffer buffer = new TCPBuffer(connectionInfo.socket);
			// Each new client first receives the joined game's current settings.
			buffer.bytes = joinedTcpGame.TCPGetSettings().ToByte();
			connectionInfo.socket.BeginSend(buffer.bytes, 0, buffer.bytes.Length, SocketFlags.None, OnSendCompleted, buffer );

			TCPBuffer receiveBuffer = new TCPBuffer(connectionInfo.socket);
			connectionInfo.socket.BeginReceive(receiveBuffer.bytes, 0, receiveBuffer.bytes.Length, SocketFlags.None, OnReceiveCompleted, receiveBuffer );
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP OnSend Exception: " + exception.ToString() );
		}
	}
	
	public override void HostGame()
	{
		GeneralUI.menuUI.tcpPanel.gameSetupPanel.Show(true, new TCPGame() );
	}
	
	// Others
	public override void ConnectLobby()
	{
		// Standard Lobby Connection
		try
		{
			Debug.Log("attempting connection to lobby");
			hosting = false;
			
			ConnectionInfo connectionInfo = new ConnectionInfo();

			connectionInfo.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			connectionList.Add(connectionInfo);
			IPEndPoint endPoint = new IPEndPoint(lobbyIP, lobbyPort);
			// Connect blocks, so the completion handler is called directly with null instead of
			// through BeginConnect.
			connectionInfo.socket.Connect(endPoint);
			OnConnectHostCompleted(null);
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Join Exception: " + exception.ToString() );				
		}
	}
	
	public override void OnConnectHostCompleted(System.IAsyncResult result)
	{
		try
		{		
			Debug.Log("connection to host established");
			// A null result means the connection was already made synchronously, so EndConnect is
			// skipped.
			if (result != null)
				connectionList[0].socket.EndConnect(result);
			
			TCPData sendData = new TCPData();
			sendData.content = TCPData.contents.login;
			// The login payload is the fixed ASCII name "player"; the host copies it into
			// playerName.
			sendData.data = System.Text.Encoding.ASCII.GetBytes("player");
			TCPBuffer buffer = new TCPBuffer(connectionList[0].socket, sendData.ToByte() );
			connectionList[0].socket.BeginSend( buffer.bytes,0,buffer.bytes.Length,SocketFlags.None, OnSendCompleted, buffer );

			TCPBuffer receiveBuffer = new TCPBuffer(connectionList[0].socket);
			connectionList[0].socket.BeginReceive(receiveBuffer.bytes, 0, receiveBuffer.bytes.Length, SocketFlags.None, OnReceiveCompleted, receiveBuffer );
			
			JoinGame(new TCPGame() );
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Connect Exception: " + exception.ToString() );	
		}
	}
	
	public override void PingHost()
	{
	}

	public override void OnReceiveCompleted(System.IAsyncResult result)
	{
		try
		{
			TCPBuffer receiveBuffer = (TCPBuffer)result.AsyncState;
			int bytesRead = receiveBuffer.socket.EndReceive(result);
			// A read of zero bytes signals that the remote side closed, so the socket is dropped
			// from the list. No new receive is started for it.
			if (bytesRead <= 0)
			{
				connectionList.RemoveAll(c => c.socket == receiveBuffer.socket);
				receiveBuffer.socket.Close();
				return;
			}
			TCPData tcpData = new TCPData(receiveBuffer.bytes);
			TCPData returnData = null;
			bool sendToHost = true;
			if (tcpData.content == TCPData.contents.login)
			{
				// Falls back to slot 0 if the socket is not in the list, so the name is never
				// written to a null record.
				ConnectionInfo connectionInfo = connectionList[0];
				foreach (ConnectionInfo _connectionInfo in connectionList)
				{
					if (_connectionInfo.socket == receiveBuffer.socket)
					{
						connectionInfo = _connectionInfo;
						break;
					}
				}
				connectionInfo.playerName = System.Text.Encoding.ASCII.GetString(tcpData.data);
				Debug.Log("login received " + connectionInfo.playerName );
				Player player = Player.NewTCPPlayer();
				player.name = connectionInfo.playerName;
				// Whatever AddPlayer returns becomes the reply that the host broadcasts below.
				returnData = GeneralUI.menuUI.tcpPanel.gameSetupPanel.AddPlayer(player);
				// Setting this false makes the relay loop include the sender, so the new client
				// also gets the reply.
				sendToHost = false; // login is different, always send to host because they can't otherwise have other player's logins
			}
			else if (tcpData.content == TCPData.contents.logout)
			{
				int playerId = -1;
				for (int i=0; i<connectionList.Count; i++)
				{
					if (connectionList[i].socket == receiveBuffer.socket)
					{
						playerId = connectionList[i].playerId;
						connectionList.RemoveAt(i);
						break;
					}
				}
				// Logout is the only message type after which no new receive is posted, because
				// the socket is closed here.
				receiveBuffer.socket.Close();
			}
			else if (tcpData.content == TCPData.contents.launch )
			{
				// received launch command
				Debug.Log("game launched");
				GeneralUI.menuUI.tcpPanel.gameSetupPanel.launch = true;
			}
			else if (tcpData.content == TCPData.contents.action )
			{
				Debug.Log("action received");
				returnData = tcpData;
				ActionManager.AddAction( tcpData.data );
				
			}	
			else if (tcpData.content == TCPData.contents.players )
			{
				GeneralUI.menuUI.tcpPanel.gameSetupPanel.TCPSetPlayers(tcpData.data);
			}
			else if (tcpData.content == TCPData.contents.chat )
			{
				Debug.Log("Chat message received");
				GeneralUI.gameUI.chat.AddTCP(tcpData);
				returnData = tcpData;
			}
			else if (tcpData.content == TCPData.contents.settings )
			{
				Debug.Log("received settngs");
				GeneralUI.menuUI.tcpPanel.gameSetupPanel.TCPSetSettings(tcpData.data );
			}
			else if (tcpData.content == TCPData.contents.ready )
			{
				int playerId = System.BitConverter.ToInt32( tcpData.data, 0);
				// Both ready and loaded are answered by broadcasting the full player list.
				returnData = joinedTcpGame.TCPGetPlayers();
			}
			else if (tcpData.content == TCPData.contents.loaded )
			{
				Debug.Log("received loaded");
				int playerId = System.BitConverter.ToInt32( tcpData.data, 0);
				returnData = joinedTcpGame.TCPGetPlayers();
			}
			
			// Only the host relays. A client that receives a message just applies it locally.
			if (hosting && returnData != null ) // hosting always) send to all clients
			{
				byte[] data = returnData.ToByte();
				// Starts at 1 to skip the listener in slot 0.
				for (int i=1; i<connectionList.Count; i++)
				{
					ConnectionInfo connectionInfo = connectionList[i];
					// Example: when a chat message arrives from client 2, sendToHost stays true,
					// so everyone except client 2 gets it. After a login, every client including
					// the sender gets the reply.
					if (!sendToHost || connectionInfo.socket != receiveBuffer.socket)
					{
						TCPBuffer buffer = new TCPBuffer(connectionInfo.socket, data);
						Debug.Log("send login to other player ("+i+")" );
						connectionInfo.socket.BeginSend(buffer.bytes,0,buffer.bytes.Length, SocketFlags.None,OnSendCompleted, buffer );
					}
				}
			}
			
			// Keeps exactly one read outstanding per live socket.
			if (tcpData.content != TCPData.contents.logout)
			{
				TCPBuffer buffer = new TCPBuffer(receiveBuffer.socket);
				receiveBuffer.socket.BeginReceive(buffer.bytes, 0, buffer.bytes.Length, SocketFlags.None, OnReceiveCompleted, buffer  );
			}
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP OnSend Exception: " + exception.ToString() );
			TCPBuffer failedBuffer = result.AsyncState as TCPBuffer;
			// After a failure while handling a message, a new receive is started if the socket is
			// still connected, so that one bad message does not end the read loop.
			if (failedBuffer != null && failedBuffer.socket != null && failedBuffer.socket.Connected)
			{
				try
				{
					TCPBuffer buffer = new TCPBuffer(failedBuffer.socket);
					failedBuffer.socket.BeginReceive(buffer.bytes, 0, buffer.bytes.Length, SocketFlags.None, OnReceiveCompleted, buffer );
				}
				catch (System.Exception rearmException)
				{
					Debug.Log("TCP Receive Exception: " + rearmException.ToString() );
				}
			}
		}
	}

	public override void Send(TCPData data, Socket socket)
	{
		try
		{
			// The host sends to every accepted client; a client sends only to the host.
			if (hosting)
			{
				for (int i=1; i<connectionList.Count; i++)
				{
					// Each send gets its own TCPBuffer, which OnSendCompleted reads back from
					// AsyncState to find the socket.
					TCPBuffer buffer = new TCPBuffer(connectionList[i].socket, data.ToByte() );
					connectionList[i].socket.BeginSend(buffer.bytes, 0, buffer.bytes.Length, SocketFlags.None, OnSendCompleted, buffer );
				}
			}
			else
			{
				TCPBuffer buffer = new TCPBuffer(connectionList[0].socket, data.ToByte() );
				connectionList[0].socket.BeginSend(buffer.bytes, 0, buffer.bytes.Length, SocketFlags.None, OnSendCompleted, buffer );
			}
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Send Exception: " + exception.ToString() );
		}
	}

	public override void OnSendCompleted(System.IAsyncResult result )
	{
        try
		{
			TCPBuffer buffer = (TCPBuffer)result.AsyncState;
			// EndSend completes the send and raises any send error, which is only logged here.
			buffer.socket.EndSend(result);
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP OnSend Exception: " + exception.ToString() );
		}
	}
			
	public override void DisconnectHost()
	{
		try
		{
			TCPData data = new TCPData();
			data.content = TCPData.contents.logout;
			byte[] bytes = data.ToByte();
			// A blocking send is used so the logout goes out before Close tears the socket down.
			connectionList[0].socket.Send(bytes, 0, bytes.Length, SocketFlags.None);
			connectionList[0].socket.Close();
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Disconnect Exception: " + exception.ToString() );
		}
	}
}
