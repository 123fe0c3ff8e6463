/*
 * Fills the battle pause menu. Init binds the resume, retire and retry buttons to the given
 * callbacks, shows the dropped item count, and lists up to three quest missions, with a lit star
 * for each one already cleared. Awake must run before Init, because it caches the mission text and
 * star components that Init writes to. Mission data comes from the story episode master, the
 * player's episode record and the quest master. In expedition mode, or when the quest has no
 * missions, the no-mission view replaces the mission area.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco;
using   Jalsato.Service.Noraneco.GameData;
using   Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSBattlePauseMenuWidget : Widget
	{
		public CommonButtonWidget resume;
		public CommonButtonWidget retry;
		public CommonButtonWidget retire;
		public UIImage underLine;
		public UIImage missionBg;
		public UIText description;
		public RectTransform noMission;
		public RectTransform mission3;
		public RectTransform mission2;
		public UIText missionValue;
		public UIImage starOff;
		public UIImage starOn;
		public RectTransform mission1;
		public RectTransform mission;
		public UIImage dropItemNumBg;
		public UIText dropItemNumValue;
		public UIText dropItemNumLabel;

		/// <summary>
		/// Cached in Awake from the mission child hierarchy rather than assigned in the inspector.
		/// </summary>
		UIText	mission1Value	= null;
		UIText	mission2Value	= null;
		UIText	mission3Value	= null;
		UIImage	mission1Star	= null;
		UIImage	mission2Star	= null;
		UIImage	mission3Star	= null;

		public void OnEntryAnimation() {
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation() {
			GetComponent<Animator>().Play("HideStart");
		}

		void Awake()
		{
			// The paths are fixed. Each of mission1 to mission3 under the mission child must hold
			// missionValue text and starOn image children, or the lookup chain throws.
			Transform missionTransform = this.transform.FindChild("mission");
			this.mission1Value	= missionTransform.FindChild("mission1").FindChild("missionValue").GetComponent<UIText>();
			this.mission2Value	= missionTransform.FindChild("mission2").FindChild("missionValue").GetComponent<UIText>();
			this.mission3Value	= missionTransform.FindChild("mission3").FindChild("missionValue").GetComponent<UIText>();
			this.mission1Star	= missionTransform.FindChild("mission1").FindChild("starOn").GetComponent<UIImage>();
			this.mission2Star	= missionTransform.FindChild("mission2").FindChild("starOn").GetComponent<UIImage>();
			this.mission3Star	= missionTransform.FindChild("mission3").FindChild("starOn").GetComponent<UIImage>();
			
		}

		public void Init(BattleEngine battleEngine, System.Action onDecide, System.Action onDecide2, System.Action onCancel)
		{
			// Set before the lookups below, so the item count appears even if one of them fails
			// and returns early.
			this.dropItemNumValue.text = battleEngine.ItemCount.ToString();
			int episodeId = battleEngine.battleInfo.masterStoryEpisode.id;
			// The buttons are wired before any early return, so they work even when the mission
			// lookups fail.
			this.resume.button.onUpAction = onCancel;
			this.retire.button.onUpAction = onDecide;
			this.retry.button.onUpAction = onDecide2;
			Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode = Jalsato.Service.Noraneco.Master.StoryEpisode.Get(episodeId);
			// Each failed lookup logs an error and returns, leaving the mission and no-mission
			// areas as the prefab had them.
			if (masterStoryEpisode == null)
			{
				Debug.LogError("MasterStoryEpisode is not found: " + episodeId);
				return;
			}
			Jalsato.Service.Noraneco.GameData.Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById (episodeId);
			if (episode == null)
			{
				Debug.LogError("GetEpisodeDataById() return null: " + episodeId);
				return;
			}
			Jalsato.Service.Noraneco.Master.Quest.Element masterQuest = Jalsato.Service.Noraneco.Master.Quest.Get(episode.masterStoryEpisode.masterQuestId);
			if (masterQuest == null)
			{
				Debug.LogError("not found masterQuest:" + episode.masterStoryEpisode.masterQuestId);
				return;
			}
			// A missing state array is replaced on the episode record itself with three zeros, so
			// every mission reads as not cleared.
			if (episode.missionStates == null)
			{
				episode.missionStates = new int[3];
			}
			// Only all three mission ids being 0 switches to the no-mission view.
			bool isNoMission = masterQuest.masterQuestMissionId1 == 0 &&
			                   masterQuest.masterQuestMissionId2 == 0 &&
			                   masterQuest.masterQuestMissionId3 == 0;
			if (battleEngine.battleInfo.battleMode == BattleInfo.BattleMode.Expedition ||
			    isNoMission)
			{
				this.mission.gameObject.SetActive(false);
				this.noMission.gameObject.SetActive(true);
			}
			else
			{
				this.mission.gameObject.SetActive(true);
				this.noMission.gameObject.SetActive(false);
				Jalsato.Service.Noraneco.Master.QuestMission.Element questMission = Jalsato.Service.Noraneco.Master.QuestMission.Get(masterQuest.masterQuestMissionId1);
				// A slot whose master mission is not found is hidden. Otherwise its text is
				// localized, and its star shows when the stored state for that slot is above 0.
				if (questMission != null)
				{
					this.mission1Value.text	= MasterText.Localize(questMission.description);
					this.mission1Star.gameObject.SetActive(episode.missionStates[0] > 0);
				}
				this.mission1.gameObject.SetActive(questMission != null);
				Jalsato.Service.Noraneco.Master.QuestMission.Element questMission2 = Jalsato.Service.Noraneco.Master.QuestMission.Get(masterQuest.masterQuestMissionId2);
				if (questMission2 != null)
				{
					this.mission2Value.text	= MasterText.Localize(questMission2.description);
					this.mission2Star.gameObject.SetActive(episode.missionStates[1] > 0);
				}
				this.mission2.gameObject.SetActive(questMission2 != null);
				Jalsato.Service.Noraneco.Master.QuestMission.Element questMission3 = Jalsato.Service.Noraneco.Master.QuestMission.Get(masterQuest.masterQuestMissionId3);
				if (questMission3 != null)
				{
					this.mission3Value.text	= MasterText.Localize(questMission3.description);
					this.mission3Star.gameObject.SetActive(episode.missionStates[2] > 0);
				}
				this.mission3.gameObject.SetActive(questMission3 != null);
			}
		}
	}
}
