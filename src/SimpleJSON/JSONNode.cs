/*
 * Parses JSON by recursive descent over one shared position passed by ref: ParseValue skips
 * whitespace and branches on the first character into an object, an array, a quoted string read by
 * ParseString, or a bare token kept as text, so numbers, true and null stay strings. The parser
 * checks no syntax; it steps over the punctuation it expects and stops at the end of the text.
 * ToString writes a container back out from its children.
 */
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A parsed JSON value: an object (by key), an array (by index) or a value read as a string.
	/// A key or index that is not there gives an empty node with Count 0.
	/// </summary>
	public class JSONNode
	{
		Dictionary<string, JSONNode> members;
		List<JSONNode> items;
		string value;

		public JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				// A fresh empty node instead of null lets lookups chain, so node["a"]["b"] on a
				// missing "a" still yields a node whose string value is null.
				return members != null && members.TryGetValue(key, out node) ? node : new JSONNode();
			}
		}

		public JSONNode this[int index]
		{
			get { return items != null && index >= 0 && index < items.Count ? items[index] : new JSONNode(); }
		}

		public int Count
		{
			get { return members != null ? members.Count : items != null ? items.Count : 0; }
		}

		public static implicit operator string(JSONNode node)
		{
			// Objects and arrays hold no value, so converting them gives null rather than their
			// text.
			return node == null ? null : node.value;
		}

		public override string ToString()
		{
			if (value != null)
				return value;
			StringBuilder sb = new StringBuilder();
			if (members != null)
			{
				foreach (KeyValuePair<string, JSONNode> m in members)
					sb.Append(sb.Length == 0 ? "{" : ",").Append('"').Append(m.Key).Append("\":").Append(m.Value.ToString());
				return sb.Length == 0 ? "{}" : sb.Append('}').ToString();
			}
			if (items != null)
			{
				foreach (JSONNode i in items)
					sb.Append(sb.Length == 0 ? "[" : ",").Append(i.ToString());
				return sb.Length == 0 ? "[]" : sb.Append(']').ToString();
			}
			return "";
		}

		public static JSONNode Parse(string text)
		{
			int pos = 0;
			return ParseValue(text, ref pos);
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		static JSONNode ParseValue(string s, ref int pos)
		{
			JSONNode node = new JSONNode();
			SkipSpace(s, ref pos);
			// Empty or all-whitespace input yields an empty node with Count 0.
			if (pos >= s.Length)
				return node;
			char c = s[pos];
			if (c == '{')
			{
				node.members = new Dictionary<string, JSONNode>();
				pos++;
				SkipSpace(s, ref pos);
				while (pos < s.Length && s[pos] != '}')
				{
					string key = ParseString(s, ref pos);
					SkipSpace(s, ref pos);
					// The character here is taken to be the colon and is skipped unchecked.
					pos++; // ':'
					// A repeated key keeps the last value parsed for it.
					node.members[key] = ParseValue(s, ref pos);
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',')
						pos++;
					SkipSpace(s, ref pos);
				}
				pos++;
			}
			else if (c == '[')
			{
				node.items = new List<JSONNode>();
				pos++;
				SkipSpace(s, ref pos);
				while (pos < s.Length && s[pos] != ']')
				{
					node.items.Add(ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',')
						pos++;
					SkipSpace(s, ref pos);
				}
				pos++;
			}
			else if (c == '"')
				node.value = ParseString(s, ref pos);
			else
			{
				int start = pos;
				// A bare token ends at a comma, closing bracket or whitespace: in 12.5} the token
				// is 12.5.
				while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0)
					pos++;
				node.value = s.Substring(start, pos - start);
			}
			return node;
		}

		static string ParseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++; // opening quote
			while (pos < s.Length && s[pos] != '"')
			{
				char c = s[pos++];
				if (c == '\\' && pos < s.Length)
				{
					char e = s[pos++];
					if (e == 'u' && pos + 4 <= s.Length)
					{
						sb.Append((char)System.Convert.ToInt32(s.Substring(pos, 4), 16));
						pos += 4;
					}
					else
						sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
				}
				else
					sb.Append(c);
			}
			pos++; // closing quote
			return sb.ToString();
		}
	}
}
