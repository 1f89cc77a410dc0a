/*
 * Describes one online match or challenge: identifiers, game settings, map file details and the
 * joined players. The two player lookups scan players in order and return the first entry whose id
 * or name matches, or null when none does.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PbemGame
{
	public enum types { MATCH, CHALLENGE }

	public string		mod = string.Empty;
	public int			invited = -1;
	public DateTime		date = new DateTime();
	public DateTime		changed = new DateTime();
	public types		type;
	public int			challengeId;
	public int			instanceId;
	public string		name;
	public string		localName;
	public bool			password;
	public bool			skirmish;
	public string[]		invitations;
  public int[]    reservations;
	public bool			exists;
	public bool			official;
    public bool         gameOver;
    public bool         claimable;
	public int			turn;
	public string		currentPlayer;
    public int          playerMax;
    public int          slotCount;
    public int[]        allianceTeams;
	public FactionType[] playerFactions;
	public Color[]		playerColors;
	/// <summary>
	/// New games default to difficulty 2 with combat randomising on, and mapSize starts at 1 in the
	/// constructor.
	/// </summary>
	public byte 		difficulty = 2;
	public bool 		combatRandomising = true;
	public string		fileName;
	public string		filePath;
	public string		rootPath;
	public int			fileSize;
	public string		CRC;
	public string		miscData;
	public string		miscDataCRC;
	public bool			quickExperience;
	public bool			useFreeDeployment;
	public Date			mapDate;

	public int			mapSize;

	public List<Player>		players = new List<Player>();

	public PbemGame()
	{
		mapSize = 1;
	}

	/// <summary>
	/// With duplicate ids, the earliest player in the list is returned.
	/// </summary>
	public Player GetPlayerById(int id)
	{
		for (int i=0; i<players.Count; i++)
			if (players[i].id == id)
				return players[i];

		return null;
	}

	public Player GetPlayerByName(string name)
	{
		for (int i=0; i<players.Count; i++)
			if (players[i].name == name)
				return players[i];

		return null;
	}
}
