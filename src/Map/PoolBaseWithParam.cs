/*
 * Persistent keyed pool that keeps a FIFO object list and an optional cap for each key, plus one
 * scriptable parameter per key. Retain registers the parameter the first time a key is seen and
 * pools the object. TryGetValue returns the parameter together with the oldest object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public abstract class PoolBaseWithParam<T, U> : MonoBehaviour where T : MonoBehaviour where U : ScriptableObject
	{
		private Dictionary<string, int> limitPoolNumber;

		/// <summary>
		/// Protected so subclasses can walk the pooled objects, as the effect pool does in its
		/// Reset.
		/// </summary>
		protected Dictionary<string, LinkedList<T>> objectsPool;

		private Dictionary<string, U> scriptableObjectsPool;

		private void Awake()
		{
			limitPoolNumber = new Dictionary<string, int>();
			objectsPool = new Dictionary<string, LinkedList<T>>();
			scriptableObjectsPool = new Dictionary<string, U>();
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
				limitPoolNumber[key] = max;
			}
		}

		public virtual bool TryGetValue(string key, out T obj, out U param)
		{
			obj = (T)null;
			param = (U)null;
			// An object is handed out only for a key whose parameter was registered by Retain.
			if (string.IsNullOrEmpty(key) || !scriptableObjectsPool.TryGetValue(key, out param))
			{
				return false;
			}
			LinkedList<T> value;
			// By this point param is already set, so a false result can still carry the key's
			// parameter.
			if (!objectsPool.TryGetValue(key, out value) || value.Count <= 0)
			{
				return false;
			}
			obj = value.First.Value;
			value.RemoveFirst();
			return true;
		}

		public virtual void Retain(string key, T obj, U param)
		{
			if (string.IsNullOrEmpty(key))
			{
				Debug.LogError("Key name is null or empty!!");
				return;
			}
			// The first parameter seen for a key is kept; later ones for the same key are ignored.
			if (!scriptableObjectsPool.ContainsKey(key))
			{
				scriptableObjectsPool[key] = param;
			}
			LinkedList<T> value;
			if (!objectsPool.TryGetValue(key, out value))
			{
				value = new LinkedList<T>();
				objectsPool[key] = value;
			}
			int value2;
			if (limitPoolNumber.TryGetValue(key, out value2) && value.Count >= value2)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				value.AddLast(obj);
				obj.transform.SetParent(base.gameObject.transform);
			}
		}

		public virtual void Reset()
		{
			foreach (KeyValuePair<string, LinkedList<T>> item in objectsPool)
			{
				foreach (T item2 in item.Value)
				{
					Object.Destroy(item2.gameObject);
				}
			}
			Object.Destroy(base.gameObject);
		}
	}
}
