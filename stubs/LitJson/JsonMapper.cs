// Stand-in for LitJson's JsonMapper: parses JSON text into JsonData (parsing done by Newtonsoft.Json).
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
	public class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					JToken token = JToken.ReadFrom(reader);
					if (reader.Read()) throw new JsonException("Unexpected text after the JSON value");
					return JsonData.Wrap(token);
				}
			}
			catch (JsonReaderException e)
			{
				throw new JsonException(e.Message, e);
			}
		}
	}
}
