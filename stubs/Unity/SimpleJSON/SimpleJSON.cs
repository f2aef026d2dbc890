// Stand-in for the SimpleJSON script: a read-only JSON tree over System.Text.Json.
// A missing key, or indexing something that is not an object or array, gives an empty node
// (Value "", AsInt 0, Count 0). JSON.Parse of text that is not JSON throws.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return JSONNode.Wrap(document.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        private readonly JsonElement? _element;

        internal JSONNode(JsonElement? element)
        {
            _element = element;
        }

        internal static JSONNode Wrap(JsonElement? element)
        {
            // Only arrays get a subclass; objects stay plain JSONNode, as there is no JSONObject
            // type here, unlike SimpleJSON.
            if (element.HasValue && element.Value.ValueKind == JsonValueKind.Array)
            {
                return new JSONArray(element);
            }
            return new JSONNode(element);
        }

        private JsonValueKind Kind
        {
            get { return _element.HasValue ? _element.Value.ValueKind : JsonValueKind.Undefined; }
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (Kind == JsonValueKind.Object && key != null && _element.Value.TryGetProperty(key, out child))
                {
                    return Wrap(child);
                }
                return new JSONNode(null);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (Kind == JsonValueKind.Array && index >= 0 && index < _element.Value.GetArrayLength())
                {
                    return Wrap(_element.Value[index]);
                }
                return new JSONNode(null);
            }
        }

        public string Value
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.String:
                        return _element.Value.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return _element.Value.GetRawText();
                    // JSON null also gives "", where SimpleJSON's null node gives "null".
                    default:
                        return "";
                }
            }
        }

        public int AsInt
        {
            get
            {
                string text = Kind == JsonValueKind.Number || Kind == JsonValueKind.String ? Value.Trim() : "";
                int intValue;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                {
                    return intValue;
                }
                double doubleValue;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                {
                    return (int)doubleValue;
                }
                return 0;
            }
        }

        public JSONArray AsArray
        {
            get
            {
                JSONArray array = this as JSONArray;
                // A node that is not an array gives an empty JSONArray, where SimpleJSON's AsArray
                // gives null.
                return array != null ? array : new JSONArray(null);
            }
        }

        public int Count
        {
            get
            {
                if (Kind == JsonValueKind.Array)
                {
                    return _element.Value.GetArrayLength();
                }
                if (Kind == JsonValueKind.Object)
                {
                    int count = 0;
                    foreach (JsonProperty property in _element.Value.EnumerateObject())
                    {
                        count++;
                    }
                    return count;
                }
                return 0;
            }
        }

        public override string ToString()
        {
            return _element.HasValue ? _element.Value.GetRawText() : "";
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement? element) : base(element)
        {
        }
    }
}
