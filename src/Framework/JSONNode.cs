using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TelmeLor.Framework
{
	// Values are kept as strings; numbers and bools are read and written with the invariant culture.
	public class JSONNode
	{
		/// <summary>
		/// On the base node, reads give a placeholder that can be filled in later, and sets do
		/// nothing.
		/// </summary>
		public virtual JSONNode this[string key] { get { return new JSONPlaceholder(this, key, -1); } set { } }

		public virtual JSONNode this[int index] { get { return new JSONPlaceholder(this, null, index); } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public int AsInt
		{
			// Empty or non-integer text gives 0; "12.5" also gives 0, since NumberStyles.Integer
			// allows no decimal point.
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			// "R" writes a form that reads back as the same float, e.g. 0.1f as "0.1", and never
			// uses a decimal comma.
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public bool AsBool
		{
			// bool.TryParse takes "true" or "false" in any letter case; any other text reads as
			// false.
			get { bool v; return bool.TryParse(Value, out v) && v; }
			set { Value = value ? "true" : "false"; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb)
		{
			WriteString(sb, Value);
		}

		protected static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach(char c in s)
			{
				switch(c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if(c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Value;
		}

		static bool IsNull(object o)
		{
			return ReferenceEquals(o, null) || o is JSONPlaceholder;
		}

		/// <summary>
		/// A placeholder counts as null, so node["missing"] == null holds. Otherwise two nodes are
		/// equal only when they are the same object, never by value.
		/// </summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if(IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Empty or all-whitespace text gives null; text after the first complete value is not
		/// read.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			int pos = 0;
			return ParseValue(text, ref pos);
		}

		static void SkipSpace(string s, ref int pos)
		{
			while(pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		static JSONNode ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if(pos >= s.Length)
				return null;
			char c = s[pos];
			if(c == '{')
			{
				JSONClass obj = new JSONClass();
				pos++;
				SkipSpace(s, ref pos);
				if(pos < s.Length && s[pos] == '}')
				{
					pos++;
					return obj;
				}
				while(true)
				{
					SkipSpace(s, ref pos);
					string key = ParseString(s, ref pos);
					SkipSpace(s, ref pos);
					Expect(s, ref pos, ':');
					// A repeated key keeps its last value.
					obj[key] = ParseValue(s, ref pos);
					if(EndOfList(s, ref pos, '}'))
						return obj;
				}
			}
			if(c == '[')
			{
				JSONArray arr = new JSONArray();
				pos++;
				SkipSpace(s, ref pos);
				if(pos < s.Length && s[pos] == ']')
				{
					pos++;
					return arr;
				}
				while(true)
				{
					arr.Add(ParseValue(s, ref pos));
					if(EndOfList(s, ref pos, ']'))
						return arr;
				}
			}
			if(c == '"')
				return new JSONData(ParseString(s, ref pos));
			// Bare tokens such as numbers, true, false and null are kept as text without checking,
			// so null gives a JSONData whose Value is "null", not a C# null.
			int start = pos;
			while(pos < s.Length && ",:]}".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos]))
				pos++;
			// A trailing comma such as "[1,]" ends here, because ']' is not a value.
			if(pos == start)
				throw new FormatException("JSON: value expected at " + pos);
			return new JSONData(s.Substring(start, pos - start));
		}

		/// <summary>
		/// Returns true when the list is closed by close. Anything other than ',' or close throws.
		/// </summary>
		static bool EndOfList(string s, ref int pos, char close)
		{
			SkipSpace(s, ref pos);
			if(pos < s.Length && s[pos] == ',')
			{
				pos++;
				return false;
			}
			Expect(s, ref pos, close);
			return true;
		}

		static void Expect(string s, ref int pos, char c)
		{
			if(pos >= s.Length || s[pos] != c)
				throw new FormatException("JSON: '" + c + "' expected at " + pos);
			pos++;
		}

		static string ParseString(string s, ref int pos)
		{
			Expect(s, ref pos, '"');
			StringBuilder sb = new StringBuilder();
			while(true)
			{
				if(pos >= s.Length)
					throw new FormatException("JSON: unterminated string");
				char c = s[pos++];
				if(c == '"')
					return sb.ToString();
				if(c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if(pos >= s.Length)
					throw new FormatException("JSON: unterminated string");
				c = s[pos++];
				switch(c)
				{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					// Exactly four hex digits are read. Fewer left throws
					// ArgumentOutOfRangeException, and non-hex throws FormatException. A surrogate
					// pair sent as two escapes gives two chars.
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					pos += 4;
					break;
				// Escapes with no special meaning keep the character, so \/ gives / and \" gives
				// ".
				default: sb.Append(c); break;
				}
			}
		}
	}

	// A key or index that is not there yet: reads as empty and == null; setting a value puts it in its parent.
	sealed class JSONPlaceholder : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;
		readonly int index;
		JSONNode made;

		public JSONPlaceholder(JSONNode parent, string key, int index)
		{
			this.parent = parent;
			this.key = key;
			this.index = index;
		}

		/// <summary>
		/// Kept so that later sets on this placeholder reach the same node instead of attaching a
		/// new one again.
		/// </summary>
		void Attach(JSONNode node)
		{
			made = node;
			if(key != null)
				parent[key] = node;
			else
				parent[index] = node;
		}

		/// <summary>
		/// Chained sets build the path: root["a"]["b"] = x attaches a new JSONClass under "a" in
		/// root, then stores x in it.
		/// </summary>
		public override JSONNode this[string childKey]
		{
			get { return made != null ? made[childKey] : new JSONPlaceholder(this, childKey, -1); }
			set
			{
				if(made == null)
					Attach(new JSONClass());
				made[childKey] = value;
			}
		}

		/// <summary>
		/// An int index creates a JSONArray. Because JSONArray appends indexes out of range, p[5] =
		/// x on a fresh placeholder puts x at position 0.
		/// </summary>
		public override JSONNode this[int childIndex]
		{
			get { return made != null ? made[childIndex] : new JSONPlaceholder(this, null, childIndex); }
			set
			{
				if(made == null)
					Attach(new JSONArray());
				made[childIndex] = value;
			}
		}

		public override string Value
		{
			get { return made != null ? made.Value : ""; }
			set
			{
				if(made == null)
					Attach(new JSONData(value));
				else
					made.Value = value;
			}
		}

		public override int Count { get { return made != null ? made.Count : 0; } }

		/// <summary>
		/// Until filled, this gives a new array that is not attached to the parent, so adding to it
		/// changes nothing in the tree.
		/// </summary>
		public override JSONArray AsArray { get { return made != null ? made.AsArray : new JSONArray(); } }
	}

	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return items.TryGetValue(key, out node) ? node : new JSONPlaceholder(this, key, -1);
			}
			set { items[key] = value; }
		}

		public override int Count { get { return items.Count; } }

		public override IEnumerable<JSONNode> Childs { get { return items.Values; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach(KeyValuePair<string, JSONNode> item in items)
			{
				if(!first)
					sb.Append(',');
				first = false;
				WriteString(sb, item.Key);
				sb.Append(':');
				item.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONPlaceholder(this, null, index); }
			set
			{
				// Indexes outside 0..Count-1, negative ones included, append instead of throwing.
				if(index >= 0 && index < items.Count)
					items[index] = value;
				else
					items.Add(value);
			}
		}

		public override int Count { get { return items.Count; } }

		public override IEnumerable<JSONNode> Childs { get { return items; } }

		public void Add(JSONNode node)
		{
			items.Add(node);
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for(int i = 0; i < items.Count; i++)
			{
				if(i > 0)
					sb.Append(',');
				items[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONData : JSONNode
	{
		string value;

		public JSONData(string value)
		{
			this.value = value;
		}

		public JSONData(int value)
		{
			// Goes through AsInt, so the text uses the invariant culture, e.g. -5 becomes "-5".
			AsInt = value;
		}

		public override string Value { get { return value; } set { this.value = value; } }
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			return JSONNode.Parse(text);
		}
	}
}
