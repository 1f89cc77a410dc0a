/*
 * Shows a damage number that widens, holds for a second, then rises with increasing speed while it
 * fades out over a second, and is then destroyed.
 */
using UnityEngine;

public class DamageSplash : EffectVisuals
{
	private bool grow = true;
	private float fadeDelay = 1.0f;
	private float alpha = 1.0f;

	private float ascendSpeed = 0.1f;
	private float ascendAcceleration = 0.3f;

	private float maxSize = 0.5f;

	public override void Init()
	{
		transform.localScale = new Vector3(0.05f, 1, 0.05f);

		// Negative data[0] shows only a dash. Otherwise the value is negated, so 3 shows -3 and 0
		// shows 0.
		if (data[0] < 0)
		{
			SetText("-");
		}
		else
		{
			SetText((-data[0]).ToString());
		}
	}

	public override void Play()
	{
		if (grow)
		{
			// At 60 frames a second the width grows by about 8% per frame, so it goes from 0.05 to
			// 0.5 in about half a second.
			float step = 1 + 5f * Time.deltaTime;
			transform.localScale = new Vector3(transform.localScale.x * step, maxSize, transform.localScale.z * step);
			if (transform.localScale.x > maxSize)
			{
				grow = false;
				transform.localScale = Vector3.one * maxSize;
			}
		}
		else if (fadeDelay > 0)
		{
			fadeDelay -= Time.deltaTime;
		}
		else if (alpha > 0)
		{
			transform.Translate(Vector3.up * Time.deltaTime * ascendSpeed);
			GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			alpha -= Time.deltaTime;
			ascendSpeed *= 1 + (ascendAcceleration * Time.deltaTime);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void SetText(string text)
	{
		transform.Find("text").GetComponent<TextMesh>().text = text;
	}
}
