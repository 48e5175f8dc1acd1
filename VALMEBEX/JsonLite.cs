/*
 * Parses JSON text with System.Json by encoding it as UTF-8 into a memory stream for
 * JsonValue.Load; typed wrappers cast the result, and serializing uses ToString.
 */
using System.IO;
using System.Text;
using System.Json;

namespace VALMEBEX
{
	public class JsonLite
	{
		public JsonLite()
		{
		}
		
		public static JsonValue Deserialize(string json)
		{
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
			{
				return JsonValue.Load(stream);
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException when the parsed root is another kind.
		/// </summary>
		public static JsonObject DeserializeObject(string json)
		{
			return (JsonObject)Deserialize(json);
		}

		public static JsonArray DeserializeArray(string json)
		{
			return (JsonArray)Deserialize(json);
		}

		public static JsonPrimitive DeserializePrimitive(string json)
		{
			return (JsonPrimitive)Deserialize(json);
		}

		public static string Serialize(JsonValue value)
		{
			return value.ToString();
		}
	}
}
