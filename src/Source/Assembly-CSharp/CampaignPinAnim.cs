/*
 * Drops a pin one unit per frame while editing or playing the campaign. Once its height reaches 0
 * it snaps to finalPosition and stops.
 */
using UnityEngine;

public class CampaignPinAnim : MonoBehaviour
{
	public CampaignPinAnim()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.stop && (App.mode == App.modes.campaignEditor || GeneralUI.campaignUI.play))
		{
			base.transform.position += Vector3.down;
			if (base.transform.position.y <= 0f)
			{
				this.stop = true;
				base.transform.position = this.finalPosition;
			}
		}
	}

	public Vector3 finalPosition;

	private bool stop;
}
