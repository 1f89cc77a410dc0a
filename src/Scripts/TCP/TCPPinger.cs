/*
 * Blocks the calling thread, pinging lobby and host through App.tcpip every interval until
 * stopped.
 */
using System.Threading;

public class TCPPinger
{
	bool selfDestruct = false;
	float pingIntervals;
	
	public TCPPinger()
	{
	}

	public void Start(int pingIntervals)
	{
		this.pingIntervals = pingIntervals;
		// Also exits when App.tcpip is cleared or gets another pinger.
		while (!selfDestruct && App.tcpip != null && App.tcpip.pinger == this)
		{
			App.tcpip.PingLobby();
			App.tcpip.PingHost();
			Thread.Sleep(pingIntervals * 1000);
		}
	}
	
	public void Stop()
	{
		selfDestruct = true;
	}
}
