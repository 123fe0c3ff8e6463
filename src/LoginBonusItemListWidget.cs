/*
 * Shows one week of login bonus rewards in seven slots and plays the reward effects for today's
 * slot. Awake gathers the slot and tab references into arrays. InitForBeginner or InitForWeek
 * stores the full reward list and calls ShowItems, whose coroutine SetItems pairs each slot with
 * one week's entries and records today's slot in receivedID and todayBonus. The effect methods,
 * Stamp and the two PlayToday calls then act on that recorded slot, so they only make sense after
 * ShowItems has run. Setup gives every effect image a shared RenderTexture and puts the widget and
 * items into their HideIdle states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class LoginBonusItemListWidget : Widget
    {
        public RectTransform frame, itemBonus7, itemBonus6, itemBonus5, itemBonus4, itemBonus3, itemBonus2;
        public UIText itemNameValue;
        public CommonIconWidget commonIcon;
        public RectTransform alreadyReceived;
        public UIText loopNumValue;
        public RectTransform itemBonus1, items;
        public CommonIconWidget onWeek4ItemIcon;
        public UIText onWeek4Value;
        public UIImage onWeek4;
        public CommonIconWidget switchWeek4ItemIcon;
        public UIText switchWeek4Value;
        public UIButton switchWeek4;
        public CommonIconWidget onWeek3ItemIcon;
        public UIText onWeek3Value;
        public UIImage onWeek3;
        public CommonIconWidget switchWeek3ItemIcon;
        public UIText switchWeek3Value;
        public UIButton switchWeek3;
        public CommonIconWidget onWeek2ItemIcon;
        public UIText onWeek2Value;
        public UIImage onWeek2;
        public CommonIconWidget switchWeek2ItemIcon;
        public UIText switchWeek2Value;
        public UIButton switchWeek2;

        public CommonIconWidget onWeek1ItemIcon;
        public UIText onWeek1Value;
        public UIImage onWeek1;
        public CommonIconWidget switchWeek1ItemIcon;
        public UIText switchWeek1Value;
        public UIButton switchWeek1;

        public RectTransform tab;

        /// <summary>
        /// Slot index of today's reward, written by SetItems. itemEffectList, itemGlowList,
        /// itemAnimatorList and the slot array are all indexed by it, so each needs an entry for
        /// any slot that can be today's.
        /// </summary>
        public int receivedID;
        public List<GameObject> itemEffectList;
        public List<UIImage> itemGlowList;
        public List<Animator> itemAnimatorList;
        public Action onStamp;

        public CanvasGroup tabCanvasGroup;
        private Animator animator;

        public UILoginBonusItemElement loginBonusItemBonus1;
        public UILoginBonusItemElement loginBonusItemBonus2;
        public UILoginBonusItemElement loginBonusItemBonus3;
        public UILoginBonusItemElement loginBonusItemBonus4;
        public UILoginBonusItemElement loginBonusItemBonus5;
        public UILoginBonusItemElement loginBonusItemBonus6;
        public UILoginBonusItemElement loginBonusItemBonus7;

        /// <summary>
        /// Built in Awake in day order, so index 0 is the first day of the shown week. SetItems
        /// pairs index n with the week's n-th reward, and GetItemElement relies on the same order.
        /// </summary>
        private UILoginBonusItemElement[] loginBonusItems;

        public UILoginBonusTab tabBonus1, tabBonus2, tabBonus3, tabBonus4;

        public UIImage tabLineAll;
        public UIText attentionValue;

        private UILoginBonusTab[] tabBonuses;

        public void Setup(RenderTexture rt)
        {
            animator = GetComponent<Animator>();

            // エフェクト
            for (int i = 0; i < itemEffectList.Count; i++) {
                RawImage image = itemEffectList[i].GetComponent<RawImage>();
                // Opaque white leaves the RenderTexture's colours untinted, and every effect image
                // shares that one texture.
                image.color = new Color(1, 1, 1, 1);
                image.texture = rt;
            }
            
            // グロー
            for (int i = 0; i < itemGlowList.Count; i++) {
                itemGlowList[i].color = new Color(1, 1, 1, 0);
            }

            // アニメーター
            for (int i = 0; i < itemAnimatorList.Count; i++) {
                itemAnimatorList[i].Play("HideIdle");
            }

            animator.Play("HideIdle");
        }

        /// <summary>
        /// 出現アニメーション実行
        /// </summary>
        public void OnEntryAnimation() {
            animator.Play("ShowStart", 0, 0.0f);
        }

        /// <summary>
        /// 消失アニメーション実行
        /// </summary>
        public void OnExitAnimation() {
            animator.Play("HideStart", 0, 0.0f);
        }

        // 指定された位置の取得
        private UILoginBonusItemElement Get(int idx)
        {
            return loginBonusItems[idx];
        }

        /// <summary>
        /// エフェクト出現演出
        /// </summary>
        public void OnShowEffect()
        {
            RawImage effectImage = itemEffectList[receivedID].GetComponent<RawImage>();
            // Cancelling first stops any tween still running on this object, including the endless
            // glow pulse that OnHideEffect attaches to the same object, so a replay starts fresh.
            LeanTween.cancel(effectImage.gameObject);
            effectImage.gameObject.transform.localScale = Vector3.one;
            UIImage glow = itemGlowList[receivedID];
            // The effect fades from clear to opaque over one second. The glow gets the same colour
            // at half alpha, so it peaks at 0.5 when the effect reaches 1.
            LeanTween.value(effectImage.gameObject, (val) =>
            {
                effectImage.color = val;
                val.a /= 2;
                glow.color = val;
            }, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 1.0f).setEase(LeanTweenType.easeOutSine);
            LeanTween.scale(effectImage.gameObject, Vector3.one * 0.75f, 0.5f).setEase(LeanTweenType.easeInOutCirc);

            UILoginBonusItemElement bonus = Get(receivedID);
            // Get does no bounds check, so the null test only skips slots whose reference is
            // unassigned. The icon's parent grows to 1.5 times its size, and OnHideEffect returns
            // it to 1.
            if (bonus != null) {
                LeanTween.scale(bonus.targetRewardIconWidget.transform.parent.gameObject, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeInOutCirc);
            }
        }

        /// <summary>
        /// エフェクト消失演出
        /// </summary>
        public void OnHideEffect()
        {
            RawImage effectImage = itemEffectList[receivedID].GetComponent<RawImage>();
            UIImage glow = itemGlowList[receivedID];
            // Reverses the show fade in 0.2 seconds, taking the effect from opaque to clear and
            // the glow from 0.5 to 0. When that finishes, the glow pulses between 0 and 0.5 alpha
            // for one second each way after a one-third-second delay. The pulse loops until tweens
            // on the effect object are cancelled, as OnShowEffect does.
            LeanTween.value(effectImage.gameObject, (val) =>
            {
                effectImage.color = val;
                val.a /= 2;
                glow.color = val;
            }, Color.white, new Color(1, 1, 1, 0), 0.2f).setEase(LeanTweenType.easeOutCirc).setOnComplete(() =>
            {
                LeanTween.value(effectImage.gameObject, (val) =>
                {
                    glow.color = val;
                }, new Color(1, 1, 1, 0), new Color(1, 1, 1, 0.5f), 1.0f).setDelay(1.0f / 3.0f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
            });

            UILoginBonusItemElement bonus = Get(receivedID);
            if (bonus != null) {
                LeanTween.scale(bonus.targetRewardIconWidget.transform.parent.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuart);
            }
        }

        /// <summary>
        /// 受取演出
        /// </summary>
        public void OnReceivedAnimation()
        {
            itemAnimatorList[receivedID].Play("ShowStart", 0, 0.0f);
            // OnHideEffect is invoked by name after 1/15 of a second, so renaming that method
            // silently stops the call.
            Invoke("OnHideEffect", 1.0f / 15.0f);
        }

        public void EnableTapTab(bool flag) {
            // The CanvasGroup is fetched from tab on first use if none was assigned. Clearing both
            // interactable and blocksRaycasts keeps the tab from receiving taps.
            if (tabCanvasGroup == null) {
                tabCanvasGroup = tab.GetComponent<CanvasGroup>();
            }
            tabCanvasGroup.interactable = flag;
            tabCanvasGroup.blocksRaycasts = flag;
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
            loginBonusItems = new UILoginBonusItemElement[] {
                loginBonusItemBonus1,
                loginBonusItemBonus2,
                loginBonusItemBonus3,
                loginBonusItemBonus4,
                loginBonusItemBonus5,
                loginBonusItemBonus6,
                loginBonusItemBonus7
            };

            tabBonuses = new UILoginBonusTab[] {
                tabBonus1,
                tabBonus2,
                tabBonus3,
                tabBonus4
            };
        }

        public void InitForBeginner(int progress, List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> listAll,Action onOpenDetail,Action onCloseDetail) {
            this.itemListAll = listAll;

            // Integer division picks the zero-based week. With a WEEK of 7, progress 1 to 7 gives
            // week 0 and progress 8 gives week 1. The result must be below the tab count, or
            // tabBonuses[currentWeek] below throws.
            int currentWeek = (int)Mathf.Floor((progress - 1) / UIConstants.WEEK);
            int listLength = tabBonuses.Length;
            ShowTabs(true);
            // Every tab receives the last entry of its week's range and ShowItems as a callback.
            // Only the current week's items are drawn here.
            for (int i = 0; i < listLength; i++) {
                List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> items = GetItemListWeek(i, listAll);
                tabBonuses[i].Init(progress, i, items[items.Count - 1], ShowItems, onOpenDetail, onCloseDetail);
                if (currentWeek == i) {
                    ShowItems(progress, currentWeek, onOpenDetail, onCloseDetail);
                }
            }

            // Highlights the current tab at once. The coroutine started by ShowItems resets all
            // tabs and re-enables the shown week one frame later.
            tabBonuses[currentWeek].EnableTab(true);
            attentionValue.text = string.Empty;
        }

        public void InitForWeek(int progress, List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> listAll, Action onOpenDetail, Action onCloseDetail)
        {
            this.itemListAll = listAll;
            // Weekly mode always shows the first WEEK entries as week 0 and hides the tab strip
            // and frame.
            ShowItems(progress, 0, onOpenDetail, onCloseDetail);
            attentionValue.text = MasterText.Localize("login_bonus_desc_0005");
            ShowTabs(false);
        }

        public void ShowTabs(bool flag) {
            tab.gameObject.SetActive(flag);
            frame.gameObject.SetActive(flag);
        }

        public void ShowItems(int progress,int week,Action onOpenDetail, Action onCloseDetail) {
            StartCoroutine(SetItems(progress,week,onOpenDetail,onCloseDetail));
        }

        private IEnumerator SetItems(int progress,int week, Action onOpenDetail, Action onCloseDetail)
        {

            int n = 0;
            var listWeek = GetItemListWeek(week, itemListAll);
            // Cleared so that, when no entry's requirement equals progress, todayBonus stays null
            // and PlayEffectToday and PlayMarkToday do nothing. receivedID is not reset in that
            // case and keeps its old value. If several entries match, the last one wins. listWeek
            // must hold at least as many entries as there are slots, or listWeek[n] throws.
            todayBonus = null;
            foreach (UILoginBonusItemElement item in loginBonusItems)
            {
                Jalsato.Service.Noraneco.Master.LoginBonus.Element bonus = listWeek[n];
                if (progress == bonus.requirement) {
                    receivedID = n;
                    // Moving today's slot to the end of its parent makes Unity UI draw it above
                    // its siblings.
                    item.GetComponent<RectTransform>().SetAsLastSibling();
                    todayBonus = item; // 今日のボーナス情報を保持しておく
                }
                item.InitForItemList(progress, bonus, onOpenDetail, onCloseDetail);
                n++;
            }
            // StartCoroutine runs the loop above at once, so todayBonus and receivedID are set
            // before ShowItems returns. Only the tab reset waits a frame.
            yield return null;
            ResetTabs();
            tabBonuses[week].EnableTab(true);
        }

        private void ResetTabs() {
            int infoListLength = tabBonuses.Length;
            for (int i = 0; i < infoListLength; i++)
            {
                tabBonuses[i].EnableTab(false);
            }
        }

        private List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> GetItemListThisWeek(int progress, List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> listAll) {
            int currentWeek = (int)Mathf.Floor((progress - 1) / UIConstants.WEEK);
            return GetItemListWeek(currentWeek, listAll);
        }

        private List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> GetItemListWeek(int week, List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> listAll) {
            // Takes WEEK consecutive entries starting at week times WEEK. With a WEEK of 7, week 2
            // gives entries 14 to 20. GetRange throws when the list is too short for that range.
            int start = week * UIConstants.WEEK;
            return listAll.GetRange(start,UIConstants.WEEK);
        }

        /// <summary>
        /// スタンプ演出の再生
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public IEnumerator Stamp(int progress, float time)
        {
            float start = time;

            UILoginBonusItemElement item = GetItemElement(progress);
            item.alreadyReceivedMark.gameObject.SetActive(true);
            UIImage image = item.alreadyReceivedMark.GetComponent<UIImage>();
            Color col = image.color;
            image.color = new Color(col.r, col.g, col.b, 0.0f);
            while (time > 0) {
                // Alpha rises linearly as time counts down. With 0.5 seconds given, after 0.25
                // seconds alpha is 1 - 0.25/0.5 = 0.5. The loop only runs while time is positive,
                // so start is never zero here.
                image.color = new Color(col.r, col.g, col.b, 1.0f - (time / start));
                time -= Time.deltaTime;
                yield return null;
            }
            // The last frame usually stops short of 1, so the mark is set fully opaque here. A
            // time of zero or less skips the loop and shows the mark at once.
            image.color = new Color(col.r, col.g, col.b, 1.0f);
        }

        /// <summary>
        /// ログボ情報の取得
        /// </summary>
        /// <param name="progress"></param>
        private UILoginBonusItemElement GetItemElement(int progress) {

            // With a WEEK of 7, progress 7 gives slot 6 and progress 1 gives slot 0. The clamp
            // only matters for progress below 1.
            int week = (progress - 1) % UIConstants.WEEK;
            if (week < 0) {
                week = 0;
            }else if(week >= UIConstants.WEEK) {
                week = UIConstants.WEEK - 1;
            }
            return loginBonusItems[week];
        }

        /// <summary>
        /// 本日分の報酬エフェクト再生
        /// </summary>
        public void PlayEffectToday() {
            if (todayBonus != null) {
                todayBonus.PlayEffectToday();
            }
        }

        /// <summary>
        /// 本日分の報酬マーク再生
        /// </summary>
        public void PlayMarkToday() {
            if (todayBonus != null) {
                todayBonus.PlayCheckMarkToday();
            }
        }

        // 本日表示項目保持
        private UILoginBonusItemElement todayBonus;

        /// <summary>
        /// 週のログボ情報すべて
        /// </summary>
        private List<Jalsato.Service.Noraneco.Master.LoginBonus.Element> itemListAll;


        public void Clear() {
            foreach (UILoginBonusItemElement item in loginBonusItems)
            {
                item.Clear();
            }
        }
    }
}
