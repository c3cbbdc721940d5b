// Stand-in for SimpleJSON (namespace SimpleJSON: JSON.Parse, JSONNode and its kinds JSONObject, JSONArray,
// JSONString, JSONNumber, JSONBool, JSONNull), the small JSON reader: a real parser building the node tree,
// with SimpleJSON's reading rules: a missing key or index answers a "lazy" node that compares equal to null,
// reads as "" / 0 / false, and turns into a real node in its parent when something is assigned to it.
// The game's own file src/SimpleJSON/SimpleJSON.cs defines the enums JSONNodeType and JSONTextMode; this
// assembly cannot see them (the game references it, not the reverse), so the members that would carry them
// (JSONNode.Tag, WriteToStringBuilder) are left out: the game calls neither.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {

        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count => 0;

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) { Add("", aItem); }

        // ---- typed reads
        public virtual double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public virtual int AsInt { get { return (int)AsDouble; } set { AsDouble = value; } }
        public virtual bool AsBool
        {
            get { return bool.TryParse(Value, out bool v) ? v : !string.IsNullOrEmpty(Value); }
            set { Value = value ? "true" : "false"; }
        }

        static bool IsNullLike(object o) => ReferenceEquals(o, null) || o is JSONNull || o is JSONLazyCreator;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = IsNullLike(a), bNull = IsNullLike(b);
            if (aNull && bNull) return true;
            return !aNull && a.Equals(b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();

        // ---- text
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb, 0, 0, false);
            return sb.ToString();
        }

        internal abstract void Write(StringBuilder sb, int indent, int indentInc, bool indented);

        internal static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length + 2);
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
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _list = new List<JSONNode>();

        public override int Count => _list.Count;

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _list.Count ? new JSONLazyCreator(this) : _list[aIndex]; }
            set
            {
                if (value == null) value = JSONNull.CreateOrGet();
                if (aIndex < 0 || aIndex >= _list.Count) _list.Add(value); else _list[aIndex] = value;
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { Add(value); }
        }

        public override void Add(string aKey, JSONNode aItem) { _list.Add(aItem ?? JSONNull.CreateOrGet()); }

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented)
        {
            sb.Append('[');
            for (int i = 0; i < _list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (indented) sb.AppendLine().Append(' ', indent + indentInc);
                _list[i].Write(sb, indent + indentInc, indentInc, indented);
            }
            if (indented && _list.Count > 0) sb.AppendLine().Append(' ', indent);
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        // Insertion order is kept, as SimpleJSON's ordered dictionary does.
        readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public override int Count => _items.Count;

        int IndexOf(string key)
        {
            for (int i = 0; i < _items.Count; i++) if (_items[i].Key == key) return i;
            return -1;
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                int i = IndexOf(aKey);
                return i >= 0 ? _items[i].Value : new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _items.Count ? null : _items[aIndex].Value; }
            set
            {
                if (aIndex < 0 || aIndex >= _items.Count) return;
                _items[aIndex] = new KeyValuePair<string, JSONNode>(_items[aIndex].Key, value ?? JSONNull.CreateOrGet());
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            aItem = aItem ?? JSONNull.CreateOrGet();
            if (aKey == null) aKey = Guid.NewGuid().ToString();
            int i = IndexOf(aKey);
            if (i >= 0) _items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else _items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented)
        {
            sb.Append('{');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (indented) sb.AppendLine().Append(' ', indent + indentInc);
                sb.Append('"').Append(Escape(_items[i].Key)).Append('"');
                sb.Append(!indented ? ":" : " : ");
                _items[i].Value.Write(sb, indent + indentInc, indentInc, indented);
            }
            if (indented && _items.Count > 0) sb.AppendLine().Append(' ', indent);
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        string _data;

        /// <summary>
        /// A null text is stored as "" here, and the Value setter below does the same, so Value
        /// never reads null. SimpleJSON keeps the null as given.
        /// </summary>
        public JSONString(string aData) { _data = aData ?? ""; }

        public override string Value { get { return _data; } set { _data = value ?? ""; } }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj)) return true;
            if (obj is string s) return _data == s;
            return obj is JSONString other && other._data == _data;
        }
        public override int GetHashCode() => _data.GetHashCode();

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented)
            => sb.Append('"').Append(Escape(_data)).Append('"');
    }

    public class JSONNumber : JSONNode
    {
        double _data;

        public JSONNumber(double aData) { _data = aData; }

        public override string Value
        {
            get { return _data.ToString(CultureInfo.InvariantCulture); }
            set { if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) _data = v; }
        }

        public override double AsDouble { get { return _data; } set { _data = value; } }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (base.Equals(obj)) return true;
            if (obj is JSONNumber n) return _data == n._data;
            // Only these eight plain number types compare by value here. SimpleJSON's check also
            // accepts decimal, ushort and sbyte, which compare unequal in this stub.
            if (obj is double || obj is float || obj is int || obj is long || obj is short || obj is byte || obj is uint || obj is ulong)
                return Convert.ToDouble(obj, CultureInfo.InvariantCulture) == _data;
            return false;
        }
        public override int GetHashCode() => _data.GetHashCode();

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        bool _data;

        public JSONBool(bool aData) { _data = aData; }

        public override string Value
        {
            get { return _data ? "true" : "false"; }
            set { if (bool.TryParse(value, out bool v)) _data = v; }
        }

        public override bool AsBool { get { return _data; } set { _data = value; } }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is bool b) return _data == b;
            return obj is JSONBool o && o._data == _data;
        }
        public override int GetHashCode() => _data.GetHashCode();

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        static readonly JSONNull _instance = new JSONNull();

        public static JSONNull CreateOrGet() => _instance;

        JSONNull() { }

        public override string Value { get { return "null"; } set { } }
        public override bool AsBool { get { return false; } set { } }

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is JSONNull;
        public override int GetHashCode() => 0;

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented) => sb.Append("null");
    }

    /// <summary>
    /// What a missing key or index answers: equal to null, "" / 0 / false when read; assigning a value into it
    /// (or indexing it and assigning) creates the node in its parent.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode _node;
        readonly string _key;

        public JSONLazyCreator(JSONNode aNode) { _node = aNode; _key = null; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { _node = aNode; _key = aKey; }


        /// <summary>
        /// The value is attached only once. After the first set, _node is null, so a later set
        /// through the same lazy node builds a node that reaches no parent. SimpleJSON makes no
        /// such check and dereferences the cleared parent instead.
        /// </summary>
        T Set<T>(T aVal) where T : JSONNode
        {
            if (_node != null)
            {
                if (_key == null) _node.Add(aVal); else _node.Add(_key, aVal);
                _node = null;
            }
            return aVal;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { Set(new JSONArray()).Add(value); }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Set(new JSONObject()).Add(aKey, value); }
        }

        public override void Add(JSONNode aItem) { Set(new JSONArray()).Add(aItem); }
        public override void Add(string aKey, JSONNode aItem) { Set(new JSONObject()).Add(aKey, aItem); }

        public override bool Equals(object obj) => obj == null || ReferenceEquals(this, obj);
        public override int GetHashCode() => 0;

        /// <summary>
        /// Reading these gives 0, 0.0 or false and leaves the parent unchanged. SimpleJSON's lazy
        /// node also attaches a default number or bool to its parent when read, so there a read
        /// adds the missing key.
        /// </summary>
        public override int AsInt { get { return 0; } set { Set(new JSONNumber(value)); } }
        public override double AsDouble { get { return 0.0; } set { Set(new JSONNumber(value)); } }
        public override bool AsBool { get { return false; } set { Set(new JSONBool(value)); } }

        internal override void Write(StringBuilder sb, int indent, int indentInc, bool indented) => sb.Append("null");
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONParser.Parse(aJSON);
    }

    /// <summary>
    /// Recursive-descent JSON reader. Like SimpleJSON it is lenient with bare words: an unquoted token that is
    /// not true/false/null or a number is read as a string; an empty text gives null.
    /// </summary>
    internal sealed class JSONParser
    {
        readonly string _s;
        int _p;

        JSONParser(string s) { _s = s; }

        internal static JSONNode Parse(string text)
        {
            if (text == null) return null;
            var p = new JSONParser(text);
            p.SkipWs();
            if (p._p >= text.Length) return null;
            var node = p.ReadValue();
            p.SkipWs();
            if (p._p < text.Length) throw p.Error("unexpected text after the value");
            return node;
        }

        Exception Error(string what) => new Exception("JSON Parse: " + what + " at position " + _p);

        void SkipWs()
        {
            while (_p < _s.Length)
            {
                char c = _s[_p];
                if (char.IsWhiteSpace(c) || c == '\uFEFF') { _p++; continue; }
                if (c == '/' && _p + 1 < _s.Length && _s[_p + 1] == '/')
                {
                    while (_p < _s.Length && _s[_p] != '\n') _p++;
                    continue;
                }
                break;
            }
        }

        JSONNode ReadValue()
        {
            SkipWs();
            if (_p >= _s.Length) throw Error("unexpected end of text");
            char c = _s[_p];
            if (c == '{') return ReadObject();
            if (c == '[') return ReadArray();
            if (c == '"' || c == '\'') return new JSONString(ReadString());
            return ReadBare();
        }

        JSONObject ReadObject()
        {
            var obj = new JSONObject();
            _p++; // {
            SkipWs();
            if (_p < _s.Length && _s[_p] == '}') { _p++; return obj; }
            while (true)
            {
                SkipWs();
                if (_p >= _s.Length) throw Error("unterminated object");
                string key;
                if (_s[_p] == '"' || _s[_p] == '\'') key = ReadString();
                else key = ReadToken();
                SkipWs();
                if (_p >= _s.Length || _s[_p] != ':') throw Error("':' expected");
                _p++;
                obj.Add(key, ReadValue());
                SkipWs();
                if (_p >= _s.Length) throw Error("unterminated object");
                if (_s[_p] == ',') { _p++; SkipWs(); if (_p < _s.Length && _s[_p] == '}') { _p++; return obj; } continue; }
                if (_s[_p] == '}') { _p++; return obj; }
                throw Error("',' or '}' expected");
            }
        }

        JSONArray ReadArray()
        {
            var arr = new JSONArray();
            _p++; // [
            SkipWs();
            if (_p < _s.Length && _s[_p] == ']') { _p++; return arr; }
            while (true)
            {
                arr.Add(ReadValue());
                SkipWs();
                if (_p >= _s.Length) throw Error("unterminated array");
                if (_s[_p] == ',') { _p++; SkipWs(); if (_p < _s.Length && _s[_p] == ']') { _p++; return arr; } continue; }
                if (_s[_p] == ']') { _p++; return arr; }
                throw Error("',' or ']' expected");
            }
        }

        string ReadString()
        {
            char quote = _s[_p++];
            var sb = new StringBuilder();
            while (true)
            {
                if (_p >= _s.Length) throw Error("unterminated string");
                char c = _s[_p++];
                if (c == quote) return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (_p >= _s.Length) throw Error("unterminated string");
                char e = _s[_p++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (_p + 4 > _s.Length || !int.TryParse(_s.Substring(_p, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                            throw Error("bad \\u escape");
                        sb.Append((char)code);
                        _p += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/ and anything else: the character itself
                }
            }
        }

        string ReadToken()
        {
            int start = _p;
            while (_p < _s.Length)
            {
                char c = _s[_p];
                if (c == ',' || c == '}' || c == ']' || c == ':' || char.IsWhiteSpace(c)) break;
                _p++;
            }
            if (_p == start) throw Error("value expected");
            return _s.Substring(start, _p - start);
        }

        JSONNode ReadBare()
        {
            string token = ReadToken();
            switch (token.ToLowerInvariant())
            {
                case "true": return new JSONBool(true);
                case "false": return new JSONBool(false);
                case "null": return JSONNull.CreateOrGet();
            }
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return new JSONNumber(d);
            return new JSONString(token);
        }
    }
}
