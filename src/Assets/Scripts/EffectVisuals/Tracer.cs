/*
 * Moves forward at 2.5 units per second while fading alpha in at 3 per second (about 0.33 s). Only
 * after the fade-in ends and totalDistance has been covered does it fade out at 5 per second and
 * destroy itself.
 */
using UnityEngine;

public class Tracer : MonoBehaviour {
	//options
	public float totalDistance;

	//script
	float speed = 2.5f;
	float alpha;
	float timer;
	float distance;
	bool fadeIn = true;

	// Use this for initialization
	void Start () {
		((Renderer)transform.GetComponent("Renderer")).material.color = new Color(1,1,1,alpha);
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		distance += speed * Time.deltaTime;
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
		if(fadeIn){
			alpha += 3 *  Time.deltaTime;
			if(alpha >= 1){
				alpha = 1;
				fadeIn = false;
			}
			((Renderer)transform.GetComponent("Renderer")).material.color = new Color(1,1,1,alpha);
		}else if(distance >= totalDistance){
			alpha -= 5 *  Time.deltaTime;
			if(alpha <= 0){
				alpha = 0;
				Destroy(gameObject);
			}
			((Renderer)transform.GetComponent("Renderer")).material.color = new Color(1,1,1,alpha);
		}
	}
}
