/*
 * In world mode, gently rocks the object and bobs it just below zero height. Yaw is left
 * untouched.
 */
using UnityEngine;

public class Floating : MonoBehaviour {
  private float xRock;
  private float yRock;
  private float zRock;
  
	void Start () {
    xRock = Random.Range(-0.9f, 0.9f);
    yRock = Random.Range(-0.9f, 0.9f);
    zRock = Random.Range(-0.9f, 0.9f);
	}
	
	void Update () {
    if (App.map.modes.IsWorldMode()) {
      // Each phase wraps at 1, and the sines are 0 at both ends, so the wrap does not jump.
      xRock += Time.deltaTime / 4;
      if (xRock >= 1) {
        xRock -= 1;
      }
      
      yRock += Time.deltaTime / 5;
      if (yRock >= 1) {
        yRock -= 1;
      }

      zRock += Time.deltaTime / 6;
      if (zRock >= 1) {
        zRock -= 1;
      }
      
      // Euler takes degrees, so the tilt stays within ±1°. The x cycle repeats every 0.25 s and
      // the z cycle every 0.375 s.
      transform.rotation = Quaternion.Euler(new Vector3(
          Mathf.Sin(xRock * Mathf.PI * 32),
          transform.rotation.eulerAngles.y,
          Mathf.Sin(zRock * Mathf.PI * 32)
      ));
      
      // The height rises from -0.03 to -0.02 and back every five seconds.
      transform.position = new Vector3(transform.position.x, -0.030f + Mathf.Sin(yRock * Mathf.PI) / 100, transform.position.z);
    }
	}
}
