/*
 * Plays a unit's death as a per-frame state machine driven by actionStep. Setup chooses and starts
 * death effects for the on-death type, Death moves the model (sinking ships, falling aircraft),
 * PauseAfterDeath holds for five seconds, Fade fades the visuals, and Close turns the model into a
 * wreck and hides the unit. Steps can be skipped: a silent removal goes from Setup straight to
 * Close, mines and ground-crashed aircraft jump to Fade, and units that leave a wreck skip Fade.
 * terrainHeight, spin, speed and createWreck are set early and read by later steps, and Close ends
 * at step 10, which Play ignores.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelAnimDie : ModelAnimRunner
{
	/// <summary>
	/// Ground height under the first model, sampled once in Setup. The crash and sinking limits in
	/// later steps are measured against this fixed value.
	/// </summary>
	private float terrainHeight;
	private float spin;
	/// <summary>
	/// Fall speed of a crashing aircraft; it grows each frame in Death.
	/// </summary>
	private float speed;
	/// <summary>
	/// The unit's previous hex, used for city plates, for the other unit on the hex and for the
	/// water check during the pause.
	/// </summary>
	private Hex deathHex;
	/// <summary>
	/// Cleared for silent removals, noWreck types, disabled wrecks and aircraft. It decides between
	/// Fade and Close after the pause, and whether Close builds a wreck.
	/// </summary>
	private bool createWreck = true;
	
	public override void Play()
	{
		switch (actionStep)
		{
			case 0:
				Setup();
				break;
			case 1:
				Death();
				break;
			case 2:
				PauseAfterDeath();
				break;
			case 3:
				Fade();
				break;
			case 4:
				Close();
				break;
		}
	}
	
	private void Setup()
	{
		// Set first so that every branch which picks no other step goes on to Death.
		actionStep = 1;
		
		deathHex = unit.state.prevHex;
		Transform[] allChildren = models.gameObject.GetComponentsInChildren<Transform>();
		
		// Radar components on children named radar are removed before any effect starts.
		foreach (Transform child in allChildren)
		{
			if (child.name == "radar")
				Destroy(child.GetComponent<Radar>());
		}
		
		// When slot 0 of the animation data is 0, the unit is removed without effects: it is made
		// invisible, leaves no wreck and goes straight to Close.
		if (unit.visuals.animations.data[0] == 0)
		{
			if (unit.visuals.blip != null) unit.visuals.blip.FadeToDeath();
			unit.visuals.SetAlpha(0);
			createWreck = false;
			
			actionStep = 4;
			return;
		}
		
		List<Transform> points = new List<Transform>();
		if (models.damagePoints != null)
		{
			foreach (Transform point in models.damagePoints)
			{
				points.Add(point);
			}
		}
		// Falls back to the first model's transform so that points[0] exists for every effect
		// below.
		if (points.Count == 0) points.Add(models.modelId[0].transform);
		
		// Branches are checked in order, so a configured death effect sequence takes precedence
		// over every type-specific effect.
		if (unit.unitTypeOnDeath.deathEffect != null)
		{
			effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
				unit.unitTypeOnDeath.deathEffect, models.controlPoints, new List<int>() { unit.id }));
		}
		else if (unit.unitTypeOnDeath.uClass.mines)
		{
			// Category id 0 plays the land mine effect and any other category plays the naval one.
			// Mines then skip Death and the pause and go to Fade.
			if (unit.unitTypeOnDeath.category.id == 0)
				App.map.effectManager.PlayEffect("LandMines", unit.visuals.transform.position, null);
			else
				App.map.effectManager.PlayEffect("NavalMines", unit.visuals.transform.position, null);
			actionStep = 3;
		}
		else if (unit.unitTypeOnDeath.category.IsCategory(App.categories.naval))
		{
			foreach (GameObject model in models.modelId)
			{
				// Surface ships with two or more damage points spread explosion and smoke over the
				// first two points; with one point a lighter explosion is used. Submerged units
				// only play the submarine sinking effect.
				if (!unit.unitTypeOnDeath.submerged)
				{
					if (points.Count > 1)
					{
						if (Random.Range(0, 1) == 1)
						{
							App.map.effectManager.PlayEffect("ShipExplosion", points[0], new List<int>());
							App.map.effectManager.PlayEffect("VehicleBurning", points[0], new List<int>());
	
							App.map.effectManager.PlayEffect("BlackSmoke", points[1], new List<int>());
						}
						else
						{
							App.map.effectManager.PlayEffect("BlackSmoke", points[0], new List<int>());
							App.map.effectManager.PlayEffect("ShipExplosion", points[1], new List<int>());
							App.map.effectManager.PlayEffect("VehicleBurning", points[1], new List<int>());
						}
					}
					else
					{
						App.map.effectManager.PlayEffect("ShipExplosionLight", points[0], new List<int>());
						App.map.effectManager.PlayEffect("VehicleBurning", points[0], new List<int>());
					}
					App.map.effectManager.PlayEffect("ShipSinking", points[0], new List<int>());
				}
				else
				{
					App.map.effectManager.PlayEffect("SubmarineSinking", points[0], new List<int>());
				}
			}
			// Cargo of category id 2 plays a particle at each cargo point that still holds a
			// child, and then the cargo models are updated.
			if (unit.cargoTypeOnDeath != null && unit.cargoTypeOnDeath.category.id == 2)
			{
				for (int i = 0; i < unit.visuals.models.cargoPoints.Length;i++)
				{
					if (unit.visuals.models.cargoPoints[i].childCount > 0)
						App.map.effectManager.PlayEffect("CarrierCargoParticle", unit.visuals.models.cargoPoints[i].position, new List<int>());
				}
				unit.visuals.models.UpdateCargo();
			}
		}
		else if (unit.unitTypeOnDeath.category.IsCategory(App.categories.air))
		{
			// The shadow is flagged to update while the aircraft falls.
			Transform shadow = models.modelId[0].transform.Find("shadow");
			if (shadow != null) shadow.GetComponent<AirShadow>().update = true;
			App.map.effectManager.PlayEffect("AircraftDieing", models.modelId[0].transform, new List<int>());
			List<Transform> propellors = new List<Transform>();
			// Propellers are stopped and pulse jets switched off. Both are collected as the spots
			// for burning and smoking effects, and the effects chosen depend on how many were
			// found.
			foreach (Transform child in allChildren)
			{
				if (child.GetComponent<Propellor>() != null)
				{
					child.GetComponent<Propellor>().Stop();
					propellors.Add(child);
				}
				else if (child.GetComponent<PulseJet>() != null)
				{
					child.gameObject.SetActive(false);
					propellors.Add(child);
				}
			}

			if (propellors.Count == 1)
			{
				if (Random.Range(0, 1) == 1)
					App.map.effectManager.PlayEffect("AircraftBurning", propellors[0], new List<int>());
				else
					App.map.effectManager.PlayEffect("AircraftSmoking", propellors[0], new List<int>());
			}
			else if (propellors.Count == 2)
			{
				int deathEffect = Random.Range(0, 2);
				if (deathEffect == 0)
					App.map.effectManager.PlayEffect("AircraftBurningSmall", propellors[Random.Range(0,1)], new List<int>());
				else if (deathEffect == 1)
				{
					App.map.effectManager.PlayEffect("AircraftBurningSmall", propellors[0], new List<int>());
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[1], new List<int>());
				}
				else if (deathEffect == 2)
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[Random.Range(0,1)], new List<int>());
			}
			else if (propellors.Count >= 3)
			{
				int deathEffect = Random.Range(0, 3);
				if (deathEffect == 0)
				{
					App.map.effectManager.PlayEffect("AircraftBurningSmall", propellors[Random.Range(0, 1)], new List<int>());
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[2], new List<int>());
				}
				else if (deathEffect == 1)
				{
					App.map.effectManager.PlayEffect("AircraftBurningSmall", propellors[Random.Range(1, 2)], new List<int>());
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[0], new List<int>());
				}
				else if (deathEffect == 2)
				{
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[Random.Range(1, 2)], new List<int>());
					App.map.effectManager.PlayEffect("AircraftSmokingSmall", propellors[0], new List<int>());
				}
				else if (deathEffect == 3)
				{
					App.map.effectManager.PlayEffect("AircraftBurningSmall", propellors[Random.Range(0, 2)], new List<int>());
				}
			}
			spin = Random.Range(-1,1) * 2;
		}
		else if (unit.unitTypeOnDeath.chassis.humanoid)
		{
			// The infantry death sequence is chosen by model count, from 1 to 5; any other count
			// starts no sequence.
			switch (models.modelId.Count)
			{
				case 1:
					effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
						EffectManager.GetEffectSequenceByName("infantrysingledeath"), models.controlPoints,
						new List<int>() { unit.id }
					));
					break;
				case 2:
					effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
						EffectManager.GetEffectSequenceByName("infantryduodeath"), models.controlPoints,
						new List<int>() { unit.id }
					));
					break;
				case 3:
					effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
						EffectManager.GetEffectSequenceByName("infantrytriodeath"), models.controlPoints,
						new List<int>() { unit.id }
					));
					break;
				case 4:
					effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
						EffectManager.GetEffectSequenceByName("infantryquaddeath"), models.controlPoints,
						new List<int>() { unit.id }
					));
					break;
				case 5:
					effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(
						EffectManager.GetEffectSequenceByName("infantryfivedeath"), models.controlPoints,
						new List<int>() { unit.id }
					));
					break;
			}
		}
		else
		{
			// Remaining units are handled as vehicles: they get destroyed textures, turrets turned
			// 10 to 20 degrees, tilted tow and platform chassis, removed exhausts and stopped oil
			// pump animations.
			SetDestroyedTextures();
			foreach (Transform turret in models.turrets)
			{
				turret.Rotate(Vector3.up, (1 - 2 * Random.Range(0, 1)) * Random.Range(10, 20));
			}
			if (unit.unitTypeOnDeath.chassis.name == "tow" || unit.unitTypeOnDeath.chassis.name == "platform")
			{
				float angle = Random.Range(1f, 1.5f);
				foreach (GameObject model in models.modelId)
				{
					model.transform.Rotate(Vector3.forward, (1 - 2 * Random.Range(0, 1)) * angle * 5f);
					model.transform.Rotate(Vector3.left, angle * 1f);
				}
			}
			foreach (Transform child in allChildren)
			{
				if (child.name == "Exhaust")
				{
					Destroy(child.gameObject);
				}
				UnitAnimationScript uas = child.GetComponent<OilPumpAnimator>();
				if (uas != null) uas.Stop();
			}
			if (unit.unitTypeOnDeath.chassis.name == "tow" || unit.unitTypeOnDeath.chassis.name == "platform")
			{
				App.map.effectManager.PlayEffect("BlackSmoke", points[0], new List<int>());
				// Explosions play only when the scenario controller is ready, while smoke or
				// burning plays in every case.
				if (App.scenarioController.ready)
					App.map.effectManager.PlayEffect("TowedExplosion", models.modelId[0].transform, new List<int>());
			}
			else if (unit.unitTypeOnDeath.uClass.id == 15)
			{
				App.map.effectManager.PlayEffect("VehicleBurning", points[0], new List<int>());
				if (App.scenarioController.ready)
					App.map.effectManager.PlayEffect("BuildingExplosion", models.modelId[0].transform, new List<int>());
			}
			else
			{
				App.map.effectManager.PlayEffect("VehicleBurning", points[0], new List<int>());
				if (App.scenarioController.ready)
					App.map.effectManager.PlayEffect("VehicleExplosion", models.modelId[0].transform, new List<int>());
			}
		}
		terrainHeight = Map.GetTerrainHeight(models.modelId[0].transform.position);
		if (unit.unitTypeOnDeath.noWreck || !Settings.wrecks || unit.unitTypeOnDeath.category.IsCategory(App.categories.air))
		{
			createWreck = false;
		}
		unit.visuals.FadePlate(-1);
		if (App.map.cityPlateManager.HasCityPlateAndEmpty(deathHex))
			App.map.cityPlateManager.GetCityPlate(deathHex).PrepareFade(1);
		// Units on a hex sit in two slots indexed by field, and 1 - field picks the other slot.
		// For example, a dying unit in field 0 fades in the plate of the unit in slot 1.
		if (deathHex.state.units[1 - unit.state.unitType.field] != null)
			deathHex.state.units[1 - unit.state.unitType.field].visuals.FadePlate(1);
		unit.visuals.UpdateEntrenchment();
	}
	
	private void Death()
	{
		// Infantry and vehicles have no motion here and go to the pause; mines go to Fade.
		if (unit.unitTypeOnDeath.uClass.name.ToLower() == "infantry")
		{
			actionStep = 2;
		}
		else if (unit.unitTypeOnDeath.category.IsCategory(App.categories.naval))
		{
			foreach (GameObject model in models.modelId)
			{
				// The ship sinks 0.003 units per second while rolling slowly about x and z. This
				// continues until the first model is at or below the terrain height at its current
				// position.
				model.transform.position = new Vector3(model.transform.position.x,
					model.transform.position.y - 0.003f * Time.deltaTime, model.transform.position.z);
				model.transform.rotation = Quaternion.Euler(model.transform.rotation.eulerAngles.x + 0.02f * Time.deltaTime,
					model.transform.rotation.eulerAngles.y, model.transform.rotation.eulerAngles.z + 0.01f * Time.deltaTime);
			}
			if (models.modelId[0].transform.position.y <= Map.GetTerrainHeight(models.modelId[0].transform.position))
			{
				actionStep = 2;
			}
		}
		else if (unit.unitTypeOnDeath.category.IsCategory(App.categories.air))
		{
			// Fall speed rises by 0.2 per second each second. After 2 seconds the aircraft drops
			// 0.4 units per second and drifts in z at a sixth of that. The model also pitches 5
			// degrees per second and shrinks by 0.1 per second until its scale reaches
			// Map.airMinSize.
			speed += 0.2f * Time.deltaTime;
			foreach (GameObject model in models.modelId)
			{
				model.transform.Translate(Vector3.forward * 0.1f * Time.deltaTime);
				model.transform.position = new Vector3(model.transform.position.x,
					model.transform.position.y - speed * Time.deltaTime, model.transform.position.z + speed / 6f * Time.deltaTime);
				model.transform.rotation = Quaternion.Euler(model.transform.rotation.eulerAngles.x + 5f * Time.deltaTime,
					model.transform.rotation.eulerAngles.y + spin * speed, model.transform.rotation.eulerAngles.z);
				
				if (model.transform.localScale.x >  Map.airMinSize)
					model.transform.localScale = model.transform.localScale - Vector3.one * 0.1f * Time.deltaTime;
			}
			// Just below zero height over unfrozen water, the aircraft switches to water shaders
			// and goes to the pause, returning before the ground crash check.
			if (models.modelId[0].transform.position.y <= -0.01f)
			{
				if (Map.GetHexOnCoords(models.modelId[0].transform.position.x, models.modelId[0].transform.position.z).GetTerrainType()
					.IsUnfrozenWater(App.game.actualGameState))
				{
					actionStep = 2;
					
					App.map.effectManager.PlayEffect("AircraftCrashWater", models.modelId[0].transform.position, new List<int>());
					models.UseStoredMaterials(false);
					foreach (Material material in models.materials)
					{
						material.shader = App.map.shaderUnitAirWater;
					}
					return;
				}
			}
			// A ground crash adds fire and a crash effect and goes directly to Fade, skipping the
			// pause.
			if (models.modelId[0].transform.position.y <= terrainHeight + 0.05f)
			{
				actionStep = 3;
				App.map.effectManager.PlayEffect("VehicleBurning", models.modelId[0].transform.position, new List<int>());
				App.map.effectManager.PlayEffect("AircraftCrash", models.modelId[0].transform.position, new List<int>());
			}
		}
		else if (unit.unitTypeOnDeath.uClass.mines)
		{
			actionStep = 3;
		}
		else
		{
			actionStep = 2;
		}
	}
	
	private void PauseAfterDeath()
	{
		tick += Time.deltaTime;
		// After five seconds, a unit that leaves a wreck goes to Close and keeps its model; others
		// go to Fade first. With glow setting 1, the highlight materials are reinitialised and
		// turned off.
		if (tick >= 5f)
		{
			if (createWreck)
				actionStep = 4;
			else actionStep = 3;
			if (Settings.unitGlow == 1)
			{
				foreach (GameObject model in unit.visuals.models.modelId)
				{
					model.GetComponent<HighlightedObject>().ReinitMaterials();
					model.GetComponent<HighlightedObject>().ConstantOff();
				}
			}
			tick = 0f;
		}
		// On unfrozen water the model keeps sinking by 0.01 units per second during the pause
		// while it stays above terrainHeight.
		if (deathHex.GetTerrainType().IsUnfrozenWater(App.game.actualGameState))
		{
			if (models.modelId[0].transform.position.y > terrainHeight)
			{
				foreach (GameObject model in models.modelId)
				{
					model.transform.Translate(Vector3.down * 0.01f * Time.deltaTime);
				}
			}
		}
	}
	
	private void Fade()
	{
		// Fade is called once, and Close follows on the next frame.
		unit.visuals.Fade(-1);
		actionStep = 4;
	}
	
	private void Close()
	{
		if (createWreck)
		{
			unit.visuals.models.TurnToWreck();
		}
		unit.Hide();
		// Step 10 matches no case in Play, so the runner does nothing from here on.
		actionStep = 10;
	}
	
	private void SetDestroyedTextures()
	{
		foreach (Material material in models.materials)
		{
			// Each material's main texture is replaced with the destroyed texture of the same
			// name. Category 0 gets the land shader, category 1 the naval shader, and other
			// categories keep their shader.
			material.mainTexture = LoadAsset.ModLoadTexture("Units/Textures/Destroyed/" + material.mainTexture.name + ".tga", true, false);
			if (unit.unitTypeOnDeath.category.id == 0) material.shader = App.map.shaderUnitLand;
			else if (unit.unitTypeOnDeath.category.id == 1) material.shader = App.map.shaderUnitNaval;
		}
		models.UseStoredMaterials(false);
	}
}
