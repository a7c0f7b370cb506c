// Stand-in for the "JSONObject" Unity plug-in: a JSON tree the game builds (AddField, Add) and reads
// (GetField, HasField, indexers, keys/list/str), with real parsing through System.Text.Json and
// ToString writing compact one-line JSON. An object keeps its field names in keys and the values at
// the same places in list; strings are held unescaped and escaped when written.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public delegate void FieldNotFound(string name);

    public Type type = Type.NULL;
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    public string str;
    public float n;
    /// <summary>Whole numbers are kept exactly here (n holds them too, as a float).</summary>
    public long i;
    public bool useInt;
    public bool b;

    private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
    {
        AllowTrailingCommas = true,
        CommentHandling = JsonCommentHandling.Skip
    };

    public JSONObject()
    {
    }

    public JSONObject(Type type)
    {
        this.type = type;
    }

    /// <summary>Parses text; empty or malformed text gives a NULL object.</summary>
    public JSONObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(text, ReadOptions))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
            keys.Clear();
            list.Clear();
        }
    }

    /// <summary>
    /// Parses text. The depth limit and the excess-level and strict switches are not needed here:
    /// the whole text is always read.
    /// </summary>
    public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
        : this(text)
    {
    }

    public int Count
    {
        get { return list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
    }

    /// <summary>Appends to an array (anything else becomes an empty array first).</summary>
    public void Add(JSONObject obj)
    {
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            keys.Clear();
            list.Clear();
        }
        list.Add(obj ?? new JSONObject());
    }

    /// <summary>Appends a field; an array or NULL object becomes an object first.</summary>
    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            if (type != Type.ARRAY)
            {
                list.Clear();
            }
            keys.Clear();
            for (int index = 0; index < list.Count; index++)
            {
                keys.Add(index.ToString());
            }
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val)
    {
        JSONObject obj = new JSONObject();
        if (val != null)
        {
            obj.type = Type.STRING;
            obj.str = val;
        }
        AddField(name, obj);
    }

    public void AddField(string name, int val)
    {
        JSONObject obj = new JSONObject(Type.NUMBER);
        obj.useInt = true;
        obj.i = val;
        obj.n = val;
        AddField(name, obj);
    }

    public void AddField(string name, float val)
    {
        JSONObject obj = new JSONObject(Type.NUMBER);
        obj.n = val;
        AddField(name, obj);
    }

    public void AddField(string name, bool val)
    {
        JSONObject obj = new JSONObject(Type.BOOL);
        obj.b = val;
        AddField(name, obj);
    }

    /// <summary>The field's value, or null when this is not an object or has no such field.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT)
        {
            return null;
        }
        int index = keys.IndexOf(name);
        return index >= 0 ? list[index] : null;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    // GetField(ref ...): sets field and returns true when the field is there with a value of that
    // kind; otherwise leaves field as it was, calls fail (when given) and returns false.

    public bool GetField(ref string field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.STRING)
        {
            field = obj.str;
            return true;
        }
        return NotFound(name, fail);
    }

    public bool GetField(ref int field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.NUMBER)
        {
            field = obj.useInt ? (int)obj.i : (int)obj.n;
            return true;
        }
        return NotFound(name, fail);
    }

    public bool GetField(ref float field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.NUMBER)
        {
            field = obj.useInt ? obj.i : obj.n;
            return true;
        }
        return NotFound(name, fail);
    }

    public bool GetField(ref bool field, string name, FieldNotFound fail = null)
    {
        JSONObject obj = GetField(name);
        if (obj != null && obj.type == Type.BOOL)
        {
            field = obj.b;
            return true;
        }
        return NotFound(name, fail);
    }

    // GetField(out ...): the field's value when it is there with a value of that kind, else fallback.

    public bool GetField(out string field, string name, string fallback)
    {
        field = fallback;
        return GetField(ref field, name);
    }

    public bool GetField(out int field, string name, int fallback)
    {
        field = fallback;
        return GetField(ref field, name);
    }

    public bool GetField(out float field, string name, float fallback)
    {
        field = fallback;
        return GetField(ref field, name);
    }

    public bool GetField(out bool field, string name, bool fallback)
    {
        field = fallback;
        return GetField(ref field, name);
    }

    /// <summary>Compact one-line JSON.</summary>
    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static bool NotFound(string name, FieldNotFound fail)
    {
        if (fail != null)
        {
            fail(name);
        }
        return false;
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    JSONObject value = new JSONObject();
                    value.Read(property.Value);
                    keys.Add(property.Name);
                    list.Add(value);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    JSONObject value = new JSONObject();
                    value.Read(item);
                    list.Add(value);
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                useInt = element.TryGetInt64(out i);
                n = useInt ? i : (float)element.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int index = 0; index < list.Count; index++)
                {
                    writer.WritePropertyName(index < keys.Count ? keys[index] : index.ToString());
                    list[index].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in list)
                {
                    item.Write(writer);
                }
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteStringValue(str ?? string.Empty);
                break;
            case Type.NUMBER:
                if (useInt)
                {
                    writer.WriteNumberValue(i);
                }
                else if (float.IsFinite(n))
                {
                    writer.WriteNumberValue(n);
                }
                else
                {
                    writer.WriteNullValue();
                }
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(b);
                break;
            case Type.BAKED:
                writer.WriteRawValue(str ?? "null");
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
