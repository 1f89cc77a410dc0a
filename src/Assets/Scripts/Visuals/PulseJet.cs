using UnityEngine;

// flickers the flame of a pulse jet engine

public class PulseJet : MonoBehaviour
{
    public float frequency = 12;
    private float tick;
    private Vector3 scale;

    void Start()
    {
        scale = transform.localScale;
    }

    void Update()
    {
        tick += Time.deltaTime * frequency;
        transform.localScale = new Vector3(scale.x, scale.y, scale.z * (0.6f + 0.4f * Mathf.Abs(Mathf.Sin(tick * Mathf.PI))));
    }
}
