// Stand-in for the SimpleJSON plug-in: JSON.Parse and the JSONNode tree the game's server calls read
// (object, array, string/number/bool values). Parsing and writing hand on to System.Text.Json.
// As in the plug-in, a missing key (or a JSON null) gives a node that compares equal to null, whose
// Value is "" and whose AsInt is 0, so chains like n["a"]["b"].Value never throw.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        internal static readonly JavaScriptEncoder Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;

        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>
        /// Reads a JSON text. Empty or malformed text gives a node equal to null rather than an
        /// exception, as the plug-in's lenient reader never threw on a server's answer.
        /// </summary>
        /// <summary>
        /// Parses JSON text; null text throws and badly formed text throws, as the plug-in does,
        /// while empty text gives a node equal to null.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            if (text.Trim().Length == 0)
            {
                return JSONNull.Instance;
            }
            using (JsonDocument document = JsonDocument.Parse(text, Options))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, FromElement(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Number:
                    return new JSONData(element.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True:
                    return new JSONData("true", JSONData.Kind.Bool);
                case JsonValueKind.False:
                    return new JSONData("false", JSONData.Kind.Bool);
                default:
                    return JSONNull.Instance;
            }
        }
    }

    public abstract class JSONNode
    {
        /// <summary>The child under key; a node equal to null when there is none.</summary>
        public virtual JSONNode this[string key]
        {
            get { return JSONNull.Instance; }
        }

        /// <summary>The text of a value node; "" for objects, arrays and missing nodes.</summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual IEnumerable<string> Keys
        {
            get { yield break; }
        }

        public virtual void Add(string key, JSONNode item)
        {
        }

        public int AsInt
        {
            get
            {
                int result;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                double number;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return (int)number;
                }
                return 0;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>Escapes text for use inside a JSON string (no surrounding quotes).</summary>
        public static string Escape(string text)
        {
            return JsonEncodedText.Encode(text ?? string.Empty, JSON.Encoder).ToString();
        }

        /// <summary>Compact one-line JSON.</summary>
        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JSON.Encoder }))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal abstract void Write(Utf8JsonWriter writer);

        public static implicit operator JSONNode(string text)
        {
            return text == null ? null : new JSONData(text);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a is JSONNull;
            bool bNull = ReferenceEquals(b, null) || b is JSONNull;
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>A JSON object; keys keep their order.</summary>
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> fields = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode item;
                return key != null && fields.TryGetValue(key, out item) ? item : JSONNull.Instance;
            }
        }

        public override IEnumerable<string> Keys
        {
            get { return fields.Keys; }
        }

        /// <summary>Sets key to item; a key already there is replaced.</summary>
        public override void Add(string key, JSONNode item)
        {
            fields[key ?? string.Empty] = ReferenceEquals(item, null) ? JSONNull.Instance : item;
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> field in fields)
            {
                writer.WritePropertyName(field.Key);
                field.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>A JSON array; foreach gives its items.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        internal void Add(JSONNode item)
        {
            items.Add(ReferenceEquals(item, null) ? JSONNull.Instance : item);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in items)
            {
                item.Write(writer);
            }
            writer.WriteEndArray();
        }
    }

    /// <summary>A string, number or bool value, kept as its text.</summary>
    internal sealed class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool }

        private readonly string text;
        private readonly Kind kind;

        internal JSONData(string text)
            : this(text, Kind.String)
        {
        }

        internal JSONData(string text, Kind kind)
        {
            this.text = text ?? string.Empty;
            this.kind = kind;
        }

        public override string Value
        {
            get { return text; }
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (kind == Kind.String)
            {
                writer.WriteStringValue(text);
            }
            else
            {
                writer.WriteRawValue(text);
            }
        }
    }

    /// <summary>A missing key or a JSON null: equal to null, empty Value, indexing gives itself.</summary>
    internal sealed class JSONNull : JSONNode
    {
        internal static readonly JSONNull Instance = new JSONNull();

        private JSONNull()
        {
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteNullValue();
        }
    }
}
