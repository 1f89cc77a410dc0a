using UnityEngine;

public class ShellCase : EffectVisuals {
	//script
	float timer;
	bool PXactive;

	// Use this for initialization
	public override void Init () {
		GetComponent<Rigidbody>().AddForce(transform.forward * -1 * attribute, ForceMode.VelocityChange);
		gameObject.transform.localScale = Vector3.one * attribute;
	}

	// Update is called once per frame
	public override void Play () {
		timer += Time.deltaTime;
		if(PXactive == false && timer > 3){
			PXactive = true;
			Destroy(gameObject.GetComponent<Rigidbody>());
		}
		if(timer > 60){
			Destroy(gameObject);
		}
	}
}
