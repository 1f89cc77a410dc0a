// Stand-in for Unity's physics (UnityEngine): no simulation; Physics.Raycast tests the ray against the enabled BoxColliders and MeshColliders of active objects and returns the nearest hit.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal override bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for(int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if(Math.Abs(d) < 1e-12f)
				{
					if(o < min[i] || o > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if(near > enter)
				{
					enter = near;
					axis = i;
				}
				exit = Math.Min(exit, far);
				if(enter > exit)
					return false;
			}
			if(axis < 0 || enter < 0f)
				return false;
			hit.point = ray.GetPoint(enter);
			hit.distance = enter;
			hit.collider = this;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if(sharedMesh == null)
				return false;
			Vector3[] v = sharedMesh.vertices;
			int[] t = sharedMesh.triangles;
			float best = float.PositiveInfinity;
			for(int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 a = transform.TransformPoint(v[t[i]]), b = transform.TransformPoint(v[t[i + 1]]), c = transform.TransformPoint(v[t[i + 2]]);
				Vector3 e1 = b - a, e2 = c - a;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if(Math.Abs(det) < 1e-9f)
					continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				if(u < 0f || u > 1f)
					continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(ray.direction, q) / det;
				if(w < 0f || u + w > 1f)
					continue;
				float d = Vector3.Dot(e2, q) / det;
				if(d >= 0f && d < best)
					best = d;
			}
			if(float.IsPositiveInfinity(best))
				return false;
			hit.point = ray.origin + ray.direction * best;
			hit.distance = best;
			hit.collider = this;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public void AddForce(Vector3 force, ForceMode mode)
		{
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach(Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit hit;
				if(!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out hit) || hit.distance > maxDistance)
					continue;
				if(!found || hit.distance < hitInfo.distance)
					hitInfo = hit;
				found = true;
			}
			return found;
		}
	}
}
