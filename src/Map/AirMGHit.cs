/*
 * Moves above the hex whose id is data[3], copies the rotation of the first model of unit data[2],
 * counts down attribute seconds, then activates all child objects once.
 */
using UnityEngine;

public class AirMGHit : EffectVisuals
{
	public float time = 1f;

	public override void Init()
	{
		time = attribute;
		Hex hexById = Map.GetHexById(data[3]);
		Unit unitById = App.game.scenario.GetUnitById(data[2], App.game.actualGameState);
		base.transform.position = hexById.position + new Vector3(0f, 0.6f, -0.25f);
		base.transform.rotation = unitById.visuals.models.modelId[0].transform.rotation;
	}

	public override void Play()
	{
		if (time > 0f)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				foreach (Transform item in base.transform)
				{
					item.gameObject.SetActive(true);
				}
			}
		}
	}
}
