using UnityEngine;

public class ArrowMarker : MonoBehaviour
{
	public float width = 0.25f;
	public float headLength = 0.23f;
	public float height = 0.5f;

	private Mesh mesh;

	public void BuildInstant(Vector3 start, Vector3 destination)
	{
		if (mesh == null)
			mesh = GetComponent<MeshFilter>().mesh;

		transform.position = start;
		Vector3 direction = destination - start;
		direction.y = 0f;
		float length = direction.magnitude;
		transform.rotation = length > 0f ? Quaternion.LookRotation(direction) : Quaternion.identity;

		float shaft = Mathf.Max(length - headLength, 0f);
		float halfWidth = width * 0.5f;
		mesh.Clear();
		mesh.vertices = new Vector3[]
		{
			new Vector3(-halfWidth * 0.5f, height, 0f),
			new Vector3(halfWidth * 0.5f, height, 0f),
			new Vector3(-halfWidth * 0.5f, height, shaft),
			new Vector3(halfWidth * 0.5f, height, shaft),
			new Vector3(-halfWidth, height, shaft),
			new Vector3(halfWidth, height, shaft),
			new Vector3(0f, height, length)
		};
		mesh.uv = new Vector2[]
		{
			new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 0.5f), new Vector2(1f, 0.5f),
			new Vector2(0f, 0.5f), new Vector2(1f, 0.5f), new Vector2(0.5f, 1f)
		};
		mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 6, 5 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	public void AddMeshCollider()
	{
		MeshCollider meshCollider = GetComponent<MeshCollider>();
		if (meshCollider == null)
			meshCollider = gameObject.AddComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;
	}
}
