/*
 * Icon preview screen that walks through master data one entry at a time, showing it in three icon
 * widgets at once (L, S and XS) with a text line of mode, id and localized name. The mode (item,
 * character or weapon) picks which cached list is read. ChangeMode steps to the next mode, refills
 * that mode's list from the master data, resets the index to 0 and redraws through LoadIcon. Start
 * fills the item list before its first LoadIcon call, because LoadIcon reads the cache at
 * currentIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class CommonIconTestWidget : Widget
	{
		public UIButton home;
		public UIButton modeChanger1;
		public UIButton modeChanger2;
		public CharacterSpriteTestWidget spriteTest;
		public UIButton right;
		public UIButton left;

		public UIButton categoryChanger;
		public UIButton sizeChanger;
		public UIButton frameOnOff;

		/// <summary>
		/// Position in the active mode's cache. NextItem and PrevItem keep it inside that list by
		/// wrapping, and ChangeMode resets it to 0.
		/// </summary>
		public int currentIndex;
		public CommonIconTestMode currentTestMode;

		public CommonIconWidget commonIconL;
		public CommonIconWidget commonIconS;
		public CommonIconWidget commonIconXS;

		public UIText itemInfo;

		/// <summary>
		/// The two sizes that ChangeThumbSize toggles between. The 256 by 256 value is also the
		/// test for which size is in use.
		/// </summary>
		public Vector2 originalSize = new Vector2(150, 150);
		public Vector2 potSize = new Vector2(256, 256);

		/// <summary>
		/// Only the list for the mode being entered is refilled on a mode change, so the other
		/// lists can hold old data until their mode comes round again.
		/// </summary>
		public List<Master.Item.Element> masterItemCache = new List<Master.Item.Element>();
		public List<Master.Object.Element> masterCharacterCache = new List<Master.Object.Element>();
		
		public List<Master.Weapon.Element> masterWeaponCache = new List<Master.Weapon.Element>();

		public void Start()
		{

			currentTestMode = CommonIconTestMode.item;
			GetItemData();
			LoadIcon();

			right.onUpAction = NextItem;
			left.onUpAction = PrevItem;
			categoryChanger.onUpAction = ChangeMode;
			sizeChanger.onUpAction = ChangeThumbSize;
			frameOnOff.onUpAction = ChangeFrame;
			// Both mode buttons share one handler, and ChangeToSpriteTest later rebinds both of
			// them together.
			modeChanger1.onUpAction = modeChanger2.onUpAction = ChangeToSpriteTest;
			home.onUpAction = GoHome;
		}

		public void GoHome()
		{
			SceneChangeUtility.ChangeHomeScene();
		}

		public void ChangeToSpriteTest()
		{
			spriteTest.gameObject.SetActive(true);
			gameObject.SetActive(false);

			// After the switch, pressing either mode button runs the sprite test's handler instead
			// of this one.
			modeChanger1.onUpAction = modeChanger2.onUpAction = spriteTest.ChangeToIconTest;
		}

		public void ChangeFrame()
		{
			// Only the large icon's frame is toggled. Rarity is shown along with the frame, and
			// the extra info is hidden when the frame is hidden.
			commonIconL.frame.gameObject.SetActive(!commonIconL.frame.gameObject.activeSelf);
			if (commonIconL.frame.gameObject.activeSelf)
			{
				commonIconL.ShowRarity();
			}
			else
			{
				commonIconL.HideExtraInfo();
			}
		}

		public void ChangeThumbSize()
		{
			// The large icon decides for all three. At 256 by 256, all three go to 150 by 150. Any
			// other size, including one never changed, sends all three to 256 by 256.
			if (commonIconL.thumbnail.rectTransform.sizeDelta == potSize)
			{
				commonIconL.thumbnail.rectTransform.sizeDelta = originalSize;
				commonIconS.thumbnail.rectTransform.sizeDelta = originalSize;
				commonIconXS.thumbnail.rectTransform.sizeDelta = originalSize;
			}
			else
			{
				commonIconL.thumbnail.rectTransform.sizeDelta = potSize;
				commonIconS.thumbnail.rectTransform.sizeDelta = potSize;
				commonIconXS.thumbnail.rectTransform.sizeDelta = potSize;
			}
		}

		public void PrevItem()
		{
			// Steps back and wraps to the last entry of the active list. For example, index 0 in a
			// list of 40 becomes 39.
			currentIndex--;
			
			switch (currentTestMode)
			{
			case CommonIconTestMode.item: 
				if (currentIndex < 0)
				{
					currentIndex = masterItemCache.Count - 1;
				}
				break;
			case CommonIconTestMode.character: 
				if (currentIndex < 0)
				{
					currentIndex = masterCharacterCache.Count - 1;
				}
				break;
			case CommonIconTestMode.weapon: 
				if (currentIndex < 0)
				{
					currentIndex = masterWeaponCache.Count - 1;
				}
				break;
			}
			
			
			LoadIcon();
		}

		public void NextItem()
		{
			// Steps forward and wraps to 0 once past the end. In a list of 40, index 39 goes to 0.
			currentIndex++;
			
			switch (currentTestMode)
			{
			case CommonIconTestMode.item: 
				if (currentIndex >= masterItemCache.Count)
				{
					currentIndex = 0;
				}
				break;
			case CommonIconTestMode.character: 
				if (currentIndex >= masterCharacterCache.Count)
				{
					currentIndex = 0;
				}
				break;
			case CommonIconTestMode.weapon: 
				if (currentIndex >= masterWeaponCache.Count)
				{
					currentIndex = 0;
				}
				break;
			}
			LoadIcon();
		}

		/// <summary>
		/// Moves the large icon one step up, from Small to Medium or from Medium to Large. At Large
		/// nothing changes and SetIconSize is not called.
		/// </summary>
		public void UpSize()
		{
			if (commonIconL.iconSize == CommonIconWidget.IconSize.Small)
			{
				commonIconL.iconSize = CommonIconWidget.IconSize.Medium;
				commonIconL.SetIconSize();
			}
			else if (commonIconL.iconSize == CommonIconWidget.IconSize.Medium)
			{
				commonIconL.iconSize = CommonIconWidget.IconSize.Large;
				commonIconL.SetIconSize();
			}
		}

		/// <summary>
		/// Mirror of UpSize: steps the large icon one size down and stops at Small.
		/// </summary>
		public void DownSize()
		{
			if (commonIconL.iconSize == CommonIconWidget.IconSize.Medium)
			{
				commonIconL.iconSize = CommonIconWidget.IconSize.Small;
				commonIconL.SetIconSize();
			}
			else if (commonIconL.iconSize == CommonIconWidget.IconSize.Large)
			{
				commonIconL.iconSize = CommonIconWidget.IconSize.Medium;
				commonIconL.SetIconSize();
			}
		}

		public void ChangeMode()
		{
			// Cycles item, then character, then weapon, then back to item, and refills the cache
			// of the mode just entered.
			switch (currentTestMode)
			{
			case CommonIconTestMode.item:
				currentTestMode = CommonIconTestMode.character;
				GetCharacterData();
				break;
			case CommonIconTestMode.character: 
				currentTestMode = CommonIconTestMode.weapon;
				GetWeaponData();
				break;
			case CommonIconTestMode.weapon: 
				currentTestMode = CommonIconTestMode.item;	
				GetItemData();
				break;
			}
			
			
			// The index is reset after the refill because the new list may be shorter than the old
			// position.
			currentIndex = 0;
			LoadIcon();
		}

		// ItemID or CharaID
		public void LoadIcon()
		{
			// Expects the active list to be non-empty, with currentIndex inside it.
			if (currentTestMode == CommonIconTestMode.item)
			{
				Master.Item.Element element = masterItemCache[currentIndex];
				commonIconL.InitializeItemMode(element.id);
				commonIconS.InitializeItemMode(element.id);
				commonIconXS.InitializeItemMode(element.id);
				
				itemInfo.text = string.Format("Mode:{0},\nItemID:{1}\nItemName:{2}\n",currentTestMode,element.id, Master.MasterText.Localize(element.name));
			}
			else if (currentTestMode == CommonIconTestMode.character)
			{
				Master.Object.Element element = masterCharacterCache[currentIndex];
				// Character entries pass the whole master element, while items and weapons pass
				// only the id.
				commonIconL.InitializeCharacterMode(element);
				commonIconS.InitializeCharacterMode(element);
				commonIconXS.InitializeCharacterMode(element);

				itemInfo.text = string.Format("Mode:{0},\nItemID:{1}\nItemName:{2}\n",currentTestMode,element.id, Master.MasterText.Localize(element.name));
			}
			else
			{
				Master.Weapon.Element element = masterWeaponCache[currentIndex];
				// The text is written before the asset check, so it updates even when the icons
				// are left as they were.
				itemInfo.text = string.Format("Mode:{0},\nItemID:{1}\nItemName:{2}\n",currentTestMode,element.id, Master.MasterText.Localize(element.name));

				// Entries with no weapon asset return early, so the three icons keep whatever they
				// last showed.
				if (element.assetName == "__EMPTY__")
				{
					//武器なしアイテムならAssetBundleのロードがない
					return;
				}
				else
				{
					commonIconL.InitializeWeaponMode(element.id);
					commonIconS.InitializeWeaponMode(element.id);
					commonIconXS.InitializeWeaponMode(element.id);
				}
			}
		}

		public void GetItemData()
		{
			masterItemCache.Clear();
			// Copies every master item in enumeration order. Clearing first means repeated calls
			// add no duplicates.
			foreach (Master.Item.Element element in Master.Item.instance)
			{
				masterItemCache.Add(element);
			}
		}

		public void GetCharacterData()
		{
			masterCharacterCache.Clear();
			foreach (Master.Object.Element element in Master.Object.instance)
			{
				masterCharacterCache.Add(element);
			}
		}

		//武器用のデータ取得区間
		public void GetWeaponData()
		{
			masterWeaponCache.Clear();
			foreach (Master.Weapon.Element element in Master.Weapon.instance)
			{
				// Entries marked with the empty asset name are left out, so weapon mode only pages
				// through entries that have an asset.
				if (element.assetName == "__EMPTY__")
				{
					continue;
				}
				else
				{
					masterWeaponCache.Add(element);
				}
			}
		}
	}
}
