/*
 * Lets the player pick expedition team members from a sortable icon grid of all owned characters.
 * charaTable holds the picks, keyed by character id, each with a 1-based slot number.
 * CreateIconList rebuilds the grid and automatically picks the highest-total characters up to the
 * team limit. OnSelect toggles a pick and renumbers the rest, and OnUpdate draws each icon from
 * charaTable. SwapCharacter and GetTeamCharacters let the caller edit the team and read it back in
 * slot order.
 */
namespace Jalsato.Service.Noraneco
{

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExpeditionTeamListListWidget : Widget
{
    public CommonButtonWidget clear;
    public CommonButtonWidget decide;
    public UIText selectLordValue;
    public UIText selectLordLabel;
    public RectTransform listButton;
    public UIImage listBg;
    public UIImage listLine;
    public UIText listDescription;
    public UIButton charaListScrollViewItem;
    public RectTransform listContainerGrid;
    public UIScrollView charaListGrid;
    public CommonIconWidget charaListGridItem;
    public UIText selectNumValue;
    public UIImage selectNum;
    public UIText totalCharaNumTitle;
    public UIText totalCharaNumValue;
    public RectTransform totalCharaNum;
    public UIText sortLabelText;
    public RectTransform sortLabel;
    public CommonButtonWidget sort;
    public UIExpeditionTeamListNode listItem;
    public UIExpeditionTeamList teamList;
    public UIExpeditionTeamListNode[] listNodes;

    /// <summary>
    /// Slot numbers are kept contiguous from 1 by every removal path that renumbers.
    /// </summary>
    private Dictionary<int, TeamCharacter> charaTable = new Dictionary<int, TeamCharacter>();
    public class TeamCharacter
    {
        public ICharacter chara;
        public int number;
    }
    private int maxTeamCharacterNum;
    private Action<ICharacter> onCharaSelect;
    private Action<ICharacter> onCharaDetail;

    /// <summary>
    /// Callbacks and the team limit are stored before CreateIconList runs, since the list and
    /// auto-pick need them.
    /// </summary>
    public void Init(CharaSortType sortType, SortOrder sortOrder, Action <ICharacter> onSelect, Action<ICharacter> onCharaDetail)
    {
        this.onCharaSelect = onSelect;
        this.onCharaDetail = onCharaDetail;
        listItem.gameObject.SetActive(false);
        this.maxTeamCharacterNum = Expedition.GetTeamMemberMax();

        CreateIconList(sortType, sortOrder);
        clear.button.onUpAction = Clear;
        sortLabelText.text = UISortMenuUtility.GetCharaSortTypeName(sortType);
    }

    public void Refresh()
    {
        teamList.Refresh();
    }

    public void Sort(CharaSortType sortType, SortOrder sortOrder)
    {
        CreateIconList(sortType, sortOrder);
        sortLabelText.text = UISortMenuUtility.GetCharaSortTypeName(sortType);
    }

    /// <summary>
    /// Drops every pick, then refreshes icons, the count label and the decide button.
    /// </summary>
    void Clear()
    {
        charaTable.Clear();
        teamList.Refresh();
        SetSelectedLordNum(charaTable.Count);
        UpdateListButtons();
    }

    /// <summary>
    /// Decide is enabled only while at least one character is picked.
    /// </summary>
    void UpdateListButtons()
    {
        if (charaTable.Count > 0)
        {
            decide.Enable(false);
        }
        else
        {
            decide.Disable(false);
        }
    }


    /// <summary>
    /// Returns picks in slot order; numbers {2,1,3} come back as 1,2,3.
    /// </summary>
    public System.Collections.Generic.List<TeamCharacter> GetTeamCharacters()
    {
        var rst = new System.Collections.Generic.List<TeamCharacter>();
        foreach(var chara in charaTable.Values)
        {
            rst.Add(chara);
        }

        rst.Sort((a,b) => (a.number - b.number));

        return rst;
    }

    /// <summary>
    /// Replaces charaBefore with charaAfter in the same slot, removes charaBefore if charaAfter is
    /// null, or appends charaAfter if charaBefore is not in the team.
    /// </summary>
    public void SwapCharacter(ICharacter charaBefore, ICharacter charaAfter)
    {
        var number = -1;

        // 編成解除
        if (charaBefore != null && charaTable.ContainsKey(charaBefore.id))
        {
            number = charaTable[charaBefore.id].number;

            // 交換できないので、nullの場合は繰り上げデータ再設定
            if (charaAfter == null)
            {
                foreach(var c in charaTable.Values)
                {
                    if (c.number > number)
                    {
                        c.number--;
                    }
                }
            }

            charaTable.Remove(charaBefore.id);
        }

        // 編成登録
        if (charaAfter != null)
        {
            var tc = new TeamCharacter();
            tc.chara = charaAfter;

            // A replacement keeps the old slot number, so nothing else is renumbered.
            if (number >= 0)
            {
                tc.number = number;
            }
            else
            {
                // An append goes after the current picks: with 2 members the new one gets slot 3.
                tc.number = charaTable.Count + 1;
            }
            charaTable.Add(charaAfter.id, tc);
        }
    }

    /// <summary>
    /// Weapon ids come out in dictionary order, not sorted by slot as in GetTeamCharacters.
    /// </summary>
    public List<int> GetTeamWeapons()
    {
        var rtn = new List<int>();
        foreach (var data in charaTable.Values)
        {
            rtn.Add(data.chara.weapon.id);
        }
        return rtn;
    }

    /// <summary>
    /// Rebuilds the grid for the given sort and discards any earlier picks, so re-sorting also
    /// resets the team to the automatic choice.
    /// </summary>
    public void CreateIconList(CharaSortType sortType, SortOrder sortOrder)
    {
        var itemList = new List<UIExpeditionTeamListData>();
        var playerCharaList = GameDataManager.Instance.player.characterCollection;

        foreach (var ch in playerCharaList)
        {
            var data = new UIExpeditionTeamListData();
            data.chara = ch;
            itemList.Add(data);
        }

        teamList.InitializeWithInstantiate(itemList.ToArray(), listItem, sortType, sortOrder, OnSelect, OnUpdate, null, true);
        teamList.onPress = (UIExpeditionTeamListData data) => 
        {
            onCharaDetail(data.chara);
        };

        charaTable.Clear();

        var list = new List<UIExpeditionTeamListData>();
        foreach (var data in teamList.GetDataList())
        {
            list.Add(data);
        }

        // Sorts a copy by total in descending order, so the strongest come first.
        list.Sort((a, b) =>
        {
            return b.chara.total - a.chara.total;
        });
		
        // Picks the top characters until the limit: with a limit of 3 and totals 900, 800, 700,
        // 600, the first three get slots 1 to 3.
        foreach (var data in list)
        {
            if (charaTable.Count >= maxTeamCharacterNum)
            {
                break;
            }

            var tc = new TeamCharacter();
            tc.chara = data.chara;
            tc.number = charaTable.Count + 1;
            charaTable.Add(data.chara.id, tc);
            teamList.Refresh();
        }

        UpdateListButtons();
        SetSelectedLordNum(charaTable.Count);

        totalCharaNumValue.text = playerCharaList.Count().ToString();

    }

    /// <summary>
    /// Grid tap handler: toggles the character in or out of the team, then updates the grid, labels
    /// and the caller.
    /// </summary>
    void OnSelect(UIExpeditionTeamListData data)
    {
        // A character not in the team is not added once maxTeamCharacterNum are picked; members can still be
        // removed.
        if (charaTable.Count >= maxTeamCharacterNum && charaTable.ContainsKey(data.chara.id) == false)
        {
            return;
        }

        // すでに編成していたら削除
        if (charaTable.ContainsKey(data.chara.id))
        {
            // Removing a member renumbers the later ones so slots stay 1..n.
            var currentNumber = charaTable[data.chara.id].number;

            // 繰り上げ
            foreach(var c in charaTable.Values)
            {
                if (c.number > currentNumber)
                {
                    c.number--;
                }
            }

            charaTable.Remove(data.chara.id);
            SetSelectedLordNum(charaTable.Count);
        }
        else
        {
            var tc = new TeamCharacter();
            tc.chara = data.chara;
            tc.number = charaTable.Count + 1;
            charaTable.Add(data.chara.id, tc);
            SetSelectedLordNum(charaTable.Count);
        }
        teamList.Refresh();
        UpdateListButtons();
        // Notified on both add and remove, but not when a tap is rejected at the limit.
        onCharaSelect(data.chara);
    }

    /// <summary>
    /// Draws one grid node: picked characters show their slot number and mask.
    /// </summary>
    private void OnUpdate(UIExpeditionTeamListData data, UIExpeditionTeamListNode node)
    {
        if (charaTable.ContainsKey(data.chara.id))
        {
            node.selected.enabled = true;
            node.number.enabled = true;
            node.mask.enabled = true;
            node.number.text = charaTable[data.chara.id].number.ToString();
            node.icon.Enable();
        }
        else
        {
            node.selected.enabled = false;
            node.number.enabled = false;
            node.mask.enabled = false;
            // Unpicked icons look disabled once the team limit is reached, matching OnSelect.
            if (charaTable.Count >= maxTeamCharacterNum)
            {
                node.icon.Disable();
            }
            else
            {
                node.icon.Enable();
            }
        }
    }

    private void SetSelectedLordNum(int value)
    {
        // Shown as picked/limit, for example "2/5".
        selectLordValue.text = string.Format("{0}/{1}", value, this.maxTeamCharacterNum);
    }
}

}
