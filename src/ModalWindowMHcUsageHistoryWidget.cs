/*
 * Displays a paged history of HC transactions together with the charge and free HC amounts. Init
 * wires the update and paging buttons to push "update", "next" and "prev" onto the history
 * object's event queue, and resets the rows and balances. SetBalance and BuildHistory then fill in
 * the data. BuildHistory relies on the row list that Init creates, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMHcUsageHistoryWidget : Widget
{
    public UIText pageNum;
    public UIButton pageNext;
    public UIButton pageBack;
    public RectTransform paging;
    public UIText attention;
    public CommonButtonWidget contact;
    public RectTransform history6;
    public RectTransform history5;
    public RectTransform history4;
    public RectTransform history3;
    public RectTransform history2;
    public CommonButtonWidget openDetail;
    public UIText presentValue;
    public UIText purchaseValue;
    public UIText purposeValue;
    public UIText useDateValue;
    public RectTransform history1;
    public UIText presentLabel;
    public UIText purchaseLabel;
    public UIText purposeLabel;
    public UIText useDateLabel;
    public RectTransform list;
    public UIHcUsageHistoryItem historyItem1;
    public UIHcUsageHistoryItem historyItem2;
    public UIHcUsageHistoryItem historyItem3;
    public UIHcUsageHistoryItem historyItem4;
    public UIHcUsageHistoryItem historyItem5;
    public UIText purchaseHcValue;
    public UIText presentHcValue;
    public CommonButtonWidget update;

    /// <summary>
    /// The five row items in display order, created in Init.
    /// </summary>
    private List<UIHcUsageHistoryItem> historyList;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    public void Init(GemHistory gemHistory)
    {
        // The buttons only enqueue event names; whatever reads gemHistory.eventQueue acts on them.
        update.button.onUpAction = () => gemHistory.eventQueue.Enqueue("update");
        contact.button.onUpAction = () => UIUtility.OpenInquiry(null);

        historyList = new List<UIHcUsageHistoryItem>() { historyItem1, historyItem2, historyItem3, historyItem4, historyItem5 };
        foreach(var history in historyList)
        {
            history.gameObject.SetActive(false);
        }

        pageNext.onUpAction = () => gemHistory.eventQueue.Enqueue("next");
        pageBack.onUpAction = () => gemHistory.eventQueue.Enqueue("prev");

        // Paging stays hidden until BuildHistory knows whether earlier or later pages exist.
        pageBack.gameObject.SetActive(false);
        pageNext.gameObject.SetActive(false);

        purchaseHcValue.text = "0";
        presentHcValue.text = "0";
    }

    public void SetBalance(int chargeHc, int freeHc)
    {
        // The format "#,0" adds group separators and prints 0 for zero, so 12345 becomes "12,345".
        purchaseHcValue.text = chargeHc.ToString("#,0");
        presentHcValue.text = freeHc.ToString("#,0");
    }

    public void BuildHistory(int page, JalsatoGameLib.TransactionHistory transactionHistory)
    {
        var transactions = transactionHistory.getTransactions();

        UIHcUsageHistoryItem listItem = null;
        var itemNum = historyList.Count;
        var transactionNum = transactions.Length;
        // Row i shows transaction i. With three transactions, rows 1 to 3 are filled and rows 4
        // and 5 hidden; transactions past the fifth are not shown.
        for(var i = 0; i < itemNum; ++i)
        {
            listItem = historyList[i];
            if(i < transactionNum)
            {
                var transaction = transactions[i];
                listItem.gameObject.SetActive(true);
                listItem.Init(transaction.getDate(), transaction.getReason(), transaction.getCharge(), transaction.getFree());
            }
            else
            {
                listItem.gameObject.SetActive(false);
            }
        }

        // Back appears on any page index above 0. Next appears only when the history reports more
        // entries.
        pageBack.gameObject.SetActive(page > 0);
        pageNext.gameObject.SetActive(transactionHistory.hasMore());
    }
}
}
