/*
 * A numbered branch of a campaign grouping scenarios and events under a name and date. Its
 * scenario and event lists stay null until the first add and return to null when the last item is
 * removed, so readers must check for null. The save code writes -1 for a null list.
 */
using System.Collections.Generic;

public class CampaignBranch
{
	public CampaignBranch(int id)
	{
		this.id = id;
		// Runs after the field initialiser, so the name becomes the localised label plus id + 1:
		// branch 0 shows as 1.
		this.name = Localisation.GetLocalText("campaign_branch") + " " + (id + 1);
		this.date = new Date(0f, 0, 0);
	}

	public void AddScenario(CampaignScenario scenario)
	{
		if (this.scenarios == null)
		{
			this.scenarios = new List<CampaignScenario>();
		}
		this.scenarios.Add(scenario);
	}

	public void RemoveScenario(CampaignScenario scenario)
	{
		this.scenarios.Remove(scenario);
		if (this.scenarios.Count == 0)
		{
			this.scenarios = null;
		}
	}

	public CampaignEvent AddEvent(string image)
	{
		CampaignEvent campaignEvent = new CampaignEvent();
		campaignEvent.image = image;
		return this.AddEvent(campaignEvent);
	}

	public CampaignEvent AddEvent(CampaignEvent cevent)
	{
		if (this.events == null)
		{
			this.events = new List<CampaignEvent>();
		}
		this.events.Add(cevent);
		return cevent;
	}

	public void RemoveEvent(CampaignEvent cevent)
	{
		this.events.Remove(cevent);
		if (this.events.Count == 0)
		{
			this.events = null;
		}
	}

	public int id;

	public string name = GeneralUI.emptyString;

	public Date date;

	public List<CampaignScenario> scenarios;

	public List<CampaignEvent> events;
}
