/// <summary>
/// Links a Core to a position on a campaign scenario.
/// </summary>
public class CampaignScenarioCore : CampaignObject
{
	public CampaignScenarioCore()
	{
	}

	public Core core;
}
