/*
 * A wreck model that registers with the map's wreck manager on Awake, then fades and destroys
 * itself. Until fading, each frame checks whether the unit in its hex, in the slot unitType.field,
 * is visible to the player's alliance, or whether wrecks are disabled in settings. Either case
 * starts the fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wreck : MonoBehaviour
{
	public UnitType unitType;

	public Hex hex;

	public List<GameObject> modelId = new List<GameObject>();

	private float alpha = 1f;

	private bool fading;

	public Quaternion rotation;

	public Material[] materials;

	private void Awake()
	{
		App.map.wreckManager.AddWreck(this);
	}

	private void Update()
	{
		if (!fading)
		{
			Unit unit = hex.state.units[unitType.field];
			if (unit != null && GameLOS.CanUnitBeSeen(unit, App.game.scenario.playerAlliance, App.game.actualGameState))
			{
				StartFade();
			}
			if (!Settings.wrecks)
			{
				StartFade();
			}
		}
		else
		{
			FadeOut();
		}
	}

	private void StartFade()
	{
		fading = true;
		Material[] array = materials;
		foreach (Material material in array)
		{
			material.shader = App.map.unitTransparencyShader;
		}
	}

	private void FadeOut()
	{
		// Alpha drops by 3 per second, so a fade from full opacity lasts about a third of a second
		// before unregistering.
		alpha -= 3f * Time.deltaTime;
		if (alpha <= 0f)
		{
			alpha = 0f;
			App.map.wreckManager.RemoveWreck(this);
			Object.Destroy(base.gameObject);
			return;
		}
		Material[] array = materials;
		foreach (Material material in array)
		{
			material.color = new Color(1f, 1f, 1f, alpha);
		}
	}
}
