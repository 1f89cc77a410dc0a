/*
 * Produces one shared pulse value: alpha climbs to 1 in 0.4 seconds, sinks back to 0 over 2
 * seconds, and repeats, and radar blips read it every frame.
 */
using UnityEngine;

public class RadarBlipAnim : MonoBehaviour {

	private float timer;
	private byte step;
	private float red, green, blue;
	public float alpha;
	
	private void Start() {
		
	}

	private void Update() {
		timer += Time.deltaTime;

		switch (step) {
			case 0:
				alpha += 2.5f * Time.deltaTime;
				if (alpha >= 1f) {
					alpha = 1f;
					step = 1;
				}
				break;
			case 1:
				alpha -= 0.5f * Time.deltaTime;
				if (alpha <= 0f) {
					alpha = 0;
					step = 0;
				}
				break;
		}
	}

}
