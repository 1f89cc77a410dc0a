// Stand-in for Unity's GameObject (UnityEngine): components, activity, tags and the scene's registry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool activeSelfValue = true;
		Transform transformValue;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach(Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transformValue = new Transform();
			transformValue.Attach(this);
			components.Add(transformValue);
			if(!asset)
				Engine.Register(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return transformValue; }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get { return !destroyed && !isAsset && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeSelf; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if(value == activeSelfValue)
				return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if(before != activeInHierarchy)
				Engine.ActivityChanged(this, !before);
		}

		internal void SetActiveSilently(bool value)
		{
			activeSelfValue = value;
		}

		public void SetActiveRecursively(bool value)
		{
			SetActive(value);
			foreach(Transform child in transformValue)
				child.gameObject.SetActiveRecursively(value);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			Serializer.Fill(c);
			components.Add(c);
			if(activeInHierarchy)
				Engine.Awaken(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren<Component>(false).Where(c => type.IsInstanceOfType(c)).ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if(!includeInactive && !activeSelfValue)
				return;
			found.AddRange(GetComponents<T>());
			foreach(Transform child in transformValue)
				child.gameObject.Collect(found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = transformValue; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if(c != null)
					return c;
			}
			return default(T);
		}

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach(MonoBehaviour b in GetComponents<MonoBehaviour>())
			{
				MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(m != null)
					m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}

		public static GameObject Find(string name)
		{
			if(name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = Engine.Roots().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
				Transform t = root == null ? null : root.transform.Find(parts[1]);
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal GameObject Clone(Transform parent)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(parent, map);
			copy.name = name + "(Clone)";
			foreach(Component c in copy.GetComponentsInChildren<Component>(true))
				Serializer.Remap(c, map);
			if(copy.activeInHierarchy)
				Engine.ActivityChanged(copy, true);
			return copy;
		}

		GameObject CloneTree(Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(name, false);
			map[this] = copy;
			map[transformValue] = copy.transformValue;
			copy.tag = tag;
			copy.layer = layer;
			copy.activeSelfValue = activeSelfValue;
			copy.transformValue.SetParent(parent, false);
			copy.transformValue.localPosition = transformValue.localPosition;
			copy.transformValue.localRotation = transformValue.localRotation;
			copy.transformValue.localScale = transformValue.localScale;
			foreach(Component c in components)
			{
				if(c is Transform || c.destroyed)
					continue;
				Component cc = (Component)c.ShallowCopy();
				cc.Attach(copy);
				if(cc is MonoBehaviour)
					((MonoBehaviour)cc).ResetRuntime();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach(Transform child in transformValue.Children())
				child.gameObject.CloneTree(copy.transformValue, map);
			return copy;
		}

		internal override void DestroyNow()
		{
			if(destroyed)
				return;
			foreach(Transform child in transformValue.Children())
				child.gameObject.DestroyNow();
			if(activeInHierarchy)
				Engine.ActivityChanged(this, false, true);
			foreach(Component c in components.ToArray())
				c.destroyed = true;
			transformValue.SetParent(null, false);
			destroyed = true;
			Engine.Unregister(this);
		}
	}
}
