/*
 * Singleton pool of item models kept per key. CreateInstance builds it once, and DestroyInstance
 * destroys the pooled models and the host object, then clears the reference.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class ItemModelPool : PoolBase<ItemModel>
	{
		private static ItemModelPool instance;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("ItemModelPool");
				instance = gameObject.AddComponent<ItemModelPool>();
			}
		}

		public static ItemModelPool GetInstance()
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
	}
}
