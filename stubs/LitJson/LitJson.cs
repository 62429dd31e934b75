// Stand-in for LitJson, on System.Text.Json's nodes.
using System.Text.Json.Nodes;

namespace LitJson
{
    public class JsonData
    {
        private readonly JsonNode node;

        public JsonData() : this(new JsonObject()) { }

        internal JsonData(JsonNode node) => this.node = node;

        public bool ContainsKey(string key) => node.AsObject().ContainsKey(key);

        public JsonData this[string key]
        {
            // A missing key gives a JsonData around null here, where LitJson's dictionary-backed
            // indexer throws KeyNotFoundException.
            get => new JsonData(node[key]);
            set => node[key] = value?.node;
        }

        public static implicit operator JsonData(bool value) => new JsonData(JsonValue.Create(value));
        public static implicit operator JsonData(string value) => new JsonData(JsonValue.Create(value));
        public static explicit operator int(JsonData data) => data.node.GetValue<int>();
        public static explicit operator float(JsonData data) => data.node.GetValue<float>();
        public static explicit operator string(JsonData data) => data.node.GetValue<string>();

        public override string ToString() => node.ToString();

        public string ToJson() => node.ToJsonString();
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => new JsonData(JsonNode.Parse(json));
    }
}
