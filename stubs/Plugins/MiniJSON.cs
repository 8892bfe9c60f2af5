// Stand-in for MiniJSON (the global class): JSON text to Hashtable/ArrayList/double/string/bool/null and back.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
    // Objects become Hashtable, arrays ArrayList, numbers double; malformed text gives null.
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Convert(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var h = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Convert(p.Value);
                return h;
            case JsonValueKind.Array:
                var a = new ArrayList();
                foreach (JsonElement x in e.EnumerateArray()) a.Add(Convert(x));
                return a;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string jsonEncode(object json)
    {
        var sb = new StringBuilder();
        Encode(json, sb);
        return sb.ToString();
    }

    static void Encode(object v, StringBuilder sb)
    {
        switch (v)
        {
            case null: sb.Append("null"); break;
            case string s: sb.Append(JsonSerializer.Serialize(s)); break;
            case bool b: sb.Append(b ? "true" : "false"); break;
            case char c: sb.Append(JsonSerializer.Serialize(c.ToString())); break;
            case IDictionary d:
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry en in d)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Encode(en.Key.ToString(), sb);
                    sb.Append(':');
                    Encode(en.Value, sb);
                }
                sb.Append('}');
                break;
            case IEnumerable list:
                sb.Append('[');
                bool f = true;
                foreach (object x in list) { if (!f) sb.Append(','); f = false; Encode(x, sb); }
                sb.Append(']');
                break;
            case IFormattable n when v.GetType().IsPrimitive || v is decimal: sb.Append(n.ToString(null, CultureInfo.InvariantCulture)); break;
            default: Encode(v.ToString(), sb); break;
        }
    }
}
