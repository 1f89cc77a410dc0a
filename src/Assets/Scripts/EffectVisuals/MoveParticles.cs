/*
 * Emits particles that follow a parent transform for as long as a unit performs one of the listed
 * actions, ramping emission up over a warmup time. Init adjusts the height, looks up the unit,
 * computes the target emission rate and detaches from the parent while keeping a reference to it.
 * Play copies the parent's pose each frame. It stops emission whenever the unit is invisible or
 * its action is not listed, and destroys the object once no particles remain.
 */
using UnityEngine;

public class MoveParticles : EffectVisuals {
	//options
	public float height;
	public float warmup;
	public bool useSpeedSetting = true;
	public string[] actions = new string[]{"move", "rotate"};

	//script
	private float emissionRate;
	private bool warmupCompleted;
	private Unit unit;
	private Transform parent;

	// Use this for initialization
	public override void Init () {
		// A positive height gets an extra 0.05 lift; a negative height is applied as is.
		if(height > 0){
			transform.position = new Vector3(transform.position.x, transform.position.y + height + 0.05f, transform.position.z);
		}
		else if(height < 0){
			transform.position = new Vector3(transform.position.x, transform.position.y + height, transform.position.z);
		}
		if(data.Count > 0){
			unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
		}
		if(unit != null){
			// Target rate = prefab rate × animation move speed (when useSpeedSetting) × attribute.
			// For example, 10 × 2 × 1.5 = 30.
			emissionRate = GetComponent<ParticleSystem>().emissionRate * (useSpeedSetting ? AnimationControl.GetAnimMoveSpeed() : 1) * attribute;
			if(unit.visuals.visualStyle.alpha == 0){
				GetComponent<ParticleSystem>().enableEmission = false;
			}
			else{
				GetComponent<ParticleSystem>().enableEmission = true;
			}
			// With zero warmup, the full rate applies at once. Otherwise the warmup is shortened
			// by the animation speed, and Play raises the rate from its prefab value by
			// target/warmup per second. For example, a target of 30 with warmup 0.5 rises 60 per
			// second until clamped.
			if(warmup == 0){
				warmupCompleted = true;
				GetComponent<ParticleSystem>().emissionRate = emissionRate;
			}else{
				warmup /= AnimationControl.GetAnimMoveSpeed();
			}
		}
		parent = transform.parent;
		// Detaching means the particle object keeps living after the parent goes. Once the parent
		// is gone, Play stops emission and waits for the particles to die out.
		transform.parent = null;
	}

	// Update is called once per frame
	public override void Play () {
		if(parent != null){
			transform.position = parent.position;
			transform.rotation = parent.rotation;
		}else{
			GetComponent<ParticleSystem>().enableEmission = false;
			if(GetComponent<ParticleSystem>().particleCount == 0){
				Destroy(gameObject);
			}
		}
		if(unit != null){
			if(unit.visuals != null){
				bool result = false;
				// result becomes true if the unit's current action matches any entry in actions.
				for(int i = 0; i < actions.Length; i++){
					if(unit.visuals.animations.action == actions[i]){
						result = true;
					}
				}
				if(!result){
					GetComponent<ParticleSystem>().enableEmission = false;
					if(GetComponent<ParticleSystem>().particleCount == 0){
						Destroy(gameObject);
					}
				}else{
					if(unit.visuals.visualStyle.alpha == 0){
						GetComponent<ParticleSystem>().enableEmission = false;
					}
					else{
						GetComponent<ParticleSystem>().enableEmission = true;
					}
					if(!warmupCompleted){
						GetComponent<ParticleSystem>().emissionRate += emissionRate * Time.deltaTime / warmup;
						if(GetComponent<ParticleSystem>().emissionRate >= emissionRate){
							GetComponent<ParticleSystem>().emissionRate = emissionRate;
						}
					}
				}
			}
		}
	}
}
