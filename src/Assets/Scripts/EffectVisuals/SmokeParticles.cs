using UnityEngine;

public class SmokeParticles : EffectVisuals {
	// Use this for initialization
	public override void Init () {
	
	}
	
	// Update is called once per frame
	public override void Play () {
		if(GetComponent<ParticleSystem>().particleCount == 0){
			Destroy(gameObject);
		}
	}
}
