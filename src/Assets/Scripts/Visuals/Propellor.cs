using UnityEngine;

// rotates a propeller (Rotary engine)

public class Propellor : MonoBehaviour
{
    public float speed = 20;
    private bool stop = false;

    // Update is called once per frame
    void Update()
    {
        if (speed > 0)
        {
            if (stop)
            {
                // After Stop, speed drops by 10 per second and spinning ends once speed is no
                // longer positive.
                speed -= Time.deltaTime * 10;
            }
            transform.RotateAroundLocal(Vector3.forward, speed * Time.deltaTime);
        }
    }

    public void Stop()
    {
        stop = true;
    }
}
