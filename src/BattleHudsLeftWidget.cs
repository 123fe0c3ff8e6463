/*
 * Shows the active character's portrait, HP, SP and buffs on the left of the battle HUD.
 * SetCharacterImage records which deck slot is active and refreshes at once. UpdateCharacter pulls
 * that slot's status and buff list from the map engine. The HP and SP texts are rebuilt only when
 * values differ from the cached ones.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco
{
	public class BattleHudsLeftWidget : Widget 
	{
		public UIImage thumbnail;
		public UIImage helperMark;
		public UIImage charaFrameHelper;
		public UIImage elementFrameHelper;
		public UIImage elementFrame;
			
		public UIImage elementColor;
		public UIImage currentCharaSpGaugeBar;
		public UIGauge currentCharaSpGauge;
		public UIText currentCharaSpValue;
		public UIImage currentCharaHpGaugeBar;
		public UIGauge currentCharaHpGauge;
		public UIText currentCharaHpValue;
		public UIText currentCharaBuffText;
		public RectTransform currentChara;
		public RectTransform currentCharaBuff;

		BattleController battleController;
		UIBattleCharaButton currentCharaButton;
		int currentPlayCharacterDeckIndex;
		/// <summary>
		/// Scale used to turn spPercent into a value and back into a displayed percent.
		/// </summary>
		const int SP_MAX = 1000;
		int preHp;
		int preMaxHp;
		int preSpPercent;
		void Awake() {
			// -1 makes the first SetHpSpValue call write both texts.
			preHp = -1;
			preMaxHp = -1;
			preSpPercent = -1;
			currentCharaButton = currentChara.GetComponent<UIBattleCharaButton>();
			currentCharaButton.InitForMain();
		}

		public void SetBattleController(BattleController controller)
		{
			this.battleController = controller;
		}

		public void SetCharacterImage(int deckIndex, bool helperFlag, UIBattleImagePool.IconSet iconSet)
		{
			this.currentPlayCharacterDeckIndex = deckIndex;
			currentCharaButton.SetCharacter(deckIndex, helperFlag, iconSet);
			UpdateCharacter();
		}

		void SetCharacterHpSp(MapEngine.FieldObjectStatus status)
		{
			currentCharaButton.UpdateHpSp(status, null);
			SetHpSpValue(status);
		}

		void SetHpSpValue(MapEngine.FieldObjectStatus status){
			if (status.hp != preHp || status.maxHp != preMaxHp) {
				preHp = status.hp;
				preMaxHp = status.maxHp;
				try {
					// HP is written with thousands separators, current and max in different
					// colours, e.g. 1,234/5,000.
					currentCharaHpValue.text = UIUtility.AddColorTag(string.Format("{0}", preHp.ToString("#,0")), UIUtility.UIColor_fff499);
					currentCharaHpValue.text += "/";
					currentCharaHpValue.text += UIUtility.AddColorTag(string.Format("{0}", preMaxHp.ToString("#,0")), UIUtility.UIColor_ffffff);
				} catch (System.Exception e) {
					Debug.LogError(string.Format("unexpeted error is occured: hp is {0}, maxHp is {1}, {2}", preHp, preMaxHp, e.ToString()));
				}
			}
			if (status.spPercent != preSpPercent) {
				preSpPercent = status.spPercent;
				try {
					// spPercent is scaled to 0..1000, rounded up, and divided back to a whole
					// percent; for example, 57 shows as 57%.
					int spValue = Mathf.CeilToInt(status.spPercent * 0.01f * SP_MAX);
					currentCharaSpValue.text = string.Format("{0}%", 100 * spValue / SP_MAX);
				} catch (System.Exception e){
					Debug.LogError(string.Format("unexpeted error is occured: spPercent is {0}, {1}", preSpPercent, e.ToString()));
				}
			}
		}

		public void UpdateCharacter()
		{
			MapEngine mapEngine = MapEngine.SharedInstance();
			MapEngine.FieldObjectStatus status;
			
			int deckIndex = this.currentPlayCharacterDeckIndex;
			// If the map engine has no status for the slot, nothing is updated.
			if (mapEngine.TryGetPlayerCharacterStatusByDeckIndex(deckIndex, out status)) {
				SetCharacterHpSp(status);

				// Only true when hpPercent is above 0.
				if(status.hpPercent > 0) {
					// A hpPercent of zero leaves the button's state as it was.
					currentCharaButton.Alive();
				}

				System.Collections.Generic.HashSet<int> buffs;
				// With a buff list the buff panel is shown and filled; otherwise all buffs are
				// cleared and the panel is hidden.
				if(mapEngine.TryGetPlayerCharactersBuffListByDeckIndex(deckIndex, out buffs)) {
					currentCharaButton.charaStatus.UpdateBuff(buffs);
					currentCharaBuff.gameObject.SetActive(true);
				} else {
					currentCharaButton.charaStatus.ClearBuffAll();
					currentCharaBuff.gameObject.SetActive(false);
				}
			}
		}
	}
}
