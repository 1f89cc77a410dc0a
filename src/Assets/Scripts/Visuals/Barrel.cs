using UnityEngine;

// moves a gun barrel back when it fires and returns it (recoil)

public class Barrel : MonoBehaviour
{
    public float recoverSpeed = 0.5f;
    public float distance = 0.05f;
    public float delay = 0.1f;

    private Vector3 restPosition;
    private float offset;
    private float wait;
    private bool recoiling = false;

    public void StartRecoil()
    {
        if (!recoiling)
        {
            restPosition = transform.localPosition;
        }
        recoiling = true;
        offset = distance;
        wait = delay;
        transform.localPosition = restPosition - Vector3.forward * offset;
    }

    void Update()
    {
        if (recoiling)
        {
            if (wait > 0)
            {
                wait -= Time.deltaTime;
                return;
            }
            offset -= recoverSpeed * Time.deltaTime;
            if (offset <= 0)
            {
                offset = 0;
                recoiling = false;
            }
            transform.localPosition = restPosition - Vector3.forward * offset;
        }
    }
}
