using UnityEngine;

// adjusts the angle of smoke from the missiles as they turn

public class ParticleRotation : MonoBehaviour
{
    public ParticleSystem particles;

    // Start is called before the first frame update
    void Start()
    {
        particles = gameObject.GetComponent<ParticleSystem>();
        // startRotation takes radians, so the yaw is offset by 90 degrees and then converted.
        particles.startRotation = (transform.rotation.eulerAngles.y - 90f) * Mathf.Deg2Rad;
    }

    // Update is called once per frame
    void Update()
    {
        particles.startRotation = (transform.rotation.eulerAngles.y - 90f) * Mathf.Deg2Rad;
    }
}
