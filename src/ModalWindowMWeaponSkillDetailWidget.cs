/*
 * Shows a weapon's passive skills with its icon, name, skill level and a progress gauge toward the
 * next skill level. The list covers every skill of the last evolution stage, marking those the
 * current weapon lacks as locked. Rows are made by writing text into the skillListItem template
 * and cloning it, and the clones are tracked in skillListItems for the next clear. Their summed
 * heights decide whether the scroll view scrolls vertically.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

//****************************************************************
// スキル詳細ウィンドウM
//****************************************************************
namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMWeaponSkillDetailWidget : Widget
	{
		// inspector variables
		public UIImage underShadow;
		public UIImage slider;
		public RectTransform skillListContainer;
		public UIScrollView skillList;
		public UIText passiveSkillDescription;
		public UIText passiveSkillName;
		public UIText lvLabel;
		public UIText lvValue;
		public UIText evolutionLock;
		public RectTransform locked;
		public RectTransform skillListItem;
		public CommonIconWidget weaponIcon;
		public UIText levelLabel;
		public UIText weaponName;
		public UIImage skillGaugeIcon1On;
		public UIImage skillGaugeIcon1Off;
		public RectTransform weapon;
		public Jalsato.Service.Common.UIGauge passiveSkillExpGauge;

		/// <summary>
		/// Created in Awake; holds the clones so ClearSkllList can destroy exactly the rows this
		/// widget added.
		/// </summary>
		private List<GameObject> skillListItems;

		/// <summary>
		/// Floor for any nonzero gauge fill, so very small progress is still visible.
		/// </summary>
		private const float PASSIVE_SKILL_EXP_GAUGE_MIN_VALUE = 0.05f;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		private void Awake()
		{
			this.skillListItems = new List<GameObject>();
		}

		private void ClearSkllList()
		{
			for (int i = 0; i < this.skillListItems.Count; ++i)
			{
				GameObject.Destroy(this.skillListItems[i]);
			}
			this.skillListItems.Clear();
		}

		/// <summary>
		/// Writes name, description and lock state into the template, then clones it, so each copy
		/// keeps the values present at cloning time. Returns the template's LayoutElement minHeight
		/// as the row height used for the scroll decision.
		/// </summary>
		private float AddSkillListItem(string name, string description, bool unlocked)
		{
			passiveSkillName.text = name;
			passiveSkillDescription.text = description;
			locked.gameObject.SetActive(!unlocked);
			
			GameObject item = GameObject.Instantiate(this.skillListItem.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.SetActive(true);
			this.skillListItems.Add(item);
			return skillListItem.GetComponent<LayoutElement>().minHeight;
		}

		public void Initialize(IWeapon weapon)
		{
			this.weaponIcon.InitializeWeaponMode(weapon);
			this.weaponIcon.DisableTap();
			weaponName.text = MasterText.Localize(weapon.masterWeapon.name);
			lvValue.text = weapon.level.ToString();

			this.skillListItem.gameObject.SetActive(false);
			this.ClearSkllList();
			
			lvValue.text = weapon.skillLevel.ToString();
			int currentLevelLimit = 0;
			// At skill level 1, the current-level threshold is taken as 0 rather than queried.
			if (weapon.skillLevel > 1)
			{
				currentLevelLimit = weapon.my.GetRequiredSkillExpToLevel(weapon.skillLevel);
			}
			int nextLevelLimit = weapon.my.GetRequiredSkillExpToLevel(weapon.skillLevel + 1);
			// requiredExp is the experience gained inside the current level, and levelExp is that
			// level's full span. Example: thresholds 100 and 300 with skillExp 110 give 10/200 =
			// 0.05; with skillExp 105, 0.025 is raised to 0.05.
			int requiredExp = weapon.skillExp - currentLevelLimit;
			int levelExp = nextLevelLimit - currentLevelLimit;
			if (requiredExp > 0)
			{
				float t = ((float)requiredExp/(float)levelExp);
				this.passiveSkillExpGauge.value = Mathf.Max(t, PASSIVE_SKILL_EXP_GAUGE_MIN_VALUE);
				this.skillGaugeIcon1On.gameObject.SetActive(true);
			}
			else
			{
				// With no progress in the current level, the gauge is empty and the lit gauge icon
				// is hidden.
				this.passiveSkillExpGauge.value = 0f;
				this.skillGaugeIcon1On.gameObject.SetActive(false);
			}
			
			var layout = this.skillListContainer.GetComponent<VerticalLayoutGroup>();
			
			// Content height starts at the layout's top padding, and each row then adds its height
			// plus the group spacing.
			float verticalContentSize = layout.padding.top;

			// 現在習得済のパッシブスキルを調べる
			Dictionary<int, Master.PassiveSkill.Element> list = new Dictionary<int, Master.PassiveSkill.Element>();
			foreach (var m in weapon.masterWeapon.GetMasterPassiveSkills())
			{
				// Dictionary.Add throws on a repeated key, so this expects the current weapon's
				// passive skills to have distinct ids.
				list.Add(m.id, m);
			}

			// このマスターの武器に設定されているパッシブスキルを、進化前の武器と比べて表示されない場合はロック状態で表示する。
			var skillids2 = weapon.masterWeapon.GetLastEvolveToMasterWeapon().GetMasterPassiveSkills();
			foreach (var skillElem in skillids2)
			{
				// Skills of the final evolution that the current weapon already has are unlocked;
				// the rest show the lock overlay.
				bool unlocked = list.ContainsKey(skillElem.id);
				
				verticalContentSize += this.AddSkillListItem(skillElem.localizedName, skillElem.GetDescription(weapon.skillLevel, MasterExchange.GetWeaponSkillLevelMax()), unlocked);

				verticalContentSize += layout.spacing;
			}


			var scrollArea = (this.skillList.transform as RectTransform).rect.height;

			// Scrolling and the scrollbar are enabled only when the rows outgrow the view.
			// Example: padding 10 with two 80-high rows and spacing 5 gives 180, which scrolls in
			// a 150-high view.
			if ( verticalContentSize > scrollArea)
			{
				skillList.vertical = true;
				skillList.verticalScrollbar.gameObject.SetActive(true);
			}
			else
			{
				skillList.vertical = false;
				skillList.verticalScrollbar.gameObject.SetActive(false);
			}
		}
	}
}
