// Stand-in for the Unity player's loop: the scene's objects, the MonoBehaviour lifecycle by reflection, coroutines, Invoke, scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		public static int frameCount;
		public static float time;
		public static float deltaTime = 1f / 30f;
		public static string dataPath = "";
		public static string docsPath = "";
		public static string sceneName = "";
		public static Action<string> composeScene;
		public static IDictionary<string, Type[]> prefabTable;
		public static bool quitRequested;

		static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void Register(GameObject g)
		{
			objects.Add(g);
		}

		internal static void Unregister(GameObject g)
		{
			objects.Remove(g);
		}

		internal static List<GameObject> SceneObjects()
		{
			return objects.Where(g => !g.destroyed).ToList();
		}

		internal static IEnumerable<GameObject> Roots()
		{
			return SceneObjects().Where(g => g.transform.parent == null);
		}

		public static IEnumerable<Object> AllObjects()
		{
			foreach(GameObject g in SceneObjects())
			{
				if(!g.activeInHierarchy)
					continue;
				yield return g;
				foreach(Component c in g.components.ToList())
					if(!c.destroyed)
						yield return c;
			}
		}

		public static void LoadScene(string name)
		{
			pendingScene = name;
		}

		public static void ActivateScene(List<GameObject> scene)
		{
			foreach(GameObject g in scene)
				g.SetActiveSilently(true);
			foreach(GameObject g in scene)
				if(g.activeInHierarchy)
					ActivityChanged(g, true);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		public static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if(prefabs.TryGetValue(path, out prefab))
				return prefab;
			if(prefabTable == null || !prefabTable.ContainsKey(path))
				return null;
			prefabs[path] = prefab = BuildPrefab(path);
			return prefab;
		}

		// A prefab's children are the table's entries under its path ("Prefabs/X/Child"); a mesh filter holds a quad, a renderer a material
		static GameObject BuildPrefab(string path)
		{
			GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
			foreach(Type t in prefabTable[path])
				prefab.AddComponent(t);
			if(prefab.GetComponent<MeshFilter>() != null)
				prefab.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "Quad", vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) }, uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) }, triangles = new[] { 0, 3, 1, 3, 0, 2 } };
			if(prefab.GetComponent<Renderer>() != null)
				prefab.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = prefab.name };
			foreach(string child in prefabTable.Keys.Where(k => k.StartsWith(path + "/") && k.IndexOf('/', path.Length + 1) < 0).ToList())
				BuildPrefab(child).transform.SetParent(prefab.transform, false);
			return prefab;
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			destroys.Add(new KeyValuePair<Object, float>(o, time + t));
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if(methods.TryGetValue(key, out m))
				return m;
			for(Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			methods[key] = m;
			return m;
		}

		static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if(m == null || m.GetParameters().Length > 0)
				return;
			try
			{
				IEnumerator routine = m.Invoke(b, null) as IEnumerator;
				if(routine != null)
					b.StartCoroutine(routine);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if(b == null || b.destroyed)
				return;
			if(!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if(b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
				Call(b, "OnEnable");
		}

		internal static void Disable(Component c, bool destroying)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if(b == null || !b.awoken)
				return;
			if(b.enabled)
				Call(b, "OnDisable");
			if(destroying)
				Call(b, "OnDestroy");
			if(destroying || !b.gameObject.activeInHierarchy)
				b.coroutines.Clear();
		}

		internal static void ActivityChanged(GameObject g, bool nowActive, bool destroying = false)
		{
			foreach(Component c in g.components.ToList())
			{
				if(nowActive)
					Awaken(c);
				else
					Disable(c, destroying);
			}
			foreach(Transform child in g.transform.Children())
				if(child.gameObject.activeSelf)
					ActivityChanged(child.gameObject, nowActive, destroying);
		}

		internal static void Step(MonoBehaviour b, Coroutine c)
		{
			if(c.waitFor is Coroutine && !((Coroutine)c.waitFor).done || time < c.waitUntil)
				return;
			c.waitFor = null;
			while(c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if(!more)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if(y is IEnumerator)
				{
					c.stack.Push((IEnumerator)y);
					continue;
				}
				c.waitUntil = y is WaitForSeconds ? time + ((WaitForSeconds)y).seconds : 0f;
				c.waitFor = y as Coroutine;
				return;
			}
			c.done = true;
			b.coroutines.Remove(c);
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			return AllObjects().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		public static void RunFrame()
		{
			if(pendingScene != null)
				DoLoadScene();
			ScriptedInput.BeginFrame();
			frameCount++;
			time += deltaTime;
			List<MonoBehaviour> list = ActiveBehaviours();
			StartNew(list);
			foreach(MonoBehaviour b in list)
				if(Live(b))
					Call(b, "Update");
			foreach(MonoBehaviour b in list)
				RunInvokes(b);
			foreach(MonoBehaviour b in ActiveBehaviours())
				foreach(Coroutine c in b.coroutines.ToList())
					if(b.gameObject.activeInHierarchy && b.coroutines.Contains(c))
						Step(b, c);
			foreach(MonoBehaviour b in list)
				if(Live(b))
					Call(b, "LateUpdate");
			RunGUI();
			foreach(KeyValuePair<Object, float> d in destroys.ToList())
				if(d.Value <= time)
				{
					destroys.Remove(d);
					if(d.Key)
						d.Key.DestroyNow();
				}
			ScriptedInput.EndFrame();
			if(pendingScene != null)
			{
				StartNew(ActiveBehaviours());
				DoLoadScene();
			}
		}

		// Objects made in a frame that loads a scene start before the load completes (a loading screen keeps itself there)
		static void StartNew(List<MonoBehaviour> list)
		{
			foreach(MonoBehaviour b in list)
				if(!b.started && Live(b))
				{
					b.started = true;
					Call(b, "Start");
				}
		}

		static void RunInvokes(MonoBehaviour b)
		{
			foreach(KeyValuePair<string, float[]> i in b.invokes.ToList())
			{
				if(i.Value[0] > time || !b.invokes.Contains(i) || b.destroyed)
					continue;
				if(i.Value[1] < 0f)
					b.invokes.Remove(i);
				else
					i.Value[0] += Mathf.Max(i.Value[1], deltaTime);
				Call(b, i.Key);
			}
		}

		static void RunGUI()
		{
			// as in Unity, the GUI.depth a behaviour last set orders it: the lowest takes input first and is drawn last, on top
			List<MonoBehaviour> gui = ActiveBehaviours().Where(b => b.started && FindMethod(b.GetType(), "OnGUI") != null).OrderBy(b => b.guiDepth).ToList();
			Event input = ScriptedInput.CurrentEvent();
			if(input.type != EventType.Repaint)
			{
				foreach(MonoBehaviour b in gui)
					if(Live(b))
					{
						Event.current = input;
						CallGUI(b);
					}
				GUIRecorder.current.Clear();
			}
			Event repaint = new Event();
			repaint.type = EventType.Repaint;
			repaint.mousePosition = input.mousePosition;
			gui.Reverse();
			foreach(MonoBehaviour b in gui)
				if(Live(b))
				{
					Event.current = repaint;
					CallGUI(b);
				}
		}

		static void CallGUI(MonoBehaviour b)
		{
			GUI.depth = 0;
			Call(b, "OnGUI");
			b.guiDepth = GUI.depth;
		}

		static void DoLoadScene()
		{
			sceneName = pendingScene;
			pendingScene = null;
			foreach(GameObject g in Roots().Where(g => !g.keepOnLoad).ToList())
				g.DestroyNow();
			Debug.Log("Loading scene " + sceneName);
			if(composeScene != null)
				composeScene(sceneName);
		}
	}

	static class Serializer
	{
		internal static void Fill(object target, int depth = 0)
		{
			for(Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null || !f.IsPublic && !f.GetCustomAttributes(false).Any(a => a.GetType().Name == "SerializeField"))
						continue;
					object value = Create(f.FieldType, depth);
					if(value != null)
						f.SetValue(target, value);
				}
		}

		static object Create(Type type, int depth)
		{
			if(type == typeof(string))
				return "";
			if(type.IsArray && type.GetArrayRank() == 1)
				return Array.CreateInstance(type.GetElementType(), 0);
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if(type == typeof(GUIStyle) || type == typeof(GUIContent))
				return Activator.CreateInstance(type);
			if(depth < 5 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && (type.Namespace == null || !type.Namespace.StartsWith("System")))
			{
				object value;
				try
				{
					value = Activator.CreateInstance(type);
				}
				catch(TargetInvocationException)
				{
					return null;
				}
				Fill(value, depth + 1);
				return value;
			}
			return null;
		}

		internal static void Remap(Component c, Dictionary<object, object> map)
		{
			for(Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.FieldType.IsValueType ? null : f.GetValue(c);
					object mapped;
					if(v != null && map.TryGetValue(v, out mapped))
						f.SetValue(c, mapped);
				}
		}
	}
}
