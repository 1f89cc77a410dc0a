/*
 * Resets world rotation to identity once at start, then removes this component.
 */
using UnityEngine;

public class FixedRotation : EffectVisuals
{
    public override void Init()
    {
        transform.rotation = Quaternion.identity;

        Destroy(this);
    }

    public override void Play()
    {
    }
}
