// Stand-in for the JSONObject library: a JSON value (object, array, string, number, bool or null) parsed from and
// printed to JSON text. Objects keep their keys in order; (bool)obj means "obj is not null", as in that library.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    private enum Kind
    {
        Null,
        String,
        Number,
        Object,
        Array,
        Bool,
    }

    private Kind _kind;

    public List<string> keys;
    public List<JSONObject> list;
    public string str;
    public float n;
    public bool b;

    public JSONObject()
    {
    }

    // maxDepth, storeExcessLevels and strict are accepted and ignored.
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        try
        {
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
            };
            using (JsonDocument document = JsonDocument.Parse(str, options))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: improper JSON: " + e.Message);
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                _kind = Kind.Object;
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                _kind = Kind.Array;
                list = new List<JSONObject>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                _kind = Kind.String;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                _kind = Kind.Number;
                n = (float)element.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                _kind = Kind.Bool;
                b = element.GetBoolean();
                break;
        }
    }

    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    // A missing key (or a value that is not an object) gives null; setting adds the field or replaces its value.
    public JSONObject this[string index]
    {
        get
        {
            int i = keys == null ? -1 : keys.IndexOf(index);
            return i < 0 ? null : list[i];
        }
        set
        {
            int i = keys == null ? -1 : keys.IndexOf(index);
            if (i < 0)
            {
                AddField(index, value);
            }
            else
            {
                list[i] = value;
            }
        }
    }

    public bool HasField(string name)
    {
        return keys != null && keys.Contains(name);
    }

    public void AddField(string name, float val)
    {
        AddField(name, new JSONObject { _kind = Kind.Number, n = val });
    }

    // A null value, or a value without a kind, turns this into an object first.
    public void AddField(string name, JSONObject obj)
    {
        // An array turns into an empty object here, losing its items, while the library keeps them
        // under the keys "0", "1" and so on.
        if (_kind != Kind.Object)
        {
            _kind = Kind.Object;
            keys = new List<string>();
            list = new List<JSONObject>();
        }
        keys.Add(name);
        list.Add(obj);
    }

    public string Print(bool pretty = false)
    {
        StringBuilder builder = new StringBuilder();
        Print(builder, pretty, 0);
        return builder.ToString();
    }

    private void Print(StringBuilder builder, bool pretty, int depth)
    {
        switch (_kind)
        {
            case Kind.Object:
            case Kind.Array:
                bool isObject = _kind == Kind.Object;
                builder.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    if (pretty)
                    {
                        builder.Append('\n').Append('\t', depth + 1);
                    }
                    if (isObject)
                    {
                        AppendString(builder, keys[i]);
                        builder.Append(':');
                    }
                    if (list[i] == null)
                    {
                        builder.Append("null");
                    }
                    else
                    {
                        list[i].Print(builder, pretty, depth + 1);
                    }
                }
                if (pretty && list.Count > 0)
                {
                    builder.Append('\n').Append('\t', depth);
                }
                builder.Append(isObject ? '}' : ']');
                break;
            case Kind.String:
                AppendString(builder, str);
                break;
            case Kind.Number:
                builder.Append(n.ToString(CultureInfo.InvariantCulture));
                break;
            case Kind.Bool:
                builder.Append(b ? "true" : "false");
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    private static void AppendString(StringBuilder builder, string text)
    {
        builder.Append('"');
        foreach (char c in text)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c < ' ')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        builder.Append('"');
    }

    public override string ToString()
    {
        return Print();
    }

    public static implicit operator bool(JSONObject o)
    {
        return (object)o != null;
    }
}
