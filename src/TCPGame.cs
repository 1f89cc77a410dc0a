/*
 * Holds the lobby state of one networked game and converts it to and from two byte layouts.
 * TCPGetSettings packs the host address, port, game options, scenario file name and player cap,
 * and UpdateFromData reads that layout back in the same order. TCPGetPlayers and
 * UpdatePlayersFromData do the same for the player roster. Each reader advances one position
 * counter through the array, so every writer and its reader must keep the same field order and
 * sizes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using System;
using System.Timers;
using System.Text;
using System.Linq;

public class TCPGame
{

	public IPAddress ip;
	public int port;

	public string name = string.Empty;
	public string password = string.Empty;
	public string mod = string.Empty;

	public Player hostingPlayer;
	public int invited = -1;

	public string[] invitations;
	public int[] reservations;

	public List<Player> players = new List<Player>();

	public bool skirmish = false;

	public bool exists = false;

	public bool official = false;
	public string fileName;
	public string localName;
	public int playerMax;

	public byte difficulty = (byte)2;

    public bool combatRandomising = true;
	public bool quickExperience = false;
	public bool useFreeDeployment = false;

	public DateTime lastUpdate = DateTime.Now;

	/// <summary>
	/// Ints and floats take four bytes and bools one, all in machine byte order via BitConverter.
	/// Strings are ASCII, preceded by their length as a four-byte int. For example, a file name of
	/// "ab" adds 4 + 2 bytes. The address and port come from App.tcpip, not from this object's ip
	/// and port fields.
	/// </summary>
	public TCPData TCPGetSettings()
	{
		TCPData td = new TCPData();

		td.content = TCPData.contents.settings;

		List<byte> newBytes = new List<byte>();

		byte[] ipBytes = App.tcpip.hostIP.GetAddressBytes();
		newBytes.AddRange(BitConverter.GetBytes(ipBytes.Length));
		newBytes.AddRange(ipBytes);
		newBytes.AddRange(BitConverter.GetBytes(App.tcpip.hostPort));

		newBytes.AddRange(BitConverter.GetBytes(official));
		newBytes.AddRange(BitConverter.GetBytes(skirmish));
		newBytes.AddRange(BitConverter.GetBytes(fileName.Length));
		newBytes.AddRange(Encoding.ASCII.GetBytes(fileName));
		newBytes.Add(difficulty);
        newBytes.AddRange(BitConverter.GetBytes(combatRandomising));
        newBytes.AddRange(BitConverter.GetBytes(quickExperience));
		newBytes.AddRange(BitConverter.GetBytes(useFreeDeployment));
		newBytes.AddRange(BitConverter.GetBytes(playerMax));

		td.data = newBytes.ToArray();

		return td;
	}

	/// <summary>
	/// Returns true only when one of the seven game options differs from the current values. The
	/// ip, port and playerMax fields are overwritten on every call and do not affect the result, so
	/// a change to playerMax alone returns false.
	/// </summary>
	public bool UpdateFromData(byte[] bytes)
	{
		int pos = 0;

		// For an IPv4 address the length is 4, so the address fills bytes 4 to 7 and the port
		// starts at byte 8.
		int ipLength = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		byte[] ipBytes = new byte[ipLength];
		Array.Copy(bytes, pos, ipBytes, 0, ipLength);
		pos += ipLength;

		ip = new System.Net.IPAddress(ipBytes);
		port = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		bool newOfficial = BitConverter.ToBoolean(bytes, pos);
		pos++;
		bool newSkirmish = BitConverter.ToBoolean(bytes, pos);
		pos++;

		int filenameLength = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		string newFilename = Encoding.ASCII.GetString(bytes, pos, filenameLength);
		pos += filenameLength;

		byte newDifficulty = bytes[pos];
		pos++;

		bool newCombatRandomising = BitConverter.ToBoolean(bytes, pos);
		pos++;

		bool newQuickExperience = BitConverter.ToBoolean(bytes, pos);
		pos++;

		bool newUseFreeDeployment = BitConverter.ToBoolean(bytes, pos);
		pos++;

		playerMax = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		if(newOfficial != official || newSkirmish != skirmish || newFilename != fileName || newDifficulty != difficulty
		   || newCombatRandomising != combatRandomising || newQuickExperience != quickExperience || newUseFreeDeployment != useFreeDeployment)
		{
            official = newOfficial;
			skirmish = newSkirmish;
			fileName = newFilename;
			difficulty = newDifficulty;
            combatRandomising = newCombatRandomising;
            quickExperience = newQuickExperience;
			useFreeDeployment = newUseFreeDeployment;

			return true;
		}

		return false;
	}

	/// <summary>
	/// The header holds the official and skirmish flags and the file name, followed by the player
	/// count. Each player record then holds the id, alliance id, an optional alliance block, the
	/// avatar id, the name and the ready flag.
	/// </summary>
	public TCPData TCPGetPlayers()
	{
		TCPData td = new TCPData();

		td.content = TCPData.contents.players;

		List<byte> newBytes = new List<byte>();

		newBytes.AddRange(BitConverter.GetBytes(official));
		newBytes.AddRange(BitConverter.GetBytes(skirmish));
		newBytes.AddRange(BitConverter.GetBytes(fileName.Length));
		newBytes.AddRange(Encoding.ASCII.GetBytes(fileName));
		newBytes.AddRange(BitConverter.GetBytes(players.Count));

		for(int i = 0; i < players.Count; i++)
		{
			Player player = players[i];

			newBytes.AddRange(BitConverter.GetBytes(player.id));

			newBytes.AddRange(BitConverter.GetBytes(player.allianceId));

            UnityEngine.Debug.Log(player.allianceId);

			// Players with alliance id -1 have no 16-byte block (three colour floats and a faction
			// id). UpdatePlayersFromData makes the same test, so both methods must agree or every
			// later field is misread.
			if(player.allianceId != -1)
			{
				newBytes.AddRange(BitConverter.GetBytes(player.alliance.color.r));
				newBytes.AddRange(BitConverter.GetBytes(player.alliance.color.g));
				newBytes.AddRange(BitConverter.GetBytes(player.alliance.color.b));

				newBytes.AddRange(BitConverter.GetBytes(player.alliance.factions[0].factionType.id));
			}

			newBytes.AddRange(BitConverter.GetBytes(player.avatarId));

			byte[] stringBytes = Encoding.ASCII.GetBytes(player.name);
			newBytes.AddRange(BitConverter.GetBytes(stringBytes.Length));
			newBytes.AddRange(stringBytes);
			newBytes.AddRange(BitConverter.GetBytes(player.tcp.ready));
		}

		td.data = newBytes.ToArray();

		return td;	
	}

	/// <summary>
	/// Rebuilds the list from scratch. Players are looked up by id in App.tcpip, so existing Player
	/// objects are reused. An unknown id creates a new TCP player and registers it there before its
	/// fields are read.
	/// </summary>
	public void UpdatePlayersFromData(byte[] bytes)
	{
		players.Clear();

		int pos = 0;

		official = BitConverter.ToBoolean(bytes, pos);
		pos++;
		skirmish = BitConverter.ToBoolean(bytes, pos);
		pos++;

		int filenameLength = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		fileName = Encoding.ASCII.GetString(bytes, pos, filenameLength);
		pos += filenameLength;

		int count = BitConverter.ToInt32(bytes, pos);
		pos += 4;

		for(int i = 0; i < count; i++)
		{
			int id = BitConverter.ToInt32(bytes, pos);
			pos += 4;

			Player player = App.tcpip.GetPlayerById(id);
			if(player == null)
			{
				player = Player.NewTCPPlayer();
				player.id = id;
				
				App.tcpip.AddNewPlayer(player);
			}

			player.allianceId = BitConverter.ToInt32(bytes, pos);
			pos += 4;

            UnityEngine.Debug.Log(player.allianceId);

            if (player.allianceId != -1)
			{
				float r = BitConverter.ToSingle(bytes, pos);
				pos += 4;
				float g = BitConverter.ToSingle(bytes, pos);
				pos += 4;
				float b = BitConverter.ToSingle(bytes, pos);
				pos += 4;
				// The alliance comes from the scenario of the game selected in the setup panel,
				// not from this object. The received colour and faction type are then written onto
				// that shared alliance object.
				player.alliance = GeneralUI.menuUI.tcpPanel.gameSetupPanel.selectedGame.scenario.GetAllianceById(player.allianceId);
				player.alliance.color = new UnityEngine.Color(r, g, b);
				
				player.alliance.factions[0].factionType = App.GetFactionTypeById(BitConverter.ToInt32(bytes, pos));
				pos += 4;
			}

			int avatarId = BitConverter.ToInt32(bytes, pos);
			pos += 4;

			int stringLength = BitConverter.ToInt32(bytes, pos);
			pos += 4;

			string newName = Encoding.ASCII.GetString(bytes, pos, stringLength);
			pos += stringLength;


			bool newReady = BitConverter.ToBoolean(bytes, pos);
			pos++;

			// The local player's avatar, name and ready flag are left unchanged. Their bytes are
			// still read above so that pos stays aligned for the next record.
			if(player != App.online.player)
			{
				player.avatarId = avatarId;

				player.name = newName;
				player.tcp.ready = newReady;
			}

			players.Add(player);
		}
	}

	/// <summary>
	/// Linear search that returns the first player with a matching id, or null when no player
	/// matches.
	/// </summary>
	public Player GetPlayerById(int id)
	{
		foreach(Player p in players)
		{
			if(p.id == id)
			{
				return p;
			}
		}

		return null;
	}
}
