/*
 * Wraps a CampaignVariable with a 2D hotspot point.
 */
using UnityEngine;

public class CampaignVariableMarker
{
	public CampaignVariableMarker(CampaignVariable variable)
	{
		this.variable = variable;
	}

	public CampaignVariable variable;

	public Vector2 hotspot;
}
