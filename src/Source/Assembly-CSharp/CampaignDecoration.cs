/*
 * Named map decoration; the second constructor sets its inherited position, rotation and scale.
 */
using UnityEngine;

public class CampaignDecoration : CampaignObject
{
	public CampaignDecoration()
	{
	}

	public CampaignDecoration(string name, Vector3 position, Quaternion rotation, Vector3 scale)
	{
		this.name = name;
		this.position = position;
		this.rotation = rotation;
		this.scale = scale;
	}

	public string name;
}
