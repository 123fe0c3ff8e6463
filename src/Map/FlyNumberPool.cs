/*
 * Persistent singleton FIFO pool of fly number UI objects with a cap of 200 by default. Retain
 * pools an object while the pool is under the cap and destroys it otherwise. TryGet returns the
 * oldest entry that is still alive.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class FlyNumberPool : MonoBehaviour
	{
		private static FlyNumberPool instance;

		private LinkedList<FlyNumber> pools;

		private int limitPoolNumber;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("FlyNumberPool");
				instance = gameObject.AddComponent<FlyNumberPool>();
			}
		}

		public static FlyNumberPool GetInstance()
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
			pools = new LinkedList<FlyNumber>();
			Object.DontDestroyOnLoad(base.gameObject);
			limitPoolNumber = 200;
		}

		public void SetLimitPoolNumber(int max)
		{
			limitPoolNumber = max;
			if (pools != null)
			{
				// Lowering the cap trims the oldest entries at once. Example: with 200 pooled and
				// the cap set to 120, the first 80 are removed and destroyed.
				while (pools.Count > limitPoolNumber)
				{
					FlyNumber value = pools.First.Value;
					pools.RemoveFirst();
					if (value != null)
					{
						Object.Destroy(value.gameObject);
					}
				}
			}
		}

		public int GetPooledCount()
		{
			if (pools == null)
			{
				return 0;
			}
			return pools.Count;
		}

		public bool TryGet(out FlyNumber obj)
		{
			bool result = false;
			obj = null;
			// Entries whose objects were destroyed elsewhere compare equal to null under Unity's
			// overloaded equality and are dropped; false means no live entry remained.
			while (!result && pools.Count > 0)
			{
				obj = pools.First.Value;
				pools.RemoveFirst();
				result = obj != null;
			}
			return result;
		}

		public void Retain(FlyNumber obj)
		{
			if (pools.Count >= limitPoolNumber)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				// Unlike the mesh pool, the object keeps its current parent.
				pools.AddLast(obj);
			}
		}

		public void Reset()
		{
			foreach (FlyNumber pool in pools)
			{
				if (pool != null) Object.Destroy(pool.gameObject);
			}
			Object.Destroy(base.gameObject);
			pools.Clear();
		}
	}
}
