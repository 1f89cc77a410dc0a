/*
 * Map variable that is active only when the campaign holds a value under its name equal to value
 * and the current branch is listed in branches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CampaignVariable : CampaignObject
{
	public CampaignVariable()
	{
	}

	public bool IsActive(Campaign campaign)
	{
		return campaign.variables.ContainsKey(this.name) && this.value == campaign.variables[this.name] && this.branches.Contains(campaign.branch);
	}

	public int value;

	public string name = string.Empty;

	public string tooltip = string.Empty;

	public List<CampaignBranch> branches = new List<CampaignBranch>();

	public Alliance alliance;
}
