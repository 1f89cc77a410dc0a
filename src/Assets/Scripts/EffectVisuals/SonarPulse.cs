using UnityEngine;

public class SonarPulse : EffectVisuals {
	//script
	float alpha = 1;

	// Use this for initialization
	public override void Init () {
		
	}
	
	// Update is called once per frame
	public override void Play () {
		GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, alpha);
		alpha -= Time.deltaTime * 2.0f;
		if(alpha < 0){
			alpha = 0;
		}
	}
}
