using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
#if !DataModel
using UnityEngine;
#endif


namespace I2.Loc.SimpleJSON
{
    public class JSONArray : JSONNode, System.Collections.IEnumerable
	{
		public override JSONNode this [int aIndex] 
		{ 
			get 
			{
				if (aIndex<0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this);
			    return m_List[aIndex]; 
			}
			set
			{
				if (aIndex<0 || aIndex >= m_List.Count)
				    m_List.Add(value);
				else
				    m_List[aIndex] = value;
			}
		}
		public override JSONNode this [string aKey] 
		{ 
			get {  return new JSONLazyCreator(this);}
			set {  m_List.Add(value); }
		}

		public override int Count
		{
			get { return m_List.Count; }
		}

		public override void Add (string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count)
				return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;		
		}
		public override JSONNode Remove (JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}

	    public override IEnumerable<JSONNode> Childs
	    {
	        get
	        {
	            foreach (JSONNode N in m_List)
	                yield return N;
	        }
	    }

        public IEnumerator GetEnumerator()
        {
	        foreach (JSONNode N in m_List)
		        yield return N; 
	    }
		public override string ToString ()
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += N.ToString();
			}
			tmp += " ]";
			return tmp;
		}
		public override string ToString(string aPrefix)
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += N.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "]";
			return tmp;
		}
		public override void Serialize (System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
                m_List[i].Serialize(aWriter);
        }

        private List<JSONNode> m_List = new List<JSONNode>();
	}
	// End of JSONArray

	public class JSONClass : JSONNode, System.Collections.IEnumerable
	{
		public override JSONNode this[string aKey]
		{
			get {  
				if (m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
			    return new JSONLazyCreator(this, aKey);
			}
			set	{
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
				    m_Dict.Add(aKey, value);
			}
		}

		public override JSONNode this[int aIndex] 
		{ 
			get {
			    if (aIndex < 0 || aIndex >= m_Dict.Count)
				    return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set {
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt(aIndex).Key;
				m_Dict[key] = value;
			}
		}

		public override int Count
		{
			get { return m_Dict.Count; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (!string.IsNullOrEmpty(aKey))
			{
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = aItem;
				else
				    m_Dict.Add(aKey, aItem);
			}
			else
				m_Dict.Add(Guid.NewGuid().ToString(), aItem);
		}

		public override JSONNode Remove (string aKey)
		{
			if (!m_Dict.ContainsKey(aKey))
				return null;
			JSONNode tmp = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return tmp;
		}
		
		public override JSONNode Remove (int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt(aIndex);
		    m_Dict.Remove(item.Key);
			return item.Value;
		}
		
		public override JSONNode Remove (JSONNode aNode)
		{
			try
			{
				var item = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(item.Key);
				return aNode;
			}
			catch
			{
				return null;
			}
		}
			

	    public override IEnumerable<JSONNode> Childs
	    {
	        get
	        {
	            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
	                yield return N.Value;
	        }
	    }

        public IEnumerator GetEnumerator()
        {
	        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
		        yield return N; 
	    }
		
		public override string ToString ()
		{
			string tmp = "{";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += "\"" + Escape(N.Key) + "\":" + N.Value;
			}
			tmp +=  "}";
			return tmp;
		}
		public override string ToString(string aPrefix)
		{
			string tmp = "{ ";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
			}
			tmp += "\n" + aPrefix + "}";
			return tmp;
		}
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach(string K in m_Dict.Keys)
			{
				aWriter.Write(K);
				m_Dict[K].Serialize(aWriter);
			}
		}
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>(System.StringComparer.Ordinal);
	}
	// End of JSONClass

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
