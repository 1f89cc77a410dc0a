/*
 * Ramps the light up from zero to its authored intensity, then flickers it until duration runs
 * out. After that it fades the light at 2 per second and destroys the object. The ramp time counts
 * toward duration.
 */
using UnityEngine;

public class FlameLight : MonoBehaviour {
  public float duration = 2;

  private float intensity;
  private float range;
  private bool flicker;
  private float flickerTime;
  
  void Start () {
    intensity = GetComponent<Light>().intensity;
    range = GetComponent<Light>().range;
    GetComponent<Light>().intensity = 0;
  }

  void Update () {
    if (duration > 0) {
      duration -= Time.deltaTime;
      if (flicker) {
        flickerTime += Time.deltaTime;
        if (flickerTime > 0.05f) {
          flickerTime = 0;
          // Random.Range(0,8) gives 0–7, so every 0.05 s the intensity is offset by between -0.4
          // and +0.3.
          GetComponent<Light>().intensity = intensity + (Random.Range(0,8) - 4) * 0.1f;
        }        
      } else {
        if (GetComponent<Light>().intensity < intensity) {
          GetComponent<Light>().intensity += Time.deltaTime * 2;
          // The range grows in proportion to intensity during the ramp.
          GetComponent<Light>().range = range * GetComponent<Light>().intensity / intensity;
        } else if (!flicker) {
          flicker = true;
          GetComponent<Light>().intensity = intensity;  
        }
      }
    } else {
      if (GetComponent<Light>().intensity > 0) {
        GetComponent<Light>().intensity -= Time.deltaTime * 2;
      } else {
        Destroy(gameObject);
      }
    }
  }
}
