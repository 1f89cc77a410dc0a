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
