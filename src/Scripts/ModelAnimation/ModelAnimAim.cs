/*
 * Turns a unit's 3D models toward an aim hex before firing. Animation data holds the unit's hex
 * id, the target unit id and the aim hex id. The first frame places the unit, resolves the unit
 * and target types, and starts a rotation effect when the hull must turn more than 5 degrees.
 * Later frames turn turrets and hull by a bounded amount each until all are within 1 degree, then
 * hand over to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelAnimAim : ModelAnimRunner {

	private Unit target;
	private UnitType targetType;
	private UnitType unitType;
	private Vector3 aimToPos = new Vector3();

	/// <summary>
	/// Here the steps are dispatched from Update by actionStep.
	/// </summary>
	void Update () {
		switch (actionStep) {
			case 0:
				PrepareRotation();
				break;
			case 1:
				Aim ();
				break;
			case 2:
				Finish ();
				break;
		}
	}
	
	public void PrepareRotation() {
		unit.visuals.transform.position = Map.GetHexById(unit.visuals.animations.data[0]).position;
		aimToPos = Map.GetHexById(unit.visuals.animations.data[2]).position;
		// Dead units take their type from unitTypeOnDeath, and the target is resolved the same
		// way.
		if(unit.IsAlive()) {
			unitType = unit.state.unitType;
		}
		else {
			unitType = unit.unitTypeOnDeath;
		}
		target = App.game.scenario.GetUnitById(unit.visuals.animations.data[1], App.game.actualGameState);
		if(target != null) {
			if(target.IsAlive()) {
				targetType = target.state.unitType;
			}
			else {
				targetType = target.unitTypeOnDeath;
			}
		}

		Quaternion targetRot;
		// The direction is flattened to the ground plane, so only yaw is compared.
		Vector3 targetDir = new Vector3(aimToPos.x, 0, aimToPos.z) - new Vector3(transform.position.x, 0, transform.position.z);
		if (!unitType.fixedBase && !unitType.fixedFire) {
			if (!unitType.broadside || unitType.submergable) {
				targetRot = Quaternion.LookRotation(targetDir);
			} else {
				// Broadside units that cannot submerge turn off the target line by 90 degrees
				// times the value from Functions.GetDirection, so they present a side to the
				// target.
				float mult = Functions.GetDirection(models.modelId[0].transform.forward, targetDir, models.modelId[0].transform.up);
				targetRot = Quaternion.LookRotation(targetDir);
				targetRot = Quaternion.Euler(targetRot.eulerAngles.x, targetRot.eulerAngles.y - (90 * mult), targetRot.eulerAngles.z);
			}
		} else {
			targetRot = Quaternion.LookRotation(targetDir);
		}
		// This is the absolute yaw gap; for example, 350 against 10 degrees gives 20, which is
		// over 5 and starts the effect.
		float angle = Mathf.Abs(Mathf.DeltaAngle(models.modelId[0].transform.rotation.eulerAngles.y, targetRot.eulerAngles.y));
		if(angle > 5f && unitType.rotationEffect != null){
			App.map.effectManager.StartEffectSequencePlayer( unitType.rotationEffect, models.controlPoints, new List<int>{unit.id} );
		}

		actionStep = 1;
	}

	private void Aim() {
		tick += Time.deltaTime;
		// No turn is needed when the aim point is the unit's own position or for a static chassis
		// without turrets; naval units aiming at air targets also skip the turn.
		if (aimToPos == transform.position || (unitType.chassis.statisch && models.turrets.Count == 0)) {
			actionStep = 2;
		}
		else if (target != null && unitType.category.IsCategory(App.categories.naval) && targetType.category.IsCategory(App.categories.air)) {
			actionStep = 2;
		} else {
		Quaternion targetRot;
		Vector3 targetDir = new Vector3(aimToPos.x, 0, aimToPos.z) - new Vector3(transform.position.x, 0, transform.position.z);
		bool turretRotDone = true;
		bool turretRotDone2 = true;
		for (int i = 0; i < models.turrets.Count; i++) {
			targetRot = Quaternion.LookRotation(targetDir);

			// Each turret turns at most rotation speed times rotateBonus times frame time; at 90
			// degrees per second, bonus 1 and 0.02 s, that is 1.8 degrees per frame.
			models.turrets[i].rotation = Quaternion.RotateTowards(models.turrets[i].rotation, targetRot, AnimationControl.GetAnimRotationSpeed() * models.rotateBonus * Time.deltaTime );
			if(Mathf.Abs(models.turrets[i].transform.rotation.eulerAngles.y - targetRot.eulerAngles.y) >= 1f){
				turretRotDone2 = false;
			}
		}
		if(target != null){
			// Defensive fire against a target of category id 2, or a rear attack, flips the
			// direction for the hull so its back faces the target, while the turrets keep the
			// original aim.
			if(targetType.category.id == 2 && unitType.defensiveFire){
				targetDir *= -1;
			} else if (unitType.rearAttack){
				//Must not be bow facing when bow attacking...
				targetDir *= -1;
			}
		}
		// Fixed base or fixed fire units never turn the hull, so only the turrets decide when the
		// step ends.
		if(!unitType.fixedBase && !unitType.fixedFire){
			if (!unitType.broadside) {
				targetRot = Quaternion.LookRotation(targetDir);
			} else {
				float mult = Functions.GetDirection(models.modelId[0].transform.forward, targetDir, models.modelId[0].transform.up);
				targetRot = Quaternion.LookRotation(targetDir);
				targetRot = Quaternion.Euler(targetRot.eulerAngles.x, targetRot.eulerAngles.y - (90 * mult), targetRot.eulerAngles.z);
			}
			if(unitType.rotateFormation) {
				// A formation turns as a whole, and its plate is realigned after each step.
				models.transform.rotation = Quaternion.RotateTowards(models.transform.rotation, targetRot, AnimationControl.GetAnimRotationSpeed() * models.rotateBonus * Time.deltaTime );
				if(Mathf.Abs(models.transform.rotation.eulerAngles.y - targetRot.eulerAngles.y) >= 1f){
					turretRotDone = false;
				}
				models.ResetPlateTransform();
			}else{
				for (int i = 0; i < models.modelId.Count; i++) {
					if(unitType.category.IsCategory(App.categories.air)){
						// Air models lose a 15 degree pitch about the world X axis before turning
						// and get it back afterwards, so the yaw turn is applied to an unpitched
						// model.
						models.modelId[i].transform.Rotate(new Vector3(-15, 0, 0), Space.World);
					}
					models.modelId[i].transform.rotation = Quaternion.RotateTowards(models.modelId[i].transform.rotation, targetRot, AnimationControl.GetAnimRotationSpeed() * models.rotateBonus * Time.deltaTime);
					if(unitType.category.IsCategory(App.categories.air)){
						models.modelId[i].transform.Rotate(new Vector3(15, 0, 0), Space.World);
						if(models.shadow!=null){
							models.shadow.UpdateOnce();
						}
					}
					// Only the first model's yaw is checked; once it is within 1 degree, it is
					// snapped exactly onto the target rotation.
					if(Mathf.Abs(models.modelId[0].transform.rotation.eulerAngles.y - targetRot.eulerAngles.y) >= 1f){
						turretRotDone = false;
					} else {
						models.modelId[0].transform.rotation = targetRot;
					}
				}
			}
		}
		// turretRotDone covers the hull or formation and turretRotDone2 covers the turrets; both
		// must hold for the step to end.
		if(turretRotDone && turretRotDone2) {
			actionStep = 2;
		}
		}
	}

	private void Finish() {
		unit.visuals.animations.SetAnimation("idle");
	}
}
