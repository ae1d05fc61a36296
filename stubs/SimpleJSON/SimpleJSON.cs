// Stand-in for the SimpleJSON library (old API: JSONNode, JSONClass, JSONData, JSONArray, JSON.Parse); parsing is handed to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        public virtual string Value { get { return ""; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<string> Keys { get { yield break; } }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        public virtual int AsInt
        {
            get
            {
                double v;
                // Text parses as a double and is cut toward zero, so "3.7" reads as 3 here, where
                // SimpleJSON's integer parse gives 0.
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return (int)v;
                return 0;
            }
        }

        // As in SimpleJSON: "true"/"false" (any case), otherwise any non-empty value counts as true.
        public virtual bool AsBool
        {
            get
            {
                bool v;
                if (bool.TryParse(Value, out v)) return v;
                return !string.IsNullOrEmpty(Value);
            }
        }

        // JSON text of this node.
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        // A missing member (JSONLazyCreator) and a JSON null compare equal to null, as in SimpleJSON.
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && (a is JSONLazyCreator || (a is JSONData && ((JSONData)a).IsNullLiteral)))
                return true;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null || aJSON.Trim().Length == 0) return null;
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
            };
            // System.Text.Json throws a JsonException on text it rejects, such as single-quoted
            // strings or unquoted keys, which SimpleJSON's own lenient parser reads.
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        obj[p.Name] = FromElement(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Number:
                    return new JSONData(e.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True:
                    return new JSONData(true);
                case JsonValueKind.False:
                    return new JSONData(false);
                default:
                    return new JSONData("null", JSONData.Kind.Null);
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count) return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count { get { return m_List.Count; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (m_List[i] is null) sb.Append("null");
                else m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        // Dictionary keeps insertion order while nothing is removed.
        private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Dict.TryGetValue(aKey, out node)) return node;
                return new JSONLazyCreator(this, aKey);
            }
            set
            {
                m_Dict[aKey] = value;
            }
        }

        /// <summary>
        /// There is no setter here, so assigning to an object by index falls to the base setter and
        /// does nothing, unlike SimpleJSON, which replaces the value at that position.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
                int i = 0;
                foreach (JSONNode node in m_Dict.Values)
                {
                    if (i++ == aIndex) return node;
                }
                return null;
            }
        }

        public override int Count { get { return m_Dict.Count; } }

        public override IEnumerable<string> Keys { get { return m_Dict.Keys; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            m_Dict[aKey] = aItem;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                if (kv.Value is null) sb.Append("null");
                else kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        private string m_Data;
        private Kind m_Kind;

        public JSONData(string aData)
        {
            m_Data = aData;
            m_Kind = Kind.String;
        }

        public JSONData(bool aData)
        {
            m_Data = aData ? "true" : "false";
            m_Kind = Kind.Bool;
        }

        public JSONData(int aData)
        {
            m_Data = aData.ToString(CultureInfo.InvariantCulture);
            m_Kind = Kind.Number;
        }

        internal JSONData(string aData, Kind kind)
        {
            m_Data = aData;
            m_Kind = kind;
        }

        internal bool IsNullLiteral { get { return m_Kind == Kind.Null; } }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                m_Kind = Kind.String;
            }
        }

        /// <summary>
        /// Numbers and booleans are written bare ("3", "true") by the kind kept from parsing,
        /// whereas SimpleJSON's JSONData writes every value quoted; a value set through Value is
        /// written quoted here too.
        /// </summary>
        internal override void WriteTo(StringBuilder sb)
        {
            if (m_Data == null || m_Kind == Kind.Null) sb.Append("null");
            else if (m_Kind == Kind.String) WriteString(sb, m_Data);
            else sb.Append(m_Data);
        }
    }

    // What an indexer returns for a missing member: compares == null, reads as "" / 0 / false, and on assignment
    // creates the member in its parent.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            if (m_Node is null) return;
            if (m_Key == null) m_Node.Add(aVal);
            else m_Node.Add(m_Key, aVal);
            m_Node = null;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                JSONArray tmp = new JSONArray();
                tmp.Add(value);
                Set(tmp);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                JSONClass tmp = new JSONClass();
                tmp.Add(aKey, value);
                Set(tmp);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            JSONClass tmp = new JSONClass();
            tmp.Add(aKey, aItem);
            Set(tmp);
        }

        public override void Add(JSONNode aItem)
        {
            JSONArray tmp = new JSONArray();
            tmp.Add(aItem);
            Set(tmp);
        }

        public override string ToString()
        {
            return "";
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
