// Stands in for Photon's ExitGames.Client.Photon.Hashtable: a missing key reads as null.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		public void Merge(Hashtable other)
		{
			foreach (KeyValuePair<object, object> entry in other)
				this[entry.Key] = entry.Value;
		}

		/// <summary>
		/// This gives plain key=value pairs, whereas Photon's ToStringFull also names each key's
		/// and value's type.
		/// </summary>
		public string ToStringFull()
		{
			List<string> entries = new List<string>();
			foreach (KeyValuePair<object, object> entry in this)
				entries.Add(entry.Key + "=" + entry.Value);
			return "{" + string.Join(", ", entries) + "}";
		}
	}
}
