/*
 * Represents one player, with identity, name, avatar, stats, an alliance link, a badge level set
 * from online name lists, and optional TCP transfer state. Both alliance setters make the link
 * two-way by pointing the alliance back at this player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Player
{
	public int id;

	public string name = "Player";

	public int avatarId;

	public Texture2D avatar;

	public PlayerStats stats = new PlayerStats();

	public bool active = true;

	public byte batch;

	public PlayerTCP tcp;

	/// <summary>
	/// -1 means no alliance, matching SetAlliance(null).
	/// </summary>
	public int allianceId = -1;

	public bool viewed;

	public Alliance alliance;

	public int PbemTeamId = -1;

	public Player()
	{
	}

	public Player(int id)
	{
		this.id = id;
	}

	public Player(int id, Alliance alliance)
	{
		this.id = id;
		SetAlliance(alliance);
	}

	public void SetAlliance(Alliance alliance)
	{
		this.alliance = alliance;
		if (alliance != null)
		{
			allianceId = alliance.id;
			this.alliance.player = this;
		}
		else
		{
			allianceId = -1;
		}
	}

	/// <summary>
	/// Unlike SetAlliance, this dereferences alliance straight away, so it must not be null.
	/// </summary>
	public void LinkToAlliance(Alliance alliance)
	{
		this.alliance = alliance;
		allianceId = alliance.id;
		alliance.player = this;
	}

	/// <summary>
	/// Checks the name against developers, betatesters, publishers and contributors in that order.
	/// The first match sets batch to 1, 2, 3 or 4, so a name on two lists gets the lower number.
	/// With no match, batch keeps its current value.
	/// </summary>
	public void SetBatch()
	{
		foreach (string developer in App.online.developers)
		{
			if (developer == name)
			{
				batch = 1;
				return;
			}
		}
		foreach (string betatester in App.online.betatesters)
		{
			if (betatester == name)
			{
				batch = 2;
				return;
			}
		}
		foreach (string publisher in App.online.publishers)
		{
			if (publisher == name)
			{
				batch = 3;
				return;
			}
		}
		foreach (string contributor in App.online.contributors)
		{
			if (contributor == name)
			{
				batch = 4;
				break;
			}
		}
	}

	public void LoadAvatar(int avatarId)
	{
		this.avatarId = avatarId;
		LoadAvatar();
	}

	/// <summary>
	/// Uses the stored avatarId, which is why LoadAvatar(int) assigns that field first.
	/// </summary>
	public void LoadAvatar()
	{
		avatar = Memory.LoadUICommander(App.GetCommanderTypeById(avatarId));
	}

	/// <summary>
	/// A linear search that returns the first player with a matching id, or null if none matches.
	/// </summary>
	public static Player GetPlayerById(int id, List<Player> playersList)
	{
		foreach (Player playerList in playersList)
		{
			if (playerList.id == id)
			{
				return playerList;
			}
		}
		return null;
	}

	public static Player NewTCPPlayer()
	{
		return new Player
		{
			tcp = new PlayerTCP()
		};
	}
}
