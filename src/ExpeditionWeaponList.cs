/*
 * Lists weapons as icons drawn from each weapon's master id. Sort keys are constant, so GetSortKey
 * does not tell weapons apart.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionWeaponListData{
	public GameData.Weapon weapon;
}

public class UIExpeditionWeaponList : UIInfinityList<UIExpeditionWeaponListData, UIExpeditionWeaponListNode, WeaponSortType> {
	protected override void InitializeListNode(ListNode listNode)
	{
		var icon = listNode.node.icon;
		
		// A node with no icon is skipped both when wiring buttons and when updating.
		if( icon == null )
			return;
		
		icon.button.onUpAction = listNode.onUpAction;
		icon.button.onPressAction = listNode.onPressAction;
		icon.button.buttonIntervalDuration = 0.1f;
	}
	
	protected override void UpdateListNode(ListNode listNode, UIExpeditionWeaponListData data){
		var icon = listNode.node.icon;

		if( icon == null )
			return;
		
		icon.InitializeWeaponMode(data.weapon.masterWeaponId);
	}
	
	protected override int GetSortKey(UIExpeditionWeaponListData data, WeaponSortType sortKey)
	{
		// Returns 0 for every weapon, whatever the sortKey.
		return 0;
	}
}

public class UIExpeditionWeaponListNode : MonoBehaviour {
	public CommonIconWidget icon;
}
}
