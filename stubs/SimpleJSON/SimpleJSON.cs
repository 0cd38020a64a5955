// Stand-in for the SimpleJSON library: a recursive JSON parser whose nodes are all typed JSONNode.
// Numbers are kept as their source text (Value of 1.5 is "1.5"). A missing key gives a "missing" node: its Value is "",
// AsInt/AsFloat are 0, indexing it gives another missing node and casting it to string gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal Dictionary<string, JSONNode> fields; // object
        /// <summary>
        /// Array items cannot be read back here, because this stub has no int indexer, Count or
        /// enumeration, unlike SimpleJSON's JSONNode.
        /// </summary>
        internal List<JSONNode> items;                // array
        internal string text;                        // string, number, true, false (null literal: text null)
        internal bool missing;

        /// <summary>
        /// This indexer is read-only here, unlike SimpleJSON's, whose string indexer can also set a
        /// value.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                if (fields != null && fields.TryGetValue(key, out node)) return node;
                return new JSONNode { missing = true };
            }
        }

        public string Value => text ?? "";
        public int AsInt { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; } }
        public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; } }

        public static implicit operator string(JSONNode node) => node == null || node.missing ? null : node.Value;
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            int i = 0;
            JSONNode node = ParseValue(json, ref i);
            SkipWs(json, ref i);
            if (i != json.Length) throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static void Expect(string s, ref int i, char c)
        {
            SkipWs(s, ref i);
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var node = new JSONNode { fields = new Dictionary<string, JSONNode>() };
                i++; SkipWs(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return node; }
                while (true)
                {
                    SkipWs(s, ref i);
                    string key = ParseString(s, ref i);
                    Expect(s, ref i, ':');
                    node.fields[key] = ParseValue(s, ref i);
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return node;
                }
            }
            if (c == '[')
            {
                var node = new JSONNode { items = new List<JSONNode>() };
                i++; SkipWs(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return node; }
                while (true)
                {
                    node.items.Add(ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return node;
                }
            }
            if (c == '"') return new JSONNode { text = ParseString(s, ref i) };
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
            string word = s.Substring(start, i - start);
            if (word == "null") return new JSONNode();
            double d;
            if (word == "true" || word == "false" || double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return new JSONNode { text = word };
            throw new FormatException("JSON: unexpected '" + word + "' at " + start);
        }

        static string ParseString(string s, ref int i)
        {
            if (i >= s.Length || s[i] != '"') throw new FormatException("JSON: expected string at " + i);
            i++;
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) break;
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            if (i >= s.Length) throw new FormatException("JSON: unterminated string");
            i++;
            return sb.ToString();
        }
    }
}
