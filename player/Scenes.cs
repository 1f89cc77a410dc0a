using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Object = UnityEngine.Object;

// The scenes the game loads by name, composed from the game's own classes as the Unity scenes hold them, and the
// prefab table for Resources.Load. A scene's objects are made inactive, their public references filled (with the
// scene's other components, a new object for a panel the scene holds, or blank placeholder art), then activated.
public static class Scenes
{
	public static string server = "http://127.0.0.1:8080/";

	// The size of the placeholder art a panel lays itself out or centres on, as its controls' coordinates show it
	static readonly Dictionary<string, int[]> sizes = new Dictionary<string, int[]>
	{
		{ "Launcher.modBox", new[] { 429, 500 } }, { "EventPanel.background", new[] { 429, 500 } }, { "ProductionPanelSmall.background", new[] { 790, 600 } },
		{ "TurnReportPanel.background", new[] { 515, 656 } }, { "NewEquipmentPanel.background", new[] { 577, 455 } }, { "InfoPanel.background", new[] { 700, 500 } },
		{ "HotseatPanel.background", new[] { 1012, 760 } }, { "CreditsPanel.background", new[] { 1012, 760 } }, { "PbemPanel.background", new[] { 1012, 760 } },
		{ "EditorSettingsPanel.background", new[] { 1012, 760 } }, { "GameSetupPanel.background", new[] { 1012, 760 } }, { "SingleplayerPanel.background", new[] { 1012, 760 } },
		{ "EditorFiles.background", new[] { 1012, 760 } }, { "CoresPanel.background", new[] { 1012, 760 } }, { "CampaignEditorSettingsPanel.background", new[] { 1012, 760 } },
		{ "SpecialisationPanel.background", new[] { 1012, 799 } }, { "TerrainInfoPanel.background", new[] { 284, 452 } }, { "NewMapPanel.background", new[] { 284, 452 } },
		{ "SkinSelection.background", new[] { 284, 452 } }, { "ColourPickerPanel.background", new[] { 284, 452 } }, { "HotseatLaunchPanel.backgroundImage", new[] { 284, 452 } },
		{ "TCPInit.loginBackground", new[] { 284, 452 } }, { "TCPInit.registerBackground", new[] { 284, 452 } }, { "TCPInit.registerNewBackground", new[] { 284, 452 } },
		{ "CampaignUI.background", new[] { 1024, 143 } }, { "CampaignEditorUI.background", new[] { 1024, 148 } }, { "EditorUI.editorBar", new[] { 1024, 164 } }, { "EditorUI.barBox", new[] { 148, 99 } },
	};

	// A prefab's children are the entries under its path
	static readonly Dictionary<string, Type[]> prefabs = Prefabs();

	static Dictionary<string, Type[]> Prefabs()
	{
		Dictionary<string, Type[]> table = new Dictionary<string, Type[]>();
		Type[] mesh = { typeof(MeshFilter), typeof(MeshRenderer) }, text = { typeof(TextMesh), typeof(MeshRenderer) };
		Prefab(table, "Prefabs/UI/LoadingScreen", new[] { typeof(LoadingScreen) });
		Prefab(table, "Prefabs/UI/PostGameStatsPanel", new[] { typeof(PostGameStatsPanel) });
		Prefab(table, "Prefabs/Effects/Models/Parachute", new[] { typeof(Parachute), typeof(MeshFilter), typeof(MeshRenderer) });
		Prefab(table, "Prefabs/Effects/Default/DamageText", text);
		Prefab(table, "Prefabs/Effects/Default/ValueText", text);
		Prefab(table, "Prefabs/Effects/Default/AudioEffect", new[] { typeof(AudioSource) });
		foreach(string weather in GameWeather.effects)
			Prefab(table, "Prefabs/Weather/" + weather, new[] { typeof(AudioSource) });
		foreach(string effect in new[] { "ActionArrow", "Crater", "RotationEffectAir", "RotationEffectLand", "RotationEffectNaval" })
			Prefab(table, "Prefabs/Effects/Default/" + effect, mesh);
		foreach(string arrow in new[] { "AttackArrow", "OutflankArrow", "SupportArrow" })
			Prefab(table, "Prefabs/Effects/Counter/" + arrow, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(ArrowPointer) });
		Prefab(table, "Prefabs/Markers/SupplyPoint", mesh, text, "output", "balance");
		Prefab(table, "Prefabs/Scenario/UnitGameObject", new Type[0], new[] { typeof(UnitVisuals) }, "Visuals");
		Prefab(table, "Prefabs/UI/CityPlateSimple", new[] { typeof(CityPlate), typeof(MeshFilter), typeof(MeshRenderer) }, text, "text");
		foreach(string plate in new[] { "Prefabs/UI/ModelsPlate", "Prefabs/UI/CounterPlate" })
			Prefab(table, plate, new[] { typeof(UnitPlate), typeof(MeshFilter), typeof(MeshRenderer) }, mesh, "nation", "strength", "supply", "experience");
		foreach(string counter in new[] { "UnitCounter", "UnitCounterIcon" })
			Prefab(table, "Prefabs/Scenario/" + counter, mesh);
		Prefab(table, "Prefabs/Scenario/UnitCounterText", text);
		foreach(string path in new[] { "FoWTile", "Scenario/FoWPlane", "Scenario/FoWPlaneOpenGL", "Scenario/HexGrid", "Scenario/Table", "Scenario/WaterShadowCollector", "terrainOverlay", "ExitMarker", "UndeployMarker", "RadarBlipLand", "RadarBlipNaval", "RadarBlipAir" })
			Prefab(table, "Prefabs/" + path, mesh);
		for(int i = 1; i <= 10; i++)
			Prefab(table, "Prefabs/Entrenchment_" + i, mesh);
		foreach(string decoration in new[] { "trees", "houses" })
			for(int i = 0; i < 4; i++)
				Prefab(table, "Objects/" + decoration + "_" + i, mesh);
		for(int sides = 0; sides < 64; sides++)
			Prefab(table, "Objects/river_rocks_" + sides, mesh);
		Prefab(table, "Objects/pontoonbridge_0", mesh);
		foreach(string weather in new[] { "rain", "snow" })
			Prefab(table, "Prefabs/Weather/" + weather, new[] { typeof(AudioSource) });
		foreach(string model in new[] { "soldier", "vehicle", "ship", "plane" })
			Prefab(table, "Units/" + model, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(Animation) });
		foreach(string vp in new[] { "Prefabs/VP_None", "Prefabs/VP_Primary", "Prefabs/VP_Secondary" })
			Prefab(table, vp, new[] { typeof(CapturePointMonoObject), typeof(Animation) }, mesh, "flag", "flagPole", "joint1", "joint10");
		return table;
	}

	static void Prefab(Dictionary<string, Type[]> table, string path, Type[] types, Type[] partTypes = null, params string[] parts)
	{
		table[path] = types;
		foreach(string part in parts)
			table[path + "/" + part] = partTypes;
	}

	public static void Start()
	{
		Online.server = server;
		Engine.composeScene = Compose;
		Engine.prefabTable = prefabs;
		Engine.LoadPrefab("Prefabs/UI/CounterPlate").GetComponent<UnitPlate>().type = (int)UnitPlate.types.counter;
		Renderer counter = Engine.LoadPrefab("Prefabs/Scenario/UnitCounter").GetComponent<Renderer>();
		counter.sharedMaterials = new[] { counter.sharedMaterial, new Material(Shader.Find("Standard")) { name = "CounterBase" } };
		foreach(string model in new[] { "soldier", "vehicle", "ship", "plane" })
			Engine.LoadPrefab("Units/" + model).GetComponent<Renderer>().sharedMaterial.mainTexture = new Texture2D(4, 4) { name = model };
		Engine.LoadPrefab("Prefabs/UI/CityPlateSimple").GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[10] };
		Wire(new List<GameObject> { Engine.LoadPrefab("Prefabs/UI/PostGameStatsPanel") }, null);
		Engine.LoadScene("Launcher");
	}

	public static string Text(string target)
	{
		return Localisation.mainDict != null && Localisation.mainDict.textDict.ContainsKey(target) ? Localisation.GetLocalText(target) : target;
	}

	static void Compose(string name)
	{
		List<GameObject> scene = new List<GameObject>();
		switch(name)
		{
		case "Launcher":
			scene.Add(Make("Launcher", typeof(Launcher), typeof(AudioSource)));
			break;
		case "Init":
			scene.AddRange(UI());
			scene.Add(Make("MusicPlayer", typeof(AudioSource), typeof(AudioSource), typeof(MusicPlayer)));
			scene.Add(Make("SoundPlayer", typeof(AudioSource), typeof(AudioSource), typeof(SoundPlayer)));
			scene[scene.Count - 1].GetComponent<SoundPlayer>().sfx = Enumerable.Range(0, 25).Select(i => (AudioClip)Resources.Load("Sound/sfx" + i, typeof(AudioClip))).ToArray();
			scene.Add(Make("App", typeof(ErrorLogger), typeof(App)));
			scene.Add(Make("IntroVideo", typeof(VideoPlayer), typeof(IntroVideo)));
			break;
		case "Menu":
			scene.AddRange(UI());
			scene.Add(Make("MainMenu", typeof(MainMenu)));
			break;
		case "Campaign":
		case "CampaignEditor":
			scene.AddRange(UI());
			CampaignMap(scene, name == "Campaign" ? typeof(CampaignUI) : typeof(CampaignEditorUI));
			break;
		case "Game":
		case "Editor":
			scene.AddRange(UI());
			scene.AddRange(Board(name == "Game"));
			break;
		default:
			Debug.LogWarning("The start has no scene " + name);
			return;
		}
		GameObject ui = scene.Find(g => g.name == "GameUI" || g.name == "EditorUI");
		Wire(scene, ui);
		foreach(PbemPanel pbem in scene.SelectMany(g => g.GetComponents<PbemPanel>()).ToList())
		{
			pbem.gameIcons.AddRange(Enumerable.Range(0, 9).Select(i => new Texture2D(4, 4) { name = "gameIcon" + i }));
			pbem.gameSetupPanel = SetupPanel(scene, App.gameTypes.PBEM);
		}
		foreach(TCPPanel tcp in scene.SelectMany(g => g.GetComponents<TCPPanel>()).ToList())
			tcp.gameSetupPanel = SetupPanel(scene, App.gameTypes.TCP);
		foreach(PrognosisManager prognosis in scene.SelectMany(g => g.GetComponentsInChildren<PrognosisManager>(true)))
			prognosis.main.main = true;
		Engine.ActivateScene(scene.Where(g => g != ui).ToList());
	}

	// The hotseat, PBEM and TCP panels each hold a game setup panel of their own mode
	static GameSetupPanel SetupPanel(List<GameObject> scene, App.gameTypes mode)
	{
		GameSetupPanel panel = Make("GameSetupPanel" + mode, typeof(GameSetupPanel)).GetComponent<GameSetupPanel>();
		panel.mode = mode;
		scene.Add(panel.gameObject);
		Wire(scene, null);
		return panel;
	}

	// The scenario with its map, the cameras and the interface (shown once loaded) of the Game and Editor scenes
	static List<GameObject> Board(bool game)
	{
		GameObject scenario = Make("Scenario", typeof(ScenarioController));
		GameObject map = Child(scenario, "Map", typeof(AnimationControl), typeof(BoxCollider));
		Child(map, "Borders");
		Child(map, "Units");
		Child(scenario, "Units");
		GameObject control = Make("CameraControl", typeof(CameraControl), typeof(CameraMouseDragControl), typeof(CameraKeyboardControl), typeof(CameraMouseControl));
		GameObject camera = Child(control, "MainCamera", typeof(Camera), typeof(HighlightingEffect), typeof(Bloom));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().fieldOfView = 15f;
		camera.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
		camera.transform.localPosition = camera.transform.localRotation * new Vector3(0f, 0f, -30f);
		GameObject strategic = Make("StrategicCamera", typeof(Camera));
		strategic.GetComponent<Camera>().orthographic = true;
		strategic.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		GameObject ui = game ? Make("GameUI", typeof(GameUI)) : Make("EditorUI", typeof(EditorUI));
		scenario.GetComponent<ScenarioController>().UI = ui;
		if(!game)
			ui.GetComponent<EditorUI>().buttonIcons = Enumerable.Range(0, 11).Select(i => new Texture2D(4, 4) { name = "special" + i }).ToArray();
		else
		{
			scenario.AddComponent<CursorActions>();
			ui.GetComponent<GameUI>().smallTemplate = Child(ui, "GameUISmall", typeof(GameUISmall));
			ui.GetComponent<GameUI>().largeTemplate = Child(ui, "GameUILarge", typeof(GameUILarge));
			ui.GetComponent<GameUI>().smallTemplate.SetActive(false);
			ui.GetComponent<GameUI>().largeTemplate.SetActive(false);
		}
		GameObject water = Make("Water4", typeof(PlanarReflection));
		Child(water, "Tile", typeof(MeshFilter), typeof(MeshRenderer));
		return new List<GameObject> { scenario, control, strategic, water, Make("Lights", typeof(Lights)), ui };
	}

	// The objects every scene with an interface holds
	static List<GameObject> UI()
	{
		GameObject ui = Make("GeneralUI", typeof(GeneralUI), typeof(Tooltip), typeof(Hotkeys));
		GeneralUI general = ui.GetComponent<GeneralUI>();
		general.scrollBarDefaultObj = Make("ScrollBarDefault", typeof(ScrollBars));
		general.scrollBarPaperObj = Make("ScrollBarPaper", typeof(ScrollBars));
		return new List<GameObject> { ui, general.scrollBarDefaultObj, general.scrollBarPaperObj, Make("OptionsPanel", typeof(OptionsPanel)), Make("PopupDialog", typeof(PopupDialog)), Make("TutorialPopup", typeof(TutorialPopup)), Make("ConsolePanel", typeof(ConsolePanel)) };
	}

	// The campaign map: its camera, map and overlay, the controller with the marker prefabs and folders it holds, and the interface it shows
	static void CampaignMap(List<GameObject> scene, Type ui)
	{
		GameObject camera = Make("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 10f, 0f);
		camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		CampaignController controller = Make("CampaignController", typeof(CampaignController)).GetComponent<CampaignController>();
		GameObject held = new GameObject("Prefabs");
		held.SetActive(false);
		controller.scenarioMarker = Prefab(held, "ScenarioMarker", null);
		controller.coreMarker = Prefab(held, "CoreMarker", "icon");
		controller.flagMarker = Prefab(held, "FlagMarker", "icon");
		controller.variableMarker = Prefab(held, "VariableMarker", "Ball", typeof(CampaignPinAnim));
		controller.arrowMarker = Prefab(held, "ArrowMarker", null, typeof(MeshFilter), typeof(ArrowMarker));
		controller.campaignMapObject = Make("CampaignMap", typeof(MeshRenderer));
		controller.territoryOverlay = Make("TerritoryOverlay", typeof(MeshRenderer));
		GameObject[] folders = { Make("MapText"), Make("Decorations"), Make("ScenarioObjects"), Make("BranchObjects") };
		controller.mapTextFolder = folders[0].transform;
		controller.decorationsFolder = folders[1].transform;
		controller.scenarioObjectsFolder = folders[2].transform;
		controller.branchObjectsFolder = folders[3].transform;
		controller.UI = Make("UI", ui, typeof(AudioSource));
		scene.AddRange(new[] { camera, controller.gameObject, controller.campaignMapObject, controller.territoryOverlay, controller.UI });
		scene.AddRange(folders);
		if(ui == typeof(CampaignUI))
			scene.Add(controller.UI.GetComponent<CampaignUI>().selectionMarker = Make("SelectionMarker", typeof(MeshRenderer)));
		Wire(scene, null);
		if(ui == typeof(CampaignEditorUI))
			controller.UI.GetComponent<CampaignEditorUI>().filesPanel.mode = FilesPanel.modes.campaigns;
	}

	static GameObject Prefab(GameObject held, string name, string child, params Type[] types)
	{
		GameObject prefab = Make(name, types.Concat(new[] { typeof(MeshRenderer) }).ToArray());
		prefab.transform.parent = held.transform;
		prefab.SetActive(true);
		if(child != null)
		{
			GameObject part = Make(child, typeof(MeshRenderer));
			part.transform.parent = prefab.transform;
			part.SetActive(true);
		}
		return prefab;
	}

	static GameObject Make(string name, params Type[] types)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		foreach(Type t in types)
			g.AddComponent(t);
		return g;
	}

	static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		foreach(Type t in types)
			g.AddComponent(t);
		return g;
	}

	// A panel that no object holds is made as a root object, or under its holder inside the interface that wakes once loaded
	// (a panel's own part, under it, is not shared with other panels)
	static void Wire(List<GameObject> scene, GameObject ui)
	{
		List<Component> all = scene.SelectMany(g => g.GetComponentsInChildren<Component>(true)).ToList();
		for(int i = 0; i < all.Count; i++)
			foreach(FieldInfo f in all[i].GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Component c = all[i];
				if(f.IsInitOnly || f.GetValue(c) != null && f.FieldType != typeof(GUIStyle))
					continue;
				object value = Placeholder(f.FieldType, f.DeclaringType.Name + "." + f.Name, f.GetValue(c));
				if(value == null && typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
				{
					Component found = all.FirstOrDefault(x => f.FieldType.IsInstanceOfType(x) && (ui == null || x.transform.parent == null || x.transform.parent == ui.transform || x.transform.parent == c.transform));
					if(found == null && ui != null && c.transform.root == ui.transform)
						all.Add(found = Child(c.gameObject, f.FieldType.Name, f.FieldType).GetComponent(f.FieldType));
					else if(found == null)
					{
						scene.Add(Make(f.FieldType.Name, f.FieldType));
						all.Add(found = scene[scene.Count - 1].GetComponent(f.FieldType));
					}
					value = found;
				}
				if(value != null)
					f.SetValue(c, value);
			}
	}

	static object Placeholder(Type type, string field, object value)
	{
		string name = field.Substring(field.IndexOf('.') + 1);
		int[] size;
		if(!sizes.TryGetValue(field, out size))
			size = new[] { 4, 4 };
		if(type == typeof(Texture2D) || type == typeof(Texture))
			return new Texture2D(size[0], size[1]) { name = name };
		if(type == typeof(GUIStyle))
		{
			GUIStyle style = (GUIStyle)value;
			if(style.normal.background == null)
				style.normal.background = new Texture2D(size[0], size[1]) { name = name };
			return null;
		}
		if(type == typeof(GameObject))
			return field.StartsWith("EditorTools.deploy") ? Make(name, typeof(MeshFilter), typeof(MeshRenderer)) : Make(name);
		if(type == typeof(Material))
			return new Material(Shader.Find("Standard")) { name = name };
		if(type == typeof(AudioClip) || type == typeof(Font))
			return Resources.Load(name, type);
		return null;
	}
}
