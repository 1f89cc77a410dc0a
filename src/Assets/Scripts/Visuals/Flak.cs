/*
 * Places a flak burst once at start above hex data[3], scattered by accuracy sideways and by half
 * that in height and depth, and shifted 0.25 toward -z.
 */
using UnityEngine;

public class Flak : EffectVisuals
{
    public float accuracy = 0.7f;
    public float targetHeight = 0.6f;

    public override void Init()
    {
        transform.position = Map.GetHexById(data[3]).position + new Vector3(Random.Range(-accuracy, accuracy), targetHeight + (Random.Range(-accuracy, accuracy) / 2),((Random.Range(-accuracy,accuracy) / 2) - 0.25f));
    }

    public override void Play()
    {
    }
}
