/*
 * Lists the treasures gained after a battle as icons cloned from a hidden template, one every 0.1
 * seconds, while a counter tweens to the total. Awake finds and hides the template inside
 * itemGainGrid, and LoadItem clones it from there. ListItems starts the counter and the repeating
 * LoadItem, which stops once every entry has an icon.
 */
using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultItemResultWidget : Widget
  {
    public UIImage itemWindowBackground;
    public UIImage itemWindowCorner;
    public UIScrollView itemGainGrid;
    public UIText itemGainValue;
    public UIImage itemGain;
    private CommonIconWidget itemIconBase;
    private int maxItemCount;
    private int currentItemCount;
    private List<BattleScene.TreasureData> itemList;

    private void Awake()
    {
      itemIconBase = itemGainGrid.GetComponentInChildren<CommonIconWidget>();
      itemIconBase.gameObject.SetActive(false);
    }

    public void Initialize(List<BattleScene.TreasureData> treasureData)
    {
      itemGainValue.text = "0";
      itemList = treasureData;
      ListItems();
    }

    private void updateCount(float count) => itemGainValue.text = string.Format("{0:f0}", (object) count);

    public void ListItems()
    {
      maxItemCount = itemList.Count;
      currentItemCount = 0;
      LeanTween.value(gameObject, 0.0f, (float) itemList.Count, 0.5f).setOnUpdate(updateCount);
      InvokeRepeating("LoadItem", 0.0f, 0.1f);
    }

    public void LoadItem()
    {
      // An empty list cancels on the first call, before any icon is made.
      if (currentItemCount == maxItemCount)
      {
        CancelInvoke();
      }
      else
      {
        GameObject itemIcon = Instantiate(itemIconBase.gameObject);
        // Placed under the template's parent so clones sit beside it; the scale is then reset to
        // one.
        itemIcon.transform.SetParent(itemIconBase.transform.parent);
        itemIcon.transform.localScale = Vector3.one;
        itemIcon.gameObject.SetActive(true);
        CommonIconWidget component = itemIcon.GetComponent<CommonIconWidget>();
        // An item id takes precedence over a weapon id; an entry with neither still gets an icon,
        // only with a warning.
        if (itemList[currentItemCount].masterItemId != 0)
          component.InitializeItemMode(itemList[currentItemCount].masterItemId);
        else if (itemList[currentItemCount].masterWeaponId != 0)
          component.InitializeWeaponMode(itemList[currentItemCount].masterWeaponId);
        else
          Debug.LogWarning("Invalid item: masterItemId={0}, masterWeaponId={1}", itemList[currentItemCount].masterItemId, itemList[currentItemCount].masterWeaponId);
        component.DisableTap();
        ++currentItemCount;
      }
    }
  }
}
