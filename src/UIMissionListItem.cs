/*
 * Fills one row of the mission list, either for an open mission through InitForMission or for a
 * finished one through InitForHistory. The title, reward and target come from the mission's master
 * entry. For open missions, the row shows a remaining-time label when the deadline is near enough.
 * Once a mission is accomplished, the complete button and the row background are connected to
 * CompleteMission. CompleteMission checks the deadline again, blocks input and asks MissionManager
 * to claim the reward. OnFinishCompleteMission then restores input and, on success, records the
 * completion, refreshes the missions and shows the reward.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Common;
    using System;

    public class UIMissionListItem : MonoBehaviour
    {
        public CommonIconWidget iconWidget;
        public UIText missionTitleValue;
        public UIMissionProgressGauge progressGauge;
        public CommonButtonWidget completeButtonWidget;
        public CommonButtonWidget moveButtonWidget;

        public Jalsato.Service.Common.UIImage completeImage;
        public Jalsato.Service.Common.UIImage newImage;
        public UIText missionItemNum;
        public UIButton bgButton;

        public UIText deadLine;

        public CanvasGroup canvasGroup;


        /// <summary>
        /// The mission shown by this row; each Init call replaces it.
        /// </summary>
        private GameData.Mission mission;
        /// <summary>
        /// The caller's list rebuild, run after an expiry notice is closed and after a successful
        /// claim has refreshed the missions.
        /// </summary>
        private System.Action onReload;
        private System.Action onClose;
        /// <summary>
        /// Receives the mission badge total and the present count after a successful claim.
        /// </summary>
        private System.Action<int, int> onUpdate;

        /// <summary>
        /// This is null when the mission id has no master entry. In that case the title, reward,
        /// gauge and buttons are not set.
        /// </summary>
        private Master.Mission.Element master;

        /// <summary>
        /// A copy of mission taken when a claim starts, so the async callbacks use the claimed
        /// mission even if the row is set up again in the meantime.
        /// </summary>
        private GameData.Mission tryToCompleteMission;

        /// <summary>
        /// ミッションリストの1行の初期化
        /// </summary>
        public void InitForMission(GameData.Mission mission, System.Action onReload, System.Action<int, int> onUpdate, System.Action onClose)
        {
            this.onClose = onClose;
            this.onReload = onReload;
            this.mission = mission;
            this.onUpdate = onUpdate;
            master = Master.Mission.Get(mission.masterMissionId);

            //NEWの画像は表示非表示を操作するだけ
            newImage.gameObject.SetActive(mission.isNew);

            //ミッションの残り期間表示を表示するかどうか
            int now = ServerTime.now;
            // Missions with expireAt 0 have no deadline and never show the label.
            if (ShouldDisplayRemainingDays(now, mission.expireAt))
            {
                deadLine.gameObject.SetActive(true);
                deadLine.text = GetExpiredTime(ServerTime.now, mission);
            }
            else
            {
                deadLine.gameObject.SetActive(false);
            }

            // Without a master entry, the row keeps whatever title, reward, gauge and button state
            // it had before.
            if (master != null)
            {
                //ミッションタイトル
                string title = string.Format(MasterText.Localize(master.title), master.requirement);
                missionTitleValue.text = title;

                //報酬系（アイコン、テキスト）
                missionItemNum.fontSize = 32;
                missionItemNum.text = UIUtility.GetMissionRewardQuantity(master);
                //アイコンも何書いてあるかわかるように再調整しました
                this.SetupIcon(iconWidget, master);

                //進捗ゲージ
                progressGauge.Init(mission.progress, master.requirement);

                //進捗完了した際の動作
                var complete = mission.status == GameData.Mission.Status.Accomplished;
                // The move button stays hidden in every branch below; only its label and, when a
                // redirect exists, its action are prepared.
                moveButtonWidget.buttonLabel.text = MasterText.Localize("mission_desc_0008");
                // An accomplished mission can be claimed from the complete button or by tapping
                // anywhere on the row background.
                if (complete)
                {
                    //完了ボタンだけ有効
                    moveButtonWidget.gameObject.SetActive(false);
                    completeButtonWidget.gameObject.SetActive(true);
                    completeButtonWidget.button.onUpAction = CompleteMission;

                    //背景もボタンとして有効
                    bgButton.enabled = true;
                    bgButton.onUpAction = CompleteMission;
                }
                else
                {
                    // For missions that are not accomplished, the background is never a button.
                    // GoToMission is connected only when the master names a redirect target.
                    if (master.redirectTo == Master.Mission.RedirectTo.Not_Setting)
                    {
                        //どちらのボタンも有効にしない
                        moveButtonWidget.gameObject.SetActive(false);
                        completeButtonWidget.gameObject.SetActive(false);

                        //彼らはボタンじゃない
                        bgButton.enabled = false;
                    }
                    else
                    {
                        //遷移先だけ設定（ボタンは非表示）
                        moveButtonWidget.gameObject.SetActive(false);
                        completeButtonWidget.gameObject.SetActive(false);
                        moveButtonWidget.button.onUpAction = GoToMission;

                        //彼らはボタンじゃない
                        bgButton.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// ミッションリストの1行の初期化完了履歴改
        /// </summary>
        public void InitForHistory(GameData.Mission mission)
        {
            this.mission = mission;
            master = Master.Mission.Get(mission.masterMissionId);
            // History rows never show a deadline.
            deadLine.gameObject.SetActive(false);

            // History rows fill the gauge as requirement out of requirement, because the mission
            // is already done.
            if (master != null)
            {
                //ミッションタイトル
                string title = string.Format(MasterText.Localize(master.title), master.requirement);
                missionTitleValue.text = title;

                //報酬系（アイコン、テキスト）
                missionItemNum.fontSize = 32;
                newImage.gameObject.SetActive(false);

                missionItemNum.text = UIUtility.GetMissionRewardQuantity(master);
                //アイコンも何書いてあるかわかるように再調整しました
                this.SetupIcon(iconWidget, master);

                //進捗ゲージ
                progressGauge.InitForHistory(master.requirement, master.requirement);
            }

            //機能しないボタンは非アクティブ化する
            if (moveButtonWidget != null)
            {
                // History rows take no action, so both buttons are hidden. The null checks allow
                // rows that have neither button.
                moveButtonWidget.gameObject.SetActive(false);
            }
            if (completeButtonWidget != null)
            {
                completeButtonWidget.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ミッション進捗報酬が受け取れる状態かどうか判断する
        /// </summary>
        private bool CanCompleteMission(GameData.Mission target, int now)
        {
            // A mission can be claimed unless it is null or has a nonzero expiry at or before now.
            // For example, expireAt 1000 with now 1000 has already expired, while expireAt 0 never
            // expires.
            if (target == null) return false;
            if (target.expireAt != 0 && target.expireAt <= now) return false;
            return true;
        }

        /// <summary>
        /// ミッション進捗報酬の受け取り
        /// </summary>
        private void CompleteMission()
        {
            // Input is turned back on either in OnFinishCompleteMission or when the expiry notice
            // is closed.
            if (canvasGroup != null)
            {
                //報酬受け取り時は、WebAPIを叩いている間触れるとおかしくなる
                canvasGroup.blocksRaycasts = false;
            }
            tryToCompleteMission = this.mission;
            //完了処理をしようとした時点での期限チェック
            if (CanCompleteMission(tryToCompleteMission, ServerTime.now))
            {
                // This indicator is stopped inside OnFinishCompleteMission, after the present
                // count reply arrives.
                GameSceneManager.Instance.PlayUnderCommunication(true);
                Singleton<MissionManager>.Instance.CompleteMission(this.mission.masterMissionId, OnFinishCompleteMission);
            }
            else
            {
                //期限切れで受け取れなくなりました
                Master.Mission.Element master = Master.Mission.Get(tryToCompleteMission.masterMissionId);
                string title = string.Format(MasterText.Localize(master.title), master.requirement);

                ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("mission_desc_0014"),
                    string.Format(MasterText.Localize("mission_desc_0015"), title),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal, () =>
                    {
                        if (onReload != null)
                        {
                            onReload();
                        }

                        if (canvasGroup != null) {
                            canvasGroup.blocksRaycasts = true;
                        }
                    },
                    null,
                   null
                    );
                // With the header close button hidden, OK is the only way out, so onReload and the
                // input unblock always run.
                modal.headerWidget.close.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ミッション進捗報酬受け取りが終了した
        /// </summary>
        private void OnFinishCompleteMission(ErrorCode errorCode)
        {
            //受け取り終了したら触れるようにする
            Singleton<PresentManager>.Instance.GetPresentCount((errorCode_, num) =>
            {
                // Input and the communication indicator are restored whether the claim succeeded
                // or failed.
                if (canvasGroup != null)
                {
                    canvasGroup.blocksRaycasts = true;
                }
                GameSceneManager.Instance.StopUnderCommunication();
                if (errorCode != ErrorCode.Ok)
                {
                    ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                    modal.SetMessageOKMode(
                        MasterText.Localize("mission_desc_0005"),
                        MasterText.Localize("mission_desc_0006"),
                        MasterText.Localize("button_label_0001"),
                        CommonButtonWidget.CommonButtonType.Normal,
                        null,
                        null,
                        null
                    );
                }
                else
                {
                    // On success, the mission is added to the completed list first and then its
                    // type's mission list is refreshed. The reward window opens right away and
                    // does not wait for that refresh.
                    NoranecoSoundEngine.GetInstance().Play("se_common_get_present");
                    Singleton<MissionManager>.Instance.AddCompletedMissionList(tryToCompleteMission, onReload);

                    Singleton<MissionManager>.Instance.UpdateMissionList(tryToCompleteMission.type, () =>
                    {
                        MissionBadge mb = Singleton<MissionManager>.Instance.currentMissionBadge;
                        // The badge total falls back to 0 when the manager has no current mission
                        // badge.
                        int badgeNum = 0;
                        if (mb != null)
                        {
                            badgeNum = mb.total;
                        }

                        if (onUpdate != null)
                        {
                            // num is the present count from the GetPresentCount reply that wraps
                            // this handler.
                            onUpdate(badgeNum, num);
                        }



                        if (onReload != null)
                        {
                            onReload();
                        }
                    });

                    ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                    modal.SetMissionRewardMode(
                        MasterText.Localize("mission_desc_0005"),
                        tryToCompleteMission,
                        null
                        );
                }
            });
        }

        /// <summary>
        /// ミッションの移動先に移動する
        /// </summary>
        private void GoToMission()
        {
            // Redirect values not listed here change no scene, but onClose still runs.
            switch (master.redirectTo)
            {
                case Master.Mission.RedirectTo.Gacha:
                    SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, -1);
                    break;
                case Master.Mission.RedirectTo.Quest:
                    SceneChangeUtility.ChangeQuestMapScene();
                    break;
                case Master.Mission.RedirectTo.CharaUpgrade:
                    SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgradeList);
                    break;
				case Master.Mission.RedirectTo.WeaponUpgrade:
					SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponUpgradeList);
					break;	
                case Master.Mission.RedirectTo.CharaSelect:
                    SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterDeck);
                    break;
                case Master.Mission.RedirectTo.Guild:
                    SceneChangeUtility.ChangeGuildScene();
                    break;
            }
            if(onClose != null) {
                onClose();
            }
        }

        private void SetupIcon(CommonIconWidget commonIcon, Master.Mission.Element master)
        {
            UIUtility.SetupMissionCommonIcon(commonIcon, master);
            // The icon in a mission row only displays the reward; taps on it are turned off.
            commonIcon.DisableTap();
        }

        /// <summary>
        /// 期限を文字列にして返す
        /// </summary>
        private string GetExpiredTime(int now, GameData.Mission mission)
        {
            // Days come before hours, and hours before minutes. For example, 1 day 5 hours shows
            // the days text with 1, 3 hours 40 minutes shows 3 hours, and 20 seconds left shows 1
            // minute.
            DateTime expireDate = ServerTime.ToJstDateTime(mission.expireAt);
            DateTime nowDate = ServerTime.ToJstDateTime(now);
            var remainingTime = expireDate - nowDate;

            if (remainingTime.Days > 0)
            {
                return string.Format(MasterText.Localize("mission_desc_0003"), remainingTime.Days);
            }
            else if (remainingTime.Hours > 0)
            {
                return string.Format(MasterText.Localize("mission_desc_0004"), remainingTime.Hours);
            }
            else
            {
                //0分表示とかあり得ない
                int remainingTimeMinutes = remainingTime.Minutes > 0 ? remainingTime.Minutes : 1;
                return string.Format(MasterText.Localize("mission_desc_0010"), remainingTimeMinutes);
            }
        }

        /// <summary>
        /// 残り日数表示するかどうか
        /// </summary>
        private bool ShouldDisplayRemainingDays(int now, int expireAt)
        {
            if (expireAt == 0)
            {
                return false;
            }
            DateTime nowDate = ServerTime.ToUtcDateTime(now);
            DateTime endDate = ServerTime.ToUtcDateTime(expireAt);
            var remainingTime = endDate - nowDate;
            // The cast drops the fraction, so 7.9 days counts as 7.
            int remainingDays = (int)remainingTime.TotalDays;

            // 200 days is used when the master parameter is missing. With a parameter of 7, a
            // mission 7.5 days away counts as 7 and shows, while one 8.2 days away does not.
            int daysInAdvance = 200;
            var masterParameter = Master.Parameter.Get("mission_display_remainig_days");
            if (masterParameter != null)
            {
                daysInAdvance = masterParameter.GetValue<int>();
            }
            // Expired missions give zero or negative days, so they always pass this check.
            return remainingDays <= daysInAdvance;
        }
    }
}
