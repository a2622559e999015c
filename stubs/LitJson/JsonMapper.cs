// Stands in for LitJson's JsonMapper: parsing and writing handed on to System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
	/// <summary>JSON text to JsonData and objects (dictionaries, JsonData) to JSON text</summary>
	public class JsonMapper
	{
		public static JsonData ToObject(string sJson)
		{
			return new JsonData(JsonNode.Parse(sJson));
		}

		/// <summary>the game asks only for JsonData</summary>
		public static T ToObject<T>(string sJson) where T : JsonData
		{
			return (T)ToObject(sJson);
		}

		public static string ToJson(object obj)
		{
			JsonData jd = obj as JsonData;
			return jd != null ? jd.Node.ToJsonString() : JsonSerializer.Serialize(obj);
		}
	}
}
