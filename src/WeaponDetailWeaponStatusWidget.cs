/*
 * Fills a weapon detail panel from its master record and, for a weapon the player owns, from its
 * experience. Init stores the weapon id and skill level first, because the skill info button opens
 * a modal with them, then stops early if no master record exists. Level, stats, rarity width,
 * skill name and evolution icons come from master data. The two gauges and remaining-exp texts are
 * computed only for an owned weapon and cleared otherwise.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;


namespace Jalsato.Service.Noraneco {

public class WeaponDetailWeaponStatusWidget : Widget {
	/// <summary>
	/// Width per rarity star; the tiled star image is widened to this times rarity, e.g. rarity 3
	/// gives 204.
	/// </summary>
	private const float RARE_START_WIDTH = 68f;
	
	public UIImage rareStar;

	public RectTransform frame;

	public UIText weaponSkillName;

	public UIText weaponSkillGradeUpNum;

	public UIText weaponSkillLvValue;

	public UIImage skillExpGaugeBar;

	public UIGauge weaponSkillGauge;

	public UIText weaponSkillLabel;

	public CommonButtonWidget weaponSkillInfo;

	public RectTransform weaponSkill;

	public UIImage statusBg;

	public UIText criticalValue;

	public UIText criticalLabel;

	public RectTransform critical;

	public UIText defenseValue;

	public UIText defenseLabel;

	public RectTransform defense;

	public UIText attackValue;

	public UIText attackLabel;

	public RectTransform attack;

	public UIText restExpValue;

	public UIImage expGaugeBar;

	public UIGauge expGauge;

	public UIText lvValue;

	public RectTransform lv;

	public UIImage evolutionIcon3Off;

	public UIImage evolutionIcon3On;

	public RectTransform evolutionIcon3;

	public UIImage evolutionIcon2Off;

	public UIImage evolutionIcon2On;

	public RectTransform evolutionIcon2;

	public UIImage evolutionIcon1Off;

	public UIImage evolutionIcon1On;

	public RectTransform evolutionIcon1;

	public UIText evolutionLabel;

	public RectTransform evolution;

	public UIImage[] evolveOffIcons;

	public UIImage[] evolveOnIcons;

	private int masterWeaponId;

	private int skillLevel;

	public void Init(int masterWeaponId, int level, int skillLevel, int attack, int defense, int critical, IWeapon weapon)
	{
		this.masterWeaponId = masterWeaponId;
		this.skillLevel = skillLevel;
		var masterWeapon = Master.Weapon.Get(masterWeaponId);
		if (masterWeapon == null)
		{
			return;
		}
		// E.g. level 5 with max 50 shows a colored "Lv.5" followed by "/50".
		this.lvValue.text = string.Format("{0}/{1}", UIUtility.AddColorTag("Lv." + level, UIUtility.UIColor_LightYellow), masterWeapon.maxLevel);

		// N0 formats with digit grouping and no decimals, e.g. 12345 as 12,345 in many cultures.
		this.attackValue.text = attack.ToString("N0");
		this.defenseValue.text = defense.ToString("N0");
		this.criticalValue.text = critical.ToString("N0");
		this.rareStar.type = UnityEngine.UI.Image.Type.Tiled;
		Vector2 size = this.rareStar.rectTransform.sizeDelta;
		size.x = RARE_START_WIDTH * masterWeapon.rarity;
		this.rareStar.rectTransform.sizeDelta = size;

		this.weaponSkillName.text = UIUtility.GetWeaponPassiveSkillNames(masterWeaponId, skillLevel);
		this.weaponSkillLvValue.text = string.Format("{0}/{1}", UIUtility.AddColorTag("Lv." + skillLevel, UIUtility.UIColor_LightYellow), MasterExchange.GetWeaponSkillLevelMax());
		this.SetEvolutionCount(masterWeapon.GetEvolvedCount(), masterWeapon.GetMaxEvolvedCount());
		this.weaponSkillInfo.button.onUpAction = ShowWeaponSkillDetail;

		if ((weapon != null) && weapon.IsMy())
		{
			var remainingExp = 0;
			var expRate = 1f;
			// At max level the gauge stays full and the remaining exp stays 0.
			if (level < masterWeapon.maxLevel)
			{
				var currentExpRequired = weapon.my.GetRequiredExpToLevel(level);
				var nextLevelExpRequired = weapon.my.GetRequiredExpToLevel(level + 1);
				// Progress within the current level, e.g. 100 exp needed for this level, 200 for
				// the next and 150 held gives 0.5 with 50 remaining.
				expRate = (float)(weapon.exp - currentExpRequired) / (nextLevelExpRequired - currentExpRequired);
				remainingExp = nextLevelExpRequired - weapon.exp;
			}
			this.expGauge.value = expRate;
			this.restExpValue.text = string.Format("あと {0}", UIUtility.AddColorTag(remainingExp.ToString("N0"), Color.white));
			
			var currentSkillExpRequired = 0;
			var nextSkillLevelExpRequired = 0;
			// Below max skill level the text shows progress over the span of the level, e.g.
			// 30/100; at max it shows MAX and a full gauge.
			if (weapon.skillLevel < MasterExchange.GetWeaponSkillLevelMax())
			{
				currentSkillExpRequired = weapon.my.GetRequiredSkillExpToLevel(weapon.skillLevel);
				nextSkillLevelExpRequired = weapon.my.GetRequiredSkillExpToLevel(weapon.skillLevel + 1);
				this.weaponSkillGradeUpNum.text = string.Format("{0}/{1}", weapon.skillExp - currentSkillExpRequired, nextSkillLevelExpRequired - currentSkillExpRequired);
				this.weaponSkillGauge.value = (float)(weapon.skillExp - currentSkillExpRequired) / (nextSkillLevelExpRequired - currentSkillExpRequired);
			}
			else
			{
				this.weaponSkillGradeUpNum.text = "MAX";
				this.weaponSkillGauge.value = 1f;
			}
			
			var restExp = 0;
			if (weapon.skillLevel < MasterExchange.GetWeaponSkillLevelMax())
			{
				restExp = weapon.my.GetRequiredSkillExpToLevel(weapon.skillLevel + 1) - weapon.skillExp;
			}
			// Replaces the text set above with the remaining skill exp, which stays 0 at max skill
			// level.
			this.weaponSkillGradeUpNum.text = string.Format("{0}{1}", UIUtility.AddColorTag("あと ", UIUtility.UIColor_LightBlue), restExp);
		}
		else
		{
			this.expGauge.value = 0f;
			this.restExpValue.text = string.Empty;
			this.weaponSkillGauge.value = 0f;
			this.weaponSkillGradeUpNum.text = string.Empty;
		}

		return;
	}

	private void ShowWeaponSkillDetail()
	{
		var controller = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
		// A high sorting order so the modal canvas sorts above canvases with a lower order.
		controller.gameObject.GetComponent<Canvas>().sortingOrder = 9012;
		controller.SetWeaponSkillDetailMode(
			this.masterWeaponId,
			this.skillLevel);
	}
	
	private void SetEvolutionCount(int current, int max)
	{
		// Off icons mark available evolution slots and on icons the slots reached, e.g. current 1
		// and max 3 shows three off icons and one on icon; slots beyond each array's length are
		// not shown.
		for (int i = 0; i < this.evolveOffIcons.Length; i++)
		{
			this.evolveOffIcons[i].gameObject.SetActive(i < max);
		}

		for (int i = 0; i < this.evolveOnIcons.Length; i++)
		{
			this.evolveOnIcons[i].gameObject.SetActive(i < current);
		}
	}
}
}
