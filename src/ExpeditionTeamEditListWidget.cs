/*
 * Shows the expedition team as a horizontal list of lord status slots cloned from a hidden
 * template. Init rebuilds all slots, filling them from teamList and wiring the change and detail
 * callbacks. Refresh reuses the existing slots, and ShowStatus or ShowSkill switch every slot's
 * view at once.
 */
namespace Jalsato.Service.Noraneco
{

using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using UnityEngine;

public class ExpeditionTeamEditListWidget : Widget
{
    public RectTransform listContainer;
    public UIScrollView list;
    public CommonButtonWidget charaEmptyChange;
    public UIText emptyLabel;
    public RectTransform empty;
    public UIText weaponSkillName;
    public UIText weaponSkillLabel;
    public CommonButtonWidget weaponSkillInfo;
    public UIText charaPassiveSkillName;
    public UIText charaPassiveSkillLabel;
    public UIText charaActiveSkillName;
    public UIText charaActiveSkillLabel;
    public CommonButtonWidget charaSkillInfo;
    public RectTransform skill;
    public UIImage illustration;
    public CommonIconWidget weaponIcon;
    public UIImage rare;
    public UIText criticalValue;
    public UIText criticalLabel;
    public UIText spChargeValue;
    public UIText spChargeLabel;
    public UIText defenseValue;
    public UIText defenseLabel;
    public UIText attackValue;
    public UIText attackLabel;
    public UIText hpValue;
    public UIText hpLabel;
    public CommonButtonWidget weaponChange;
    public CommonButtonWidget characterChange;
    public RectTransform buttons;
    public RectTransform status;
    public UIText charaName;
    public UIText lvValue;
    public RectTransform listItem;
    public CommonLordStatusWidget listItemSource;

    /// <summary>
    /// Slots created by the last Init; Refresh, ShowStatus and ShowSkill act only on these.
    /// </summary>
    private List<CommonLordStatusWidget> unitList = new List<CommonLordStatusWidget>();

    public void Init(List<ExpeditionTeamListListWidget.TeamCharacter> teamList, 
                     Action<int, ICharacter> onCharaCange, 
                     Action<int, IWeapon> onWeaponCange,
                     Action<ICharacter> onCharaDetail,
                     Action<IWeapon> onWeaponDetail)
	{
        // Earlier clones are destroyed so repeated Init calls do not pile up slots.
        for (var i = 0; i < unitList.Count; i++)
        {
            Destroy(unitList[i].gameObject);
        }
        unitList.Clear();

        // The template stays hidden and is only used as a clone source.
        listItemSource.gameObject.SetActive(false);

        // The slot count comes from the team size limit, not from teamList, so empty slots appear
        // when the team is short.
        var maxCnt = Expedition.GetTeamMemberMax();
		for(var i = 0; i < maxCnt; i++) 
		{
			var item = GameObject.Instantiate (listItemSource.gameObject) as GameObject;
			item.transform.SetParent(listContainer.transform, false);
            item.SetActive(true);
			var unit = item.GetComponent<CommonLordStatusWidget>();
            // Slots past teamList's end are set up empty, and a member with no character gets no
            // weapon either.
            if (i < teamList.Count)
            {
                unit.Init(i, teamList[i].chara, (teamList[i].chara != null) ? teamList[i].chara.weapon : null, true);
            }
            else
            {
                unit.Init(i, null, null, true);
            }
            unit.SetOnCharaChange(onCharaCange);
            unit.SetOnWeaponChange(onWeaponCange);
            unit.SetOnCharaDetail(onCharaDetail);
            unit.SetOnWeaponDetail(onWeaponDetail);
            unitList.Add(unit);
		}

        // Scrolls back to the first slot after rebuilding.
        list.horizontalNormalizedPosition = 0f;
	}

    /// <summary>
    /// Rewrites the existing slots in place; teamList entries beyond the slot count are ignored.
    /// </summary>
    public void Refresh(List<ExpeditionTeamListListWidget.TeamCharacter> teamList)
    {
        for (var i = 0; i < unitList.Count; i++)
        {
            if (i < teamList.Count)
            {
                unitList[i].Init(i, teamList[i].chara, (teamList[i].chara != null) ? teamList[i].chara.weapon : null, true);
            }
            else
            {
                unitList[i].Init(i, null, null, true);
            }
        }
    }

    public void ShowStatus()
    {
        for (var i = 0; i < unitList.Count; i++)
        {
            unitList[i].ShowCharacterStatus();
        }
    }

    public void ShowSkill()
    {
        for (var i = 0; i < unitList.Count; i++)
        {
            unitList[i].ShowCharacterSkill();
        }
    }
}


}
