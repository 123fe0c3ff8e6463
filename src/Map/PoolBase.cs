/*
 * Persistent keyed pool: each string key owns a FIFO list of objects and an optional size cap.
 * Retain adds returned objects under the pool's transform, and TryGetValue hands out the oldest
 * object for a key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public abstract class PoolBase<T> : MonoBehaviour where T : MonoBehaviour
	{
		private Dictionary<string, int> limitPoolNumber;

		private Dictionary<string, LinkedList<T>> pools;

		private void Awake()
		{
			limitPoolNumber = new Dictionary<string, int>();
			pools = new Dictionary<string, LinkedList<T>>();
			Object.DontDestroyOnLoad(base.gameObject);
		}

		public void SetLimitPoolNumber(string key, int max)
		{
			if (string.IsNullOrEmpty(key))
			{
				Debug.LogError("Key name is null or empty!!");
			}
			else
			{
				// A key with no cap set is never limited in Retain.
				limitPoolNumber[key] = max;
			}
		}

		public bool TryGetValue(string key, out T obj)
		{
			obj = (T)null;
			LinkedList<T> value;
			// A null key, an unknown key or an empty list returns false with obj null.
			if (key == null || !pools.TryGetValue(key, out value) || value.Count <= 0)
			{
				return false;
			}
			obj = value.First.Value;
			value.RemoveFirst();
			return true;
		}

		public void Retain(string key, T obj)
		{
			if (string.IsNullOrEmpty(key))
			{
				Debug.LogError("Key name is null or empty!!");
				return;
			}
			LinkedList<T> value;
			if (!pools.TryGetValue(key, out value))
			{
				value = new LinkedList<T>();
				pools[key] = value;
			}
			int value2;
			// When the key is at its cap, the incoming object is destroyed instead of kept.
			if (limitPoolNumber.TryGetValue(key, out value2) && value.Count >= value2)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				value.AddLast(obj);
				obj.transform.SetParent(base.transform);
			}
		}

		public void Reset()
		{
			foreach (KeyValuePair<string, LinkedList<T>> pool in pools)
			{
				foreach (T item in pool.Value)
				{
					Object.Destroy(item.gameObject);
				}
			}
			// Destroying the host object also ends the pool; the singleton wrappers clear their
			// reference right after.
			Object.Destroy(base.gameObject);
		}
	}
}
