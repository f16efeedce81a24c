// Stand-in for the SimpleJSON parser, over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON {
		public static JSONNode Parse(string text) { return JSONNode.From(JsonDocument.Parse(text).RootElement.Clone()); }
	}

	public class JSONNode {
		readonly JsonElement element;

		JSONNode(JsonElement e) { element = e; }

		/// <summary>
		/// A JSON null, a missing key or an index out of range gives a real null here, where
		/// SimpleJSON gives a placeholder node that only compares equal to null.
		/// </summary>
		internal static JSONNode From(JsonElement e) { return e.ValueKind == JsonValueKind.Null ? null : new JSONNode(e); }

		public JSONNode this[string key] {
			get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement v) ? From(v) : null; }
		}

		public JSONNode this[int index] {
			get { return element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? From(element[index]) : null; }
		}

		public bool AsBool {
			get { return element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.String && bool.TryParse(element.GetString(), out bool b) && b; }
		}

		public static explicit operator string(JSONNode node) {
			return node == null ? null : node.element.ValueKind == JsonValueKind.String ? node.element.GetString() : node.element.GetRawText();
		}

		public override string ToString() { return element.GetRawText(); }
	}
}
