/*
 * Base for effect visuals: Start runs Init once and Update runs Play every frame. Both read the
 * shared data list and attribute.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectVisuals : MonoBehaviour
{
    public List<int> data;
    public float attribute = 1;
    public EffectSequence effectSequence;

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        Play();
    }

    public virtual void Init()
    {
    }

    public virtual void Play()
    {
    }
}
