/*
 * Builds the scrolling skill-detail list for a character (active skill, passive skills, special
 * attack) or a weapon (passive skills only). It clones hidden header and node templates into
 * skillListContainer. Each Initialize method first hides the templates and clears the container,
 * then adds headers and nodes in display order, since sibling order is list order. For characters,
 * it then starts the UIUtility.InitializeVerticalScroll coroutine, which fits the scroll view to
 * what was added. Helper mode reuses character mode with the helper character's values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//****************************************************************
// スキル詳細ウィンドウM
//****************************************************************
namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMSkillDetailWidget : Jalsato.Service.Common.Widget
	{
		// inspector variables
		public RectTransform skillListContainer;
		/// <summary>
		/// Scroll view that UIUtility.InitializeVerticalScroll configures once the container has
		/// been filled.
		/// </summary>
		public Jalsato.Service.Common.UIScrollView skillList;
		public Jalsato.Service.Common.UIText passiveSkillDescription;
		public Jalsato.Service.Common.UIText passiveSkillName;
		public Jalsato.Service.Common.UIImage lockIcon;
		public Jalsato.Service.Common.UIText evolutionLock;
		public RectTransform locked;
		/// <summary>
		/// The list entry fields stand beside the clone templates used here; only the three title
		/// transforms and skillListNode are instantiated below.
		/// </summary>
		public RectTransform skillListItem;
		public Jalsato.Service.Common.UIText charaPassiveSkillTitleValue;
		public RectTransform charaPassiveSkillTitle;
		public Jalsato.Service.Common.UIText charaActiveSkillTitleValue;
		public RectTransform charaActiveSkillTitle;
		public RectTransform charaSpecialAttackTitle;
		/// <summary>
		/// Template node cloned for every active, passive and special attack row; it stays inactive
		/// so only its copies appear.
		/// </summary>
		public UISkillDetailListNode skillListNode;
		
		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}
		
		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}
		
		/// <summary>
		/// The templates are deactivated before cloning so the originals never show as extra rows;
		/// each clone is re-enabled explicitly when added.
		/// </summary>
		public void InitializeCharacterSkillMode(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int level, int activeSkillLevel, int passiveSkillLevel)
		{
			this.charaActiveSkillTitle.gameObject.SetActive(false);
			this.charaPassiveSkillTitle.gameObject.SetActive(false);
			this.charaSpecialAttackTitle.gameObject.SetActive(false);
			this.skillListNode.gameObject.SetActive(false);
			// Unity's Destroy takes effect after the current update, so the old rows are still
			// under the container while the new ones are appended in this same call.
			this.ClearListItems();
			
			// アクティブスキル
			var masterCharacterAciveSkill = masterObject.GetMasterCharacterActiveSkill();
			// Sections are appended in a fixed order (active header and row, passive header and
			// rows, special attack header and row), because each Add call parents to the end of
			// the container.
			this.AddActiveSkillHeader();
			// The display name depends on activeSkillLevel, while the description comes straight
			// from the active skill master with no level input.
			this.AddActiveSkillListItem(UIUtility.GetCharacterActiveSkillName(masterObject, activeSkillLevel), Jalsato.Service.Noraneco.Master.MasterText.Localize(masterCharacterAciveSkill.description), masterObject.element);

			// パッシブスキル
			this.AddPassiveSkill(masterObject, level, passiveSkillLevel);
			
			// 必殺技
			var masterCharacterSpecialAttack = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.CharacterSpecialAttack, Jalsato.Service.Noraneco.Master.CharacterSpecialAttack.Element, int>.Get(masterObject.masterCharacterSpecialAttackId);
			
			// Unlike the passive section, the special attack header is added unconditionally,
			// before the master lookup result is used.
			this.AddSpecialAttackHeader();
			this.AddSpacialAttackListItem(Jalsato.Service.Noraneco.Master.MasterText.Localize(masterCharacterSpecialAttack.name), Jalsato.Service.Noraneco.Master.MasterText.Localize(masterCharacterSpecialAttack.description));

			// スクロールに子要素を反映
			StartCoroutine(UIUtility.InitializeVerticalScroll(skillList, skillListContainer));
		}

		/// <summary>
		/// Adds one row per passive skill of the character. The passive header is added only before
		/// the first row that resolves to a master entry, so no header appears when none resolve.
		/// </summary>
		private void AddPassiveSkill(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int level, int passiveSkillLevel)
		{
			bool header = false;
			// コメント作るために、回す
			var valueList = masterObject.GetPassiveSkills();
			int unlockCount = 0;
			for (int i = 0; i < valueList.Count; ++i)
			{
				bool unlocked = true;
				var unlockValue = valueList[i];
				var tmpId = unlockValue.masterPassiveSkillId;
				// When a final passive skill is set (id above zero), that skill replaces the base
				// one in the list and stays locked until level reaches
				// finalPassiveSkillUnlockedLevel. Example: unlock level 50 with level 40 gives a
				// locked row; with level 50 it is unlocked.
				if (unlockValue.finalMasterPassiveSkillId > 0)
				{
					tmpId = unlockValue.finalMasterPassiveSkillId;
					if (level < unlockValue.finalPassiveSkillUnlockedLevel)
					{
						unlocked = false;
					}
				}
				var element = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.PassiveSkill, Jalsato.Service.Noraneco.Master.PassiveSkill.Element, int>.Get(tmpId);
				// Entries whose id has no master element are skipped entirely, so they add no row
				// and do not trigger the header.
				if (element == null) { continue; }
				
				string descriptonLock = string.Empty;
				if (!unlocked)
				{
					// Lockが外れていないか？ 
					descriptonLock = string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_skill_detail_description_required_level"), unlockValue.finalPassiveSkillUnlockedLevel);
				}
				if (!header)
				{
					this.AddPassiveSkillHeader();
					header = true;
				}
				// The description is evaluated at the character's passive skill level against the
				// global character passive level cap.
				this.AddPassiveSkillListItem(UIUtility.GetCharacterPassiveSkillName(element.id, passiveSkillLevel), element.GetDescription(passiveSkillLevel, Jalsato.Service.Noraneco.Master.MasterExchange.GetCharacterPassiveSkillLevelMax()), !unlocked, descriptonLock);
				unlockCount++;
			}
		}

		public void InitializeHelperSkillMode(Jalsato.Service.Noraneco.GameData.Helper helper)
		{
			// Helper mode shows exactly the character view, taking the level, active skill level
			// and passive skill level from the helper's character.
			this.InitializeCharacterSkillMode(helper.character.masterObject, helper.character.level, helper.character.activeSkillLevel, helper.character.passiveSkillLevel);
		}

		public void InitializeWeaponMode(int masterWeaponId, int skillLevel)
		{
			this.charaActiveSkillTitle.gameObject.SetActive(false);
			this.charaPassiveSkillTitle.gameObject.SetActive(false);
			this.charaSpecialAttackTitle.gameObject.SetActive(false);
			this.skillListNode.gameObject.SetActive(false);
			this.ClearListItems();
			
			var masterWeapon1 = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masterWeaponId);
			// On an unknown weapon id, the list has already been cleared, so the window stays
			// empty and no scroll setup coroutine is started.
			if (masterWeapon1 == null)
			{
				Debug.LogError("invalid masterWeaponId:" + masterWeaponId);
				return;
			}

			// パッシブスキル(これから機能解放されるがリストに存在しないので、ここで追加する)
			bool header = false;
			{
				var skillids = masterWeapon1.GetMasterPassiveSkills();
				Dictionary<int, Jalsato.Service.Noraneco.Master.PassiveSkill.Element> currentSkills = new Dictionary<int, Jalsato.Service.Noraneco.Master.PassiveSkill.Element>();
				// Current weapon skills are keyed by id so a repeated id is listed only once; all
				// of them are shown unlocked with no lock text.
				foreach (var skillElem in skillids)
				{
					if (!currentSkills.ContainsKey(skillElem.id))
					{
						currentSkills.Add(skillElem.id, skillElem);
						if (!header)
						{
							this.AddPassiveSkillHeader();
							header = true;
						}
						this.AddPassiveSkillListItem(UIUtility.GetWeaponPassiveSkillName(skillElem.id, skillLevel), skillElem.GetDescription(skillLevel, Jalsato.Service.Noraneco.Master.MasterExchange.GetWeaponSkillLevelMax()), false, string.Empty);
					}
				}

				// Skills of the last evolution stage are compared against the current weapon's
				// set; ones already listed are skipped, and the rest are added with the lock frame
				// shown.
				var skillids2 = masterWeapon1.GetLastEvolveToMasterWeapon().GetMasterPassiveSkills();
				foreach (var skillElem in skillids2)
				{
					bool unlocked = !currentSkills.ContainsKey(skillElem.id);
					
					// ロック文言
					string lockText = string.Empty;
					if (unlocked)
					{
						var weapon = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masterWeapon1.evolveToMasterWeaponId);
						if (weapon != null)
						{
							// The lock text chooses between two localized messages: one when the
							// skill belongs to the very next evolution stage (any of its three
							// skill slots), the other when it comes later. If the next stage
							// cannot be found, the text stays empty.
							if (weapon.masterPassiveSkillId1 == skillElem.id ||
								weapon.masterPassiveSkillId2 == skillElem.id ||
								weapon.masterPassiveSkillId3 == skillElem.id)
							{
								lockText = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_skill_detail_description_required_evolve1");
							}
							else
							{
								lockText = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_skill_detail_description_required_evolve2");
							}
						}

						// No header is added here, so a passive header exists only if the current
						// weapon itself has at least one passive skill.
						this.AddPassiveSkillListItem(UIUtility.GetWeaponPassiveSkillName(skillElem.id, skillLevel), skillElem.GetDescription(skillLevel, Jalsato.Service.Noraneco.Master.MasterExchange.GetWeaponSkillLevelMax()), unlocked, lockText);
					}
				}
			}
			
			StartCoroutine(UIUtility.InitializeVerticalScroll(skillList, skillListContainer));
		}

		private void ClearListItems()
		{
			// Children are gathered into a separate list first, and only then destroyed, rather
			// than destroyed while the container's transforms are being enumerated.
			List<GameObject> childsObjects = new List<GameObject>();
			foreach ( Transform child in skillListContainer.transform )
			{
				childsObjects.Add(child.gameObject);
			}
			
			childsObjects.ForEach(go =>
			{
				GameObject.Destroy(go);
			});
		}

		private void AddActiveSkillHeader()
		{
			var item = GameObject.Instantiate(this.charaActiveSkillTitle.gameObject);
			// Passing false keeps the clone's local layout values instead of preserving its world
			// position under the new parent.
			item.transform.SetParent(skillListContainer.transform, false);
			item.gameObject.SetActive(true);
		}
		
		private void AddPassiveSkillHeader()
		{
			var item = GameObject.Instantiate(this.charaPassiveSkillTitle.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.gameObject.SetActive(true);
		}

		private void AddSpecialAttackHeader()
		{
			var item = GameObject.Instantiate(this.charaSpecialAttackTitle.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.gameObject.SetActive(true);
		}

		/// <summary>
		/// Builds an active skill row: shows the active group with its name and element icon (size
		/// "XS"), hides the passive group and clears every lock visual.
		/// </summary>
		private void AddActiveSkillListItem(string skillName, string description, int element)
		{
			var item = GameObject.Instantiate(this.skillListNode.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.SetActive(true);
			var node = item.GetComponent<UISkillDetailListNode>();
			node.activeSkill.gameObject.SetActive(true);
			
			node.activeSkillName.text = skillName;

			// 属性
			node.SetCharaActiveSkillElement(element, "XS");

			node.passiveSkill.gameObject.SetActive(false);
			node.description.text = description;
			// Alpha 0 hides the lock overlay without deactivating it, while the frame is
			// deactivated outright.
			node.locked.alpha = 0.0f;
			node.lockFrame.gameObject.SetActive(false);
			node.lockDescription.text = string.Empty;
		}

		/// <summary>
		/// The special attack reuses the passive layout, putting its name in the passive name
		/// field; it is never locked.
		/// </summary>
		private void AddSpacialAttackListItem(string skillName, string description)
		{
			var item = GameObject.Instantiate(this.skillListNode.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.SetActive(true);
			var node = item.GetComponent<UISkillDetailListNode>();
			node.activeSkill.gameObject.SetActive(false);
			node.passiveSkill.gameObject.SetActive(true);

			// パッシブは名称がないが、”必殺技”を代用
			node.skillName.text = skillName;
			
			node.description.text = description;
			node.locked.alpha = 0.0f;
			node.lockFrame.gameObject.SetActive(false);
			node.lockDescription.text = string.Empty;
		}
		
		/// <summary>
		/// Builds a passive row; locked toggles both the overlay alpha (1 or 0) and the lock frame,
		/// and lockDescription is shown as given, empty when unlocked.
		/// </summary>
		private void AddPassiveSkillListItem(string skillName, string description, bool locked, string lockDescription)
		{
			var item = GameObject.Instantiate(this.skillListNode.gameObject);
			item.transform.SetParent(skillListContainer.transform, false);
			item.SetActive(true);
			var node = item.GetComponent<UISkillDetailListNode>();
			node.activeSkill.gameObject.SetActive(false);
			node.passiveSkill.gameObject.SetActive(true);

			node.skillName.text = skillName;
			node.description.text = description;
			node.locked.alpha = locked ? 1.0f: 0.0f;
			node.lockFrame.gameObject.SetActive(locked);
			node.lockDescription.text = lockDescription;
		}
	}
}
