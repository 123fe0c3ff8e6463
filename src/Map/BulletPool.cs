/*
 * Scene-independent singleton pool of bullet models kept per key with their parameters.
 * DestroyInstance destroys every pooled bullet and the host object through Reset, then clears the
 * reference so CreateInstance can build a new one.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class BulletPool : PoolBaseWithParam<BulletModel, BulletParameter>
	{
		private static BulletPool instance;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("BulletPool");
				instance = gameObject.AddComponent<BulletPool>();
			}
		}

		public static BulletPool GetInstance()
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
