/*
 * Flies an object along a quadratic Bézier arc from its spawn point to a randomized point on the
 * target hex. It then plays splash or explosion effects and removes itself once trails and
 * particles are done. Init sets up the arc, scale, visibility and particle rates. Play first
 * checks for a water entry during flight, then either advances along the curve or, once
 * bezier_time reaches 1, runs a one-time impact step followed by a cleanup phase. Cleanup may sink
 * the object before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : EffectVisuals {
	//options
	public Vector3 launchPosition;
	public Vector3 targetPosition;
	public float targetHeight;
	public bool sink;
	public float arcHeight = 1;

	//script
	private float bezier_time = 0;
	public GameObject[] childrenToActivate;
	public GameObject[] childrenToActivateBelowWater;
	public float accuracy = 0.5f;
	public float speed = 1;
	public string explosionEffect = string.Empty;
	public string explosionNavalEffect = string.Empty;
	public string splashEffect = string.Empty;
	private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
	private bool hit = false;
	private bool sinking = false;
	private bool waterHit = false;
	private bool visible = true;
	public bool spin;
	public float timer;
	private float tick;
	private float destroyDelay;
	private int damage;

	// Use this for initialization
	public override void Init () {

		// Launching over raised terrain lifts both the target and half as much the arc. For
		// example, terrain 0.4 with targetHeight 0 and arcHeight 1 gives 0.4 and 1.2.
		float height = Map.GetTerrainHeight(this.transform.position);
		if(height > 0){
			targetHeight += height;
			arcHeight += height / 2.0f;
		}
		
		gameObject.transform.localScale = Vector3.one * attribute;
		launchPosition = transform.position;
		// data[3] is the target hex id. The landing point is offset within ±accuracy on x and z,
		// and raised by targetHeight.
		targetPosition = Map.GetHexById(data[3]).position + new Vector3(UnityEngine.Random.Range(-accuracy, accuracy), targetHeight, UnityEngine.Random.Range(-accuracy, accuracy));
		
		damage = data[4];
		
		Unit u = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
		if(u != null){
			// If the firing unit is not visible to the player's alliance, the projectile's
			// renderer is hidden, and below its particle children are destroyed instead of
			// collected.
			if(!GameLOS.IsUnitVisible(u, App.game.scenario.playerAlliance, App.game.actualGameState)){
				visible = false;
				GetComponent<Renderer>().enabled = false;
			}
		}
		
		if(childrenToActivate != null){
			foreach(GameObject go in childrenToActivate){
				go.SetActive(true);
			}
		}
		
		// GetComponentsInChildren includes this transform itself, so a particle system on the root
		// is also handled.
		Transform[] trans = transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in trans){
			if(t.GetComponent<ParticleSystem>() != null){
				if(visible){
					particleSystems.Add(t.GetComponent<ParticleSystem>());
					// Emission scales with flight distance; for example, a rate of 5 over a
					// distance of 3 becomes 15.
					t.GetComponent<ParticleSystem>().emissionRate *= Vector3.Distance(launchPosition, targetPosition);
				}else{
					Destroy(t.gameObject);
				}
			}
		}
		
		// A positive timer adds a one-time backward velocity change of size attribute through the
		// Rigidbody.
		if(timer > 0){
			tick = timer;
			GetComponent<Rigidbody>().AddForce(transform.forward * -1 * attribute, ForceMode.VelocityChange);
		}
	}

	// Update is called once per frame
	public override void Play () {
        //Terrain water spash
        if(waterHit == false){
		    // The water check runs until the first entry and needs three things: the position
		    // below 0, terrain below 0 and at least one effect configured. A splash is preferred
		    // over an explosion, and any extra children for below water are enabled and have their
		    // particles scaled like the others.
		    if(transform.position.y < 0){ //Under water
			    if(splashEffect != GeneralUI.emptyString || explosionEffect != GeneralUI.emptyString){
				    if(Map.GetTerrainHeight(transform.position) < 0){ //Terrain water
					    waterHit = true;
					    if(visible){
						    if(splashEffect != GeneralUI.emptyString){
							    App.map.effectManager.PlayEffect(splashEffect, transform.position, data);
						    }else if(explosionEffect != GeneralUI.emptyString){
							    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
						    }
						    if(childrenToActivateBelowWater != null){
							    foreach(GameObject go in childrenToActivateBelowWater){
								    go.SetActive(true);
								    if(go.GetComponent<ParticleSystem>() != null){
									    particleSystems.Add(go.GetComponent<ParticleSystem>());
									    go.GetComponent<ParticleSystem>().emissionRate *= Vector3.Distance(launchPosition, targetPosition);
								    }
							    }
						    }
					    }
				    }
			    }
		    }
	    }
        //Hit target
        if(bezier_time >= 1){
	    if(hit == false){
		    hit = true;
		    // On impact over unfrozen water, a sinking projectile splashes and starts sinking.
		    // Other projectiles prefer the naval explosion over the generic one. Everywhere else,
		    // only the generic explosion plays.
		    if(Map.GetTerrainHeight(transform.position) < 0){
			    if(Map.GetHexOnCoords(transform.position.x, transform.position.z).GetTerrainType().IsUnfrozenWater(App.game.actualGameState)){
				    if(sink){
					    sinking = true;
					    App.map.effectManager.PlayEffect(splashEffect, transform.position, data);
				    }else{
					    if(explosionNavalEffect != GeneralUI.emptyString){
						    App.map.effectManager.PlayEffect(explosionNavalEffect, transform.position, data);
					    }else if(explosionEffect != GeneralUI.emptyString){
						    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
					    }
				    }
			    }else{
				    if(explosionEffect != GeneralUI.emptyString){
					    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
				    }
			    }
		    }else{
			    if(explosionEffect != GeneralUI.emptyString){
				    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
			    }
		    }
		    // A sinking projectile stays visible. Stopping emission lets the existing particles
		    // fade out naturally.
		    if(sinking == false){
			    transform.GetComponent<Renderer>().enabled = false;
		    }
		    foreach(ParticleSystem t in particleSystems){
			    t.enableEmission = false;
		    }
		    if(gameObject.GetComponent<TrailRenderer>() != null){
			    // The trail's lifetime becomes the destroy delay, so the trail can finish fading.
			    destroyDelay = gameObject.GetComponent<TrailRenderer>().time;
		    }
	    }
	    // Holding bezier_time at 2 keeps later frames in this branch; hit prevents the impact step
	    // from repeating.
	    bezier_time = 2;
	    bool result = false;
	    // Cleanup waits until every collected system is empty, then clears the list. On a later
	    // frame, a projectile that is not sinking is destroyed once destroyDelay has run out.
	    if(particleSystems.Count > 0){
		    foreach(ParticleSystem p in particleSystems){
			    if(p.particleCount > 0){
				    result = true;
				    break;
			    }
		    }
		    if(result == false){
			    particleSystems.Clear();
		    }
	    }else if(sinking == false){
		    if(destroyDelay <= 0){
			    Destroy(gameObject);
		    }
	    }
	    if(destroyDelay > 0){
		    destroyDelay -= Time.deltaTime;
	    }
	    // Sinks at 0.03 units per second. Below -0.025, it plays explosionEffect and is destroyed;
	    // if explosionEffect is empty, it keeps sinking.
	    if(sinking == true){
		    transform.Translate(Vector3.down * Time.deltaTime * 0.03f);
		    if(transform.position.y < -0.025f){
			    if(explosionEffect != GeneralUI.emptyString){
				    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
				    Destroy(gameObject);
			    }
		    }
	    }
	    }else{
        // Speed 1 covers the curve in about one second and speed 2 in half a second. The clamp
        // makes the curve end exactly at the target.
        bezier_time += Time.deltaTime * speed;
        if (bezier_time > 1)
        {
            bezier_time = 1;
        }
        transform.position = Functions.quadraticBezierPoint(bezier_time, launchPosition, targetPosition, (launchPosition + targetPosition) / 2 + new Vector3(0f, arcHeight, 0f));
	    if(spin == false){
		    // Without spin, the projectile faces along the curve's direction; with spin, it
		    // pitches 5 degrees per frame instead.
		    transform.LookAt(transform.position + Functions.quadraticBezierRotationVector(bezier_time, launchPosition, targetPosition, (launchPosition + targetPosition) / 2 + new Vector3(0f, arcHeight, 0f)));
	    }else{
		    transform.Rotate(new Vector3(-5,0,0));
	    }
	}
}
}
