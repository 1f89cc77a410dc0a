using UnityEngine;

public class ObjectSizePulsing : MonoBehaviour
{
    private float startTime;
    public float speed = 1f;
    public float minSize = 1f;
    public float maxSize = 1.2f;

    // Start is called before the first frame update
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // t runs from 0 to 2 each cycle, so at speed 2 one grow-and-shrink pulse lasts one second.
        float t = (Time.time - startTime) * speed;
        if (t < 1f) {
            transform.localScale = Vector3.Lerp(Vector3.one * minSize, Vector3.one * maxSize, t);
        } else if (t < 2f) {
            transform.localScale = Vector3.Lerp(Vector3.one * minSize, Vector3.one * maxSize, 2f-t);
        } else {
            startTime = Time.time;
        }
    }
}
