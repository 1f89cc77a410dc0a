/*
 * Covers every scenario hex with a fog tile and, on each Update, hides tiles over hexes the
 * player's alliance can see and shows the rest. Shown tiles over radar-detected hexes get their
 * mesh UVs shifted one unit in U, and the shift is undone when detection ends. Init must run
 * before Update, Hide or Show.
 */
using UnityEngine;

public class FoWTiles : FoWDisplay {
	private GameObject[] tiles;
	private Mesh[] meshes;
	private bool[] active;
	private bool[] detected;
	private GameObject tilesFolder;
	private Alliance playerAlliance;

	public FoWTiles() : base() {
	}

	public override void Init(GameObject parentFolder) {
		playerAlliance = App.game.scenario.playerAlliance;
		tilesFolder = new GameObject("FoW");
		tilesFolder.transform.parent = parentFolder.transform;
		tiles = new GameObject[App.game.scenario.hexes.Length];
		meshes = new Mesh[App.game.scenario.hexes.Length];
		active = new bool[App.game.scenario.hexes.Length];
		detected = new bool[App.game.scenario.hexes.Length];
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			tiles[i] = Object.Instantiate(App.map.fowTilePrefab, App.game.scenario.hexes[i].coordinates, Quaternion.identity);
			tiles[i].transform.parent = tilesFolder.transform;
			// Reading MeshFilter.mesh gives each tile its own mesh instance, so UV edits affect
			// only that tile.
			meshes[i] = tiles[i].GetComponent<MeshFilter>().mesh;
			// Starting shown and undetected lets Update act only on state changes.
			active[i] = true;
			detected[i] = false;
		}
	}

	public override void Destroy() {
		Object.Destroy(tilesFolder);
		tilesFolder = null;
		tiles = null;
		meshes = null;
		active = null;
		detected = null;
	}

	public override void Update() {
		for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
			if (App.game.scenario.hexes[i].state.IsVisible(playerAlliance)) {
				if (active[i]) {
					active[i] = false;
					tiles[i].SetActive(false);
				}
			} else if (GameRadarLOS.IsHexVisible(App.game.scenario.hexes[i], playerAlliance, App.game.actualGameState)) {
				if (!active[i]) {
					active[i] = true;
					tiles[i].SetActive(true);
				}
				// The flag makes the shift happen once per transition; for example, a U of 0.2
				// becomes 1.2, then returns to 0.2.
				if (!detected[i]) {
					detected[i] = true;
					SetFoWType(i, true);
				}
			} else {
				if (!active[i]) {
					active[i] = true;
					tiles[i].SetActive(true);
				}
				if (detected[i]) {
					detected[i] = false;
					SetFoWType(i, false);
				}
			}
		}
	}

	private void SetFoWType(int index, bool radar) {
		Vector2[] uvs = meshes[index].uv;
		for (int i = 0; i < uvs.Length; i++) {
			uvs[i] = new Vector2(uvs[i][0] + (radar ? 1 : -1), uvs[i][1]);
		}
		meshes[index].uv = uvs;
	}

	public override void Hide() {
		tilesFolder.SetActive(false);
	}

	public override void Show() {
		tilesFolder.SetActive(true);
	}
}
