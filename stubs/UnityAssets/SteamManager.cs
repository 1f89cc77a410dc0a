// Stand-in for Steamworks.NET's SteamManager: Steam is never initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized
	{
		get { return false; }
	}
}
