/*
 * Plays a looping sound, optionally with particles, while a unit turns or aims. Init starts the
 * audio at zero volume, destroys the object at once for an invisible unit, and adjusts the
 * particles by attribute. Play fades the volume up to maxVolume. When the unit's action becomes
 * neither "rotate" nor "aim", it stops emission and fades the volume out. Once the sound is silent
 * and any particles have died out, it unloads the clip and destroys the object.
 */
using UnityEngine;

public class RotationLoop : EffectVisuals {
	//options
	private float maxVolume = 0.7f;
	
	//script
	Unit unit;
	bool fade;
	bool particles;

	// Use this for initialization
	public override void Init () {
		GetComponent<AudioSource>().Play();
		GetComponent<AudioSource>().volume = 0;
		unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
		if(unit.visuals.visualStyle.alpha == 0){
			Destroy(gameObject);
			return;
		}
		if(GetComponent<ParticleSystem>() != null){
			// attribute 0 turns particles off, and particles stays false. Otherwise, start size
			// shrinks by half of attribute and alpha is multiplied by it. For example, attribute
			// 0.5 gives 0.75 of the size and half the alpha.
			if(attribute == 0){
				GetComponent<ParticleSystem>().enableEmission = false;
			}else{
				particles = true;
				GetComponent<ParticleSystem>().startSize -= 0.5f * GetComponent<ParticleSystem>().startSize * attribute;
				GetComponent<ParticleSystem>().startColor = new Color(GetComponent<ParticleSystem>().startColor.r, GetComponent<ParticleSystem>().startColor.g, GetComponent<ParticleSystem>().startColor.b, GetComponent<ParticleSystem>().startColor.a * attribute);
			}
		}
		transform.Rotate(new Vector3(-90, 0, 0));
	}

	// Update is called once per frame
	public override void Play () {
		if(!fade){
			if(GetComponent<AudioSource>().volume < maxVolume){
				// Volume changes by 1 per second, so 0.7 is reached in about 0.7 s.
				GetComponent<AudioSource>().volume += 1.0f * Time.deltaTime;
				if(GetComponent<AudioSource>().volume > maxVolume){
					GetComponent<AudioSource>().volume = maxVolume;
				}
			}
			if(unit.visuals.animations.action != "rotate" && unit.visuals.animations.action != "aim"){
				fade = true;
				if(particles){
					GetComponent<ParticleSystem>().enableEmission = false;
				}
			}
		}else{
			if(GetComponent<AudioSource>().volume >= 0){
				GetComponent<AudioSource>().volume -= 1.0f * Time.deltaTime;
				if(GetComponent<AudioSource>().volume <= 0){
					GetComponent<AudioSource>().volume = 0;
					// particles is false when there is no particle system or attribute was 0; in
					// either case, only silence is needed before destroying.
					if(particles == false || GetComponent<ParticleSystem>().particleCount == 0){
						Resources.UnloadAsset(GetComponent<AudioSource>().clip);
						Destroy(gameObject);
					}
				}
			}
		}
	}
}
