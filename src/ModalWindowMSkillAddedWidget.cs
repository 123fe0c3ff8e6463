/*
 * Shows a window listing added passive skills. It fills a fixed set of list nodes from the given
 * skill ids, all at one shared level, and hides the nodes left over.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMSkillAddedWidget : Widget
{
    public CommonButtonWidget ok;
    public UIImage footerLine;
    public UIText skillDescription;
    public UIText skillName;
    public RectTransform skillDetail;
    public UIText description;
    public UISkillDetailListNode[] listItems;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    public void InitPassiveSkill(int[] masterPassiveSkillIds, int level)
    {
        var itemNum = 0;
        for(var i = 0; i < masterPassiveSkillIds.Length; ++i)
        {
            // Ids past the node count are dropped, so with five ids and three nodes all three
            // nodes are filled.
            if(i >= listItems.Length)
            {
                break;
            }
            listItems[i].InitPassiveSkill(masterPassiveSkillIds[i], level, false, string.Empty);
            listItems[i].gameObject.SetActive(true);
            ++itemNum;
        }
        // Hides the nodes after the last filled one. With two ids and three nodes the third is
        // hidden, even if an earlier call showed it.
        for(var i = itemNum; i < listItems.Length; ++i)
        {
            listItems[i].gameObject.SetActive(false);
        }
    }
}
}
