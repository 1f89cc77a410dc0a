/*
 * Draws an arrow that grows along a quadratic Bezier arc toward the hex with id data[0], then
 * shrinks and destroys itself. bezierTime advances by speed per second. Up to 1, BuildMesh puts
 * the head at bezierTime with a shaft trailing back to the start. From 1 to 2, RemoveMesh uses the
 * reversed curve with the head pinned at the target. The curve is built in local space along +z
 * for travelDistance, so the arrow aims at the target only as far as the object faces it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionArrow : EffectVisuals
{
	private Vector3 startPosition;
	private Vector3 targetPosition;
	private float travelDistance;
	private Vector3 travelDestination;
	private Color color;
	public float arcHeight = 1f;
	public float startheight = 0.1f;
	public float speed = 0.1f;
	public float fadeSpeed = 0.5f;
	private float bezierTime;
	private int damage;
	private float alpha = 1f;
	public float arrowHeadLength = 0.1f;
	public float arrowHeadWidth = 0.4f;

	public override void Init()
	{
		// The lift by startheight happens before the start position is recorded, so the travel
		// distance is measured from the raised point.
		base.transform.position += new Vector3(0f, startheight, 0f);
		startPosition = base.transform.position;
		targetPosition = Map.GetHexById(data[0]).position;
		travelDistance = Vector3.Distance(startPosition, targetPosition);
		travelDestination = new Vector3(0f, 0f, travelDistance);
		color = GetComponent<Renderer>().material.color;
	}

	public override void Play()
	{
		// Each phase spans 1 unit of bezierTime; with the default speed 0.1, growing and shrinking
		// each take 10 seconds.
		if (bezierTime > 2f)
		{
			Object.Destroy(base.gameObject);
		}
		else if (bezierTime > 1f)
		{
			RemoveMesh();
			bezierTime += Time.deltaTime * speed;
		}
		else
		{
			BuildMesh();
			bezierTime += Time.deltaTime * speed;
		}
	}

	/// <summary>
	/// Negative parameters are clamped to 0, so head and shaft points behind the start collapse
	/// onto the origin instead of extrapolating. The control point is the chord midpoint raised by
	/// arcHeight.
	/// </summary>
	private Vector3 GetVertexPosition(float distance)
	{
		if (distance < 0f)
		{
			distance = 0f;
		}
		return Functions.quadraticBezierPoint(distance, Vector3.zero, travelDestination, (Vector3.zero + travelDestination) / 2f + new Vector3(0f, arcHeight, 0f));
	}

	/// <summary>
	/// Same arc traced from the other end: parameter 0 is travelDestination and 1 is the local
	/// origin.
	/// </summary>
	private Vector3 GetVertexPositionRev(float distance)
	{
		if (distance < 0f)
		{
			distance = 0f;
		}
		return Functions.quadraticBezierPoint(distance, travelDestination, Vector3.zero, (Vector3.zero + travelDestination) / 2f + new Vector3(0f, arcHeight, 0f));
	}

	private void BuildMesh()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		List<Vector3> list = new List<Vector3>();
		List<int> list2 = new List<int>();
		List<Vector2> list3 = new List<Vector2>();
		// Vertex 0 is the tip. Vertices 1 and 2 are the outer head corners at ±arrowHeadWidth/2,
		// and 3 and 4 are the inner corners at ±arrowHeadWidth/4 where the shaft attaches. The UVs
		// reuse the same local offsets.
		list.Add(GetVertexPosition(bezierTime));
		list3.Add(new Vector2(0f, 0f));
		list.Add(GetVertexPosition(bezierTime - arrowHeadLength) + new Vector3((0f - arrowHeadWidth) / 2f, 0f, 0f));
		list.Add(GetVertexPosition(bezierTime - arrowHeadLength) + new Vector3(arrowHeadWidth / 2f, 0f, 0f));
		list.Add(GetVertexPosition(bezierTime - arrowHeadLength) + new Vector3((0f - arrowHeadWidth) / 4f, 0f, 0f));
		list.Add(GetVertexPosition(bezierTime - arrowHeadLength) + new Vector3(arrowHeadWidth / 4f, 0f, 0f));
		list3.Add(new Vector2((0f - arrowHeadWidth) / 2f, 0f - arrowHeadLength));
		list3.Add(new Vector2(arrowHeadWidth / 2f, 0f - arrowHeadLength));
		list3.Add(new Vector2((0f - arrowHeadWidth) / 4f, 0f - arrowHeadLength));
		list3.Add(new Vector2(arrowHeadWidth / 4f, 0f - arrowHeadLength));
		// Three triangles fan from the tip (3-1-0, 2-4-0, 4-3-0), covering the head between its
		// outer and inner corners.
		list2 = new List<int>
		{
			3,
			1,
			0,
			2,
			4,
			0,
			4,
			3,
			0
		};
		// A shaft is added only once the curve parameter passes the head length; before that only
		// the head is drawn.
		if (bezierTime - arrowHeadLength > 0f)
		{
			// The step (1 - arrowHeadLength)/20 gives a full-length shaft 20 segments, and a
			// partial one gets as many as fit, rounded up. Example: head length 0.1 and bezierTime
			// 0.5 give step 0.045 and 0.4/0.045 = 8.89, so 9 segments; the last one's parameter,
			// -0.005, is clamped to 0.
			int num = 20;
			float num2 = (1f - arrowHeadLength) / (float)num;
			for (int i = 0; (float)i < (bezierTime - arrowHeadLength) / num2; i++)
			{
				// Each segment adds a left/right vertex pair 0.2 wide. The first quad uses
				// vertices 3 and 4, the head's inner corners, so the shaft joins the head. With
				// the default width 0.4 those corners sit at ±0.1, matching the shaft.
				list.Add(GetVertexPosition(bezierTime - arrowHeadLength - num2 * (float)(i + 1)) + new Vector3(-0.1f, 0f, 0f));
				list.Add(GetVertexPosition(bezierTime - arrowHeadLength - num2 * (float)(i + 1)) + new Vector3(0.1f, 0f, 0f));
				list2.Add(i * 2 + 3);
				list2.Add(i * 2 + 4);
				list2.Add(i * 2 + 5);
				list2.Add(i * 2 + 4);
				list2.Add(i * 2 + 6);
				list2.Add(i * 2 + 5);
				list3.Add(new Vector2(-0.1f, (0f - arrowHeadLength) - num2 * (float)(i + 1)));
				list3.Add(new Vector2(0.1f, (0f - arrowHeadLength) - num2 * (float)(i + 1)));
			}
		}
		// Mesh takes arrays, so the lists are copied. Clearing first and setting vertices before
		// triangles keeps Unity from rejecting indices beyond the old vertex count.
		Vector3[] vertices = new Vector3[list.Count];
		int num3 = 0;
		foreach (Vector3 item in list)
		{
			vertices[num3] = item;
			num3++;
		}
		int[] triangles = new int[list2.Count];
		num3 = 0;
		foreach (int item2 in list2)
		{
			triangles[num3] = item2;
			num3++;
		}
		Vector2[] uv = new Vector2[list3.Count];
		num3 = 0;
		foreach (Vector2 item3 in list3)
		{
			uv[num3] = item3;
			num3++;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		// The geometry changes every frame, so normals and bounds are recomputed; stale bounds
		// could let the arrow be culled while visible.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	private void RemoveMesh()
	{
		// num is the remaining shaft length parameter: 1 when shrinking starts, 0 when bezierTime
		// reaches 2.
		float num = 2f - bezierTime;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		List<Vector3> list = new List<Vector3>();
		List<int> list2 = new List<int>();
		List<Vector2> list3 = new List<Vector2>();
		list.Add(GetVertexPositionRev(0f));
		list3.Add(new Vector2(0f, 0f));
		list.Add(GetVertexPositionRev(arrowHeadLength) + new Vector3((0f - arrowHeadWidth) / 2f, 0f, 0f));
		list.Add(GetVertexPositionRev(arrowHeadLength) + new Vector3(arrowHeadWidth / 2f, 0f, 0f));
		list.Add(GetVertexPositionRev(arrowHeadLength) + new Vector3((0f - arrowHeadWidth) / 4f, 0f, 0f));
		list.Add(GetVertexPositionRev(arrowHeadLength) + new Vector3(arrowHeadWidth / 4f, 0f, 0f));
		list3.Add(new Vector2((0f - arrowHeadWidth) / 2f, 0f - arrowHeadLength));
		list3.Add(new Vector2(arrowHeadWidth / 2f, 0f - arrowHeadLength));
		list3.Add(new Vector2((0f - arrowHeadWidth) / 4f, 0f - arrowHeadLength));
		list3.Add(new Vector2(arrowHeadWidth / 4f, 0f - arrowHeadLength));
		list2 = new List<int>
		{
			3,
			1,
			0,
			2,
			4,
			0,
			4,
			3,
			0
		};
		// Same segment loop as BuildMesh, but its extent comes from num on the reversed curve.
		if (num > arrowHeadLength)
		{
			int num2 = 20;
			float num3 = (1f - arrowHeadLength) / (float)num2;
			for (int i = 0; (float)i < (num - arrowHeadLength) / num3; i++)
			{
				list.Add(GetVertexPositionRev(num - arrowHeadLength - num3 * (float)(i + 1)) + new Vector3(-0.1f, 0f, 0f));
				list.Add(GetVertexPositionRev(num - arrowHeadLength - num3 * (float)(i + 1)) + new Vector3(0.1f, 0f, 0f));
				list2.Add(i * 2 + 3);
				list2.Add(i * 2 + 4);
				list2.Add(i * 2 + 5);
				list2.Add(i * 2 + 4);
				list2.Add(i * 2 + 6);
				list2.Add(i * 2 + 5);
				list3.Add(new Vector2(-0.1f, (0f - arrowHeadLength) - num3 * (float)(i + 1)));
				list3.Add(new Vector2(0.1f, (0f - arrowHeadLength) - num3 * (float)(i + 1)));
			}
		}
		Vector3[] vertices = new Vector3[list.Count];
		int num4 = 0;
		foreach (Vector3 item in list)
		{
			vertices[num4] = item;
			num4++;
		}
		int[] triangles = new int[list2.Count];
		num4 = 0;
		foreach (int item2 in list2)
		{
			triangles[num4] = item2;
			num4++;
		}
		Vector2[] uv = new Vector2[list3.Count];
		num4 = 0;
		foreach (Vector2 item3 in list3)
		{
			uv[num4] = item3;
			num4++;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
