// Stand-in for the SimpleJSON library (the older JSONClass/JSONArray/JSONData generation, with the
// game's local additions ContainsKey, GetKeys, m_Dict, AsLong, Childs). Tokenising is handed to
// System.Text.Json; ToString() writes compact JSON with numbers and booleans unquoted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual bool ContainsKey(string aKey) { return false; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public IEnumerator GetEnumerator() { return Childs.GetEnumerator(); }

		protected virtual void SetData(string aData, JSONData.Kind aKind) { }

		public virtual int AsInt
		{
			// A decimal text such as "3.7" gives 3 here through the double fallback, where the
			// library's AsInt tries only int.TryParse and gives 0. Numbers here are read and
			// written with the invariant culture, where the library uses the current culture.
			get { int i; double d; return int.TryParse(Value, NumberStyles.Integer, Inv, out i) ? i : double.TryParse(Value, NumberStyles.Float, Inv, out d) ? (int)d : 0; }
			set { SetData(value.ToString(Inv), JSONData.Kind.Number); }
		}
		public virtual long AsLong
		{
			get { long l; double d; return long.TryParse(Value, NumberStyles.Integer, Inv, out l) ? l : double.TryParse(Value, NumberStyles.Float, Inv, out d) ? (long)d : 0; }
			set { SetData(value.ToString(Inv), JSONData.Kind.Number); }
		}
		public virtual float AsFloat
		{
			get { float f; return float.TryParse(Value, NumberStyles.Float, Inv, out f) ? f : 0f; }
			set { SetData(value.ToString("R", Inv), JSONData.Kind.Number); }
		}
		public virtual double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0.0; }
			set { SetData(value.ToString("R", Inv), JSONData.Kind.Number); }
		}
		// "true"/"false" in any case; a number is true when not 0; other text is true when not empty.
		public virtual bool AsBool
		{
			// The library's AsBool goes straight from bool.TryParse to the non-empty test, so "0"
			// reads true there but false here.
			get { bool b; double d; string v = Value; return bool.TryParse(v, out b) ? b : double.TryParse(v, NumberStyles.Float, Inv, out d) ? d != 0 : !string.IsNullOrEmpty(v); }
			set { SetData(value ? "true" : "false", JSONData.Kind.Bool); }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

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
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		// A missing key (lazy node) and a JSON null equal null; otherwise nodes compare by reference.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null) return ReferenceEquals(a, null) || a.IsNull;
			if (ReferenceEquals(a, null) && b is JSONNode) return ((JSONNode)b).IsNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
		internal virtual bool IsNull { get { return false; } }

		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			JsonDocument doc;
			// Like the library, bare keys and values are read too ("{defenders:[1,2]}").
			try { doc = JsonDocument.Parse(aJSON, options); }
			catch (JsonException) { doc = JsonDocument.Parse(QuoteBare(aJSON), options); }
			using (doc)
				return FromElement(doc.RootElement);
		}

		// Puts quotes round bare tokens; bare numbers, true, false and null stay as they are when values.
		static string QuoteBare(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length;)
			{
				int j = i + 1;
				if (s[i] == '"')
				{
					while (j < s.Length && s[j] != '"') j += s[j] == '\\' ? 2 : 1;
					j = Math.Min(j + 1, s.Length);
					sb.Append(s, i, j - i);
				}
				else if ("{}[],:".IndexOf(s[i]) >= 0 || char.IsWhiteSpace(s[i])) sb.Append(s[i]);
				else
				{
					while (j < s.Length && "{}[],:\"".IndexOf(s[j]) < 0 && !char.IsWhiteSpace(s[j])) j++;
					string t = s.Substring(i, j - i);
					int k = j;
					while (k < s.Length && char.IsWhiteSpace(s[k])) k++;
					bool literal = t == "true" || t == "false" || t == "null" || double.TryParse(t, NumberStyles.Float, Inv, out _);
					sb.Append(literal && (k == s.Length || s[k] != ':') ? t : "\"" + t + "\"");
				}
				i = j;
			}
			return sb.ToString();
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, FromElement(p.Value));
					return c;
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (JsonElement i in e.EnumerateArray()) a.Add(FromElement(i));
					return a;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True: return new JSONData(true);
				case JsonValueKind.False: return new JSONData(false);
				default: return new JSONData((string)null);
			}
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= m_List.Count) ? new JSONLazyCreator(this, null) : m_List[aIndex]; }
			set { if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value); else m_List[aIndex] = value; }
		}
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { m_List.Add(value); } }
		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override IEnumerable<JSONNode> Childs { get { return m_List; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if (ReferenceEquals(m_List[i], null)) sb.Append("null"); else m_List[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { m_Dict[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= m_Dict.Count) ? new JSONLazyCreator(this, null) : m_Dict.ElementAt(aIndex).Value; }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[m_Dict.ElementAt(aIndex).Key] = value; }
		}
		public override int Count { get { return m_Dict.Count; } }
		/// <summary>
		/// Only a null key gets a fresh Guid key here, so an empty key is stored as it is, while
		/// the library gives a Guid key to an empty key as well.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem) { m_Dict[aKey ?? Guid.NewGuid().ToString()] = aItem; }
		public override bool ContainsKey(string aKey) { return m_Dict.ContainsKey(aKey); }
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values; } }
		public ArrayList GetKeys() { return new ArrayList(m_Dict.Keys); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				if (ReferenceEquals(kv.Value, null)) sb.Append("null"); else kv.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONData : JSONNode
	{
		public enum Kind { String, Number, Bool, Null }
		string m_Data;
		Kind m_Kind;

		public JSONData(string aData) { m_Data = aData; m_Kind = aData == null ? Kind.Null : Kind.String; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }
		internal JSONData(string aData, Kind aKind) { m_Data = aData; m_Kind = aKind; }

		public override string Value { get { return m_Data ?? ""; } set { SetData(value, value == null ? Kind.Null : Kind.String); } }
		protected override void SetData(string aData, Kind aKind) { m_Data = aData; m_Kind = aKind; }
		internal override bool IsNull { get { return m_Kind == Kind.Null; } }

		internal override void Write(StringBuilder sb)
		{
			if (m_Kind == Kind.String) WriteString(sb, m_Data);
			else sb.Append(m_Kind == Kind.Null ? "null" : m_Data);
		}
	}

	// What a missing key or index gives: equals null, reads as 0/false/"", and writing into it
	// creates the value and attaches it to the node it was read from.
	internal class JSONLazyCreator : JSONNode
	{
		JSONNode m_Parent;
		string m_Key;
		JSONNode m_Made;

		public JSONLazyCreator(JSONNode aParent, string aKey) { m_Parent = aParent; m_Key = aKey; }

		void Attach(JSONNode aNode)
		{
			m_Made = aNode;
			if (m_Key == null) m_Parent.Add(aNode); else m_Parent[m_Key] = aNode;
		}
		T Make<T>() where T : JSONNode, new()
		{
			if (!(m_Made is T)) Attach(new T());
			return (T)m_Made;
		}

		internal override bool IsNull { get { return m_Made == null || m_Made.IsNull; } }
		public override string Value { get { return m_Made != null ? m_Made.Value : ""; } set { Attach(new JSONData(value)); } }
		public override int Count { get { return m_Made != null ? m_Made.Count : 0; } }
		public override JSONNode this[string aKey] { get { return m_Made != null ? m_Made[aKey] : new JSONLazyCreator(this, aKey); } set { Make<JSONClass>()[aKey] = value; } }
		public override JSONNode this[int aIndex] { get { return m_Made != null ? m_Made[aIndex] : new JSONLazyCreator(this, null); } set { Make<JSONArray>()[aIndex] = value; } }
		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) Make<JSONArray>().Add(aItem); else Make<JSONClass>().Add(aKey, aItem);
		}
		public override bool ContainsKey(string aKey) { return m_Made != null && m_Made.ContainsKey(aKey); }
		public override IEnumerable<JSONNode> Childs { get { return m_Made != null ? m_Made.Childs : base.Childs; } }
		public override JSONArray AsArray { get { return m_Made as JSONArray; } }
		public override JSONClass AsObject { get { return m_Made as JSONClass; } }
		protected override void SetData(string aData, JSONData.Kind aKind) { Attach(new JSONData(aData, aKind)); }
		internal override void Write(StringBuilder sb) { if (m_Made != null) m_Made.Write(sb); else sb.Append("null"); }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}
}
