/*
 * Map arrow from its inherited position to destination, drawn in color.
 */
using UnityEngine;

public class CampaignScenarioArrow : CampaignObject
{
	public CampaignScenarioArrow()
	{
	}

	public Vector3 destination;

	public Color color;
}
