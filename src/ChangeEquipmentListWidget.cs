/*
 * Builds the pick list for changing one character's weapon, holding only the player's weapons that
 * the character's CanEquip check rates Ok or Equipping. Init filters the weapon collection, passes
 * the result to the icon list together with the select, refresh and animation callbacks, and shows
 * the listed count against the collection's capacity. The weapon the character has equipped now is
 * drawn disabled, and a tap on it is ignored. Update advances a timer that OnAnimation reads to
 * fade each node's character thumbnail. Init must run before the list calls back, because those
 * callbacks read equipChara, onSelect and animTimer.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	//----------------------------------------------------------------------
	public class ChangeEquipmentListWidget : CommonListBaseWidget
    {
        // inspector
	    public UIWeaponIconListNode listItem;
	    public UIWeaponIconList     weaponIconList;

        // members
	    ICharacter                  equipChara;
	    System.Action<IWeapon>      onSelect;
        /// <summary>
        /// Seconds since Init set it to zero. Update adds to it and OnAnimation subtracts delayTime
        /// from it, so fading starts only after the wait has passed.
        /// </summary>
        float                       animTimer                      = 0;
        float                       delayTime                      = 5;      // 待ち時間（秒）

        //----------------------------------------------------------------------
        public ChangeEquipmentListWidget()
	    {
	    }

        /*************************************************************************/
		// public methods
		/*************************************************************************/
		//----------------------------------------------------------------------
	    public void Init( WeaponSortType sortType, SortOrder sortOrder, ICharacter chara, System.Action<IWeapon> onSelect, System.Action<IWeapon> onWeaponDetail )
	    {
	        this.equipChara = chara;
	        this.onSelect = onSelect;
            this.animTimer = 0f;

	        listItem.gameObject.SetActive(false);

	        listDescription.text = MasterText.Localize("ui_list_description_change_equipment");
	        sortLabelText.text = UISortMenuUtility.GetWeaponSortTypeName(sortType);

	        // 装備できる武器
		    List<IWeapon> uniqueWeapons = new List<IWeapon>();
			IWeaponCollection weaponCollection = GameDataManager.Instance.player.weaponCollection;
	        int holdingNum = 0;
		    foreach (IWeapon weapon in weaponCollection)
		    {
				// Each weapon is tested against this character. Any result other than Ok or
				// Equipping leaves the weapon out of the list.
				Jalsato.Service.Noraneco.GameData.ErrorCode errorCode = chara.my.CanEquip(weapon);
				if (errorCode == Jalsato.Service.Noraneco.GameData.ErrorCode.Ok || errorCode == Jalsato.Service.Noraneco.GameData.ErrorCode.Equipping)
				{
					uniqueWeapons.Add(weapon);
					// holdingNum always equals uniqueWeapons.Count, so the label counts the listed
					// weapons, not every weapon the player owns.
					++holdingNum;
				}
		    }

		    weaponIconList.InitializeWithInstantiate(
				uniqueWeapons.ToArray(), 
				listItem, 
				sortType, sortOrder, 
				OnSelectIcon, 
				OnUpdateIcon,
                null,
                true
			);
            weaponIconList.onAnimation = OnAnimation;
            weaponIconList.onPress = onWeaponDetail;
			
	        // The capacity comes from the whole collection, while the count is only the equippable
	        // subset.
	        SetTotalWeaponNum(holdingNum, weaponCollection.capacity);
	    }

        void Update()
        {
            animTimer += Time.deltaTime;

            // Once the timer passes 30000 + delayTime seconds, 30000 is taken off so the value
            // stays bounded without replaying the wait. With delayTime 5, a timer of 30005.1
            // becomes 5.1, and OnAnimation goes on from a time of 0.1.
            if (animTimer >= 30000 + delayTime)
            {
                // 再開
                animTimer -= 30000;
            }
        }

		//----------------------------------------------------------------------
		// コールバック
		//----------------------------------------------------------------------
		void OnSelectIcon(IWeapon weapon)
		{
			// The check compares references. Tapping the weapon that is equipped now does nothing.
			if (equipChara.weapon == weapon)
				return;
			
			// onSelect is optional, so a null callback just ignores taps.
			if (onSelect != null)
				onSelect(weapon);
		}

	    void OnUpdateIcon(IWeapon weapon, UIWeaponIconListNode node)
	    {
		    // Runs for each node refresh, so the equipped weapon's icon stays disabled and every
		    // other icon is enabled again.
		    if (equipChara.weapon == weapon)
		    {
				node.icon.Disable();
		    }
		    else
		    {
				node.icon.Enable();
		    }
	    }

        // 総武器数をセットする
        public void SetTotalWeaponNum(int currentNum, int maxNum)
		{
		    string currentNumStr = currentNum.ToString();
		    // Only a count above capacity is colored. For example, 51 of 50 shows "51" in the
		    // negative color, while 50/50 stays plain.
		    if (currentNum > maxNum)
		    {
                currentNumStr = UIUtility.AddColorTag(currentNumStr, UIUtility.NegativeColor);
		    }
			
            listItemNumValue.text = string.Format("{0}/{1}", currentNumStr, maxNum.ToString());
        }

        void OnAnimation(IWeapon data, UIWeaponIconListNode node)
        {
            // Time stays at 0 until delayTime has passed. For example, animTimer 7.5 with
            // delayTime 5 gives 2.5.
            float time = animTimer > delayTime ? animTimer - delayTime : 0;

            float alpha = node.icon.GetAlphaAnimation(time);

            // Color is a struct, so it is copied, its alpha is changed, and it is written back to
            // apply.
            var color = node.charaTumbnail.color;
            color.a = alpha;
            node.charaTumbnail.color = color;
        }
	}

} // namespace Jalsato.Service.Noraneco
