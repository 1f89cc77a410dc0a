using System.Net.Sockets;
using UnityEngine;

public class TCPTransferHandler
{
	object sendLock = new object();

	public void Send(TCPTransmission transmission)
	{
		byte[] bytes = transmission.data.ToByte();
		try
		{
			lock (sendLock)
			{
				int sent = 0;
				while (sent < bytes.Length)
				{
					sent += transmission.socket.Send(bytes, sent, bytes.Length - sent, SocketFlags.None);
				}
			}
		}
		catch (System.Exception exception)
		{
			Debug.Log("TCP Send Exception: " + exception.ToString());
		}
	}

	public TCPData Receive(Socket socket)
	{
		byte[] header = Read(socket, TCPData.headerSize);
		if (header == null)
		{
			return null;
		}
		int length = System.BitConverter.ToInt32(header, 12);
		byte[] bytes = new byte[TCPData.headerSize + length];
		System.Array.Copy(header, bytes, TCPData.headerSize);
		if (length > 0)
		{
			byte[] body = Read(socket, length);
			if (body == null)
			{
				return null;
			}
			System.Array.Copy(body, 0, bytes, TCPData.headerSize, length);
		}
		return new TCPData(bytes);
	}

	byte[] Read(Socket socket, int length)
	{
		byte[] bytes = new byte[length];
		int read = 0;
		while (read < length)
		{
			int count = socket.Receive(bytes, read, length - read, SocketFlags.None);
			if (count == 0)
			{
				return null;
			}
			read += count;
		}
		return bytes;
	}
}
