/*
 * Pulses the marker's transparency between 0.3 and 0.7 at 0.5 per second, 0.8 seconds each way,
 * and ties its scale to the same value, so scale runs from 0.79 to 0.91.
 */
using UnityEngine;

public class SupportMarker : MonoBehaviour
{
    private float alpha = 0.5f;
    private float maxAlpha = 0.7f;
    private float minAlpha = 0.3f;
    private float speed = 0.5f;
    private float timer;
    private byte step;

    private void Start()
    {
        // Alpha 0.5 gives scale 0.85 before the first Update, and since step starts at 0 the pulse
        // rises first.
        base.transform.localScale = (Vector3.one * this.alpha) * 0.3f + Vector3.one * 0.7f;
    }

    private void Update()
    {
        this.timer += Time.deltaTime;
        switch (this.step)
        {
            case 0:
                this.alpha += this.speed * Time.deltaTime;
                if (this.alpha >= this.maxAlpha)
                {
                    this.alpha = this.maxAlpha;
                    this.step = 1;
                }
                base.transform.localScale = (Vector3.one * this.alpha) * 0.3f + Vector3.one * 0.7f;
                break;

            case 1:
                this.alpha -= this.speed * Time.deltaTime;
                if (this.alpha <= this.minAlpha)
                {
                    this.alpha = this.minAlpha;
                    this.step = 0;
                }
                base.transform.localScale = (Vector3.one * this.alpha) * 0.3f + Vector3.one * 0.7f;
                break;
        }
        base.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, this.alpha);
    }
}
