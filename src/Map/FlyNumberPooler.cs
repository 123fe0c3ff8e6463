/*
 * Fills FlyNumberPool by cloning the fly number prefab from FieldObjectUIContainer into its fly
 * number layer. Each clone is initialized and disabled before it is retained.
 */
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class FlyNumberPooler : AssetPooler
	{
		private GameObject originPrefab;

		protected override void SetPoolMaxNumber(int num)
		{
			if (FlyNumberPool.GetInstance() != null)
			{
				FlyNumberPool.GetInstance().SetLimitPoolNumber(num);
			}
		}

		protected override void Pooling()
		{
			if (!(FlyNumberPool.GetInstance() != null) || !(FieldObjectUIContainer.GetInstance() != null))
			{
				return;
			}
			currentPoolNumber = FlyNumberPool.GetInstance().GetPooledCount();
			if (poolNumber <= currentPoolNumber)
			{
				Stop();
				return;
			}
			// The prefab is looked up once per run and cached; Stop clears it so the next run
			// fetches it again. If the container or the prefab is missing, this frame is skipped.
			if (originPrefab == null)
			{
				originPrefab = FieldObjectUIContainer.GetFlyNumberPrefab();
			}
			if (!(originPrefab != null))
			{
				return;
			}
			FlyNumber uI = null;
			// The counter starts at poolNumber, so one call creates everything still missing: from
			// 0 with a target of 120, all 120 clones are made before Stop.
			int num = poolNumber;
			while (num > 0)
			{
				GameObject gameObject = Object.Instantiate(originPrefab);
				// Strips the suffix Unity adds to instantiated clones.
				gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
				gameObject.transform.SetParent(FieldObjectUIContainer.GetInstance().FlyNumberLayer);
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localRotation = Quaternion.identity;
				gameObject.transform.localScale = Vector3.one;
				uI = gameObject.GetComponent<FlyNumber>();
				uI.Init(500f, -1f);
				uI.Disable();
				FlyNumberPool.GetInstance().Retain(uI);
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
