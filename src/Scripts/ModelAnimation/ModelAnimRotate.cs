/*
 * Turns a unit's models to face from one hex toward the next, run frame by frame through Play and
 * actionStep by ModelAnimRunner. Step 0 reads two hex ids from the unit's animation data, places
 * the unit on the first hex, sets facing and may start a rotation effect; step 1 eases turrets and
 * models toward the heading; step 2 returns the unit to idle. Rail units skip the easing and snap
 * straight to the heading.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelAnimRotate : ModelAnimRunner
{
	/// <summary>
	/// Turn rate in degrees per second, ramped up each frame until it reaches the configured
	/// rotation speed.
	/// </summary>
	float acceleration;
	Vector3 nextHexPos = new Vector3();
	Vector3 currentHexPos = new Vector3();

	public override void Play()
	{
		switch(actionStep){
			case 0:
				PrepareRotation();
				break;
			case 1:
				Rotate();
				break;
			case 2:
				Finish();
				break;
		}
	}

	public void PrepareRotation(){
		// data[0] is the hex the unit stands on and data[1] the hex it turns toward.
		Hex preHex = Map.GetHexById(unit.visuals.animations.data[0]);
		unit.visuals.transform.position = preHex.position;

		currentHexPos = Map.GetHexById(unit.visuals.animations.data[0]).coordinates;
		nextHexPos = Map.GetHexById(unit.visuals.animations.data[1]).coordinates;
		if(GameLOS.CanUnitBeSeenOnHex(unit, preHex, App.game.scenario.playerAlliance, App.game.actualGameState))
			unit.visuals.SetAlpha(1f);

		// Facing changes only when the hexes differ in x; equal x keeps the old facing.
		if(nextHexPos.x < currentHexPos.x)
			unit.facing = 1;
		else if(nextHexPos.x > currentHexPos.x)
			unit.facing = 0;

		// if unit is a RAIL unit rotate instantly
		if(unit.state.unitType.chassis.rail)
		{
			RotateInstantly();
			Finish();
			return;
		}
		// rotation effect
		Quaternion rotate = Quaternion.LookRotation(nextHexPos - currentHexPos);
		// The effect plays only for turns over 5 degrees, measured from the first model's yaw with
		// DeltaAngle, so a turn from 350 to 10 degrees counts as 20.
		float diff = Mathf.Abs(Mathf.DeltaAngle(models.modelId[0].transform.rotation.eulerAngles.y, rotate.eulerAngles.y));
		if(diff > 5f && unit.state.unitType.rotationEffect != null)
			this.effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(unit.state.unitType.rotationEffect, models.controlPoints, new List<int>{unit.id}));

		actionStep = 1;
	}
	void Rotate(){
		// Example: animation speed 0.1 at 60 fps adds (1 + 1) * 50 / 60, about 1.67, per frame
		// until the cap is reached.
		if(acceleration < AnimationControl.GetAnimRotationSpeed())
			acceleration += Time.deltaTime * (1f+ Settings.GetUnitAnimSpeed() * 10f ) * 50f;
		else
			acceleration = AnimationControl.GetAnimRotationSpeed();

		Quaternion rotate = Quaternion.LookRotation(nextHexPos - currentHexPos);
		// Turrets whose name without its last character is turretRear aim the opposite way; all
		// others aim along the turn.
		Quaternion rearRotate = Quaternion.LookRotation(currentHexPos - nextHexPos);
		for(int i = 0; i < models.turrets.Count; i++)
		{
			if(models.turrets[i].name.Substring(0, models.turrets[i].name.Length - 1) == "turretRear"){
				models.turrets[i].rotation = Quaternion.RotateTowards(models.turrets[i].rotation,  rearRotate, acceleration * models.rotateBonus * Time.deltaTime);
			}else{
				models.turrets[i].rotation = Quaternion.RotateTowards(models.turrets[i].rotation,  rotate, acceleration * models.rotateBonus * Time.deltaTime);
			}
		}

		// Formation units rotate the whole model root; others rotate each model separately.
		if(unit.state.unitType.rotateFormation){
			models.transform.rotation = Quaternion.RotateTowards(models.transform.rotation, rotate, acceleration * models.rotateBonus * Time.deltaTime);
			if(Mathf.Abs(models.transform.rotation.eulerAngles.y - rotate.eulerAngles.y) < 1f){
				models.transform.rotation = rotate;
				actionStep = 2;
			}
			models.ResetPlateTransform();
		}else{
			for(int i = 0; i < models.modelId.Count; i++)
			{
				// Air models have their 15 degree tilt taken off around world x before turning and
				// put back after, so the turn acts on the level heading; the shadow is refreshed
				// to match.
				if(unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
					models.modelId[i].transform.Rotate(new Vector3(-15f, 0, 0), Space.World);

				models.modelId[i].transform.rotation = Quaternion.RotateTowards(models.modelId[i].transform.rotation, rotate, acceleration * models.rotateBonus * Time.deltaTime);

				if(unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air)){
					models.modelId[i].transform.Rotate(new Vector3(15f, 0, 0), Space.World);
					if(models.shadow != null)
						models.shadow.UpdateOnce();
				}
			}
			// The turn is judged done from the first model's yaw within one degree; all models are
			// then snapped to the exact heading, and air models get their tilt back.
			if(Mathf.Abs(models.modelId[0].transform.rotation.eulerAngles.y - rotate.eulerAngles.y) < 1f){
				for(int i = 0; i < models.modelId.Count; i++){
					models.modelId[i].transform.rotation = rotate;

					if(unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
						models.modelId[i].transform.Rotate(new Vector3(15f, 0, 0), Space.World);
				}
				actionStep = 2;
			}
		}
	}
	void Finish(){
		unit.visuals.animations.SetAnimation("idle");
	}
	void RotateInstantly(){
		if(unit.state.unitType.rotateFormation){
			models.transform.rotation = Quaternion.LookRotation(nextHexPos - currentHexPos);
			models.ResetPlateTransform();
		}else{
			foreach(GameObject model in models.modelId){
				if(unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
					model.transform.Rotate(new Vector3(-15f, 0, 0), Space.World);

				model.transform.rotation = Quaternion.LookRotation(nextHexPos - currentHexPos);

				if(unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air)){
					model.transform.Rotate(new Vector3(15f, 0, 0), Space.World);
					if(models.shadow != null)
						models.shadow.UpdateOnce();
				}
			}
		}
	}
}
