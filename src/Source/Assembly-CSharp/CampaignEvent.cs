/// <summary>
/// Campaign event whose image, text and title start as GeneralUI.emptyString.
/// </summary>
public class CampaignEvent
{
	public CampaignEvent()
	{
	}

	public string image = GeneralUI.emptyString;

	public string text = GeneralUI.emptyString;

	public string title = GeneralUI.emptyString;
}
