/*
 * Pulses the scale between minSize and maxSize at 0.3 per second, starting at maxSize and
 * shrinking first; with the defaults 1.0 and 0.8, each half lasts about 0.67 seconds.
 */
using UnityEngine;

public class SelectMarkerPulse : MonoBehaviour {

	public float maxSize = 1.0f;
	public float minSize = 0.8f;
	private float size = 1.0f;
	private float speed = 0.3f;
	private bool grow;

	private void Start () {
		size = maxSize;
	}

	private void Update () {
		if (grow) {
			size += Time.deltaTime * speed;
			if (size < maxSize) {
				transform.localScale = Vector3.one * size;
			}
			else {
				transform.localScale = Vector3.one * maxSize;
				grow = false;
			}
		}
		else {
			size -= Time.deltaTime * speed;
			if (size > minSize) {
				transform.localScale = Vector3.one * size;
			}
			else {
				transform.localScale = Vector3.one * minSize;
				grow = true;
			}
		}
	}

}
