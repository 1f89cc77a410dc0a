/// <summary>
/// Marks a Faction at a position on a campaign scenario.
/// </summary>
public class CampaignScenarioFlag : CampaignObject
{
	public CampaignScenarioFlag()
	{
	}

	public Faction faction;
}
