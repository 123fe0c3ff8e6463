/*
 * Shows the guild that a pending join request is waiting on. Init hides and disables the panel,
 * wires cancel, and starts LoadGuild, which fetches the guild and, on error, asks through a modal
 * whether to retry. On success SetGuild fills the fields, reveals the panel and wires visit to the
 * stored onVisit callback. If the player gives up, the home scene is loaded instead.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class GuildApprovalPendingWidget : Widget
    {
        public UIImage bg;
        public CommonButtonWidget cancel;
        public UIText description;
        public CommonButtonWidget apply;
        public CommonButtonWidget visit;

        public UIText commentValue;
        public UIText lastTimeRankValue;
        public UIText lastTimeRankLabel;
        public UIText memberNumValue;
        public UIText memberNumLabel;
        public UIText autoApprovalValue;
        public UIText autoApprovalLabel;
        public UIText guildStyleValue;
        public UIText guildStyleLabel;
        public UIText guildMasterValue;
        public UIText guildMasterLabel;
        public UIText guildIdValue;
        public UIText guildIdLabel;
        public UIText guildName;
        public UIText rankNum;


        public RectTransform guild;
        public UIImage labelLine;
        public UIText label;

        public CanvasGroup canvasGroup;

        public GuildRankIconWidget guildRankIcon;

        /// <summary>
        /// Stored by Init for the visit button, which checks it for null before calling it.
        /// </summary>
        Action<Jalsato.Service.Noraneco.GameData.Guild, GuildScene.VisitType> onVisit;

        public void Init(Jalsato.Service.Noraneco.GameData.GuildJoinRequest request, Action onShowCancel, Action<Jalsato.Service.Noraneco.GameData.Guild, GuildScene.VisitType> onVisit)
        {
            this.onVisit = onVisit;
            cancel.button.onUpAction = onShowCancel;
            apply.gameObject.SetActive(false);
            // The panel stays transparent and non-interactive until SetGuild has data, so empty
            // fields are never shown or tapped.
            canvasGroup.interactable = false;
            canvasGroup.alpha = 0;
            StartCoroutine(LoadGuild(request.guildId));
        }

        private IEnumerator LoadGuild(int guildId)
        {
            // isFinish ends one request attempt and isDecide ends the retry loop; both are set
            // from callbacks and polled each frame below.
            bool isDecide = false;
            bool isFinish = false;
            Jalsato.Service.Noraneco.GameData.Guild guildData = null;
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

            while(isDecide == false)
            {
                isFinish = false;
                // Each pass of the loop issues one request, then waits for its callback or for the
                // error modal's answer before deciding whether to ask again.
                GameDataManager.Instance.player.GetGuildInfo(guildId, (error, g) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

                    if(error == ErrorCode.Ok)
                    {
                        guildData = g;
                        isFinish = true;
                        isDecide = true;
                    }
                    else
                    {
                        var view = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
                        // The first modal callback only finishes this attempt, so the loop
                        // requests again. The second also ends the loop, leaving guildData null.
                        view.SetMessageYesNoMode("guild_modal_title_0012".Localize(), "guild_desc_0014".Localize(), string.Empty, () =>
                        {
                            isFinish = true;
                        },
                        () =>
                        {
                            isFinish = true;
                            isDecide = true;
                        });
                    }
                });

                // Yielding null waits one frame per check until a callback sets isFinish.
                while(isFinish == false)
                {
                    yield return null;
                }
            }

            // Only a successful fetch leaves guildData set; giving up after an error falls through
            // to the home scene change.
            if(guildData != null)
            {
                SetGuild(guildData);
                yield break;
            }

            {
                SceneChangeUtility.ChangeHomeScene(false, HomeScene.InitState.Initialize);
            }
        }

        private void SetGuild(Jalsato.Service.Noraneco.GameData.Guild guild)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;

            guildName.text = guild.name;

            // The rank icon combines the player's last-week guild battle term with this guild's
            // last-week ranking.
            guildRankIcon.InitializeByRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, guild.lastWeekRanking);

            var master = guild.GetOwner();
            // Cleared first, so a guild with no owner shows an empty master name.
            guildMasterValue.text = string.Empty;

            if(master != null)
            {
                guildMasterValue.text = master.name;
            }

            guildStyleValue.text = UIGuildUtility.GetStyleString(guild.playStyle);
            autoApprovalValue.text = UIGuildUtility.GetApproveString(guild.joinApproval);

            commentValue.text = guild.comment;
            guildIdValue.text = guild.id.ToString();
            // The member count is formatted against the guild_member_capacity parameter, with 20
            // passed as the fallback value.
            memberNumValue.text = string.Format("guild_desc_0002".Localize(), guild.memberCount, MasterParameter.GetValue<int>("guild_member_capacity", 20));

            // A ranking of zero or below shows as a placeholder, and positive rankings get group
            // separators, so 1234 becomes 1,234 under a comma culture.
            string rank = (guild.lastWeekRanking > 0) ? guild.lastWeekRanking.ToString("N0") : "-- ";
            lastTimeRankValue.text = string.Format("guild_desc_0001".Localize(), rank);

            var now = (guild.guildBattleRanking > 0) ? guild.guildBattleRanking.ToString("N0") : "-- ";
            rankNum.text = string.Format("guild_desc_0001".Localize(), now);

            // The closure captures this guild and reports the visit as ApprovalPending.
            visit.button.onUpAction = () =>
            {
                if(onVisit != null)
                {
                    onVisit(guild, GuildScene.VisitType.ApprovalPending);
                }
            };
        }
    }
}
