/*
 * Shows the daily HC reward of a box ticket: today's amount with the current day and, unless today
 * is the last day, a preview of tomorrow's amount. InitForConfirm reuses Init and then replaces
 * the headline with different wording.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;
using System;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMHcBoxReceiveWidget : Widget
{
    public CommonButtonWidget ok;
    public UIImage footerLine;
    public UIText attention;
    public UIText tomorrowItemNameAndNum;
    public CommonIconWidget tomorrowItemIcon;
    public UIText tomorrowDescription;
    public RectTransform tomorrow;
    public UIText itemNameAndNum;
    public CommonIconWidget itemIcon;
    public UIText description;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    public void Init(Noraneco.GameData.LoginBonus.TicketBonusData ticketData, Action onClose)
    {
        // The close callback runs when the OK button is released.
        ok.button.onUpAction = onClose;

        var day = ticketData.day;
        var hcNum    = GetHcNum(ticketData);
        var tomorrowHcNum = 0;
        // Tomorrow's amount is read only before the final day. On the final day it stays 0, and
        // the tomorrow section is hidden below.
        if(day < ticketData.master.days)
        {
            tomorrowHcNum = ticketData.next.quantity;
        }
        var maxDays = ticketData.master.days;
        itemIcon.InitializeHCMode(hcNum);
        itemNameAndNum.text = string.Format(Noraneco.Master.MasterText.Localize("gems_box_desc_0002"),
                Noraneco.Master.MasterText.Localize("hc_name"), hcNum);
        description.text = string.Format(Noraneco.Master.MasterText.Localize("gems_box_desc_0001"), day);

        tomorrow.gameObject.SetActive(day != maxDays);
        tomorrowItemIcon.InitializeHCMode(tomorrowHcNum);
        tomorrowItemNameAndNum.text = string.Format(Noraneco.Master.MasterText.Localize("guild_reward_desc_0001"),
                Noraneco.Master.MasterText.Localize("hc_name"), tomorrowHcNum);
    }

    public void InitForConfirm(Noraneco.GameData.LoginBonus.TicketBonusData ticketData, Action onClose)
    {
        Init(ticketData, onClose);

        // Overwrites the text Init has just set, so this must come after the Init call.
        var hcNum    = GetHcNum(ticketData);
        itemNameAndNum.text = string.Format(Noraneco.Master.MasterText.Localize("gems_box_desc_0003"),
            Noraneco.Master.MasterText.Localize("hc_name"), hcNum);
    }

    private int GetHcNum(Noraneco.GameData.LoginBonus.TicketBonusData ticketData)
    {
        var hcNum = ticketData.quantity;
        // Day 1 pays the master's firstHc instead of the ticket quantity. For firstHc 50 and
        // quantity 10, day 1 shows 50 and later days show 10.
        if(ticketData.day == 1)
        {
            hcNum = ticketData.master.firstHc;
        }
        return hcNum;
    }
}
}
