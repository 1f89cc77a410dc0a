/*
 * Builds the scene side of the loaded scenario's map: it sizes terrain and map from the hex
 * counts, places the tactical and strategic cameras, fits the cursor collider, makes per-alliance
 * exit point materials and creates a 2D map. In scenario mode it also creates a strategic map, and
 * when Settings.mapMode is 0 it replaces the 2D map with a 3D one. Map modes are initialised only
 * when no 3D map exists. The constructor sets dimensions before Generate because the cursor
 * collider reads mapWidth and mapHeight.
 */
using System;
using UnityEngine;

public class MapGenerator
{
	private Map map;

	public MapGenerator(Map map)
	{
		this.map = map;
		if (App.mode == App.modes.editor)
		{
			GeneralUI.editorUI.generator = this;
		}
		this.SetMapDimensions();
		this.Generate();
	}

	private void Generate()
	{
		this.SetupCameras();
		this.SetCursorCollider();
		this.SetMapDimensions();
		this.CreateExitPointMaterials();
		this.map.map2D = new Map2D();
		this.map.map2D.Create();
		if (App.mode == App.modes.scenario)
		{
			BackgroundTable backgroundTable = new BackgroundTable();
			App.map.strategicMap = new StrategicMap();
			if (Settings.mapMode == 0)
			{
				UnityEngine.Object.Destroy(App.map.map2D.folder);
				App.map.map2D = null;
				this.map.map3D = new Map3D();
				this.map.map3D.Create();
			}
		}
		if (this.map.map3D == null)
		{
			App.map.modes.InitMapMode();
		}
	}

	private void SetMapDimensions()
	{
		// The larger side picks the terrain bucket: a 20x40 map uses 40, which falls in the 60
		// bucket; above 120 the field keeps whatever value it already had.
		int num = App.map.mapHexWidth;
		if (App.map.mapHexWidth < App.map.mapHexHeight)
		{
			num = App.map.mapHexHeight;
		}
		if (num <= 15)
		{
			this.map.factor2HexDimension = 15;
		}
		else if (num <= 30)
		{
			this.map.factor2HexDimension = 30;
		}
		else if (num <= 60)
		{
			this.map.factor2HexDimension = 60;
		}
		else if (num <= 120)
		{
			this.map.factor2HexDimension = 120;
		}
		// Terrain uses the bucket size and the map uses its real size: a bucket of 30 gives a
		// terrainWidth of 28*0.75+0.25 = 21.25.
		this.map.terrainWidth = ((float)this.map.factor2HexDimension - 2f) * 0.75f + 0.25f;
		this.map.terrainHeight = ((float)this.map.factor2HexDimension - 2f) * 0.86602f + 0.43301f;
		this.map.mapWidth = ((float)App.map.mapHexWidth - 2f) * 0.75f + 0.25f;
		this.map.mapHeight = ((float)App.map.mapHexHeight - 2f) * 0.86602f + 0.43301f;
	}

	private void SetupCameras()
	{
		this.map.tacticalCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		if (App.mode == App.modes.scenario)
		{
			this.map.strategicCamera = GameObject.Find("StrategicCamera").GetComponent<Camera>();
			float num = Map.GetMapWidth() + 0.2f;
			float num2 = Map.GetMapHeight() + 0.2f;
			// When the map is wider relative to its height than the screen, the orthographic size
			// is enlarged so the full width fits; otherwise the height alone sets it.
			if (num / num2 > (float)Screen.width / (float)Screen.height)
			{
				this.map.strategicCamera.orthographicSize = (Map.GetMapHeight() + 0.2f) * (num / num2) / ((float)Screen.width / (float)Screen.height) / 2f;
				this.map.strategicCamera.gameObject.transform.position = new Vector3(Map.GetMapWidth() / 2f, 1f, Map.GetMapHeight() / 2f);
			}
			else
			{
				this.map.strategicCamera.orthographicSize = (Map.GetMapHeight() + 0.2f) / 2f;
				this.map.strategicCamera.gameObject.transform.position = new Vector3(Map.GetMapWidth() / 2f, 1f, Map.GetMapHeight() / 2f);
			}
			this.map.strategicCamera.gameObject.SetActive(false);
		}
		this.map.currentCamera = this.map.tacticalCamera;
	}

	private void SetCursorCollider()
	{
		BoxCollider component = App.map.folder.GetComponent<BoxCollider>();
		component.center = new Vector3(this.map.mapWidth / 2f, 0f, this.map.mapHeight / 2f);
		component.size = new Vector3(this.map.mapWidth + 1.5f, 0f, this.map.mapHeight + 1.73204f);
	}

	public void CreateExitPointMaterials()
	{
		// Material i matches alliance i, and the array is filled before any exit point object is
		// created.
		this.map.exitPointMaterials = new Material[App.game.scenario.alliances.Count];
		for (int i = 0; i < App.game.scenario.alliances.Count; i++)
		{
			this.map.exitPointMaterials[i] = new Material(this.map.mapMarkerShader);
			this.map.exitPointMaterials[i].mainTexture = this.map.exitPointTexture;
			this.map.exitPointMaterials[i].color = App.game.scenario.alliances[i].color;
		}
		foreach (ExitPoint exitPoint in App.game.scenario.exitPoints)
		{
			exitPoint.CreateObject();
		}
	}
}
