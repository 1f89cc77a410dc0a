/*
 * Draws fog of war as one mesh that has a vertex at every hex. Each vertex is tinted according to
 * the player alliance's sight of that hex. Init must run before Update, Hide or Show, because it
 * builds the mesh, the vertex array and the colour buffer.
 */
using UnityEngine;

public class FoWPlane : FoWDisplay {
	private Color[] colors;
	private Vector3[] vertices;
	private Mesh mesh;
	private GameObject FoWGameObject;

	public FoWPlane() : base() {
	}

	public override void Init(GameObject parentFolder) {
		GameObject prefab = null;
		// Windows players and the Windows editor load one prefab, and every other platform loads
		// the OpenGL variant.
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			prefab = (GameObject)Resources.Load("Prefabs/Scenario/FoWPlane");
		} else {
			prefab = (GameObject)Resources.Load("Prefabs/Scenario/FoWPlaneOpenGL");
		}

		FoWGameObject = Object.Instantiate(prefab);
		FoWGameObject.name = "FoWPlane";
		FoWGameObject.transform.parent = parentFolder.transform;
		// With the scenario's noFoW flag set, the plane is built but left inactive until Show is
		// called.
		if (App.game.scenario.noFoW) {
			FoWGameObject.SetActive(false);
		}
		FoWGameObject.transform.position = new Vector3(0, 0.01f, -0.01f);
		var meshFilter = FoWGameObject.GetComponent<MeshFilter>();
		mesh = meshFilter.mesh;

		vertices = new Vector3[App.game.scenario.hexes.Length];
		int index = 0;
		float y = 0;
		// Vertex i belongs to hexes[i], and its map coordinates are clamped into the map rectangle
		// so edge hexes do not extend the plane past the map.
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			Hex hex = App.game.scenario.hexes[i];
			float[] pos = Map.GetMapCoords(hex.x, hex.y);
			if (pos[0] <= 0) {
				pos[0] = 0;
			} else if (pos[0] >= Map.GetMapWidth()) {
				pos[0] = Map.GetMapWidth();
			}
			if (pos[1] <= 0) {
				pos[1] = 0;
			} else if (pos[1] >= Map.GetMapHeight()) {
				pos[1] = Map.GetMapHeight();
			}
			vertices[index] = new Vector3(pos[0], y, pos[1]);
			index++;
		}

		// Each hex can contribute at most two triangles of three indices, hence six slots per hex.
		// The indices use hex.id, so ids must equal positions in the hexes array.
		int[] triangles = new int[App.game.scenario.hexes.Length * 6];
		int triangleIndex = 0;
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			Hex hex = App.game.scenario.hexes[i];
			if (hex.links[1] != null && hex.links[2] != null) {
				triangles[triangleIndex] = hex.id;
				triangles[triangleIndex + 1] = hex.links[1].id;
				triangles[triangleIndex + 2] = hex.links[2].id;
				triangleIndex = triangleIndex + 3;
			}
			if (hex.links[4] != null && hex.links[5] != null) {
				triangles[triangleIndex] = hex.id;
				triangles[triangleIndex + 1] = hex.links[4].id;
				triangles[triangleIndex + 2] = hex.links[5].id;
				triangleIndex = triangleIndex + 3;
			}
		}

		Vector2[] uvs = new Vector2[App.game.scenario.hexes.Length];
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			// The UVs reuse each vertex's map x and z coordinates.
			uvs[i] = new Vector2(vertices[i].x, vertices[i].z);
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		colors = new Color[vertices.Length];
	}

	public override void Destroy() {
		Object.Destroy(FoWGameObject);
		FoWGameObject = null;
		colors = null;
		vertices = null;
		mesh = null;
	}

	public override void Update() {
		if(App.mode == App.modes.editor) {
			return;
		}
		
		// Hexes the player alliance can see are fully transparent. Radar-only hexes get grey at
		// 0.55 alpha over unfrozen water and 0.65 elsewhere, and all other hexes get black at 0.55
		// alpha.
		for (int i = 0; i < vertices.Length; i++) {
			if (App.game.scenario.hexes[i].state.IsVisible(App.game.scenario.playerAlliance)) {
				colors[i] = new Color(0, 0, 0, 0);
			} else if (GameRadarLOS.IsHexVisible(App.game.scenario.hexes[i], App.game.scenario.playerAlliance, App.game.actualGameState)) {
				if (App.game.scenario.hexes[i].GetTerrainType().IsUnfrozenWater(App.game.actualGameState)) {
					colors[i] = new Color(0.2f, 0.2f, 0.2f, 0.55f);
				} else {
					colors[i] = new Color(0.3f, 0.3f, 0.3f, 0.65f);
				}
			} else {
				colors[i] = new Color(0, 0, 0, 0.55f);
			}
		}
		mesh.colors = colors;
	}

	public override void Hide() {
		FoWGameObject.SetActive(false);
	}

	public override void Show() {
		FoWGameObject.SetActive(true);
	}
}
