/*
 * Parses with System.Text.Json and copies the element tree recursively into plain objects, so
 * nothing refers to the disposed document afterwards. Any exception, null input included, gives
 * null, which is the same as a JSON null root.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Gallerex.Impl
{
	// Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double; bad input null.
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try {
				using (JsonDocument document = JsonDocument.Parse(json)) {
					return ToObject(document.RootElement);
				}
			} catch (System.Exception) {
				return null;
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject()) {
					// On duplicate keys, the last value wins.
					dictionary[property.Name] = ToObject(property.Value);
				}
				return dictionary;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray()) {
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long value;
				// Example: 42 becomes the long 42, while 1.5, or 1e20 (too large for Int64),
				// becomes a double.
				return element.TryGetInt64(out value) ? (object)value : element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
