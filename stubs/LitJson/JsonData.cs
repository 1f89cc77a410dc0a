// Stand-in for LitJson's JsonData: a parsed JSON value (wraps a Newtonsoft.Json JToken).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace LitJson
{
	public class JsonData
	{
		private readonly JToken token;

		internal JsonData(JToken token)
		{
			this.token = token;
		}

		internal static JsonData Wrap(JToken token)
		{
			return token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined ? null : new JsonData(token);
		}

		public int Count
		{
			get
			{
				if (token is JArray a) return a.Count;
				if (token is JObject o) return o.Count;
				throw new InvalidOperationException("Instance of JsonData is not a collection");
			}
		}

		public JsonData this[int index]
		{
			get
			{
				if (token is JArray a) return Wrap(a[index]);
				if (token is JObject o)
				{
					int i = 0;
					foreach (JProperty p in o.Properties())
					{
						if (i++ == index) return Wrap(p.Value);
					}
					throw new ArgumentOutOfRangeException(nameof(index));
				}
				throw new InvalidOperationException("Instance of JsonData is not a list");
			}
		}

		public JsonData this[string name]
		{
			get
			{
				if (!(token is JObject o)) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
				if (!o.TryGetValue(name, out JToken v)) throw new KeyNotFoundException("The given key '" + name + "' was not present in the dictionary.");
				return Wrap(v);
			}
		}

		public static explicit operator string(JsonData data)
		{
			if (data.token.Type != JTokenType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
			return (string)data.token;
		}

		public override string ToString()
		{
			switch (token.Type)
			{
				case JTokenType.Array: return "JsonData array";
				case JTokenType.Object: return "JsonData object";
				case JTokenType.Boolean: return (bool)token ? "True" : "False";
				case JTokenType.Integer: return ((JValue)token).Value.ToString();
				case JTokenType.Float: return ((double)token).ToString(CultureInfo.CurrentCulture);
				default: return Convert.ToString(((JValue)token).Value, CultureInfo.CurrentCulture) ?? "";
			}
		}
	}
}
