/*
 * Plays a flipbook from a sprite sheet of Fcolumns by Frows cells and destroys itself after the
 * last cell. Init scales the object and its child particle systems by attribute, applies the
 * rotation offsets, tilts toward the camera, sets the texture scale to one cell and detaches. Play
 * then advances the frame index at framesPerSecond.
 */
using UnityEngine;

internal class AnimatedFrames : EffectVisuals
{
	public int Fcolumns = 6;

	public int Frows = 6;

	public int startFrame;

	public float framesPerSecond = 30f;

	private float index;

	private int prevIndex;

	public Vector3 offsetRotation = Vector3.zero;

	public float rotationOffset = 90f;

	public float centerChange;

	private Quaternion startRotation;

	private bool hide;

	public override void Init()
	{
		base.transform.localScale = Vector3.one * attribute;
		base.transform.rotation *= Quaternion.Euler(offsetRotation);
		startRotation = base.transform.localRotation;
		base.transform.Translate(Vector3.left * (centerChange * base.transform.localScale.x));
		FaceCamera();
		Vector2 value = new Vector2(1f / (float)Fcolumns, 1f / (float)Frows);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", value);
		SetTextureOffset(startFrame);
		index = startFrame;
		Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>();
		foreach (Transform val in componentsInChildren)
		{
			if (val.GetComponent<ParticleSystem>() != null)
			{
				val.GetComponent<ParticleSystem>().startSize *= attribute;
				val.GetComponent<ParticleSystem>().startSpeed *= attribute;
				val.GetComponent<ParticleSystem>().startColor *= new Color(1f, 1f, 1f, attribute);
			}
		}
		// Detaching comes last so the scaled, rotated world pose is kept, and later parent moves
		// no longer affect it.
		base.transform.parent = null;
	}

	public override void Play()
	{
		index += Time.deltaTime * framesPerSecond;
		if (index < (float)(Frows * Fcolumns))
		{
			int num = (int)Mathf.Floor(index);
			// The offset changes only when the whole frame number grows; at 30 fps and 60 updates
			// per second that is every other update.
			if (num > prevIndex)
			{
				prevIndex = num;
				SetTextureOffset(num);
			}
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void SetTextureOffset(int frame)
	{
		// Example: frame 7 on a 6x6 sheet gives offset (7/6, 1 - 2/6). Integer division selects
		// the second row from the top, and x is not reduced below 1.
		Vector2 value = new Vector2((float)frame / (float)Fcolumns, 1f - (float)(frame / Fcolumns + 1) / (float)Frows);
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", value);
	}

	private void FaceCamera()
	{
		// The object's position is reflected through the camera to a point on the same line beyond
		// it. The object then turns about local x by that point's angle in the local y-z plane
		// plus rotationOffset; 57.29578 converts radians to degrees.
		Vector3 position = Camera.main.transform.position * 2f - base.transform.position;
		Vector3 vector = base.transform.worldToLocalMatrix.MultiplyPoint3x4(position);
		float num = Mathf.Atan2(vector.z, vector.y) * 57.29578f;
		base.transform.localEulerAngles = new Vector3(base.transform.localEulerAngles.x + num + rotationOffset, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
	}
}
