/*
 * Builds the guild top screen in one of two layouts. The member layout shows the guild battle
 * button. The non-member layout shows pending join requests or recommended guilds. Init stores the
 * navigation callbacks, then picks the layout from isGuildMember. For non-members without
 * requests, the recommended list is fetched asynchronously, and ReceiveRecommendGuilds fills it
 * and sets ready. ShowGuildHomeTop reloads the player's guild and join requests from the server
 * and re-runs Init with the stored callbacks, so Init must have been called once before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ギルド（トップ）の画面.
    /// </summary>
    public class GuildHomeController : NoranecoViewController
    {
        public GuildHomeJoinWidget guildJoin;
        public GuildHomeNotJoinWidget guildNotJoin;
        public GuildTitleWidget guildTitle;
        public GuildBattleButtonWidget guildBattleButton;
        public GuildButtonsWidget guildButtons;
        public Canvas canvas;

        public Action onUpdateGuildMember = null;

        /// <summary>
        /// 準備完了かどうか
        /// </summary>
        public bool ready { get; private set; }

        private Action onOpenRanking = null;
        private Action<Guild, GuildScene.VisitType> onVisitGuild = null;
        private Action<string, Guild.Member, Action> onShowDetail;
        private Action onShop = null;

        private IList<GuildJoinRequest> requestList = null;


        public void Init(bool isGuildMember, IList<GuildJoinRequest> list, Action onOpenRanking, Action<string, Guild.Member, Action> onShowDetail, Action<Guild, GuildScene.VisitType> onVisitGuild, Action onShop) {
            this.onOpenRanking = onOpenRanking;
            this.onVisitGuild = onVisitGuild;
            this.onShowDetail = onShowDetail;
            this.onShop = onShop;
            this.requestList = list;

            // The Canvas is read from this object again on every Init, replacing any inspector
            // value, before its sorting order is set.
            this.canvas = this.GetComponent<Canvas>();
            this.canvas.sortingOrder = 104;

            // Called before any layout work, so listeners are notified on each Init, including the
            // ones ShowGuildHomeTop re-runs.
            if (this.onUpdateGuildMember != null) {
                this.onUpdateGuildMember();
            }

            this.guildButtons.Init(isGuildMember, onOpenRanking, onShop);
            if (isGuildMember) {
                this.guildJoin.gameObject.SetActive(true);
                this.guildNotJoin.gameObject.SetActive(false);
                this.guildBattleButton.gameObject.SetActive(true);
                this.InitForGuildMember();
                // Battle entry is wired only in the member layout; GoGuildBattle then checks
                // whether an opponent episode exists.
                this.guildBattleButton.goGuildBattle.onUpAction = this.GoGuildBattle;

                // ギルド参加チュートリアル.
                if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_GUILD_JOIN)) {
                    SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(0x1000/* チュートリアル小ウィンドウ(ギルドに参加) */, TutorialManager.TIPS_ID_GUILD_JOIN, false), -1);
                    Ads.Send(Ads.CVID.GUILD_JOIN);
                }
            } else {
                this.guildNotJoin.gameObject.SetActive(true);
                this.guildJoin.gameObject.SetActive(false);
                this.guildBattleButton.gameObject.SetActive(false);
                this.InitForGuildNotJoin(this.requestList);
            }
        }

        public void InitForGuildNotJoin(IList<GuildJoinRequest> list)
        {
            this.ready = false;
            // With pending requests the widget is filled from them directly and ready stays false,
            // since only ReceiveRecommendGuilds sets it true.
            if (list != null && list.Count > 0) {
                this.guildNotJoin.Init(null, this.onVisitGuild, list);
            } else {
                // おすすめギルドを取得している間は表示を隠しておく
                this.guildNotJoin.HideAll();
                this.guildNotJoin.ShowMenu(this.ShowGuildHomeTop, this.onVisitGuild);
                this.guildNotJoin.recommentListWidget.PlayLoading();

                // The result arrives in ReceiveRecommendGuilds, which stops the loading indicator
                // started above.
                GameDataManager.Instance.player.RecommendGuilds(this.ReceiveRecommendGuilds);
            }
        }

        public void InitForGuildMember()
        {
            this.guildJoin.Init(GameDataManager.Instance.player.guild, this.ShowGuildHomeTop, this.onShowDetail);
        }

        private void ReceiveRecommendGuilds(ErrorCode errorCode, IList<Guild> recommendGuildList)
        {
            // Loading stops before the error check, so a failed fetch does not leave the indicator
            // running; ready then stays false.
            this.guildNotJoin.recommentListWidget.StopLoading();
            if (errorCode != ErrorCode.Ok)
                return;

            if (this.guildNotJoin != null) {
                this.guildNotJoin.Init(recommendGuildList, this.onVisitGuild, this.requestList);
            }
            this.ready = true;
        }

        /// <summary>
        /// ギルドホームへ戻る
        /// </summary>
        public void ShowGuildHomeTop()
        {
            // ギルドブランチリスト更新
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            Singleton<GuildHome3DManager>.Instance.ShowCharacters(false);

            // The join request list is fetched only after the guild detail returns, and the
            // communication indicator stops only once both have answered.
            GameDataManager.Instance.player.GetPlayerGuildDetail(NoranecoMain.Instance.UserId, (ErrorCode error, Guild guild) =>
            {
                Singleton<GuildHome3DManager>.Instance.SetupCharacters(guild);
                // ギルド参加申請チェック
                GameDataManager.Instance.player.GetGuildJoinRequestListFromPlayer((ErrorCode requestError, List<GuildJoinRequest> list) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

                    // ギルドチャット ギルド情報作成
                    Singleton<GuildChatManager>.Instance.Create(GameDataManager.Instance.player.IsMemberOfGuild());
                    // Membership for the rebuilt screen comes from the chat manager created just
                    // above, and the callbacks stored by the earlier Init are reused.
                    Init(Singleton<GuildChatManager>.Instance.isMemberOfGuild, list, this.onOpenRanking, this.onShowDetail, this.onVisitGuild, this.onShop);
                });
            });
        }
        private void GoGuildBattle()
        {
            var battle = GameDataManager.Instance.player.guildBattle;
            if (battle.masterStoryEpisodeId == 0) {//対戦できるプレイヤーはいないモーダル
                var modalController = Jalsato.Service.Common.UIManager.instance.AddView(
                                          "modalWindowS", "msg") as ModalWindowSController;
                modalController.SetMessageOKMode(
                    MasterText.Localize("guild_desc_0044"),	//"対戦できるプレイヤーはいません。"
                    MasterText.Localize("guild_desc_0045"),	//"新しいメンバーの申請があるまでお待ちください。"
                    MasterText.Localize("button_label_0001"),//"OK"
                    CommonButtonWidget.CommonButtonType.Normal
                );
                // Returns before the scene change, so the player stays on the guild top screen
                // when there is no opponent.
                return;
            }
            SceneChangeUtility.ChangeGuildBattleHomeScene(false, true);
        }

    }
}
