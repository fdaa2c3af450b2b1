// Stand-in for JSONObject, the JSON value class that comes with the Unity Socket.IO asset (global
// namespace, as there): only the members that the game's scripts call. Not the asset itself.
// Reads with System.Text.Json; ToString writes compact JSON, with non-ASCII text left as it is.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject {
    enum Kind { Null, String, Number, Bool, Object, Array }
    Kind kind;
    /// <summary>The items of an array, or the values of an object (in the order of its keys).</summary>
    public List<JSONObject> list;
    List<string> keys;
    /// <summary>A string's value, or the JSON text of a number or a bool.</summary>
    string str;

    JSONObject(Kind kind) {
        this.kind = kind;
        if (kind == Kind.Object || kind == Kind.Array)
            list = new List<JSONObject>();
        if (kind == Kind.Object)
            keys = new List<string>();
    }
    public JSONObject(Dictionary<string, JSONObject> dic) : this(Kind.Object) {
        foreach (var kv in dic) {
            keys.Add(kv.Key);
            list.Add(kv.Value);
        }
    }
    public JSONObject(Dictionary<string, string> dic) : this(Kind.Object) {
        foreach (var kv in dic) {
            keys.Add(kv.Key);
            list.Add(StringObject(kv.Value));
        }
    }
    public JSONObject(JSONObject[] objs) : this(Kind.Array) {
        list.AddRange(objs);
    }

    public static JSONObject StringObject(string val) {
        return new JSONObject(Kind.String) { str = val };
    }

    public bool IsArray { get { return kind == Kind.Array; } }
    public bool IsObject { get { return kind == Kind.Object; } }

    /// <summary>Appends to an array; any other value becomes an empty array first, as in the asset.</summary>
    public void Add(JSONObject obj) {
        if (kind != Kind.Array) {
            kind = Kind.Array;
            list = new List<JSONObject>();
            keys = null;
        }
        list.Add(obj);
    }

    /// <summary>An object's strings, numbers and bools as text; nested objects and arrays are left
    /// out, and a value that is not an object gives null, as in the asset.</summary>
    public Dictionary<string, string> ToDictionary() {
        if (kind != Kind.Object)
            return null;
        var dic = new Dictionary<string, string>();
        for (int i = 0; i < list.Count; i++) {
            var v = list[i];
            if (v != null && (v.kind == Kind.String || v.kind == Kind.Number || v.kind == Kind.Bool))
                dic[keys[i]] = v.str;
        }
        return dic;
    }

    /// <summary>Parses JSON text, as the socket receives it.</summary>
    internal static JSONObject Parse(string json) {
        using (var doc = JsonDocument.Parse(json))
            return From(doc.RootElement);
    }
    static JSONObject From(JsonElement e) {
        switch (e.ValueKind) {
            case JsonValueKind.String: return StringObject(e.GetString());
            case JsonValueKind.Number: return new JSONObject(Kind.Number) { str = e.GetRawText() };
            case JsonValueKind.True:
            case JsonValueKind.False: return new JSONObject(Kind.Bool) { str = e.GetRawText() };
            case JsonValueKind.Object: {
                var obj = new JSONObject(Kind.Object);
                foreach (var p in e.EnumerateObject()) {
                    obj.keys.Add(p.Name);
                    obj.list.Add(From(p.Value));
                }
                return obj;
            }
            case JsonValueKind.Array: {
                var arr = new JSONObject(Kind.Array);
                foreach (var item in e.EnumerateArray())
                    arr.list.Add(From(item));
                return arr;
            }
            default: return new JSONObject(Kind.Null);
        }
    }

    public override string ToString() {
        var sb = new StringBuilder();
        Write(this, sb);
        return sb.ToString();
    }
    static void Write(JSONObject o, StringBuilder sb) {
        if (o == null || o.kind == Kind.Null) {
            sb.Append("null");
        } else if (o.kind == Kind.String) {
            WriteString(o.str ?? "", sb);
        } else if (o.kind == Kind.Number || o.kind == Kind.Bool) {
            sb.Append(o.str);
        } else {
            sb.Append(o.kind == Kind.Object ? '{' : '[');
            for (int i = 0; i < o.list.Count; i++) {
                if (i > 0)
                    sb.Append(',');
                if (o.kind == Kind.Object) {
                    WriteString(o.keys[i], sb);
                    sb.Append(':');
                }
                Write(o.list[i], sb);
            }
            sb.Append(o.kind == Kind.Object ? '}' : ']');
        }
    }
    static void WriteString(string s, StringBuilder sb) {
        sb.Append('"');
        foreach (char c in s) {
            if (c == '"' || c == '\\')
                sb.Append('\\').Append(c);
            else if (c < ' ')
                sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
            else
                sb.Append(c);
        }
        sb.Append('"');
    }
}
