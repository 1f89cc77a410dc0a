/*
 * Loops an expanding wave: delay seconds after start it grows by 0.5 per second, fades in over
 * about 0.2 seconds, begins fading at 1 second and is gone about 0.67 seconds later, then drops to
 * zero size and waits 1.5 seconds.
 */
using UnityEngine;

public class RadioWaveAnim : MonoBehaviour {

	private float timer;
	private float alpha;
	public float delay;

	private void Start() {
		timer = -delay;
	}

	private void Update() {
		timer += Time.deltaTime;

		if (timer >= 0f) {
			transform.localScale += Vector3.one * 0.5f * Time.deltaTime;

			if (timer < 0.3f) {
				if (alpha < 1f) {
					alpha += 5f * Time.deltaTime;
					if (alpha > 1f) alpha = 1f;
					transform.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, alpha);					
				}
			}

			if (timer > 1f) {
				alpha -= 1.5f * Time.deltaTime;
				if (alpha <= 0) {
					alpha = 0;
					transform.localScale = Vector3.zero;
					timer = -1.5f;
				}
				transform.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, alpha);
			}
		}
	}

}
