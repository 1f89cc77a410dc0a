/*
 * Holds a campaign item's position, rotation and scale. Each change is mirrored onto its
 * GameObject transform when one is attached; with none, only the stored values change.
 */
using UnityEngine;

public class CampaignObject
{
	public CampaignObject()
	{
	}

	public void Move(Vector3 position)
	{
		this.position = position;
		if (this.gameObject != null)
		{
			this.gameObject.transform.position = position;
		}
	}

	public void Rotate(Quaternion rotation)
	{
		this.rotation = rotation;
		if (this.gameObject != null)
		{
			this.gameObject.transform.rotation = rotation;
		}
	}

	public void Rescale(float scale)
	{
		// Scale is uniform: 2 gives (2, 2, 2).
		this.scale = Vector3.one * scale;
		if (this.gameObject != null)
		{
			this.gameObject.transform.localScale = this.scale;
		}
	}

	public Vector3 position;

	public Quaternion rotation;

	public Vector3 scale;

	public GameObject gameObject;
}
