using System.Collections.Generic;
using UnityEngine;

public class ArrowPointerManager
{
	private List<GameObject> arrows = new List<GameObject>();

	public GameObject Draw(Hex origin, Hex destination, Color color)
	{
		return Draw(origin.position, destination.position, color, 0.1f, 0.2f, 0.05f);
	}

	public GameObject Draw(Vector3 start, Vector3 destination, Color color, float width, float headLength, float height)
	{
		GameObject arrow = new GameObject("ArrowMarker");
		arrow.AddComponent<MeshFilter>();
		Material material = new Material(Shader.Find("SELLEREN/Map Markers Coloured"));
		material.color = color;
		arrow.AddComponent<MeshRenderer>().sharedMaterial = material;

		ArrowMarker arrowMarker = arrow.AddComponent<ArrowMarker>();
		arrowMarker.width = width;
		arrowMarker.headLength = headLength;
		arrowMarker.height = height;
		arrowMarker.BuildInstant(start, destination);

		arrows.Add(arrow);
		return arrow;
	}

	public void Clear()
	{
		foreach (GameObject arrow in arrows)
			if (arrow != null)
				Object.Destroy(arrow);
		arrows.Clear();
	}
}
