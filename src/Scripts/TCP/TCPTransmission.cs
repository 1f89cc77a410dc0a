using System.Net.Sockets;

public class TCPTransmission
{
	public TCPData data;
	public Socket socket;

	public TCPTransmission(TCPData data, Socket socket)
	{
		this.data = data;
		this.socket = socket;
	}
}
