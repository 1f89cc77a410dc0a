/*
 * Blends the scene lights between night and day colour and intensity over two seconds, then
 * removes itself. A direction of 1 runs night to day, and -1 runs day to night.
 */
using UnityEngine;

public class ChangeLight : MonoBehaviour {
  public sbyte direction = -1;
  
  private Light[] lights;
  private float transition;
  private Color nightColor = new Color(10.0f/255.0f, 26.0f/255.0f , 107.0f/255.0f, 1.0f);  	
  private Color dayColor = Color.white;
  private float nightIntensity = 0.51f;
  private float dayIntensity = 0.40f;
  
  void Start () {
    // Integer arithmetic: direction -1 starts at 1 (day), and direction 1 starts at 0 (night).
    transition = (1 - direction) / 2;
    // Quality 1 drives three lights under the advanced set. Any other quality drives one light
    // under the simple set.
    if (Settings.lightQuality == 1) {
      lights = new Light[3];
      for (int i = 0; i < 3; i++) {
        lights[i] = Lights.instance.advancedLights.transform.Find("Light_" + i).GetComponent<Light>();
      }
    } else {
      lights = new Light[1];
      lights[0] = Lights.instance.simpleLights.transform.Find("Light_0").GetComponent<Light>();
    }
  }
  
  void Update () {
    // At 0.5 per second the full 0–1 change takes two seconds.
    transition += Time.deltaTime*0.5f*direction;
    if (transition > 1) {
      transition = 1;
    } else if (transition < 0) {
      transition = 0;
    }
    if (Settings.lightQuality == 1) {
      for (int i = 0; i < 3; i++) {
        lights[i].color = dayColor * transition + nightColor * (1 - transition);
      }
      // In advanced mode all three colours change, but only the third light's intensity changes.
      lights[2].intensity = dayIntensity * transition + nightIntensity * (1 - transition);
    } else {
      lights[0].color = dayColor * transition + nightColor * (1 - transition);
      lights[0].intensity = dayIntensity * transition + nightIntensity * (1 - transition);
    }
    // The clamp above guarantees exactly 0 or 1 is reached, so the component always ends itself.
    if (transition == 1 || transition == 0) {
      Destroy(this);
    }
  }
}
