// Stand-in for the System.Json package, which no registry here serves: JsonValue.Load and the
// JsonObject, JsonArray and JsonPrimitive kinds that VALMEBEX.JsonLite uses. Parsing and writing
// are handed on to System.Text.Json.
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Nodes = System.Text.Json.Nodes;

namespace System.Json
{
    /// <summary>
    /// One parsed JSON value; ToString gives it back as compact JSON.
    /// </summary>
    public abstract class JsonValue
    {
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly Nodes.JsonNode _Node;

        internal JsonValue(Nodes.JsonNode node)
        {
            _Node = node;
        }

        /// <summary>
        /// Reads one JSON text. Malformed text throws; the literal null gives null.
        /// </summary>
        public static JsonValue Load(Stream stream)
        {
            Nodes.JsonNode node = Nodes.JsonNode.Parse(stream);
            if (node == null)
                return null;
            if (node is Nodes.JsonObject)
                return new JsonObject(node);
            if (node is Nodes.JsonArray)
                return new JsonArray(node);
            return new JsonPrimitive(node);
        }

        public override string ToString()
        {
            return _Node.ToJsonString(WriteOptions);
        }
    }

    public class JsonObject : JsonValue
    {
        internal JsonObject(Nodes.JsonNode node) : base(node) { }
    }

    public class JsonArray : JsonValue
    {
        internal JsonArray(Nodes.JsonNode node) : base(node) { }
    }

    /// <summary>
    /// A string, number or boolean.
    /// </summary>
    public class JsonPrimitive : JsonValue
    {
        internal JsonPrimitive(Nodes.JsonNode node) : base(node) { }
    }
}
