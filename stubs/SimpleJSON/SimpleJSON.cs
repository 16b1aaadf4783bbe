// Stand-in for the core of the SimpleJSON library (JSONNode, JSONClass, JSONArray, JSONData).
// The project's own src/SimpleJSON/JSON.cs supplies JSON.Parse on top of JSONNode.Parse.
// As in SimpleJSON: reading a missing key gives a placeholder node that compares equal to null,
// has Value "" and AsInt 0 / AsBool false, and becomes a real entry when something is added to it;
// a string value's ToString keeps its quotes; Parse of text without an object or array gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) { Add("", aItem); }
        public virtual JSONNode Remove(string aKey) { return null; }

        public virtual int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public virtual bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
            set { Value = value ? "true" : "false"; }
        }

        public override string ToString() { return "JSONNode"; }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && a is JSONLazyCreator) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Parses JSON text. Text that holds no object or array gives null; unbalanced brackets throw.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) return null;
            var stack = new Stack<JSONNode>();
            JSONNode ctx = null;
            int i = 0;
            var token = new StringBuilder();
            string tokenName = "";
            bool quoted = false, tokenIsString = false;
            void Flush(bool force)
            {
                string t = tokenIsString ? token.ToString() : token.ToString().Trim();
                if (ctx != null && (force || tokenIsString || t.Length > 0))
                {
                    if (tokenIsString || t.Length > 0) ctx.Add(tokenName, new JSONData(t, tokenIsString));
                }
                tokenName = ""; token.Clear(); tokenIsString = false;
            }
            while (i < aJSON.Length)
            {
                char c = aJSON[i];
                if (quoted)
                {
                    if (c == '"') quoted = false;
                    else if (c == '\\' && i + 1 < aJSON.Length)
                    {
                        char e = aJSON[++i];
                        switch (e)
                        {
                            case 'n': token.Append('\n'); break;
                            case 'r': token.Append('\r'); break;
                            case 't': token.Append('\t'); break;
                            case 'b': token.Append('\b'); break;
                            case 'f': token.Append('\f'); break;
                            case 'u':
                                if (i + 4 < aJSON.Length) { token.Append((char)int.Parse(aJSON.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; }
                                break;
                            default: token.Append(e); break;
                        }
                    }
                    else token.Append(c);
                    i++;
                    continue;
                }
                switch (c)
                {
                    case '{':
                    case '[':
                        JSONNode n = c == '{' ? new JSONClass() : new JSONArray();
                        if (ctx != null) ctx.Add(tokenName.Trim(), n);
                        stack.Push(n); ctx = n;
                        tokenName = ""; token.Clear(); tokenIsString = false;
                        break;
                    case '}':
                    case ']':
                        if (stack.Count == 0) throw new Exception("JSON Parse: Too many closing brackets");
                        Flush(false);
                        stack.Pop();
                        if (stack.Count > 0) ctx = stack.Peek();
                        break;
                    case ':':
                        tokenName = tokenIsString ? token.ToString() : token.ToString().Trim();
                        token.Clear(); tokenIsString = false;
                        break;
                    case '"':
                        quoted = true; tokenIsString = true;
                        break;
                    case ',':
                        Flush(false);
                        break;
                    case ' ': case '\t': case '\r': case '\n':
                        break;
                    default:
                        token.Append(c);
                        break;
                }
                i++;
            }
            if (quoted || stack.Count > 0) throw new Exception("JSON Parse: Quotation marks or brackets seem to be messed up");
            return ctx;
        }
    }

    /// <summary>A JSON object; keys keep their place when re-added.</summary>
    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
            set { m_Dict[aKey] = value; }
        }
        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict.ElementAt(aIndex).Value; }
            set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[m_Dict.ElementAt(aIndex).Key] = value; }
        }
        public override int Count { get { return m_Dict.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values.ToList(); } }
        public IEnumerable<string> keys { get { return m_Dict.Keys.ToList(); } }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            m_Dict[aKey] = aItem;
        }
        public override JSONNode Remove(string aKey)
        {
            JSONNode n;
            if (!m_Dict.TryGetValue(aKey, out n)) return null;
            m_Dict.Remove(aKey);
            return n;
        }
        public override string ToString()
        {
            return "{" + string.Join(",", m_Dict.Select(p => "\"" + Escape(p.Key) + "\":" + Text(p.Value))) + "}";
        }
        internal static string Text(JSONNode n) { return ReferenceEquals(n, null) ? "null" : n.ToString(); }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this) : m_List[aIndex]; }
            set { if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value); else m_List[aIndex] = value; }
        }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this); } set { m_List.Add(value); } }
        public override int Count { get { return m_List.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return m_List.ToList(); } }
        public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
        public override JSONNode Remove(string aKey) { return null; }
        public override string ToString() { return "[" + string.Join(",", m_List.Select(JSONClass.Text)) + "]"; }
    }

    /// <summary>A string, number, bool or null value, kept as its text.</summary>
    public class JSONData : JSONNode
    {
        private string m_Data;
        private bool m_Quoted;

        public JSONData(string aData) : this(aData, true) { }
        internal JSONData(string aData, bool quoted) { m_Data = aData; m_Quoted = quoted; }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }
        public JSONData(bool aData) : this(aData ? "true" : "false", false) { }

        public override string Value { get { return m_Data; } set { m_Data = value; m_Quoted = true; } }
        /// <summary>
        /// Tokens parsed without quotes (numbers, true, false, null) and values from the int and
        /// bool constructors are written bare here. SimpleJSON's JSONData puts quotes around every
        /// value it writes out.
        /// </summary>
        public override string ToString() { return m_Quoted ? "\"" + Escape(m_Data ?? "") + "\"" : m_Data; }
    }

    /// <summary>What a missing key or index reads as: equal to null, Value "", and added to its parent once written to.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode) { m_Node = aNode; m_Key = null; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }

        private void Set(JSONNode aVal)
        {
            if (m_Key == null) m_Node.Add(aVal); else m_Node.Add(m_Key, aVal);
            m_Node = null;
        }
        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { var tmp = new JSONArray(); tmp.Add(value); Set(tmp); }
        }
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { var tmp = new JSONClass(); tmp.Add(aKey, value); Set(tmp); }
        }
        public override void Add(string aKey, JSONNode aItem)
        {
            JSONNode tmp = string.IsNullOrEmpty(aKey) ? new JSONArray() : new JSONClass();
            tmp.Add(aKey, aItem); Set(tmp);
        }
        /// <summary>
        /// Reading AsInt or AsBool from a missing key gives 0 or false here without adding the key.
        /// SimpleJSON's placeholder adds the key with that default when it is read.
        /// </summary>
        public override int AsInt { get { return 0; } set { Set(new JSONData(value)); } }
        public override bool AsBool { get { return false; } set { Set(new JSONData(value)); } }
        public override bool Equals(object obj) { return obj == null || ReferenceEquals(this, obj); }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return ""; }
    }
}
