/*
 * Fades one unit's radar blip in, out, or out for good, one step per frame, and pulses it with the
 * shared RadarBlips.blibAnim. FadeIn and FadeOut set a flag that Update keeps advancing until
 * alpha reaches 1 or 0, and SetAlpha jumps to a value and stops both. Update then rewrites the
 * color as alpha times the shared pulse, with scale running from 0.7 to 1.0.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadarBlip : MonoBehaviour {

	private Unit unit;
	public float alpha = 1.0f;
	public bool fadeIn = false;
	public bool fadeOut = false;
	public bool fadeToDeath = false;
	private float fadeSpeed = 3f;
	private List<Hex> path;

	public void Init(Unit unit) {
		this.unit = unit;
		this.unit.visuals.blip = this;

		// At a setting of 0.5 the rate is 4 per second, a quarter-second full fade; each 0.1 above
		// that adds 0.3.
		fadeSpeed = 4f + 3f * (Settings.GetUnitAnimSpeed() - 0.5f);
	}
	
	void Update () {
		// fading in
		if (fadeIn) FadeIn(false);
		else if (fadeOut) FadeOut(false);
		else if (fadeToDeath) FadeToDeath();

			GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, alpha * RadarBlips.blibAnim.alpha);
		transform.localScale = Vector3.one * RadarBlips.blibAnim.alpha * 0.3f + Vector3.one * 0.7f;
	}

	public void FadeToDeath() {
		fadeToDeath = true;
		// Drops at one unit per second whatever fadeSpeed is, then destroys the whole blip object.
		alpha -= Time.deltaTime;
		if (alpha <= 0) {
			Destroy(gameObject);
		}
		else {
			GetComponent<Renderer>().material.color = Color.white * new Color(1f, 1f, 1f, alpha);
		}
	}

	public void SetAlpha(float alpha)
	{
		this.alpha = alpha;
		GetComponent<Renderer>().material.color = Color.white * new Color(1f, 1f, 1f, alpha);
		this.fadeIn = false;
		this.fadeOut = false;
	}

	public void FadeOut()
	{
		this.FadeOut(true);
	}

	private void FadeOut(bool set)
	{
		if (set)
		{
			this.fadeOut = true;
			this.fadeIn = false;
		}
		if (this.alpha > 0f)
		{
			this.alpha -= Time.deltaTime * this.fadeSpeed;
			base.GetComponent<Renderer>().material.color = Color.white * new Color(1f, 1f, 1f, this.alpha);
		}
		if (this.alpha <= 0f)
		{
			this.alpha = 0f;
			this.fadeOut = false;
		}
	}

	public void FadeIn()
	{
		this.FadeIn(true);
	}

	private void FadeIn(bool set)
	{
		if (set)
		{
			this.fadeOut = false;
			this.fadeIn = true;
		}
		if (this.alpha < 1f)
		{
			this.alpha += Time.deltaTime * this.fadeSpeed;
			base.GetComponent<Renderer>().material.color = Color.white * new Color(1f, 1f, 1f, this.alpha);
		}
		if (this.alpha >= 1f)
		{
			this.alpha = 1f;
			this.fadeIn = false;
		}
	}

}
