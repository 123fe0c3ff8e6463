/*
 * Shows the quest-mission result: three slots, each with a description, a reward icon, a star and
 * a clear icon, set from server status values. Initialize points one 256×256 render texture from
 * effectCamera at all three effect images, then fills each slot through InitializeMission. That
 * method puts newly obtained missions' animators in getList and already obtained ones in
 * receivedList. Init replays the received idle for those, OnShowContents fades the contents in
 * with a stagger and plays a get animation with sound for new ones, and OnHideContents fades them
 * out. The first OK press finishes running fades; a press with none running calls onNext.
 * ExistQuestMission tells a caller whether the panel applies.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using System;
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultMissionWidget : Widget
	{
		public UIImage bg;
		public RectTransform mission3;
		public RectTransform mission2;
		public UIText itemNum;
		public UIText itemName;
		public UIText rewardLabel;
		public CommonIconWidget itemIcon;
		public UIText content;
		public UIImage starOff;
		public UIImage starOn;
		public UIImage clearIcon;
		public RectTransform mission1;
		public UIText questTitle;
		public RectTransform questInfo;
		public UIText titleEnglish;
		public UIText tItleJapanese;
		public RectTransform title;
		public CommonButtonWidget next;
		public List<CanvasGroup> contentsList;
		public List<Animator> receivedList;
		public List<Animator> getList;
		public List<RawImage> effectImageList;
		public Action onHideStartEnd;

		private Animator animator;

		public Animator mission1Animator;
		public UIText mission1Value;
		public UIText mission1ItemNum;
		public UIImage mission1Star;
		public RawImage mission1Eff;
		public CommonIconWidget mission1Icon;

		public Animator mission2Animator;
		public UIText mission2Value;
		public UIText mission2ItemNum;
		public UIImage mission2Star;
		public RawImage mission2Eff;
		public CommonIconWidget mission2Icon;

		public Animator mission3Animator;
		public UIText mission3Value;
		public UIText mission3ItemNum;
		public UIImage mission3Star;
		public RawImage mission3Eff;
		public CommonIconWidget mission3Icon;

		public CanvasGroup canvasGroup;

		public Camera effectCamera;

		public GameObject effectGameObject;
		private RenderTexture renderTexture;

		private Action onNext;
		
		private void Awake()
		{
			animator = GetComponent<Animator>();

		}

		/// <summary>
		/// Resets every content to its hidden default idle, then replays the received state.
		/// receivedList must already be filled by Initialize for that to show anything.
		/// </summary>
		public void Init()
		{
			for (int i=0; i<contentsList.Count; i++) {
				contentsList [i].GetComponent<Animator> ().Play ("ShowIdleDefault",0,0);
				contentsList [i].alpha = 0;
			}

			SetReceivedContents ();
		}

		public void OnEntryAnimation()
		{
			Init ();
			animator.Play ("ShowStart", 0, 0);
		}

		public void OnExitAnimation()
		{
			animator.Play ("HideStart",0,0);
		}

		/// <summary>
		/// Each content gets two tweens to alpha 1. The first, staggered 0.1 s per index, does the
		/// visible fade; the second, staggered 0.33 s, mainly serves to fire OnGetContents when it
		/// ends. Example: the third content (i = 2) starts fading at 0.2 s, and its get fires at
		/// about 0.66 + 0.33 ≈ 0.99 s.
		/// </summary>
		public void OnShowContents()
		{
			for (int i=0; i<contentsList.Count; i++) {
				var go = contentsList [i];
				LeanTween.alphaCanvas (go, 1, 0.3333f).setEase (LeanTweenType.easeOutSine).setDelay(i*0.1f);
				LeanTween.alphaCanvas (go, 1, 0.3333f).setEase (LeanTweenType.easeInOutExpo).setOnComplete (() => {
					OnGetContents(go);
				}).setDelay (i * 0.33f);
			}
		}

		/// <summary>
		/// Matches the group against getList by GameObject, so only newly obtained missions play
		/// the get animation and sound. Null entries are skipped.
		/// </summary>
		public void OnGetContents(CanvasGroup group)
		{
			for (int i=0; i<getList.Count; i++) {
				if (getList [i] == null) {
					continue;
				}
				if (getList [i].gameObject == group.gameObject) {
					getList [i].Play ("ShowStartGet",0,0);
					NoranecoSoundEngine.GetInstance().Play("se_common_quest_mission_achievement", false, 0.5f);
				}
			}
		}

		public void OnHideContents()
		{
			for (int i=0; i<contentsList.Count; i++) {
				var go = contentsList [i];
				LeanTween.alphaCanvas (go, 0, 0.3f).setEase (LeanTweenType.easeInOutExpo);
			}

			for (int i=0; i<effectImageList.Count; i++) {
				effectImageList [i].gameObject.SetActive (false);
			}
		}

		private void SetReceivedContents()
		{
			for (int i=0; i<receivedList.Count; i++) {
				receivedList [i].Play ("ShowIdleReceived",0,0);
			}
		}

		public void HideNextButton ()
		{
			// Fades the next button's CanvasGroup from 1 to 0 over 0.2 s; the button must carry a
			// CanvasGroup.
			LeanTween.value (gameObject, 1f, 0f, 0.2f)
				.setEase (LeanTweenType.easeInOutQuart)
				.setOnUpdate ((val, obj) => {

				next.GetComponent<CanvasGroup>().alpha = val;

			});


		}

		private void OnHideStartEnd()
		{
			if (onHideStartEnd != null) {
				onHideStartEnd ();
			}

		}


		public void Initialize(BattleInfo info, BattleScene.ServerResult result, Action onNext)
		{
			// One texture feeds all three effect images, so they all show the same camera output.
			renderTexture = new RenderTexture (256, 256, 0, RenderTextureFormat.ARGB32);
			renderTexture.name = "starEff";
			effectCamera.targetTexture = renderTexture;
			mission1Eff.texture = renderTexture;
			mission2Eff.texture = renderTexture;
			mission3Eff.texture = renderTexture;

			this.onNext = onNext;
			next.button.onUpAction = OnButtonPressed;

			int episodeId = info.masterStoryEpisode.id;
			var storyEpisode = StoryEpisode.Get (episodeId);
			questTitle.text = MasterText.Localize (storyEpisode.episodeTitle);

			GameData.Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById (episodeId);
			var quest = Quest.Get (episode.masterStoryEpisode.masterQuestId);

			// Clears any earlier entries so that the lists hold only the animators picked by this
			// result's statuses.
			getList.Clear();
			receivedList.Clear();

			// A missing status array counts as three zeros, and each value is cast to
			// QuestMissionStatus.
			int[] statusList = result.player.questMissionStatus;
			if (statusList == null) {
				statusList = new int[3];
			}

			// クエストミッション
			if (quest != null) {
				InitializeMission (quest.masterQuestMissionId1, mission1Value, mission1Icon, mission1ItemNum, mission1Star, mission1Eff, mission1Animator, (BattleScene.PlayerData.QuestMissionStatus) statusList [0]);
				InitializeMission (quest.masterQuestMissionId2, mission2Value, mission2Icon, mission2ItemNum, mission2Star, mission2Eff, mission2Animator, (BattleScene.PlayerData.QuestMissionStatus) statusList [1]);
				InitializeMission (quest.masterQuestMissionId3, mission3Value, mission3Icon, mission3ItemNum, mission3Star, mission3Eff, mission3Animator, (BattleScene.PlayerData.QuestMissionStatus) statusList [2]);

				// The raw value 1 is checked, and the effect object shows if any of the three
				// missions has it.
				bool isEffect = statusList [0] == 1 || statusList [1] == 1 || statusList [2] == 1;
				effectGameObject.SetActive (isEffect);
			}
		}

		/// <summary>
		/// Skips the slot if the mission's master data is missing, leaving its UI untouched.
		/// Otherwise the reward is always shown as an HC icon with "x1".
		/// </summary>
		private void InitializeMission(int missionId, UIText missionValue, CommonIconWidget missionIcon, UIText missionItemNum, UIImage missionStar, RawImage missionEff, Animator missionAnimator, BattleScene.PlayerData.QuestMissionStatus status){

			var mission = QuestMission.Get (missionId);
			if (mission == null) {
				return;
			}

			missionValue.text = MasterText.Localize (mission.description);
			missionIcon.InitializeHCMode (1);
			missionIcon.HideNumberLabel ();
			missionIcon.Enable ();
			missionItemNum.text = "x1";
			missionEff.gameObject.SetActive (false);

			// Star and clear icon show for every status except AlreadyNotGot. NewGet also shows
			// the effect and joins getList, AlreadyGot disables the icon and joins receivedList,
			// and any other status does neither.
			missionStar.gameObject.SetActive (status != BattleScene.PlayerData.QuestMissionStatus.AlreadyNotGot);
			missionAnimator.transform.FindChild("clearIcon").gameObject.SetActive (status != BattleScene.PlayerData.QuestMissionStatus.AlreadyNotGot);
			switch (status) {
			case BattleScene.PlayerData.QuestMissionStatus.NewGet:
				missionEff.gameObject.SetActive (true);
				getList.Add (missionAnimator);
				break;
			case BattleScene.PlayerData.QuestMissionStatus.AlreadyGot:
				missionIcon.Disable ();
				receivedList.Add (missionAnimator);
				break;

			}
		}

		/// <summary>
		/// If any content is still tweening, this press cancels those tweens with their completion
		/// callbacks, so pending get animations still fire, and forces alpha 1. Only a press with
		/// nothing tweening calls onNext.
		/// </summary>
		private void OnButtonPressed()
		{
			int count = 0;
			for (int i=0; i<contentsList.Count; i++) {
				if (LeanTween.isTweening (contentsList [i].gameObject)) {
					LeanTween.cancel (contentsList [i].gameObject, true);
					count++;
				}
				contentsList [i].alpha = 1;
			}
			if (count == 0) {
				if (onNext != null) {
					onNext.Invoke ();
				}
			}
		}

		/// <summary>
		/// Returns true only for a non-Expedition battle whose episode has a quest with all three
		/// missions in the master data.
		/// </summary>
		public bool ExistQuestMission (BattleInfo info)
		{
			if (info.battleMode == BattleInfo.BattleMode.Expedition) {
				return false;
			}

			GameData.Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById (info.masterStoryEpisode.id);
			if (episode == null) {
				return false;
			}

			var quest = Quest.Get (episode.masterStoryEpisode.masterQuestId);
			if (quest == null) {
				return false;
			}

			var mission = QuestMission.Get(quest.masterQuestMissionId1);
			if (mission == null) {
				return false;
			}
			mission = QuestMission.Get(quest.masterQuestMissionId2);
			if (mission == null) {
				return false;
			}
			mission = QuestMission.Get(quest.masterQuestMissionId3);
			if (mission == null) {
				return false;
			}

			return true;
		}

	}
}
