/*
 * Shows one row of a skill detail list, set up either as a character's active skill or as a
 * passive skill. Each Init method shows its own panel and hides the other, and fills the shared
 * description text.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;
using Object = Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco
{
	public class UISkillDetailListNode : MonoBehaviour
	{
		public CanvasGroup root;

		public RectTransform passiveSkill;

		public UIText skillName;

		public RectTransform activeSkill;

		public UIImage activeSkillElement;

		public UIText activeSkillName;

		public UIText description;

		public CanvasGroup locked;

		public UIImage lockFrame;

		public UIText lockDescription;

		/// <summary>
		/// The active skill name depends on the level, and the element icon shows the object's
		/// element at the requested icon size. The lock overlay is always hidden for active skills.
		/// </summary>
		public void InitCharacterActiveSkill(Object.Element masterObject, int activeSkilllevel, string iconSize, bool upgraded)
		{
			CharacterActiveSkill.Element masterCharacterActiveSkill = masterObject.GetMasterCharacterActiveSkill();
			this.activeSkillName.text = UIUtility.GetCharacterActiveSkillName(masterObject, activeSkilllevel);
			this.description.text = MasterText.Localize(masterCharacterActiveSkill.description);
			this.locked.gameObject.SetActive(false);
			this.lockFrame.gameObject.SetActive(false);
			this.activeSkillElement.imageName = UIUtility.GetElementIconImageName(masterObject.element, iconSize);
			this.activeSkillElement.Initialize(null);
			this.activeSkill.gameObject.SetActive(true);
			this.passiveSkill.gameObject.SetActive(false);
		}

		public void InitPassiveSkill(int masterPassiveSkillId, int passiveSkilllevel, bool isLocked, string descriptionOfLock)
		{
			PassiveSkill.Element element = MasterWrapperBase<PassiveSkill, PassiveSkill.Element, int>.Get(masterPassiveSkillId);
			this.skillName.text = UIUtility.GetCharacterPassiveSkillName(masterPassiveSkillId, passiveSkilllevel);
			// The passive description is built from the current level and the global maximum
			// passive level.
			this.description.text = element.GetDescription(passiveSkilllevel, MasterExchange.GetCharacterPassiveSkillLevelMax());
			this.activeSkill.gameObject.SetActive(false);
			this.passiveSkill.gameObject.SetActive(true);
			// The lock overlay and frame follow isLocked. The lock text is set even when it is
			// hidden.
			this.locked.gameObject.SetActive(isLocked);
			this.lockFrame.gameObject.SetActive(isLocked);
			this.lockDescription.text = descriptionOfLock;
		}

		/// <summary>
		/// An element value of 0 hides the icon instead of looking up an image for it.
		/// </summary>
		public void SetCharaActiveSkillElement(int element, string size)
		{
			if (element == 0)
			{
				this.activeSkillElement.enabled = false;
			}
			else
			{
				this.activeSkillElement.enabled = true;
				this.activeSkillElement.imageName = UIUtility.GetElementIconImageName(element, size);
				this.activeSkillElement.Initialize(null);
			}
		}
	}
}
