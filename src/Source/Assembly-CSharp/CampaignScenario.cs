/*
 * Holds one campaign scenario with its file, map placement, awards, and the cores, flags and
 * arrows shown with it. CampaignFilesScenarios saves part of these fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignScenario
{
	public CampaignScenario(int id, string name)
	{
		this.id = id;
		this.name = name;
	}

	public int id;

	public string name;

	public string fileName = GeneralUI.emptyString;

	public string filePath = GeneralUI.emptyString;

	public string rootPath = GeneralUI.emptyString;

	public bool official;

	public string title;

	public string descr;

	public Vector2 position;

	public GameObject gameObject;

	public Dictionary<Faction, int> specPointsAward;

	public int coreValue;

	/// <summary>
	/// Five outcome slots, each pointing at a branch. Saving needs all five set.
	/// </summary>
	public CampaignBranch[] result = new CampaignBranch[5];

	public List<CampaignScenarioCore> cores = new List<CampaignScenarioCore>();

	public List<CampaignScenarioFlag> flags = new List<CampaignScenarioFlag>();

	public List<CampaignScenarioArrow> arrows = new List<CampaignScenarioArrow>();
}
