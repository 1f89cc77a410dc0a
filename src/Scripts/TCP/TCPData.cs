using System;
using System.Collections.Generic;

public class TCPData
{
	public enum contents { login, logout, received, ping, players, settings, chat, ready, slot, join, launch, loaded, action, leave }

	public const int headerSize = 16;

	public contents content;
	public int id;
	public int sender = -1;
	public byte[] data = new byte[0];

	public TCPData()
	{
	}

	public TCPData(contents content)
	{
		this.content = content;
	}

	public TCPData(byte[] bytes)
	{
		content = (contents)BitConverter.ToInt32(bytes, 0);
		id = BitConverter.ToInt32(bytes, 4);
		sender = BitConverter.ToInt32(bytes, 8);
		data = new byte[BitConverter.ToInt32(bytes, 12)];
		Array.Copy(bytes, headerSize, data, 0, data.Length);
	}

	public byte[] ToByte()
	{
		List<byte> bytes = new List<byte>(headerSize + data.Length);
		bytes.AddRange(BitConverter.GetBytes((int)content));
		bytes.AddRange(BitConverter.GetBytes(id));
		bytes.AddRange(BitConverter.GetBytes(sender));
		bytes.AddRange(BitConverter.GetBytes(data.Length));
		bytes.AddRange(data);
		return bytes.ToArray();
	}
}
