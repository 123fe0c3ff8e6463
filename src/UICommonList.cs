/*
 * Keeps one required-material entry (material, needed count, owned count) and a list that turns
 * each entry into a row with an item icon and two count labels, sorted by the material's master
 * item id. The base list calls InitializeListItem for each node and GetSortingOrderValue when
 * ordering, and the owned count turns red whenever it is below the needed count.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
  /// <summary>
  /// 必須アイテムデータ
  /// </summary>
  public class UIRequiredMaterialListData
  {
    public IMaterial material; //持ちアイテム
    public int quantity; //必要数
    public int possession; //所持数

    public UIRequiredMaterialListData(IMaterial material, int quantity, int possession)
    {
      this.material = material;
      this.quantity = quantity;
      this.possession = possession;
    }
  }

  /// <summary>
  /// 必須アイテム表示
  /// </summary>
  public class UIRequiredMaterialIconList : UIIconList<UIRequiredMaterialListData, ItemSortType>
  {
    /// <summary>
    /// リストアイテムの初期化
    /// </summary>
    protected override void InitializeListItem(ListNode node)
    {
      var icon = node.obj.GetComponentInChildren<CommonIconWidget>();
      // Rows without a CommonIconWidget child are left as they are, so their count labels are
      // never filled either.
      if (icon == null)
      {
        return;
      }
      icon.InitializeItemMode(node.data.material.masterItem.id);
      icon.DisableTap();

      var required = node.obj.transform.FindChild("statusUpRequiredNum/requiredNumValue").GetComponent<UIText>();
      required.text = string.Format("×{0}", node.data.quantity);

      var possession = node.obj.transform.FindChild("statusUpPossessionNum/possessionNumValue").GetComponent<UIText>();
      // Equal counts are enough: owning 3 of 3 shows plain "3", while owning 2 of 3 shows "2"
      // wrapped in a red colour tag.
      if (node.data.possession >= node.data.quantity)
      {
        possession.text = node.data.possession.ToString();
      }
      else
      {
        possession.text = UIUtility.GetStringApendTagColorRGB(node.data.possession.ToString(), Color.red);
      }
    }

    /// <summary>
    /// リストの並び順用の値を取得（重複可）
    /// </summary>
    protected override int GetSortingOrderValue(UIRequiredMaterialListData data, ItemSortType sortKey)
    {
      switch (sortKey)
      {
        case ItemSortType.Id:
          return data.material.masterItem.id;
      }
      // Any other sort key logs an error and returns 0, so all such rows share one order value.
      Debug.LogError("undefined sortType:" + sortType);
      return 0;
    }

    private int ToFieldObjectId(int masterItemId)
    {
      return masterItemId * 10;
    }
  }
}
