/*
 * Scales the object by attribute, and scales the start size, start speed and start alpha of each
 * particle system in it or its children (the object's own included). The component then removes
 * itself, so only Init ever runs.
 */
using UnityEngine;

internal class ScaleParticles : EffectVisuals {
	// Use this for initialization
	public override void Init () {
		transform.localScale = Vector3.one * attribute;
		Transform[] trans = transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in trans){
			if(t.GetComponent<ParticleSystem>() != null){
				t.GetComponent<ParticleSystem>().startSize *= attribute;
				t.GetComponent<ParticleSystem>().startSpeed *= attribute;
				t.GetComponent<ParticleSystem>().startColor *= new Color(1f, 1f, 1f, attribute);
			}
		}
		Destroy(this);
	}
}
