// Stand-in for the SimpleJSON parser vendored under JalmeRex: JSON.Parse gives a node read by key, with Value, AsInt and AsBool.
using System.Globalization;
using System.Text.Json;

namespace JalmeRex.SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				return new JSONNode(document.RootElement.Clone());
			}
		}
	}

	public class JSONNode
	{
		readonly JsonElement m_element;
		readonly bool m_exists;

		internal JSONNode(JsonElement element) { m_element = element; m_exists = true; }
		JSONNode() { }

		// A missing key gives an empty node: its Value is "", AsInt 0 and AsBool false.
		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				if (m_exists && m_element.ValueKind == JsonValueKind.Object && m_element.TryGetProperty(key, out child))
					return new JSONNode(child);
				return new JSONNode();
			}
		}

		public string Value
		{
			get
			{
				if (!m_exists) return "";
				switch (m_element.ValueKind)
				{
					case JsonValueKind.String: return m_element.GetString();
					case JsonValueKind.Null: return "";
					default: return m_element.GetRawText();
				}
			}
		}

		public int AsInt
		{
			get
			{
				double value;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : 0;
			}
		}

		public bool AsBool
		{
			get
			{
				bool value;
				return bool.TryParse(Value, out value) ? value : AsInt != 0;
			}
		}
	}
}
