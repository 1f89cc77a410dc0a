/*
 * Runs a particle effect for a set time, then winds it down and removes its object, optionally
 * starting a follow-up effect. Start collects the ParticleSystem on the object and on each child.
 * Update counts seconds until delay passes or the object drops below y -0.01, then StopParticles
 * switches to the ending state. In that state the audio volume ramps down and particles either
 * stop emitting or fade over fadeTime seconds. The object is destroyed once no particles remain or
 * the fade ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireExtinguisher : MonoBehaviour
{
    /// <summary>
    /// Counts seconds, since it accumulates Time.deltaTime.
    /// </summary>
    private float tick;

    public string NextEffect = string.Empty;

    public float delay = 60;

    bool die = false;

    float alpha = 1;
    public bool fadeOut = false;
    private float fadeTime = 3;

    List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    List<float> startingAlphas;

    void Start()
    {
        // fadeOut must be set before Start runs, or startingAlphas stays null.
        if (fadeOut)
        {
            startingAlphas = new List<float>();
        }

        Transform[] trs = transform.GetComponentsInChildren<Transform>();
        foreach (Transform tr in trs)
        {
            if (tr.GetComponent<ParticleSystem>() != null)
            {
                particleSystems.Add(tr.GetComponent<ParticleSystem>());
                if (fadeOut)
                {
                    startingAlphas.Add(tr.GetComponent<ParticleSystem>().startColor.a);
                }
            }
        }
    }

    void Update()
    {
        if (!die)
        {
            tick += Time.deltaTime;
            if (tick > delay)
            {
                StopParticles();
            }

            if (transform.position.y <= -0.01f)
            {
                StopParticles();
            }
        }
        else
        {
            if (fadeOut)
            {
                FadeOut();
            }

            if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().volume > 0.0f && GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().volume -= Time.deltaTime;
                if (GetComponent<AudioSource>().volume < 0)
                {
                    GetComponent<AudioSource>().volume = 0;
                }
            }

            bool alive = false;
            foreach (ParticleSystem p in particleSystems)
            {
                if (p.particleCount > 0)
                {
                    alive = true;
                }
            }
            // With an empty particle list, the object is destroyed on the first ending frame. With
            // fadeOut, emission continues, so the object usually ends when alpha reaches 0 after
            // fadeTime seconds.
            if (!alive || alpha <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    private void StopParticles()
    {
        die = true;

        // When fading, emission stays on so that the fade is visible.
        if (!fadeOut)
        {
            foreach (ParticleSystem p in particleSystems)
            {
                p.enableEmission = false;
            }
        }

        if (NextEffect != string.Empty)
        {
            if (transform.parent != null)
            {
                App.map.effectManager.PlayEffect(NextEffect, transform.parent, new List<int>());
            }
            else
            {
                App.map.effectManager.PlayEffect(NextEffect, transform.position, new List<int>());
            }

        }
    }

    private void FadeOut()
    {
        alpha -= Time.deltaTime / fadeTime;
        if (alpha > 0)
        {
            for (int i = 0;i < particleSystems.Count;i++)
            {
                // Each channel of (1,1,1,alpha) is multiplied by that system's stored starting
                // alpha.
                particleSystems[i].startColor = startingAlphas[i] * new Color(1, 1, 1, alpha);
            }
        }

    }
}
