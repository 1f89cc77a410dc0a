/*
 * Plays the attached audio and detaches from its parent, but keeps following the parent's position
 * while it exists. Destroys itself once playback ends.
 */
using UnityEngine;

public class AudioEffect : EffectVisuals
{
    Transform parentTransform;

    private void Start()
    {
        GetComponent<AudioSource>().Play();
        
        parentTransform = transform.parent;
        transform.parent = null;
    }

    private void Update()
    {
        if (parentTransform != null)
        {
            transform.position = parentTransform.position;
        }

        if (!GetComponent<AudioSource>().isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
