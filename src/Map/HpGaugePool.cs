/*
 * Persistent singleton FIFO pool of field HP gauges, capped at 100 by default. Retain keeps a
 * gauge while the pool is under the cap and destroys it otherwise. TryGet hands out the oldest
 * gauge that is still alive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class HpGaugePool : MonoBehaviour
	{
		private static HpGaugePool instance;

		private LinkedList<FieldHpGauge> pools;

		private int limitPoolNumber;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("HpGaugePool");
				instance = gameObject.AddComponent<HpGaugePool>();
			}
		}

		public static HpGaugePool GetInstance()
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
			pools = new LinkedList<FieldHpGauge>();
			Object.DontDestroyOnLoad(base.gameObject);
			limitPoolNumber = 100;
		}

		public void SetLimitPoolNumber(int max)
		{
			limitPoolNumber = max;
			if (pools != null)
			{
				// Trims the oldest entries until the count fits; with 120 pooled and a cap of 100,
				// twenty are destroyed.
				while (pools.Count > limitPoolNumber)
				{
					FieldHpGauge value = pools.First.Value;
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

		public bool TryGet(out FieldHpGauge obj)
		{
			bool result = false;
			obj = null;
			// Skips entries destroyed while pooled, which compare equal to null in Unity; obj is
			// null whenever false is returned.
			while (!result && pools.Count > 0)
			{
				obj = pools.First.Value;
				pools.RemoveFirst();
				result = obj != null;
			}
			return result;
		}

		public void Retain(FieldHpGauge obj)
		{
			if (pools.Count >= limitPoolNumber)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				pools.AddLast(obj);
			}
		}

		public void Reset()
		{
			// Destroys the live gauges, then the host object, and finally empties the list.
			foreach (FieldHpGauge pool in pools)
			{
				if (pool != null)
				{
					Object.Destroy(pool.gameObject);
				}
			}
			Object.Destroy(base.gameObject);
			pools.Clear();
		}
	}
}
