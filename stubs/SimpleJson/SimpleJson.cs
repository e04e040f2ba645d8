// Stand-in for the SimpleJson library (JSON parse/write), handing on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
	/// <summary>
	/// Parses to JsonObject, JsonArray, string, long (integers), double (numbers with '.', 'e' or 'E'),
	/// bool and null, as SimpleJson does.
	/// </summary>
	public static class SimpleJson
	{
		private static readonly JsonSerializerOptions serializerOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>Null for null text; throws on text that is not JSON.</summary>
		public static object DeserializeObject(string json)
		{
			if (json == null)
			{
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}

		/// <summary>Parses as DeserializeObject does; throws InvalidCastException when the value is not a T.</summary>
		public static T DeserializeObject<T>(string json)
		{
			return (T)DeserializeObject(json);
		}

		/// <summary>Writes objects, arrays, strings, numbers, bools and null (of their runtime types) as compact JSON.</summary>
		public static string SerializeObject(object json)
		{
			return JsonSerializer.Serialize(json, serializerOptions);
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = ToObject(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(ToObject(item));
					}
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					if (element.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && element.TryGetInt64(out integer))
					{
						return integer;
					}
					return element.GetDouble();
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
