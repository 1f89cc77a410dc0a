/*
 * Tracks the animation a unit is playing: SetAnimation stores the name and an integer payload in
 * action and data, which model animation runners read back by index, then calls the overridable
 * SetStyleAnimation and reactivates the unit object. ForceToIdle first ends any running
 * ModelAnimRunner on the visual style object, and Update hides a dead unit once its hex is null or
 * its field slot on that hex is taken.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAnimation : MonoBehaviour
{
	public Unit unit;
	public string action = "none";
	public List<int> data; 
	public int damageDone = 0;
	public int sequenceId = -1;

	Unit lastTarget;

	public void Init(Unit unit)
	{
		this.unit = unit;

		action = "idle";
	}
	public void ForceToIdle()
	{
		ModelAnimRunner anim = unit.visuals.visualStyle.gameObject.GetComponent<ModelAnimRunner>();
		if(anim != null){
			anim.TerminationCheck(true);
		}
		unit.visuals.animations.SetAnimation("idle");
		unit.unitObject.gameObject.SetActive(true);
	}
	public void SetAnimation(string anim){ SetAnimation(anim, null);}
	public void SetAnimation(string anim, List<int> animData)
	{
		data = animData;
		action = anim;
		SetStyleAnimation(anim);
		unit.unitObject.gameObject.SetActive(true);
	}
	public virtual void SetStyleAnimation(string anim)
	{
	}
	public void Clear()
	{
		unit.visuals.animations.SetAnimation("none");
		Destroy(this);
	}

	public void UpdateState()
	{
		unit.visuals.transform.position = unit.state.hex.position;
		data = new List<int>();
		unit.visuals.SetToFacing();
	}
	void Update()
	{
		if(unit.IsDead()){
			Hex hexAux = unit.state.hex;
			if(hexAux == null || hexAux.state.units[unit.state.unitType.field] != null){
				hexAux = null;
				unit.Hide();
			}
		}
	}
}
