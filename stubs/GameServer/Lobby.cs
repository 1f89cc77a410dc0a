// Stand-in for the TCP lobby server: logs players in, lists them, relays lobby settings and chat, and relays the frames of each hosted game's group.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class Lobby
{
	// The frame: content, id, sender, data length (int32 each), then the data
	const int headerSize = 16;
	const int login = 0, logout = 1, received = 2, ping = 3, players = 4, join = 9;

	class Member
	{
		public int id;
		public string name;
		public Socket socket;
		public int group = -1;
		public readonly object sendLock = new object();
	}

	readonly TcpListener listener;
	readonly List<Member> members = new List<Member>();
	int nextId = 1;

	public Lobby(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Stop();
		lock (members)
			foreach (Member member in members)
				member.socket.Close();
	}

	void Accept()
	{
		while (true)
		{
			Socket socket;
			try
			{
				socket = listener.AcceptSocket();
			}
			catch (Exception)
			{
				return;
			}
			new Thread(() => Serve(socket)) { IsBackground = true }.Start();
		}
	}

	void Serve(Socket socket)
	{
		Member member = new Member { socket = socket };
		try
		{
			byte[] frame = Read(socket);
			int content = frame == null ? -1 : BitConverter.ToInt32(frame, 0);
			if (content == login)
			{
				member.name = Encoding.ASCII.GetString(frame, headerSize, frame.Length - headerSize);
				lock (members)
				{
					member.id = nextId++;
					members.Add(member);
				}
				SendPlayers();
			}
			else if (content == join)
			{
				member.id = BitConverter.ToInt32(frame, 8);
				member.group = BitConverter.ToInt32(frame, headerSize);
				lock (members)
					members.Add(member);
				Relay(member, frame);
			}
			else
			{
				socket.Close();
				return;
			}

			while ((frame = Read(socket)) != null)
			{
				content = BitConverter.ToInt32(frame, 0);
				if (content == logout)
					break;
				if (content == ping || content == received)
					continue;
				if (member.group == -1)
					Array.Copy(BitConverter.GetBytes(member.id), 0, frame, 8, 4);
				Relay(member, frame);
			}
		}
		catch (Exception)
		{
		}
		socket.Close();
		lock (members)
			members.Remove(member);
		if (member.group == -1)
			SendPlayers();
		else
			Relay(member, Frame(logout, member.id, new byte[0]));
	}

	// To the other lobby members, or the other members of the same game's group
	void Relay(Member from, byte[] frame)
	{
		Member[] to;
		lock (members)
			to = members.Where(m => m != from && m.group == from.group).ToArray();
		foreach (Member member in to)
			Send(member, frame);
	}

	// Each lobby member gets its own id, then the list of ids and names
	void SendPlayers()
	{
		Member[] lobby;
		lock (members)
			lobby = members.Where(m => m.group == -1).ToArray();
		List<byte> list = new List<byte>(BitConverter.GetBytes(lobby.Length));
		foreach (Member member in lobby)
		{
			byte[] name = Encoding.ASCII.GetBytes(member.name);
			list.AddRange(BitConverter.GetBytes(member.id));
			list.AddRange(BitConverter.GetBytes(name.Length));
			list.AddRange(name);
		}
		foreach (Member member in lobby)
			Send(member, Frame(players, 0, BitConverter.GetBytes(member.id).Concat(list).ToArray()));
	}

	static byte[] Frame(int content, int sender, byte[] data)
	{
		return BitConverter.GetBytes(content).Concat(BitConverter.GetBytes(0)).Concat(BitConverter.GetBytes(sender))
			.Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
	}

	static void Send(Member member, byte[] frame)
	{
		try
		{
			lock (member.sendLock)
				member.socket.Send(frame);
		}
		catch (Exception)
		{
		}
	}

	static byte[] Read(Socket socket)
	{
		byte[] header = Read(socket, headerSize);
		if (header == null)
			return null;
		byte[] body = Read(socket, BitConverter.ToInt32(header, 12));
		return body == null ? null : header.Concat(body).ToArray();
	}

	static byte[] Read(Socket socket, int length)
	{
		byte[] bytes = new byte[length];
		for (int read = 0; read < length;)
		{
			int count = socket.Receive(bytes, read, length - read, SocketFlags.None);
			if (count == 0)
				return null;
			read += count;
		}
		return bytes;
	}
}
