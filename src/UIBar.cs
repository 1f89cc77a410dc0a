/*
 * Base for interface bars: Unity's Awake, Start and Update call the overridable PreInit, Init and
 * Play; Show and Hide only set visible.
 */
using UnityEngine;

public class UIBar : MonoBehaviour
{
    public bool visible = true;

    void Awake()
    {
        PreInit();
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
        Play();
    }

    public virtual void PreInit()
    {
    }

    public virtual void Init()
    {
    }

    public virtual void Play()
    {
    }

    public virtual void Show()
    {
        visible = true;
    }

    public virtual void Hide()
    {
        visible = false;
    }
}
