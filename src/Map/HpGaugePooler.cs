/*
 * Fills HpGaugePool with soldier-type HP gauges created through FieldObjectUIContainer. Each gauge
 * is initialized with a decremental tween and hidden before it is retained.
 */
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class HpGaugePooler : AssetPooler
	{
		private GameObject originPrefab;

		protected override void SetPoolMaxNumber(int num)
		{
			if (HpGaugePool.GetInstance() != null)
			{
				HpGaugePool.GetInstance().SetLimitPoolNumber(num);
			}
		}

		protected override void Pooling()
		{
			if (!(HpGaugePool.GetInstance() != null) || !(FieldObjectUIContainer.GetInstance() != null))
			{
				return;
			}
			// The pool is counted again on each call; if it already holds poolNumber gauges, the
			// pooler stops before loading any prefab.
			currentPoolNumber = HpGaugePool.GetInstance().GetPooledCount();
			if (poolNumber <= currentPoolNumber)
			{
				Stop();
				return;
			}
			if (originPrefab == null)
			{
				originPrefab = FieldObjectUIContainer.GetHpGaugePrefab(FieldObjectUI.ObjectType.Soldier);
			}
			if (!(originPrefab != null))
			{
				return;
			}
			FieldHpGauge fieldHpGauge = null;
			// Counting down from poolNumber, one call builds every missing gauge: a target of 100
			// with 40 pooled creates 60, then stops.
			int num = poolNumber;
			while (num > 0)
			{
				FieldObjectUIContainer.GetInstance().CreateHpGauge(out fieldHpGauge, originPrefab, FieldObjectUI.ObjectType.Soldier);
				fieldHpGauge.Init(FieldGauge.TweenType.Decremental, 100f, 500f, -1f);
				fieldHpGauge.Disappear();
				HpGaugePool.GetInstance().Retain(fieldHpGauge);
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
			// Clearing the cached prefab makes the next run look it up again.
			base.Stop();
			originPrefab = null;
		}
	}
}
