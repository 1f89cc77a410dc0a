/*
 * Switches to a transparency shader and fades the object's alpha from 1 to 0 over one second, then
 * destroys the object.
 */
using UnityEngine;

public class EntrenchmentFade : MonoBehaviour {
    private float alpha = 1;
	
  void Start () {
    GetComponent<Renderer>().material.shader = App.map.unitTransparencyShader;
  }

  void Update () {
    alpha -= Time.deltaTime;
    if (alpha <= 0) {
      Destroy(gameObject);
    } else {
      GetComponent<Renderer>().material.color = new Color (1, 1, 1, alpha);
    }
  }
}
