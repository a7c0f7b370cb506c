// Stand-in for JsonFx's reader (JsonFx.Json.JsonReader): parses real JSON with System.Text.Json into
// the plain values JsonFx gives. Objects become Dictionary<string, object>; arrays are typed by their
// items (all integers: int[]; all int[]: int[][]; anything else, or empty: object[]); numbers written
// without a fraction or exponent are int (long when too big for int), others double; then strings,
// bools and null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        static readonly JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>Parses the text and casts the value to T (InvalidCastException when it is not one).</summary>
        public static T Deserialize<T>(string value)
        {
            using (JsonDocument doc = JsonDocument.Parse(value, options))
            {
                object result = Read(doc.RootElement);
                return result == null ? default(T) : (T)result;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    object[] items = e.EnumerateArray().Select(Read).ToArray();
                    if (items.Length > 0 && items.All(i => i is int)) return items.Cast<int>().ToArray();
                    if (items.Length > 0 && items.All(i => i is int[])) return items.Cast<int[]>().ToArray();
                    return items;
                case JsonValueKind.Number:
                    int i32;
                    long i64;
                    if (e.TryGetInt32(out i32)) return i32;
                    if (e.TryGetInt64(out i64)) return i64;
                    return e.GetDouble();
                case JsonValueKind.String:
                    return e.GetString();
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
