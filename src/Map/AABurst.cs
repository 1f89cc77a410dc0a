/*
 * Fires a burst of tracers from its own position toward a point above and in front of the hex
 * whose id is data[3]. Play spawns one tracer every 0.15 s, each turned by a random angle of up to
 * plus or minus accuracy degrees per axis, with accuracy taken from attribute. After shots tracers
 * it destroys itself; with the default 10 shots that takes about 1.5 s.
 */
using UnityEngine;

public class AABurst : EffectVisuals
{
	public Vector3 launchPosition;
	public Vector3 targetPosition;
	public GameObject tracer;
	private float timer;
	private int shotCount;
	public int shots = 10;
	private float accuracy = 5f;

	public override void Init()
	{
		accuracy = attribute;
		launchPosition = base.transform.position;
		targetPosition = Map.GetHexById(data[3]).position + new Vector3(0f, 0.6f, -0.25f);
		base.transform.LookAt(targetPosition);
	}

	public override void Play()
	{
		timer += Time.deltaTime;
		if (timer >= 0.15f)
		{
			GameObject obj = Object.Instantiate(tracer, base.transform.position, base.transform.rotation * Quaternion.Euler(new Vector3(Random.Range(0f - accuracy, accuracy), Random.Range(0f - accuracy, accuracy), Random.Range(0f - accuracy, accuracy))));
			obj.GetComponent<Tracer>().totalDistance = Vector3.Distance(launchPosition, targetPosition);
			shotCount++;
			timer = 0f;
			if (shotCount == shots)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}
}
