// Stand-in for Unity's Material and Shader (UnityEngine): a material keeps its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			Shader shader;
			if(!found.TryGetValue(name, out shader))
				found[name] = shader = new Shader(name);
			return shader;
		}
	}

	public class Material : Object
	{
		int owner;
		Dictionary<string, object> values = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader)
		{
			owner = GetInstanceID();
			this.shader = shader;
		}

		public Material(Material source)
		{
			owner = GetInstanceID();
			shader = source.shader;
			name = source.name;
			values = new Dictionary<string, object>(source.Values);
		}

		Dictionary<string, object> Values
		{
			get
			{
				if(owner != GetInstanceID())
				{
					values = new Dictionary<string, object>(values);
					owner = GetInstanceID();
				}
				return values;
			}
		}

		T Get<T>(string property, T fallback)
		{
			object value;
			return Values.TryGetValue(property, out value) ? (T)value : fallback;
		}

		public Color color
		{
			get { return Get("_Color", Color.white); }
			set { Values["_Color"] = value; }
		}

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex", null); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetFloat(string propertyName, float value)
		{
			Values[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			Values[propertyName] = value;
		}

		public void SetTextureScale(string propertyName, Vector2 value)
		{
			Values[propertyName + "_ST.scale"] = value;
		}

		public void SetTextureOffset(string propertyName, Vector2 value)
		{
			Values[propertyName + "_ST.offset"] = value;
		}
	}
}
