// Stand-in for BBGamelib's utHash<K,V> (a uthash-style map): a Dictionary whose indexer gives default(V) for a missing key.
using System.Collections;
using System.Collections.Generic;

namespace BBGamelib
{
	public class utHash<K, V> : IEnumerable<KeyValuePair<K, V>>
	{
		readonly Dictionary<K, V> _dict = new Dictionary<K, V>();

		// get: the value, or default(V) (null for classes) when the key is missing; set: adds or replaces.
		public V this[K key]
		{
			get
			{
				V v;
				return (key != null && _dict.TryGetValue(key, out v)) ? v : default(V);
			}
			set { _dict[key] = value; }
		}

		// As uthash's HASH_ADD, no check for an existing key: the new value replaces it.
		public void Add(K key, V value) { _dict[key] = value; }

		public bool Remove(K key) { return key != null && _dict.Remove(key); }

		public bool ContainsKey(K key) { return key != null && _dict.ContainsKey(key); }

		public ICollection<K> Keys { get { return _dict.Keys; } }

		public ICollection<V> Values { get { return _dict.Values; } }

		public IEnumerator<KeyValuePair<K, V>> GetEnumerator() { return _dict.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return _dict.GetEnumerator(); }
	}
}
