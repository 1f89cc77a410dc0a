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

	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
	{
		{ "Prefabs/UI/LoadingScreen", new[] { typeof(LoadingScreen) } },
	};

	public static void Start()
	{
		Online.server = server;
		Engine.composeScene = Compose;
		Engine.prefabTable = path => prefabs.ContainsKey(path) ? prefabs[path] : null;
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
			scene.Add(Make("App", typeof(App), typeof(ErrorLogger)));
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
		default:
			Debug.LogWarning("The start has no scene " + name);
			return;
		}
		Wire(scene);
		foreach(PbemPanel pbem in scene.SelectMany(g => g.GetComponents<PbemPanel>()))
			pbem.gameIcons.AddRange(Enumerable.Range(0, 9).Select(i => new Texture2D(4, 4) { name = "gameIcon" + i }));
		Engine.ActivateScene(scene);
	}

	// The objects every scene with an interface holds
	static List<GameObject> UI()
	{
		GameObject ui = Make("GeneralUI", typeof(GeneralUI), typeof(Tooltip), typeof(Hotkeys));
		GeneralUI general = ui.GetComponent<GeneralUI>();
		general.scrollBarDefaultObj = Make("ScrollBarDefault", typeof(ScrollBars));
		general.scrollBarPaperObj = Make("ScrollBarPaper", typeof(ScrollBars));
		return new List<GameObject> { ui, general.scrollBarDefaultObj, general.scrollBarPaperObj, Make("OptionsPanel", typeof(OptionsPanel)), Make("PopupDialog", typeof(PopupDialog)), Make("TutorialPopup", typeof(TutorialPopup)) };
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
		Wire(scene);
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

	static void Wire(List<GameObject> scene)
	{
		for(int i = 0; i < scene.Count; i++)
			foreach(Component c in scene[i].GetComponents<Component>())
				foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if(f.IsInitOnly || f.GetValue(c) != null && f.FieldType != typeof(GUIStyle))
						continue;
					object value = Placeholder(f.FieldType, f.Name, f.GetValue(c));
					if(value == null && typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
					{
						Component found = scene.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(x => f.FieldType.IsInstanceOfType(x));
						if(found == null)
						{
							GameObject made = Make(f.FieldType.Name, f.FieldType);
							scene.Add(made);
							found = made.GetComponent(f.FieldType);
						}
						value = found;
					}
					if(value != null)
						f.SetValue(c, value);
				}
	}

	static object Placeholder(Type type, string name, object value)
	{
		if(type == typeof(Texture2D) || type == typeof(Texture))
			return new Texture2D(4, 4) { name = name };
		if(type == typeof(GUIStyle))
		{
			GUIStyle style = (GUIStyle)value;
			if(style.normal.background == null)
				style.normal.background = new Texture2D(4, 4) { name = name };
			return null;
		}
		if(type == typeof(Material))
			return new Material(Shader.Find("Standard")) { name = name };
		if(type == typeof(AudioClip) || type == typeof(Font))
			return Resources.Load(name, type);
		return null;
	}
}
