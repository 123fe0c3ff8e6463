/*
 * Drives the top-right home buttons: it toggles an attention marker from a warning count, shows
 * fading count badges for presents, missions and friends, and sets up a sale or ticket button. The
 * three badge setters share one pattern. A positive count shows the badge's parent and uses the
 * circle image for 1 to 99, or the wide image for larger counts, which are capped at 99 plus a
 * localized suffix. Each call then resets the CanvasGroup alpha to zero and tweens it to one over
 * 0.2 seconds. ShowHcBoxSale reads a master parameter and compares a ticket's day count at server
 * time with its total to decide whether the button shows and what a tap opens.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalsato.Service.Noraneco.Master;

public class HomeButtonsRightTopWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIButton attention;
    public Jalsato.Service.Common.UIText saleBatchLabel;
    public Jalsato.Service.Common.UIImage saleBatch;
    public Jalsato.Service.Common.UIButton openHcBox;
    public Jalsato.Service.Common.UIText batchPresentNum;
    public Jalsato.Service.Common.UIButton openPresentBox;
    public Jalsato.Service.Common.UIText batchMissionNum;
    public Jalsato.Service.Common.UIButton openMission;
    /// <summary>
    /// Badge widths for the two cases: WIDTH when the count fits on the circle badge, WIDTH_OVER
    /// when it is capped with a suffix and the wide image is used.
    /// </summary>
    private const float WIDTH = 52f;
    private const float WIDTH_OVER = 89f;
    public Jalsato.Service.Common.UIText batchFriendNum;
    public Jalsato.Service.Common.UIButton openFriend;
    public Jalsato.Service.Common.UIImage badgePresentWide;
    public Jalsato.Service.Common.UIImage badgePresentCircle;
    public Jalsato.Service.Common.UIImage badgeMissionWide;
    public Jalsato.Service.Common.UIImage badgeMissionCircle;
    public Jalsato.Service.Common.UIImage badgeFriendWide;
    public Jalsato.Service.Common.UIImage badgeFriendCircle;
    public Jalsato.Service.Common.UIImage badgeSale;
    public CanvasGroup badgePresentCanvasGroup;
    public CanvasGroup badgeMissionCanvasGroup;
    public CanvasGroup badgeFriendCanvasGroup;

    /// <summary>
    /// Any positive count shows the attention marker and zero or a negative count hides it; the
    /// count itself is not displayed.
    /// </summary>
    public void SetWarningValue(int value) {
        this.attention.gameObject.SetActive(value > 0);
    }

    /// <summary>
    /// Worked example: 5 shows the circle badge with text "5" and a width of 52, while 150 becomes
    /// 99 followed by the localized common_desc_0003 string, shown on the wide badge with a width
    /// of 89.
    /// </summary>
    public void SetMisisonBadgeValue(int value) {
        if (value > 0) {
            string valueString = value.ToString();
            float width = HomeButtonsRightTopWidget.WIDTH;
            // Showing the wide badge's parent first undoes the hide done by the non-positive
            // branch below.
            this.badgeMissionWide.rectTransform.parent.gameObject.SetActive(true);
            if (value > 99) {
                value = 99;
                valueString = string.Format("{0}{1}", value, MasterText.Localize("common_desc_0003"));
                width = HomeButtonsRightTopWidget.WIDTH_OVER;
                this.badgeMissionCircle.gameObject.SetActive(false);
                this.badgeMissionWide.gameObject.SetActive(true);
            }
            else {
                this.badgeMissionCircle.gameObject.SetActive(true);
                this.badgeMissionWide.gameObject.SetActive(false);
            }
            // Alpha is reset to zero before the tween, so every call replays the 0.2 second
            // fade-in even if the badge was already visible.
            badgeMissionCanvasGroup.alpha = 0.0f;
            LeanTween.alphaCanvas(badgeMissionCanvasGroup, 1f, 0.2f);
            this.batchMissionNum.enabled = true;
            this.batchMissionNum.text = valueString;
            // Only the wide badge's width changes; its height is kept from the current sizeDelta.
            this.badgeMissionWide.rectTransform.sizeDelta = new Vector2(width, this.badgeMissionWide.rectTransform.sizeDelta.y);
        }
        else {
            // A zero or negative count hides the parent and disables the text; the circle and wide
            // images keep their last active state.
            this.badgeMissionWide.rectTransform.parent.gameObject.SetActive(false);
            this.batchMissionNum.enabled = false;
        }
    }

    /// <summary>
    /// When the hc_box_open_flag parameter reads 0 the button is hidden whatever the arguments are.
    /// </summary>
    public void ShowHcBoxSale(bool showSale, Jalsato.Service.Noraneco.GameData.Ticket ticket) {
        if (MasterParameter.GetValue<int>("hc_box_open_flag", 1) == 0) {
            this.openHcBox.gameObject.SetActive(false);
        }
        else if (this.openHcBox != null) {
            // showSale sets the first visibility, but a non-null ticket overrides it below.
            this.openHcBox.gameObject.SetActive(showSale);
            if (ticket != null) {
                int now = ServerTime.now;
                // times is the ticket's day count at the current server time; it feeds the day
                // label and the bonus data of the confirmation modal.
                int times = ticket.GetDays(now);
                // In guild chat debug log mode a toast shows the JST date, the day count and the
                // total, for checking.
                if (DebugSettingData.instance.guildChatDebugLogMode) {
                    DateTime jst = ServerTime.ToJstDateTime(now);
                    Toast.SharedInstance().PopupMessage(string.Format("today = {0}, times = {1}, total = {2}", jst, times, ticket.GetTotal()), null);
                }
                // Example: with a total of 7, day counts up to 7 show the button with the day
                // label, and day 8 or later hides it and sets the label back to SALE.
                if (times <= ticket.GetTotal()) {
                    this.openHcBox.gameObject.SetActive(true);
                    this.saleBatchLabel.text = string.Format(MasterText.Localize("login_bonus_day_count"), times);
                    // A tap disables the button until the modal's callback enables it again, which
                    // stops repeat taps from opening more modals. The callback checks for null
                    // because Unity reports a destroyed widget as null.
                    this.openHcBox.onUpAction = delegate() {
                        this.openHcBox.interactable = false;
                        ModalWindowMController modal = (ModalWindowMController)UIManager.instance.AddView("modalWindowM", null);
                        // The closure captures times from this call, so the bonus data uses the
                        // day count from when ShowHcBoxSale ran, not from tap time.
                        modal.SetHcBoxReceivedConfirmMode(new GameData.LoginBonus.TicketBonusData("ticket170", times, 4), delegate() {
                            if (this.openHcBox != null) {
                                this.openHcBox.interactable = true;
                            }
                        });
                    };
                }
                else {
                    this.openHcBox.gameObject.SetActive(false);
                    this.saleBatchLabel.text = "SALE";
                }
            }
            else {
                // Without a ticket the label falls back to SALE and visibility stays as showSale
                // set it.
                this.saleBatchLabel.text = "SALE";
            }
        }
    }

    /// <summary>
    /// Same flow as SetMisisonBadgeValue, here for the present badge; the parent is shown before
    /// the text and width are chosen, which gives the same result.
    /// </summary>
    public void SetPresentBadgeValue(int value) {
        if (value > 0) {
            this.badgePresentWide.rectTransform.parent.gameObject.SetActive(true);
            string valueString = value.ToString();
            float width = HomeButtonsRightTopWidget.WIDTH;
            if (value > 99) {
                value = 99;
                valueString = string.Format("{0}{1}", value, MasterText.Localize("common_desc_0003"));
                width = HomeButtonsRightTopWidget.WIDTH_OVER;
                this.badgePresentCircle.gameObject.SetActive(false);
                this.badgePresentWide.gameObject.SetActive(true);
            }
            else {
                this.badgePresentCircle.gameObject.SetActive(true);
                this.badgePresentWide.gameObject.SetActive(false);
            }
            badgePresentCanvasGroup.alpha = 0.0f;
            LeanTween.alphaCanvas(badgePresentCanvasGroup, 1.0f, 0.2f);
            this.batchPresentNum.enabled = true;
            this.batchPresentNum.text = valueString;
            this.badgePresentWide.rectTransform.sizeDelta = new Vector2(width, this.badgePresentWide.rectTransform.sizeDelta.y);
        }
        else {
            this.badgePresentWide.rectTransform.parent.gameObject.SetActive(false);
            this.batchPresentNum.enabled = false;
        }
    }

    /// <summary>
    /// Same flow again for the friend badge, with the same WIDTH and WIDTH_OVER sizes and the same
    /// cap at 99.
    /// </summary>
    public void SetFriendBadgeValue(int value) {
        if (value > 0) {
            this.badgeFriendWide.rectTransform.parent.gameObject.SetActive(true);
            string valueString = value.ToString();
            float width = HomeButtonsRightTopWidget.WIDTH;
            if (value > 99) {
                value = 99;
                valueString = string.Format("{0}{1}", value, MasterText.Localize("common_desc_0003"));
                width = HomeButtonsRightTopWidget.WIDTH_OVER;
                this.badgeFriendCircle.gameObject.SetActive(false);
                this.badgeFriendWide.gameObject.SetActive(true);
            }
            else {
                this.badgeFriendCircle.gameObject.SetActive(true);
                this.badgeFriendWide.gameObject.SetActive(false);
            }
            badgeFriendCanvasGroup.alpha = 0.0f;
            LeanTween.alphaCanvas(badgeFriendCanvasGroup, 1.0f, 0.2f);
            this.batchFriendNum.enabled = true;
            this.batchFriendNum.text = valueString;
            this.badgeFriendWide.rectTransform.sizeDelta = new Vector2(width, this.badgeFriendWide.rectTransform.sizeDelta.y);
        }
        else {
            this.badgeFriendWide.rectTransform.parent.gameObject.SetActive(false);
            this.batchFriendNum.enabled = false;
        }
    }
}
}
