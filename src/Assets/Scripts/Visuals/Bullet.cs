/*
 * Moves a projectile forward and downward each frame until it drops below the terrain, and plays
 * an impact effect there if one is named. A disabled renderer marks the hit. The object then waits
 * until its trail time has passed and its smoke particles are gone, and destroys itself. It uses
 * its own Start and Update instead of Init and Play.
 */
using UnityEngine;

public class Bullet : EffectVisuals
{
    private TrailRenderer trail;
    private ParticleSystem smoke;

    public float speed = 2.5f;
    public float drop = 0.1f;

    public string explosionEffect = string.Empty;

    float tick = 0;

    private void Start()
    {
        trail = gameObject.GetComponent<TrailRenderer>();
        smoke = gameObject.GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (GetComponent<Renderer>().enabled)
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
            transform.Translate(Vector3.down * drop * Time.deltaTime);

            if (transform.position.y < Map.GetTerrainHeight(transform.position))
            {
                if (explosionEffect != string.Empty)
                {
                    App.map.effectManager.PlayEffect(explosionEffect, transform.position,data);
                }

                GetComponent<Renderer>().enabled = false;
                if(smoke != null)
                    smoke.enableEmission = false;
            }
        }
        else
        {
            tick += Time.deltaTime;
            if(trail == null || tick >= trail.time)
            {
                if (smoke == null || smoke.particleCount == 0)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
