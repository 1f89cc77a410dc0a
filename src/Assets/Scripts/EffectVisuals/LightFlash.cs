/*
 * Fades a Light in linearly from zero to intensity over fadeInTime, then back to zero over
 * fadeOutTime, and destroys the object. Below minimumQualityLevel, the object is destroyed
 * immediately.
 */
using UnityEngine;

public class LightFlash : EffectVisuals {
	//options
	public float fadeInTime = 0.1f;
	public float fadeOutTime = 0.1f;
	public float minimumHeight = 0.1f;
	public int minimumQualityLevel = 3;

	//script
	float speed;
	public float intensity;
	float tick;
	bool fadeOut = false;
	private Light light;

	// Use this for initialization
	public override void Init () {
		if(QualitySettings.GetQualityLevel() < minimumQualityLevel){
			Destroy(gameObject);
			return;
		}
		light = GetComponent<Light>();
		light.range = attribute;
		light.intensity = 0;
		// speed is in intensity units per second. For example, intensity 2 with fadeInTime 0.1
		// rises at 20 per second.
		speed = intensity/fadeInTime;
		// Lifts the light to at least minimumHeight above the terrain under it.
		if(transform.position.y <= Map.GetTerrainHeight(transform.position) + minimumHeight){
			transform.position = new Vector3(transform.position.x, Map.GetTerrainHeight(transform.position) + minimumHeight, transform.position.z);
		}
	}

	// Update is called once per frame
	public override void Play () {
		if(!fadeOut){
			light.intensity += speed * Time.deltaTime;
			if(light.intensity >= intensity){
				light.intensity = intensity;
				fadeOut = true;
				// The rate is recomputed for the fade-out, so intensity 2 with fadeOutTime 0.1
				// falls at 20 per second.
				speed = intensity/fadeOutTime;
			}
		}else{
			light.intensity -= speed * Time.deltaTime;
			if(light.intensity <= 0){
				light.intensity = 0;
				Destroy(gameObject);
			}
		}
	}
}
