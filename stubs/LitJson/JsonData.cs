// Stands in for LitJson's JsonData: a JSON value held as a System.Text.Json node.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
	/// <summary>
	/// A JSON object, array or leaf. Indexers reach into objects and arrays; ToString of a leaf gives its raw value
	/// (a string's text without quotes, a number's digits, JSON null as "null"); of an object or array its JSON text.
	/// </summary>
	public class JsonData
	{
		JsonNode m_node;

		internal JsonData(JsonNode node)
		{
			m_node = node;
		}

		internal JsonNode Node
		{
			get { return m_node; }
		}

		public JsonData this[string sKey]
		{
			get { return new JsonData(m_node.AsObject()[sKey]); }
		}

		public JsonData this[int nIdx]
		{
			get { return new JsonData(m_node.AsArray()[nIdx]); }
		}

		/// <summary>members of an object or elements of an array</summary>
		public int Count
		{
			get { return m_node is JsonArray arr ? arr.Count : m_node.AsObject().Count; }
		}

		public void Clear()
		{
			if (m_node is JsonArray arr) arr.Clear();
			else m_node.AsObject().Clear();
		}

		/// <summary>a string as a JSON string leaf (what JsonMapper.ToJson hands back)</summary>
		public static implicit operator JsonData(string sValue)
		{
			return new JsonData(JsonValue.Create(sValue));
		}

		public override string ToString()
		{
			if (m_node == null) return "null";
			if (m_node.GetValueKind() == JsonValueKind.String) return m_node.GetValue<string>();
			return m_node.ToJsonString();
		}
	}
}
