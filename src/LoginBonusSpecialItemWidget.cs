/*
 * Shows the special reward panel and cycles its character pose. OnEntryAnimation schedules
 * OnCharaChangeOut after 4.5 seconds. Each change-out plays its animation and schedules
 * OnCharaChangeIn 0.34 seconds later. That call shows the next pose and schedules the next
 * change-out 2.5 seconds later, so the cycle runs until OnExitAnimation cancels both pending
 * calls. InitForWeek and InitForBeginner choose which description texts are visible and fill them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class LoginBonusSpecialItemWidget : Widget
    {
        public UIImage charaPose;
        public UIText weekDescription;
        public UIText specialItemDescription;

        public UIText daysLeftValue, daysLeftLabel;

        public UIText specialItemTitle;
        public RectTransform specialItemDetail;

        public List<Sprite> charaPoseList;
        private int charaPoseNum = 0;

        private Animator animator;

        private const int SECRETARY_ASSET_ID = 6000001;


        public void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Init() {
            animator.Play("HideIdle");
        }

        /// <summary>
        /// 出現アニメーション実行
        /// </summary>
        public void OnEntryAnimation() {
            animator.Play("ShowStart",0,0.0f);
            Invoke("OnCharaChangeOut", 9.0f / 2.0f);
        }

        /// <summary>
        /// 消失アニメーション実行
        /// </summary>
        public void OnExitAnimation() {
            // Either method may be the one pending, so both are cancelled. The invokes go by
            // method name, so renaming a method breaks its cancel.
            CancelInvoke("OnCharaChangeIn");
            CancelInvoke("OnCharaChangeOut");
            animator.Play("HideStart", 0, 0.0f);
        }

        public void OnCharaChangeOut()
        {
            animator.Play("CharaChangeOut", 0, 0.0f);
            Invoke("OnCharaChangeIn", 0.34f);
        }

        public void OnCharaChangeIn()
        {
            charaPoseNum++;
            // Advances and wraps the pose. With three sprites, index 2 goes to 3 and Mathf.Repeat
            // brings it back to 0.
            charaPoseNum = (int)Mathf.Repeat(charaPoseNum, charaPoseList.Count);
            charaPose.sprite = charaPoseList[charaPoseNum];
            animator.Play("CharaChangeIn", 0, 0.0f);
            Invoke("OnCharaChangeOut", 5.0f / 2.0f);
        }

        public void InitForWeek(int progress,Jalsato.Service.Noraneco.Master.LoginBonus.Element todayReward) {
            weekDescription.gameObject.SetActive(true);
            specialItemDescription.gameObject.SetActive(false);
            daysLeftLabel.gameObject.SetActive(false);
            daysLeftValue.gameObject.SetActive(false);
            // The panel title is the localized name of a fixed asset entry.
            Asset.Element secretaryAsset = Asset.Get(SECRETARY_ASSET_ID);
            
            weekDescription.text = GetWeekItemDescription(todayReward);
            specialItemTitle.text = MasterText.Localize(secretaryAsset.name);
        }

        /// <summary>
        /// 初回動作
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="finalReward"></param>
        /// <param name="sprites"></param>
        public void InitForBeginner(int progress, Jalsato.Service.Noraneco.Master.LoginBonus.Element finalReward,List<Sprite> sprites) {

            weekDescription.gameObject.SetActive(false);
            specialItemDescription.gameObject.SetActive(true);
            daysLeftLabel.gameObject.SetActive(true);
            daysLeftValue.gameObject.SetActive(true);

            specialItemDescription.text = GetSpeicalItemDescription(finalReward);
            // Days left is the final reward's requirement minus progress: a requirement of 28 at
            // progress 10 shows 18.
            daysLeftValue.text = string.Format(MasterText.Localize("login_bonus_desc_0003"), (finalReward.requirement - progress)); // 報酬獲得条件取得

            // The passed list replaces the pose cycle, and its first sprite is shown. An empty
            // list leaves the current sprite in place.
            charaPoseList = sprites;

            Sprite charaSprite = (charaPoseList.Count > 0 ? charaPoseList[0] : null);
            if (charaSprite != null)
            {
                charaPose.sprite = charaSprite;
            }
        }

        private string GetSpeicalItemDescription(Jalsato.Service.Noraneco.Master.LoginBonus.Element finalReward) {
            return string.Format(MasterText.Localize("login_bonus_desc_0004"), finalReward.requirement, MasterText.Localize(finalReward.mainRewardMasterTextId));
        }

        private string GetWeekItemDescription(Jalsato.Service.Noraneco.Master.LoginBonus.Element today)
        {
            return string.Format(MasterText.Localize("login_bonus_special_serif"), today.requirement, MasterText.Localize(today.mainRewardMasterTextId));
        }

    }
}
