using System.Net.Sockets;

public class TCPBuffer
{
	public const int size = 65536;

	public Socket socket;
	public byte[] bytes;

	public TCPBuffer(Socket socket)
	{
		this.socket = socket;
		bytes = new byte[size];
	}

	public TCPBuffer(Socket socket, byte[] bytes)
	{
		this.socket = socket;
		this.bytes = bytes;
	}
}
