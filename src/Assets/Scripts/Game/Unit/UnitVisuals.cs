using UnityEngine;

public class UnitVisuals : MonoBehaviour
{
	public Unit unit;
	public UnitVisualStyle visualStyle;
	public UnitAnimation animations;
	public RadarBlip blip;
	public bool focused;

	GameObject entrenchmentObject;
	int fadeDirection;

	public UnitModels models
	{
		get { return visualStyle as UnitModels; }
	}
	public UnitCounter counter
	{
		get { return visualStyle as UnitCounter; }
	}

	public void Init(Unit unit)
	{
		this.unit = unit;
	}
	public void Create()
	{
		if(unit.state.hex != null)
			transform.position = unit.state.hex.position;

		if(Settings.enableCounters)
		{
			visualStyle = new UnitCounter();
			CounterAnimation counterAnimation = gameObject.AddComponent<CounterAnimation>();
			animations = counterAnimation;
			visualStyle.Init(unit, gameObject);
			visualStyle.Create();
			counterAnimation.counter = counter;
		}
		else
		{
			visualStyle = new UnitModels();
			animations = gameObject.AddComponent<ModelAnimation>();
			visualStyle.Init(unit, gameObject);
			visualStyle.Create();
		}
		animations.Init(unit);
		UpdateEntrenchment();
		UpdateViewMode(true);
	}
	public void Hide()
	{
		fadeDirection = 0;
		animations.SetAnimation("none");
		if(entrenchmentObject != null)
			Destroy(entrenchmentObject);
		unit.unitObject.SetActive(false);
	}
	public void UpdateUnitType()
	{
		visualStyle.Clear();
		visualStyle.Create();
		if(counter != null)
			((CounterAnimation)animations).counter = counter;
		SetToFacing();
		UpdateViewMode(true);
	}

	public void SetToFacing()
	{
		if(unit.facing == 1)
			visualStyle.SetToRotation(90f);
		else
			visualStyle.SetToRotation(-90f);
	}
	public void SetToFacing(byte facing)
	{
		unit.facing = facing;
		SetToFacing();
	}

	public void SetAlpha(float alpha)
	{
		fadeDirection = 0;
		visualStyle.SetAlpha(alpha);
	}
	public void Fade(int direction)
	{
		Fade(direction, 3f + 3f * (Settings.GetUnitAnimSpeed() - 0.5f));
	}
	public void Fade(int direction, float speed)
	{
		fadeDirection = direction;
		visualStyle.Fade(direction, speed);
	}
	public void FadePlate(int direction)
	{
		FadePlate(direction, 1f);
	}
	public void FadePlate(int direction, float speed)
	{
		if(visualStyle.plate != null)
			visualStyle.plate.PrepareFade(direction, speed);
	}

	void Update()
	{
		if(fadeDirection != 0)
		{
			if((fadeDirection == 1 && visualStyle.alpha >= 1f) || (fadeDirection == -1 && visualStyle.alpha <= 0f))
				fadeDirection = 0;
			else
				visualStyle.Fade(fadeDirection, visualStyle.fadeSpeed);
		}
		if(visualStyle != null && visualStyle.plate != null && visualStyle.plate.fade != 0)
			visualStyle.plate.Fade();
	}

	public void UpdatePlates()
	{
		UpdatePlates(true, true, true, true, true);
	}
	public void UpdatePlates(bool strength, bool efficiency, bool nation, bool supply, bool layout)
	{
		UnitPlate plate = visualStyle.plate;
		if(plate == null)
			return;
		if(strength)
			plate.UpdateStrength(false);
		if(efficiency)
			plate.UpdateEfficiency();
		if(nation)
			plate.UpdateNation();
		if(supply)
			plate.UpdateSupply();
		if(layout)
			plate.UpdatePlate();
	}
	public void UpdatePlateExperience()
	{
		if(visualStyle.plate != null)
			visualStyle.plate.UpdateExperience();
	}
	public void HidePlates()
	{
		if(visualStyle.plate != null)
			visualStyle.plate.gameObject.SetActive(false);
	}
	public void ShowPlates()
	{
		if(visualStyle.plate != null && visualStyle.alpha > 0f)
			visualStyle.plate.gameObject.SetActive(true);
	}

	public void UpdateEntrenchment()
	{
		if(entrenchmentObject != null)
			Destroy(entrenchmentObject);
		if(!unit.IsDeployed() || !unit.state.unitType.category.IsCategory(App.categories.land) || Settings.enableCounters)
			return;
		int level = unit.state.hex.state.entrenchment;
		if(level <= 0)
			return;
		entrenchmentObject = (GameObject)Instantiate(App.map.entrenchmentObjects[Mathf.Min(level, App.map.entrenchmentObjects.Length) - 1], unit.state.hex.position, Quaternion.identity);
		entrenchmentObject.transform.parent = unit.unitObject.transform;
	}
	public void UpdateCargo()
	{
		visualStyle.UpdateCargo();
	}
	public void UpdateViewMode()
	{
		UpdateViewMode(false);
	}
	public void UpdateViewMode(bool force)
	{
		visualStyle.ChangeViewMode(App.map.fieldView, force);
	}

	public void DestroyWeaponEffects()
	{
		ModelAnimRunner runner = gameObject.GetComponent<ModelAnimRunner>();
		if(runner == null)
			return;
		for(int i = 0; i < runner.effectPlayers.Count; i++)
			runner.effectPlayers[i].Die();
		runner.effectPlayers.Clear();
	}
}
