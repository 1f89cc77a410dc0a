/*
 * Drops a unit's models by parachute onto the hex given by the second animation data id. Setup
 * stacks each model above its spot, attaches a parachute and records the terrain height beneath
 * it. Each frame then lowers every model until all have landed, opening and closing chutes on the
 * way, and finally faces the unit and hands over to idle.
 */
using UnityEngine;


public class ModelAnimAirdrop : ModelAnimRunner {

	private float[] groundLevels;
	private Parachute[] parachutes;
	private bool[] chuteOpened;

	public override void Play() {
		switch (actionStep) {
			case 0:
				PrepareDrop();
				break;
			case 1:
				Drop();
				break;
			case 2:
				Finish();
				break;
		}
	}

	public void PrepareDrop() {
		unit.visuals.transform.position = Map.GetHexById(unit.visuals.animations.data[1]).position;

		groundLevels = new float[models.modelId.Count];
		parachutes = new Parachute[models.modelId.Count];
		chuteOpened = new bool[models.modelId.Count];
		for (int i = 0; i < models.modelId.Count; i++) {
			GameObject model = models.modelId[i];
			model.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			// Models start staggered: index 0 at 0.6, index 1 at 0.55, index 2 at 0.5.
			model.transform.position = new Vector3(model.transform.position.x, 0.6f - i * 0.05f, model.transform.position.z);
			GameObject chute = (GameObject)Instantiate(App.map.effectManager.parachute, model.transform.position + new Vector3(0, 0.2f, 0),
				Quaternion.Euler(0,Random.Range(0f,360f),0));
			chute.transform.parent = model.transform;
			parachutes[i] = chute.GetComponent<Parachute>();
			parachutes[i].unit = unit;

			// Ground level is sampled under each model's own x and z, so each model lands at its
			// own terrain height.
			groundLevels[i] = Map.GetTerrainHeight(model.transform.position);
			App.map.effectManager.PlayModelAnimation(model.transform, "Paratrooper", 0.3f);
		}

		// Alpha starts at 0 and fades in while the models fall.
		unit.visuals.SetAlpha(0);
		unit.visuals.Fade(1);
		// The city plate on the hex left behind is shown again if it is now empty, and the one on
		// the landing hex is hidden.
		if(App.map.cityPlateManager.HasCityPlateAndEmpty( unit.state.prevHex )){
			App.map.cityPlateManager.GetCityPlate( unit.state.prevHex ).SetAlpha(1);
		}
		if(App.map.cityPlateManager.HasCityPlate( unit.state.hex )){
			App.map.cityPlateManager.GetCityPlate( unit.state.hex ).SetAlpha(0);
		}
		actionStep = 1;
	}

	private void Drop() {
		// This stays true only if every model is already on the ground this frame.
		bool drop = true;
		for (int i = 0; i < models.modelId.Count; i++) {
			GameObject model = models.modelId[i];
			if(model.transform.position.y > groundLevels[i]) {
				drop = false;
				model.transform.Translate(new Vector3(0, Time.deltaTime * -0.3f, 0));
				if(!chuteOpened[i]) {
					// A chute opens once its model has fallen 0.2 below the 0.6 start height;
					// model 0, falling 0.3 per second, gets there after about 0.67 seconds.
					if(model.transform.position.y < 0.6f - 0.2f) {
						parachutes[i].Open();
						chuteOpened[i] = true;
					}
				}
			}
			else {
				model.transform.position = new Vector3(model.transform.position.x, groundLevels[i], model.transform.position.z);
				// Clearing the slot after Close stops it from being closed again on later frames.
				if(parachutes[i]!=null && parachutes[i].gameObject.transform.parent != null) {
					parachutes[i].Close();
					parachutes[i] = null;
				}
			}
		}

		if(drop) {
			actionStep = 2;
		}
	}

	private void Finish() {
		unit.visuals.SetToFacing();
		unit.visuals.animations.SetAnimation("idle");
	}

	/// <summary>
	/// Resets model heights to the terrain when the runner is terminated.
	/// </summary>
	public override void HandleTermination() {
		unit.visuals.models.AdjustHeightToTerrain();
	}
}
