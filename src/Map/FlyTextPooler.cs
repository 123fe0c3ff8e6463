/*
 * Fills FlyTextPool with fly text objects that FieldObjectUIContainer builds from a cached prefab.
 * Each object is initialized and disabled before it is retained, and Stop also drops the cached
 * prefab.
 */
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class FlyTextPooler : AssetPooler
	{
		private GameObject originPrefab;

		protected override void SetPoolMaxNumber(int num)
		{
			if (FlyTextPool.GetInstance() != null)
			{
				FlyTextPool.GetInstance().SetLimitPoolNumber(num);
			}
		}

		protected override void Pooling()
		{
			if (!(FlyTextPool.GetInstance() != null) || !(FieldObjectUIContainer.GetInstance() != null))
			{
				return;
			}
			// If the pool is already at its target, the pooler stops at once without loading the
			// prefab.
			currentPoolNumber = FlyTextPool.GetInstance().GetPooledCount();
			if (poolNumber <= currentPoolNumber)
			{
				Stop();
				return;
			}
			if (originPrefab == null)
			{
				originPrefab = FieldObjectUIContainer.GetFlyTextPrefab();
			}
			if (!(originPrefab != null))
			{
				return;
			}
			FlyText uI = null;
			// Starting from poolNumber lets one call create every missing object: with a target of
			// 5 and 2 pooled, three are made and the pooler stops.
			int num = poolNumber;
			while (num > 0)
			{
				FieldObjectUIContainer.GetInstance().CreateFlyText(out uI, originPrefab);
				uI.Init(500f, -1f);
				uI.Disable();
				FlyTextPool.GetInstance().Retain(uI);
				currentPoolNumber++;
				if (poolNumber <= currentPoolNumber)
				{
					Stop();
					break;
				}
				num--;
			}
		}

		public override void Stop()
		{
			base.Stop();
			originPrefab = null;
		}
	}
}
