/*
 * Holds the online play state: cookies, challenge and game counts, server details and a connected
 * flag. UpdateLocalTextParameters turns kickTimeRequirement from seconds into whole days (172800
 * gives 2) and inserts it into three tooltip texts; a value of zero leaves them untouched.
 */
using System;
using System.Net;
using UnityEngine;
using LitJson;

public class Pbem
{
	public CookieContainer	cookieJar = new CookieContainer();
	public int openChallenges = -1;
	public int ongoingGames = -1;
	public string serverVersion = "0.0.0";
	public string serverStatus = "Running";
	public DateTime serverTime = new DateTime();
	public bool connected = false;
	public int kickTimeRequirement = 0;

	public void UpdateLocalTextParameters()
	{
		if (this.kickTimeRequirement != 0)
		{
			Localisation.InsertParameter("tooltip_claim_match_timer", (this.kickTimeRequirement / 86400).ToString());
			Localisation.InsertParameter("tooltip_kick_player_timer", (this.kickTimeRequirement / 86400).ToString());
			Localisation.InsertParameter("tooltip_state_claimable", (this.kickTimeRequirement / 86400).ToString());
		}
	}
}
