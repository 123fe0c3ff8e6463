/*
 * Fills and animates a side panel that describes one story episode's quest: its title, three
 * missions with their star state and reward, the enemies that appear, and the possible drops. Init
 * writes the title and missions at once, starts loading the stage's asset bundles, then runs the
 * SetEnemyInfo coroutine. That coroutine waits for the load, parses the stage UI JSON and fills
 * the enemy icon slots in a fixed category order. Drop icons are filled last, from the same parsed
 * data, through SetDropItemInfo, so they stay hidden until the load finishes. OnShowAnimation and
 * OnHideAnimation slide and fade the wrapper in and out.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData.Battle;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class EventStageDetailWidget : Jalsato.Service.Common.Widget
	{
		public UIImage bg;
		public CommonButtonWidget goBattle;
		public CommonIconWidget enemyItem5;
		public CommonIconWidget enemyItem4;
		public CommonIconWidget enemyItem3;
		public CommonIconWidget enemyItem2;
		public CommonIconWidget enemyItem1;
		public UIText bossLabelValue;
		public UIText enemyLevel;
		public UIText enemyLabel;
		public RectTransform enemy;
		public CommonIconWidget dropItem5;
		public CommonIconWidget dropItem4;
		public CommonIconWidget dropItem3;
		public CommonIconWidget dropItem2;
		public CommonIconWidget dropItem1;
		public UIText dropItemLabel;
		public RectTransform dropItem;
		public UIText description;
		public RectTransform noMission;
		public RectTransform mission3;
		public RectTransform mission2;
		public UIText rewardItemNameNum;
		public CommonIconWidget rewardItemIcon;
		public UIText missionValue;
		public UIImage starOff;
		public UIImage starOn;
		public RectTransform mission1;
		public RectTransform missions;
		public UIText questMissionLabel;
		public RectTransform questMission;
		public UIImage stageTitleBg;
		public UIText stageTitle;
		public CanvasGroup canvasGroup;
		public RectTransform wrapper;
		/// <summary>
		/// Horizontal offset the wrapper sits at while hidden; the show tween moves x from here to
		/// 0 and the hide tween moves it back.
		/// </summary>
		private float width = 718f;
		/// <summary>
		/// Indexed 0 to 2 by Init, one entry per mission id of the quest.
		/// </summary>
		public UIEventQuestMission[] questMissions;
		/// <summary>
		/// Filled in priority order by SetDropItemInfo; slots past the number of drops are hidden.
		/// </summary>
		public CommonIconWidget[] dropItemIcons;
		/// <summary>
		/// One slot pool shared by every enemy category; SetEnemyInfo fills it front to back and
		/// stops adding icons when it runs out.
		/// </summary>
		public CommonIconWidget[] enemyIcons;
		/// <summary>
		/// Matches enemyIcons by index: the label at index n marks the icon in slot n as a boss.
		/// </summary>
		public GameObject[] bossLabels;

		public EventStageDetailWidget()
			: base()
		{
		}

		/// <summary>
		/// Starts hidden and non-interactive, so the panel stays invisible and ignores taps until
		/// OnShowAnimation runs.
		/// </summary>
		public void Awake()
		{
			this.wrapper.anchoredPosition = new Vector2(this.width, 0f);
			this.canvasGroup.alpha = 0f;
			this.canvasGroup.blocksRaycasts = false;
		}

		public void OnShowAnimation()
		{
			// Snaps to the hidden start state first, so a show that begins partway through a hide
			// still slides the full width in.
			this.wrapper.anchoredPosition = (Vector2)new Vector3(this.width, 0f);
			this.canvasGroup.alpha = 0f;
			// Input is enabled at once, not when the 0.2 second tween ends.
			this.canvasGroup.blocksRaycasts = true;
			LeanTween.value(this.wrapper.gameObject, (value) => {
				Vector2 anchoredPosition = this.wrapper.anchoredPosition;
				anchoredPosition.x = value;
				this.wrapper.anchoredPosition = anchoredPosition;
			}, this.width, 0f, .2f).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.value(this.gameObject, (val) => this.canvasGroup.alpha = val, 0f, 1f, .2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void OnHideAnimation()
		{
			// Taps are cut off before the slide out, so the fading panel cannot be pressed.
			this.canvasGroup.blocksRaycasts = false;
            LeanTween.value(this.wrapper.gameObject, (value) =>
            {
                Vector2 anchoredPosition = this.wrapper.anchoredPosition;
                anchoredPosition.x = value;
                this.wrapper.anchoredPosition = anchoredPosition;
            }, 0f, this.width, .2f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() => { });
			LeanTween.value(this.gameObject, (val) => this.canvasGroup.alpha = val, 1f, 0f, .2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void Init(int masterStoryEpisodeId)
		{
			// Drop icons are cleared here because they are only refilled after the asset load in
			// SetEnemyInfo; until then the previous episode's drops would still show.
			for (int i = 0; i < this.dropItemIcons.Length; i++)
			{
				this.dropItemIcons[i].gameObject.SetActive(false);
			}
			StoryEpisode.Element masterStoryEpisode = MasterStoryEpisode.Get(masterStoryEpisodeId);
			this.stageTitle.text = MasterText.Localize(masterStoryEpisode.episodeTitle);
			Episode episode = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisodeId);
			// The quest id is taken from the episode data's own master record; with no quest the
			// panel shows the no-mission block and skips enemies and drops.
			Quest.Element masterQuest = MasterQuest.Get(episode.masterStoryEpisode.masterQuestId);
			if (masterQuest != null)
			{
				// Starts the bundle load that SetEnemyInfo later polls for.
				Map.Stage.LoadAssetBundlesOfStageInfo(masterQuest.stageId);
				this.missions.gameObject.SetActive(true);
				this.noMission.gameObject.SetActive(false);
				int[] missionIds = new int[]
				{
					masterQuest.masterQuestMissionId1,
					masterQuest.masterQuestMissionId2,
					masterQuest.masterQuestMissionId3
				};
				// Index i ties together mission id i, questMissions[i] and missionStates[i]; a
				// state above 0 lights the star.
				for (int i = 0; i < 3; i++)
				{
					QuestMission.Element masterMission = MasterQuestMission.Get(missionIds[i]);
					this.questMissions[i].missionValue.text = MasterText.Localize(masterMission.description);
					this.questMissions[i].starOn.gameObject.SetActive(episode.missionStates[i] > 0);
					this.questMissions[i].rewardIcon.InitializeHCMode(1);
					this.questMissions[i].rewardIcon.DisableTap();
					// The reward text is the localized hc_name entry, a line break, then ×1,
					// matching the count of 1 passed to InitializeHCMode.
					this.questMissions[i].rewardName.text = MasterText.Localize("hc_name") + Environment.NewLine + "×1";
				}
				// Runs on this component, so it stops if the component's GameObject is deactivated
				// or destroyed.
				this.StartCoroutine(this.SetEnemyInfo(masterQuest));
			}
			else
			{
				this.missions.gameObject.SetActive(false);
				this.noMission.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Officer types 0, 1 and 3, plus whether any gimmick exists, become four flags that are
		/// passed to both master lookups along with the quest id; other officer types set no flag.
		/// </summary>
		private void SetDropItemInfo(Quest.Element masterQuest, UI uiInfo)
		{
			bool hasNormalOfficer = false;
			bool hasBoss = false;
			bool hasBossDeputy = false;
			bool hasGimmick = uiInfo.gimmickIndex != null && uiInfo.gimmickIndex.Length > 0;
			// A null officer list counts as empty, which leaves all three officer flags false.
			UIInfo[] officerIndex = uiInfo.officerIndex ?? new UIInfo[0];
            foreach (UIInfo info in officerIndex)
            {
                if (info.type == 0)
                {
                    hasNormalOfficer = true;
                }
                else if (info.type == 1)
                {
                    hasBoss = true;
                }
                else if (info.type == 3)
                {
                    hasBossDeputy = true;
                }
            }
			HashSet<int> dropItemIds = new HashSet<int>();
			HashSet<int> dropWeaponIds = new HashSet<int>();
			MasterQuest.TryGetAllMasterDropWeaponIds(masterQuest.id, out dropWeaponIds, hasNormalOfficer, hasBoss, hasBossDeputy, hasGimmick);
			MasterQuest.TryGetAllMasterItemIds(masterQuest.id, out dropItemIds, hasNormalOfficer, hasBoss, hasBossDeputy, hasGimmick);
			// Items and weapons share one list: an item entry carries a weapon id of 0 and a
			// weapon entry an item id of 0, and the fill loop uses that to pick the icon mode.
			List<SingleStageDetailWidget.DropItemSet> dropItemSetList = new List<SingleStageDetailWidget.DropItemSet>();
			if (dropItemIds != null)
			{
				List<int> sortedIds = new List<int>(dropItemIds);
				foreach (int masterItemId in sortedIds)
				{
					dropItemSetList.Add(new SingleStageDetailWidget.DropItemSet(masterItemId, 0));
				}
			}
			if (dropWeaponIds != null)
			{
				List<int> sortedIds2 = new List<int>(dropWeaponIds);
				foreach (int masterWeaponId in sortedIds2)
				{
					dropItemSetList.Add(new SingleStageDetailWidget.DropItemSet(0, masterWeaponId));
				}
			}
            // Higher GetPriority comes first: priorities 3, 7, 5 become 7, 5, 3. Entries of equal
            // priority have no fixed order, because neither the sets nor List.Sort give one.
            dropItemSetList.Sort((SingleStageDetailWidget.DropItemSet a, SingleStageDetailWidget.DropItemSet b) => b.GetPriority() - a.GetPriority());
			// Declared outside the loop so the second loop carries on from the first unused slot.
			int i;
			for (i = 0; i < dropItemSetList.Count; i++)
			{
				// Drops beyond the number of icons are not shown.
				if (i >= this.dropItemIcons.Length)
				{
					break;
				}
				if (dropItemSetList[i].masterItemId > 0)
				{
					this.dropItemIcons[i].InitializeItemMode(dropItemSetList[i].masterItemId);
				}
				else if (dropItemSetList[i].masterWeaponId > 0)
				{
					this.dropItemIcons[i].InitializeWeaponMode(dropItemSetList[i].masterWeaponId);
				}
				this.dropItemIcons[i].DisableTap();
				this.dropItemIcons[i].information.gameObject.SetActive(false);
				this.dropItemIcons[i].gameObject.SetActive(true);
			}
			// Hides every slot after the last drop; with 2 drops and 5 slots, slots 2 to 4 are
			// hidden.
			for (; i < this.dropItemIcons.Length; i++)
			{
				this.dropItemIcons[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clears all enemy slots and boss labels, waits for the stage bundles, then fills slots in
		/// this order: type 0 and 1 officers, other officers, non-soldier spawn-point objects,
		/// soldiers whose element is not 0, and finally soldiers whose element is 0.
		/// </summary>
		private IEnumerator SetEnemyInfo(Quest.Element masterQuest)
		{
			for (int i = 0; i < this.enemyIcons.Length; i++)
			{
				this.enemyIcons[i].gameObject.SetActive(false);
			}
			for (int j = 0; j < this.bossLabels.Length; j++)
			{
				this.bossLabels[j].SetActive(false);
			}
			// Waits frame by frame for the bundle load started in Init.
			while (Map.Stage.IsLoadedAssetBundlesOfStageInfo() == false)
			{
				yield return null;
			}
			string ui = Map.Stage.LoadUIJson(masterQuest.stageId);
			// Without stage JSON, enemies and drops stay hidden, as set at the start of this
			// method and in Init.
			if (ui == null)
			{
				yield break;
			}
			UI uiInfo = UI.Load(ui);
			if (uiInfo != null)
			{
				// i2 is the next free enemy slot, shared across all the categories below; it only
				// advances when an icon is actually shown.
				int i2 = 0;
                // First category: officers of type 0 and 1, each getting a boss label in its slot
                // when the quest has a boss.
                HashSet<int> bossHash = this.GetBossIndexHash(uiInfo.officerIndex);
                foreach (int index in bossHash)
                {
                    int masterObjectId;
                    if (masterQuest.TryGetOfficerObjectId(index, out masterObjectId) && this.ShowEnemyIcon(MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(masterObjectId), i2))
                    {
                        if (masterQuest.IsBossExist())
                        {
                            this.bossLabels[i2].gameObject.SetActive(true);
                        }
                        i2++;
                    }
                }
				// Other officer types are shown once per asset name, so several officers that
				// share a model take one slot.
				HashSet<int> notBossHash = this.GetNotBossIndexHash(uiInfo.officerIndex);
				// Shared by all later steps, so a model already shown is not repeated in the
				// gimmick or soldier steps. A name is added before the slot check, so it is
				// recorded even when no slot is left.
				HashSet<string> existingAssetHash = new HashSet<string>();
                foreach (int index2 in notBossHash)
                {
                    int masterObjectId2;
                    if (masterQuest.TryGetOfficerObjectId(index2, out masterObjectId2))
                    {
                        Jalsato.Service.Noraneco.Master.Object.Element masterObject = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(masterObjectId2);
                        if (masterObject == null)
                        {
                            continue;
                        }
                        string assetName = SingleStageDetailWidget.GetMasterAssetName(masterObject);
                        if (existingAssetHash.Add(assetName) && this.ShowEnemyIcon(masterObject, i2))
                        {
                            i2++;
                        }
                    }
                }
				// Objects that spawn points can produce: those with soldier assets are set aside
				// with the stage's soldiers, and any other is shown now, deduplicated by asset
				// name.
				HashSet<int> objectIdHash = this.GetSpawnPointSoldierHash(masterQuest, uiInfo.gimmickIndex);
				HashSet<int> masterObjectIdHash = new HashSet<int>();
                foreach (int objectId in objectIdHash)
                {
                    Jalsato.Service.Noraneco.Master.Object.Element masterObject2 = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(objectId);
                    if (masterObject2 == null)
                    {
                        continue;
                    }
                    Jalsato.Service.Noraneco.Master.Asset.Element masterAsset = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(masterObject2.masterAssetId);
                    if (masterAsset == null)
                    {
                        continue;
                    }
                    if (masterAsset.IsSoldier())
                    {
                        masterObjectIdHash.Add(objectId);
                    }
                    else if (existingAssetHash.Add(masterAsset.assetName) && this.ShowEnemyIcon(masterObject2, i2))
                    {
                        i2++;
                    }
                }
                // Soldier placements from the JSON join the spawn-point soldiers set aside above;
                // the set merges repeats.
                foreach (UIInfo info in uiInfo.soldierIndex)
                {
                    int masterObjectId3;
                    if (masterQuest.TryGetSoldierObjectId(info.index, out masterObjectId3))
                    {
                        masterObjectIdHash.Add(masterObjectId3);
                    }
                }
				List<Jalsato.Service.Noraneco.Master.Object.Element> masterObjectList = new List<Jalsato.Service.Noraneco.Master.Object.Element>();
                foreach (int masterObjectId4 in masterObjectIdHash)
                {
                    Jalsato.Service.Noraneco.Master.Object.Element masterObject3 = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(masterObjectId4);
                    if (masterObject3 == null)
                    {
                        continue;
                    }
                    // Objects with no weapon record are skipped entirely.
                    Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Weapon, Jalsato.Service.Noraneco.Master.Weapon.Element, int>.Get(masterObject3.masterWeaponId);
                    if (masterWeapon == null)
                    {
                        continue;
                    }
                    // Soldiers with element 0 are held back and drawn after all others; the rest
                    // are deduplicated by asset name.
                    if (masterObject3.element == 0)
                    {
                        masterObjectList.Add(masterObject3);
                    }
                    else
                    {
                        string assetName2 = SingleStageDetailWidget.GetMasterAssetName(masterObject3);
                        if (existingAssetHash.Add(assetName2) && this.ShowEnemySoldierIcon(masterObject3, i2))
                        {
                            i2++;
                        }
                    }
                }
                // Element-0 soldiers are shown without asset-name deduplication and fill whatever
                // slots remain.
                foreach (Jalsato.Service.Noraneco.Master.Object.Element current in masterObjectList)
                {
                    if (this.ShowEnemySoldierIcon(current, i2))
                    {
                        i2++;
                    }
                }
                // A stageLevel of 12, for example, shows Lv.12.
                this.enemyLevel.text = "Lv." + masterQuest.stageLevel;
                // Drops use the same parsed JSON, so they appear only once the load has completed.
                this.SetDropItemInfo(masterQuest, uiInfo);
			}
		}

		/// <summary>
		/// Collects officer indices of type 0, then those of type 1; a null list gives an empty
		/// set.
		/// </summary>
		private HashSet<int> GetBossIndexHash(UIInfo[] officerIndex)
		{
			HashSet<int> bossIndexHash = new HashSet<int>();
			if (officerIndex == null)
			{
				return bossIndexHash;
			}
            foreach (UIInfo info in officerIndex)
            {
                if (info.type == 0)
                {
                    bossIndexHash.Add(info.index);
                }
            }
            foreach (UIInfo info2 in officerIndex)
            {
                if (info2.type == 1)
                {
                    bossIndexHash.Add(info2.index);
                }
            }
			return bossIndexHash;
		}

		/// <summary>
		/// The complement of GetBossIndexHash over the same list: every index whose type is neither
		/// 0 nor 1, including type 3. A null list gives an empty set.
		/// </summary>
		private HashSet<int> GetNotBossIndexHash(UIInfo[] officerIndex)
		{
			HashSet<int> bossIndexHash = new HashSet<int>();
			if (officerIndex == null)
			{
				return bossIndexHash;
			}
            foreach (UIInfo info in officerIndex)
            {
                if (info.type != 0 && info.type != 1)
                {
                    bossIndexHash.Add(info.index);
                }
            }
			return bossIndexHash;
		}

		/// <summary>
		/// Returns false without touching any icon when the object is null or the slot is past the
		/// end of enemyIcons, so callers advance their slot counter only on true.
		/// </summary>
		private bool ShowEnemyIcon(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int iconIndex)
		{
			if (masterObject == null || iconIndex >= this.enemyIcons.Length)
			{
				return false;
			}
			this.enemyIcons[iconIndex].InitializeCharacterMode(masterObject.id, true);
			this.enemyIcons[iconIndex].information.gameObject.SetActive(false);
			this.enemyIcons[iconIndex].gameObject.SetActive(true);
			this.enemyIcons[iconIndex].DisableTap();
			return true;
		}

		/// <summary>
		/// Same contract as ShowEnemyIcon, but uses soldier mode and passes the object's element.
		/// </summary>
		private bool ShowEnemySoldierIcon(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int iconIndex)
		{
			if (masterObject == null || iconIndex >= this.enemyIcons.Length)
			{
				return false;
			}
			this.enemyIcons[iconIndex].InitializeSoldierMode(masterObject.id, masterObject.element);
			this.enemyIcons[iconIndex].information.gameObject.SetActive(false);
			this.enemyIcons[iconIndex].gameObject.SetActive(true);
			this.enemyIcons[iconIndex].DisableTap();
			return true;
		}

		/// <summary>
		/// Gathers the object ids that spawn-point gimmicks can produce. A null gimmickIndex gives
		/// an empty set.
		/// </summary>
		private HashSet<int> GetSpawnPointSoldierHash(Quest.Element masterQuest, UIInfo[] gimmickIndex)
		{
            HashSet<int> objectIdHash = new HashSet<int>();
			foreach (UIInfo info in gimmickIndex ?? new UIInfo[0])
            {
				int masterObjectId;
				if (masterQuest.TryGetGimmickObjectId(info.index, out masterObjectId))
                {
					Jalsato.Service.Noraneco.Master.Object.Element masterObject = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Jalsato.Service.Noraneco.Master.Object.Element, int>.Get(masterObjectId);
					if (masterObject == null)
                    {
						continue;
					}
					Jalsato.Service.Noraneco.Master.Asset.Element masterAsset = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(masterObject.masterAssetId);
					if (masterAsset == null)
                    {
                        continue;
                    }
					// Gimmicks whose asset is not a spawn point add nothing.
					if (masterAsset.IsSpawnPoint())
                    {
                        this.SetSpwnPointSoldiers(masterObjectId, objectIdHash);
                    }
				}
			}
            return objectIdHash;
        }

		/// <summary>
		/// Adds every object id the spawn point lists into the caller's set; an id of 0 or below,
		/// or a failed lookup, adds nothing.
		/// </summary>
		private void SetSpwnPointSoldiers(int masterSpawnPointId, HashSet<int> objectIdHash)
		{
			if (masterSpawnPointId <= 0)
			{
				return;
			}
			List<Objects> objectInfoList = new List<Objects>();
			if (MasterSpawnPoint.TryGetSpawnObjectInfos(masterSpawnPointId, out objectInfoList))
			{
				foreach (Objects objects in objectInfoList)
				{
					objectIdHash.Add(objects.id);
				}
			}
		}
	}
}
