/*
 * Persistent singleton FIFO pool of fly text objects, capped at 5 by default. SetLimitPoolNumber
 * trims the oldest entries past a new cap, Retain destroys objects that arrive when the pool is at
 * the cap, and TryGet returns the oldest live one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class FlyTextPool : MonoBehaviour
	{
		private static FlyTextPool instance;

		private LinkedList<FlyText> pool;

		private int limitPoolNumber;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("FlyTextPool");
				instance = gameObject.AddComponent<FlyTextPool>();
			}
		}

		public static FlyTextPool GetInstance()
		{
			return instance;
		}

		public static void DestroyInstance()
		{
			if (instance != null)
			{
				instance.Reset();
				instance = null;
			}
		}

		private void Awake()
		{
			pool = new LinkedList<FlyText>();
			Object.DontDestroyOnLoad(base.gameObject);
			limitPoolNumber = 5;
		}

		public void SetLimitPoolNumber(int max)
		{
			limitPoolNumber = max;
			if (pool != null)
			{
				// Example: with 8 pooled, setting the cap to 5 removes and destroys the 3 oldest.
				while (pool.Count > limitPoolNumber)
				{
					FlyText value = pool.First.Value;
					pool.RemoveFirst();
					if (value != null)
					{
						Object.Destroy(value.gameObject);
					}
				}
			}
		}

		public int GetPooledCount()
		{
			if (pool == null)
			{
				return 0;
			}
			return pool.Count;
		}

		public bool TryGet(out FlyText obj)
		{
			obj = null;
			// Destroyed entries compare equal to null and are discarded; the loop ends at the
			// first live object or when the pool is empty.
			while (obj == null && pool.Count > 0)
			{
				obj = pool.First.Value;
				pool.RemoveFirst();
			}
			return obj != null;
		}

		public void Retain(FlyText obj)
		{
			// The cap is checked against the list count, so a full pool of 5 destroys each further
			// returned object.
			if (pool.Count >= limitPoolNumber)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				pool.AddLast(obj);
			}
		}

		public void Reset()
		{
			foreach (FlyText item in pool)
			{
				if (item != null)
				{
					Object.Destroy(item.gameObject);
				}
			}
			Object.Destroy(base.gameObject);
		}
	}
}
