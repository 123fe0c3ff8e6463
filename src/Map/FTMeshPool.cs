/*
 * Persistent singleton FIFO pool of mesh field objects, capped at 400 by default. Retain adds
 * returned objects up to the cap and reparents them under the pool. TryGet hands out the oldest
 * one, and RefreshPoolObj reinitializes everything still pooled with a new mesh list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class FTMeshPool : MonoBehaviour
	{
		private static FTMeshPool instance;

		private LinkedList<MeshFieldObject> pool = new LinkedList<MeshFieldObject>();

		private int limitPoolNumber = 400;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("FTMeshPool");
				instance = gameObject.AddComponent<FTMeshPool>();
			}
		}

		public static FTMeshPool GetInstance()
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
			pool = new LinkedList<MeshFieldObject>();
			Object.DontDestroyOnLoad(base.gameObject);
		}

		public void SetLimitPoolNumber(int max)
		{
			limitPoolNumber = max;
		}

		public int GetPoolCount()
		{
			return pool.Count;
		}

		public void RefreshPoolObj(List<MeshAssetKeys> meshes)
		{
			foreach (MeshFieldObject item in pool)
			{
				item.InitCommon();
				item.SetUseMeshes(meshes);
				item.Restart();
			}
		}

		public bool TryGet(out MeshFieldObject obj)
		{
			obj = null;
			if (pool.Count <= 0)
			{
				return false;
			}
			obj = pool.First.Value;
			pool.RemoveFirst();
			return true;
		}

		public void Retain(MeshFieldObject obj)
		{
			// At the cap the object is destroyed instead of pooled, so Retain never grows the pool
			// past limitPoolNumber.
			if (pool.Count >= limitPoolNumber)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				pool.AddLast(obj);
				obj.transform.SetParent(base.transform);
			}
		}

		public void Reset()
		{
			// The pool's own game object is destroyed as well; DestroyInstance then clears the
			// static reference.
			foreach (MeshFieldObject item in pool)
			{
				Object.Destroy(item.gameObject);
			}
			Object.Destroy(base.gameObject);
		}
	}
}
