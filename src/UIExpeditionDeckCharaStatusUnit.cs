/*
 * Extends the status panel for a deck slot. It adds skill names, an element icon, detail pop-ups,
 * and callbacks for changing or adding a character or weapon. Init fills the base panel, stores
 * the slot index, and then either shows the empty view or fills in skill data and switches to the
 * status view. ShowCharacterStatus and ShowCharacterSkill toggle between two CanvasGroup roots.
 * The callbacks read index and character when the button is pressed, not when they are wired, so
 * they follow the latest Init.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionDeckCharaStatusUnit : UIExpeditionCharaStatusUnit {
	public CanvasGroup	skillRoot;
	public CanvasGroup	statusRoot;
	public CanvasGroup	emptyRoot;
	public UIText		charaActiveSkillName;
	public UIText		charaPassiveSkillName;
	public UIText		charaSpecialAttackName;
	public UIImage		skillElementIcon;
	public UIText		weaponPassiveSkillName;
	public CommonButtonWidget	charaSkillDetailButton;
	public CommonButtonWidget	weaponSkillDetailButton;
	public CommonButtonWidget	charaCharangeButton;
	public CommonButtonWidget	weaponCharangeButton;
	public UIButton		charaAddButton;
	public UIButton		charaDetail;

	public int index{get; private set;}
	
	/// <summary>
	/// The change button and the optional add button run the same action with this slot's index and
	/// current character, which is null for an empty slot.
	/// </summary>
	public void SetOnCharaChange(System.Action<int, Character> action)
	{
		charaCharangeButton.button.onUpAction = () => 
		{
			action(index, character);
		};

		if(charaAddButton != null)
		{
			charaAddButton.onUpAction = () => 
			{
				action(index, character);
			};
		}
	}
	
	public void SetOnWeaponChange(System.Action<int, Character> action)
	{
		weaponCharangeButton.button.onUpAction = () => 
		{
			action(index, character);
		};
	}
	
	public override void Init(int index, Character chara, GameData.Weapon weapon){
		// The base runs first, so the character field is already set when the callbacks and the
		// show methods check it.
		base.Init(index, chara, weapon);
		this.index = index;
		
		if(chara == null)
		{
			// Skill texts and buttons from an earlier Init are not cleared here; they are only
			// hidden.
			ShowEmpty();
		}
		else
		{
			charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(chara.masterObject, chara.activeSkillLevel);
			charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(chara.masterObject, chara.level, chara.passiveSkillLevel);
			charaSpecialAttackName.text = UIUtility.GetCharacterSpacialAttackName(chara.masterObject);
			weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(weapon.masterWeaponId, weapon.skillLevel);
			
			if(weaponSkillDetailButton != null)
			{
				weaponSkillDetailButton.button.onUpAction = ShowWeaponSkillInfo;
				// The weapon skill detail button is shown only when the weapon's master data has
				// at least one passive skill.
				weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
			}
			
			if(charaSkillDetailButton != null)
			{
				charaSkillDetailButton.button.onUpAction = ShowCharaSkillInfo;
			}
            
			SetCharaElement(chara.masterObject.element);
		
			ShowCharacterStatus();
		}
	}

	public void SetCharaElement(int element)
	{
		if(skillElementIcon == null)
		{
			return;
		}
		
		// Element 0 hides the icon; any other element loads its "XS" icon image.
		if(element == 0)
		{
			skillElementIcon.enabled = false;
			return;
		}

		skillElementIcon.enabled = true;
		skillElementIcon.imageName = UIUtility.GetElementIconImageName(element, "XS");
		skillElementIcon.Initialize(null);
	}
	
	public void ShowEmpty()
	{
		if(emptyRoot != null)
		{
			emptyRoot.gameObject.SetActive(true);
		}

		if(skillRoot != null)
		{
			// Setting alpha to 0 together with blocksRaycasts false hides a root and stops its
			// input while leaving the object active.
			skillRoot.alpha = 0;
			skillRoot.blocksRaycasts = false;
		}
		
		statusRoot.alpha = 0;
		statusRoot.blocksRaycasts = false;

		charaName.enabled = false;
		level.enabled = false;
	}
	
	public void ShowCharacterStatus()
	{
		// An empty slot stays in its empty view, because both view switches do nothing without a
		// character.
		if(character == null)
		{
			return;
		}

		if(emptyRoot != null)
		{
			emptyRoot.gameObject.SetActive(false);
		}

		if(skillRoot != null)
		{
			skillRoot.alpha = 0;
			skillRoot.blocksRaycasts = false;
		}
		
		statusRoot.alpha = 1f;
		statusRoot.blocksRaycasts = true;
		
		charaName.enabled = true;
		level.enabled = true;
	}

	public void ShowCharacterSkill()
	{
		if(character == null)
		{
			return;
		}

		if(emptyRoot != null)
		{
			emptyRoot.gameObject.SetActive(false);
		}

		if(skillRoot != null)
		{
			skillRoot.alpha = 1f;
			skillRoot.blocksRaycasts = true;
		}

		statusRoot.alpha = 0;
		statusRoot.blocksRaycasts = false;
		
		charaName.enabled = true;
		level.enabled = true;
	}

	private void ShowWeaponSkillInfo()
	{
		var modalWindow = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
		modalWindow.GetComponent<Canvas>().sortingOrder = 9012;
		// Reads the character's equipped weapon, not the weapon argument given to Init.
		modalWindow.SetWeaponSkillDetailMode(character.weapon.masterWeapon.id, character.weapon.skillLevel);
	}

	private void ShowCharaSkillInfo()
	{
		var modalWindow = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
		modalWindow.GetComponent<Canvas>().sortingOrder = 9012;
		// The close callback passed here does nothing.
		modalWindow.SetCharaSkillDetailMode(character, () => {});
	}
	
	public void SetOnCharaDetail(System.Action<Character> action)
	{
		if(charaDetail != null)
		{
			charaDetail.onUpAction = () => 
			{
				action(character);
			};
		}
	}
	
	public void SetOnWeaponDetail(System.Action<GameData.Weapon> action)
	{
		weaponIcon.button.onUpAction = () =>
		{
			// Passes the character's equipped weapon. The character must be set by the time the
			// icon is pressed.
			action(character.weapon.self);
		};
	}
}
}
