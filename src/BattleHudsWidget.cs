/*
 * Keeps the battle HUD's treasure and point labels in step with BattleScene.statistics. Start
 * whitens the three labels, looks up both icon rects by child path, then refreshes every counter.
 * Each Update method rereads the shared statistics, so callers invoke it after a value changes.
 * The treasure updates also play a pickup sound whenever the count is nonzero, which includes the
 * first refresh from Start.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleHudsWidget : Widget
	{
		/*---------------------------
         * 		通貨
         ---------------------------*/
		public UIText commonItemValue;
		public RectTransform commonItem;
		public UIText weaponItemValue;
		public RectTransform weaponItem;

		/*---------------------------
         * 		ポイント
         ---------------------------*/
		public UIText scoreValue;
		public RectTransform scoreItem;

		private int itemNum;
		private int rareItemNum;
		private int scTotal;

		private GameObject[] stars;

		public void Start()
		{
			this.scoreValue.color = Color.white;
			this.commonItemValue.color = Color.white;
			this.weaponItemValue.color = Color.white;

			// These lookups overwrite any rects assigned in the inspector, and GetComponent is
			// called on a null result if a child path is missing.
			this.commonItem = this.transform.FindChild("commonItem/commonItemIcon").GetComponent<RectTransform>();
			this.weaponItem = this.transform.FindChild("weaponItem/weaponItemIcon").GetComponent<RectTransform>();

			this.InitHudsParameter();
		}

		private void InitHudsParameter()
		{
			this.UpdateCommonTreasureCount();
			this.UpdateWeaponTreasureCount();
			this.UpdateScoreTotal();
		}

		public void UpdateWeaponTreasureCount()
		{
			// Any nonzero count plays the sound, not only an increase, so calling this again with
			// an unchanged count plays it again.
			if (BattleScene.statistics.WeaponTreasureCount != 0) {
				NoranecoSoundEngine.GetInstance().Play(NoranecoSoundEngine.CueSheet.SE.se_common_test_get_item_n, false, 0.5f);
			}
			weaponItemValue.text = BattleScene.statistics.WeaponTreasureCount.ToString();
		}

		public void UpdateCommonTreasureCount()
		{
			if (BattleScene.statistics.CommonTreasureCount != 0) {
				NoranecoSoundEngine.GetInstance().Play(NoranecoSoundEngine.CueSheet.SE.se_common_test_get_item_r, false, 0.5f);
			}
			commonItemValue.text = BattleScene.statistics.CommonTreasureCount.ToString();
		}

		public void UpdateScoreTotal()
		{
			this.scoreValue.text = BattleScene.statistics.Point.ToString();
		}
	}
}
