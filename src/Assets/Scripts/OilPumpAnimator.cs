using UnityEngine;

// rocks the beam of an oil pump

public class OilPumpAnimator : UnitAnimationScript
{
    public float speed = 1;
    public float angle = 20;
    private float tick;
    private bool stopped = false;
    private Quaternion restRotation;

    void Start()
    {
        restRotation = transform.localRotation;
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        tick += Time.deltaTime * speed;
        transform.localRotation = restRotation * Quaternion.Euler(Mathf.Sin(tick * Mathf.PI) * angle, 0, 0);
    }

    public override void Stop()
    {
        stopped = true;
    }
}
