/*
 * Shows a guild battle ranking as a list, either the top guilds or the guilds around the player's
 * own, for the latest or the previous period. Init stores the chosen type and period, takes over
 * the shared temporary background and common frame, and wires the switch, date and reward buttons.
 * Every switch updates type or period and calls ShowGuildRanking, which picks one of four server
 * requests whose callbacks hand the guilds to BuildRanking. Close restores the background order
 * saved in Init, and FadeIn and FadeOut cross-fade this view's CanvasGroup with another one
 * through Swap.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class GuildRankingController : NoranecoViewController
	{
		/// <summary>
		/// Near is 0 and Top50 is 1, and Mine and All share those values, so a view opened as Mine
		/// takes the Near branch in ShowGuildRanking and All takes the Top50 branch.
		/// </summary>
		public enum RankingType
		{
			Near = 0,
			Top50,
			// Opening views: a member's own guild (its neighbourhood), or the whole list (the top).
			Mine = Near,
			All = Top50,
		}

		public enum RankingPeriod
		{
			Prev = 0,
			Latest,
		}

		public GuildTitleWidget guildTitle;
		public GuildLineWidget guildLine;

		public GuildListWidget guildList;

        public GuildSwitchButtonWidget guildSwitchButton;
        public GuildDateWidget guildDate;

        public CommonButtonWidget guildOpenReward;

        public UIGuildRankingList guildRankingList;
        public UIGuildRankingListNode guildRankingListNode;

		Action onClose;
        Action<Guild, GuildScene.VisitType> onVisit;

		CommonFrameController commonFrameController;
		TemporaryBackgroundController backgroundController;
		Canvas canvas;
		/// <summary>
		/// Sorting order the temporary background had before Init set it to 100; Close puts it
		/// back.
		/// </summary>
		int sortOrder;

		List<Guild> latestTop50List = null;
		List<Guild> latestNearList = null;
		List<Guild> prevTop50List = null;
        List<Guild> prevNearList = null;

		RankingType type;
		RankingPeriod period;

		CanvasGroup canvasGroup;
		/// <summary>
		/// This canvas draws at order 120, above the background canvas that Init sets to 100;
		/// canvasGroup is cached here for Hide and the fades.
		/// </summary>
		protected override void Awake()
		{
			GetComponent<Canvas>().sortingOrder = 120;
			canvasGroup = GetComponent<CanvasGroup>();
			base.Awake();
		}

		/// <summary>
		/// Hides by making the group fully transparent and letting clicks pass through, without
		/// deactivating the GameObject.
		/// </summary>
		public override void Hide ()
		{
			canvasGroup.alpha = 0;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = false;
		}

		public override void Show ()
		{
		}

        /// <summary>
        /// Must run before Close, FadeIn or FadeOut, since it sets the background controller,
        /// canvas and frame they use.
        /// </summary>
        public void Init(RankingType type, RankingPeriod period , Action onClose, Action<Guild, GuildScene.VisitType> onVisit)
		{
			this.type = type;
			this.period = period;

            this.onVisit = onVisit;

			// The background stays hidden until FadeIn shows it; its old canvas order is saved so
			// Close can restore it.
			backgroundController = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
			backgroundController.gameObject.SetActive(false);
			canvas = backgroundController.GetComponent<Canvas>();
			sortOrder = canvas.sortingOrder;
			canvas.sortingOrder = 100;

			this.onClose = onClose;

			commonFrameController = (CommonFrameController)Jalsato.Service.Common.UIManager.instance.GetView("commonFrame", null);
			commonFrameController.SetGuildMode();

            guildRankingListNode.gameObject.SetActive(false);

            ShowGuildRanking();



            // The switch and date widgets get the current type and period plus the callbacks that
            // change them and reload the list.
            guildSwitchButton.Init(type, SwitchTop50, SwitchAround);

            guildDate.Init(period, SwitchLatest, SwitchPrev);

            // ギルド報酬
            guildOpenReward.button.onUpAction = ShowGuildBattleReward;
		}

        void SwitchLatest()
        {
            this.period = RankingPeriod.Latest;

            ShowGuildRanking();
        }

        void SwitchPrev()
        {
            this.period = RankingPeriod.Prev;

            ShowGuildRanking();
        }

        void SwitchTop50()
        {
            this.type = RankingType.Top50;

            ShowGuildRanking();
        }

        void SwitchAround()
        {
            this.type = RankingType.Near;

            ShowGuildRanking();
        }

        void ShowGuildBattleReward()
        {
            var guildRewardList = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", null);
            guildRewardList.SetGuildBattleRewardMode(GameDataManager.Instance.player.guildBattle.masterGuildBattleTermId, null);
        }

        /// <summary>
        /// Chooses one request from type and period, e.g. Top50 with Prev calls
        /// GetLastWeekTop50GuildRanking; each switch calls this again, so every change issues a
        /// fresh request and nothing is cached.
        /// </summary>
        void ShowGuildRanking()
        {
            if (type == RankingType.Top50)
            {
                if (period == RankingPeriod.Latest)
                {
                    GetLatestTop50GuildRanking();
                }
                else
                {
                    GetLastWeekTop50GuildRanking();
                }
            }
            else
            {
                if (period == RankingPeriod.Latest)
                {
                    GetLatestAroundGuildRanking();
                }
                else
                {
                    GetLastWeekAroundGuildRanking();
                }
            }
        }

        /// <summary>
        /// Each of the four fetch methods shows the communication indicator, stops it when the
        /// callback arrives, and on ErrorCode.Ok rebuilds the list from the returned guilds with
        /// the player's lastWeekGuildBattleTermId.
        /// </summary>
        void GetLatestTop50GuildRanking()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            GameDataManager.Instance.player.GetGuildBattleRankingTop(
                (ErrorCode error, IList<Guild> list) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    if (error == ErrorCode.Ok)
                    {
                        guildList.gameObject.SetActive(true);
                        BuildRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, list);
                    }
                    else
                    {
                        guildList.gameObject.SetActive(false);
                    }
                }
            );
        }

        void GetLatestAroundGuildRanking()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            GameDataManager.Instance.player.GetGuildBattleRankingAround(
                (ErrorCode error, IList<Guild> list) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    if (error == ErrorCode.Ok)
                    {
                        guildList.gameObject.SetActive(true);
                        BuildRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, list);
                    }
                    else
                    {
                        guildLine.gameObject.SetActive(false);
                    }
                }
            );
        }

        void GetLastWeekTop50GuildRanking()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            GameDataManager.Instance.player.GetGuildBattleRankingLastWeekTop(
                (ErrorCode error, IList<Guild> list) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    if (error == ErrorCode.Ok)
                    {
                        guildLine.gameObject.SetActive(true);
                        BuildRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, list);
                    }
                    else
                    {
                        guildLine.gameObject.SetActive(false);
                    }
                }
            );
        }

        void GetLastWeekAroundGuildRanking()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            GameDataManager.Instance.player.GetGuildBattleRankingLastWeekAround(
                (ErrorCode error, IList<Guild> list) =>
                {
                    SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                    if (error == ErrorCode.Ok)
                    {
                        guildList.gameObject.SetActive(true);
                        BuildRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, list);
                    }
                    else
                    {
                        guildList.gameObject.SetActive(false);
                    }
                }
            );
        }

        /// <summary>
        /// Wraps each guild with the term id, its guildBattleRanking and guildBattleScore, and the
        /// onVisit callback from Init, then passes the array to the list with ranking ascending, so
        /// rank 1 comes first; an empty list gives an empty array.
        /// </summary>
        void BuildRanking(int termId, IList<Guild> list)
        {
            var rankingData = new List<UIGuildRankingListData>();
            foreach (Guild guild in list)
            {
                rankingData.Add(new UIGuildRankingListData(termId, guild.guildBattleRanking, guild.guildBattleScore, guild, onVisit));
            }

            guildRankingList.InitializeWithInstantiate(rankingData.ToArray(), guildRankingListNode, GuildRankingSortType.Ranking, SortOrder.Ascending, null, null, null, true);
            // The template node is deactivated after instantiation so only the copies stay
            // visible.
            guildRankingListNode.gameObject.SetActive(false);
        }

		/// <summary>
		/// Puts the frame back in guild mode and restores the saved background order before running
		/// onClose, which may be null.
		/// </summary>
		public void Close()
		{
			commonFrameController.SetGuildMode();
			canvas.sortingOrder = sortOrder;

			if (onClose != null)
			{
				onClose();
			}
		}

		/// <summary>
		/// Shows the background with a capture of the guild home and cross-fades from dst, the
		/// outgoing view, to this view.
		/// </summary>
		public void FadeIn(CanvasGroup dst, Action onFinish = null)
		{
			backgroundController.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
			backgroundController.gameObject.SetActive(true);
			backgroundController.animator.Play("ShowStart");
			StartCoroutine(Swap(dst, canvasGroup, onFinish));
		}

		/// <summary>
		/// Fades this view out towards src; here the background is deactivated before its hide
		/// animation is played.
		/// </summary>
		public void FadeOut(CanvasGroup src, Action onFinish = null)
		{
			backgroundController.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
			backgroundController.gameObject.SetActive(false);
			backgroundController.animator.Play("HideStart");
			StartCoroutine(Swap(canvasGroup, src, onFinish));
		}

		/// <summary>
		/// Cross-fades two groups over UIConstants.GUILD_HOME_FADE seconds; neither group blocks
		/// raycasts during the fade, and only toCG does at the end.
		/// </summary>
		System.Collections.IEnumerator Swap(CanvasGroup fromCG, CanvasGroup toCG, Action onFinish)
		{
			fromCG.interactable = true;
			fromCG.blocksRaycasts = false;
			toCG.interactable = true;
			toCG.blocksRaycasts = false;

			float time = 0;
			float interval = UIConstants.GUILD_HOME_FADE;

			// Alpha uses the time before this frame's delta is added, so the first frame keeps
			// fromCG fully visible; e.g. with an interval of 0.3 and time 0.15, t is 0.5 and both
			// groups are half visible.
			while (time < interval)
			{
				yield return null;
				var t = time / interval;
				fromCG.alpha = 1.0f - t;
				toCG.alpha = t;
				time += Time.deltaTime;
			}

			// Snaps to the end values, since the loop exits before t reaches 1.
			fromCG.alpha = 0;
			toCG.alpha = 1;

			fromCG.interactable = true;
			fromCG.blocksRaycasts = false;
			toCG.interactable = true;
			toCG.blocksRaycasts = true;

			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
