/*
 * Builds a slide-in stage detail panel for a story episode. Initialize resets the difficulty
 * selector first, then fills drop item icons, enemy icons with the quest's stage level, a chapter
 * banner, and the win and lose condition texts from master data. Enemies are found by scanning ten
 * gimmick slots of the quest, expanding each spawn point into the objects it spawns, and ranking
 * those objects by pointMax, highest first. The difficulty level is loaded through UIGuildUtility
 * and saved back on every change, clamped between 1 and a cap read from battle parameters.
 * OnShowAnimation and OnHideAnimation slide the wrapper horizontally by width while fading the
 * canvas group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GuildStageDetailWidget : Widget
    {
		public UIImage bg;
		public CommonButtonWidget stageDetailGoBattle;
		public UIText stageDetailDifficultyCopy;
		public UIText stageDetailDifficultyValue;
		public UIText stageDetailDifficultyLabel;
		public CommonButtonWidget stageDetailDifficultyMinus;
		public CommonButtonWidget stageDetailDifficultyPlus;
		public RectTransform stageDetailDifficulty;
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
		public UIImage conditionsBg;
		public UIText loseConditionValue;
		public UIText loseConditionLabel;
		public UIText victoryConditionValue;
		public UIText victoryConditionLabel;
		public RectTransform conditions;
		public UIImage banner;
		public RectTransform wrapper;
		public CanvasGroup canvasGroup;

		/// <summary>
		/// Filled in order by SetDropItemInfo; slots beyond the number of item ids are hidden.
		/// </summary>
		public CommonIconWidget[] dropItemIcons;
		/// <summary>
		/// Filled in ranked order by SetEnemyInfo; slots past the enemy count are hidden.
		/// </summary>
		public CommonIconWidget[] enemyIcons;

		/// <summary>
		/// Id passed to MasterBattleParameter.Get; that record's value caps the selectable stage
		/// level.
		/// </summary>
		const int MASTER_BATTLE_PARAMETER_STAGE_LEVEL_MAX = 21;
		/// <summary>
		/// Upper bound for StageLevel, set by InitDifficulty; it stays 99 when the battle parameter
		/// record is missing.
		/// </summary>
		int levelMax;
		/// <summary>
		/// Horizontal offset of the hidden panel; the wrapper slides between x = width (off screen)
		/// and x = 0.
		/// </summary>
		float width = 748f;
		public GuildStageDetailWidget ()
		{}

		/// <summary>
		/// Starts off screen, transparent and not blocking raycasts, so the panel stays hidden and
		/// unclickable until OnShowAnimation runs.
		/// </summary>
		public void Awake ()
		{
			this.wrapper.anchoredPosition = new Vector2 (this.width, 0f);
			this.canvasGroup.alpha = 0f;
			this.canvasGroup.blocksRaycasts = false;
		}
		
		/**
     	* Start show animation
     	*/
		public void OnShowAnimation ()
		{
			this.wrapper.anchoredPosition = new Vector3 (this.width, 0f);
			this.canvasGroup.alpha = 0f;
			// Raycasts are enabled at once, before the fade finishes, so the panel accepts input
			// during the 0.2 second slide in.
			this.canvasGroup.blocksRaycasts = true;
			
			// Tweens only the x coordinate and keeps whatever y the wrapper currently has.
			LeanTween.value (this.wrapper.gameObject, (float val) => {
				Vector2 pos = wrapper.anchoredPosition;
				pos.x = val;
				this.wrapper.anchoredPosition = pos;
			},
				this.width, 
				0f,
				0.2f
			).setEase (LeanTweenType.easeInQuad);
			
			LeanTween.value (this.gameObject, (float val) => {
				this.canvasGroup.alpha = val;
			}, 0f, 1f, 0.2f).setEase (LeanTweenType.easeInQuad);
		}
		
		/**
     	* Start hide animation
     	*/
		public void OnHideAnimation ()
		{
			LeanTween.value (this.wrapper.gameObject, (float val) => {
				Vector2 pos = this.wrapper.anchoredPosition;
				pos.x = val;
				this.wrapper.anchoredPosition = pos;
			},
				0f,
				this.width,
				0.2f
			).setEase (LeanTweenType.easeInQuad).setOnComplete (() => { 
				// Raycasts are blocked only after the slide out completes, so input still reaches
				// the panel during those 0.2 seconds.
				this.canvasGroup.blocksRaycasts = false;
			});
			
			LeanTween.value (this.gameObject, (float val) => {
				this.canvasGroup.alpha = val;
			}, 1f, 0f, 0.2f).setEase (LeanTweenType.easeInQuad);
		}

		/// <summary>
		/// Difficulty is set up regardless of the quest. Drop items, enemies and conditions are
		/// filled only when the episode's quest exists in master data, while the banner is always
		/// requested.
		/// </summary>
		public void Initialize (int masterStoryEpisodeId)
		{
			InitDifficulty ();
			
			var masterStoryEpisode = MasterStoryEpisode.Get (masterStoryEpisodeId);
			
			// The quest id here comes from the episode data returned by StoryUtility, while
			// SetEnemyInfo reads it from the master episode record.
			var episode = StoryUtility.Instance.GetEpisodeDataById (masterStoryEpisodeId);
			var masterQuest = MasterQuest.Get (episode.masterStoryEpisode.masterQuestId);
			if (masterQuest != null) {
				SetDropItemInfo (masterQuest);
				SetEnemyInfo (masterStoryEpisode);
			}
			
			//下部バナー
			var masterStoryChapter = MasterStoryChapter.Get (masterStoryEpisode.masterStoryChapterId);
			InitQuestHeader (masterStoryChapter);
			
			//下段エリア
			if (masterQuest != null) {
				InitConditions (masterQuest);
			}
		}
		
		/// <summary>
		/// Requests all item ids for the quest with every flag set; if the lookup fails, the icons
		/// keep their previous state.
		/// </summary>
		void SetDropItemInfo (Jalsato.Service.Noraneco.Master.Quest.Element masterQuest)
		{
			HashSet <int> masterItemIdSet = new HashSet<int> ();
			if (MasterQuest.TryGetAllMasterItemIds (masterQuest.id, out masterItemIdSet, true, true, true, true)) {
				// Icon order follows the set's enumeration order, and ids beyond
				// dropItemIcons.Length are not shown.
				var masterItemIdList = new List <int> (masterItemIdSet);
				for (var i = 0; i < dropItemIcons.Length; ++i) {
					if (i < masterItemIdList.Count) {
						dropItemIcons[i].InitializeItemMode (masterItemIdList [i]);
						dropItemIcons[i].information.gameObject.SetActive (false);
						dropItemIcons[i].gameObject.SetActive (true);
					} else {
						dropItemIcons[i].gameObject.SetActive (false);
					}
				}
			}
		}
		
		/// <summary>
		/// Collects distinct enemy object ids from every spawn point among the quest's gimmick
		/// slots 0 to 9, mapping each id to its pointMax.
		/// </summary>
		void SetEnemyInfo (Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode)
		{
			var enemyMasterObjectIdDict = new Dictionary<int, int> ();
			var masterQuest = MasterQuest.Get (masterStoryEpisode.masterQuestId);
			for (int i = 0; i < 10; ++i) {
				int masterSpawnPointId;
				if (MasterQuest.TryGetGimmickObjectId (masterStoryEpisode.masterQuestId, i, out masterSpawnPointId)) {
					var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (masterSpawnPointId);
					// A gimmick with no object record or no asset record is skipped, as is one
					// whose asset is not a spawn point.
					if (masterObject == null) {
						continue;
					}
					
					var masterAsset = Jalsato.Service.Noraneco.Master.Asset.Get (masterObject.masterAssetId);
					if (masterAsset == null) {
						continue;
					}
					
					if (masterAsset.IsSpawnPoint ()) {
						GetEnemyMasterObjectIdList (masterSpawnPointId, enemyMasterObjectIdDict);
					}
				}
			}
			
			var enemyMasterOjbectList = new List<KeyValuePair<int,int>> (enemyMasterObjectIdDict);
			
			// Sorted by pointMax in descending order, so values 30, 50 and 10 show as 50, 30, 10.
			// Only the first enemyIcons.Length entries get icons.
			enemyMasterOjbectList.Sort (CompareKeyValuePair);
			
			int iconGetCounter = enemyMasterOjbectList.Count;
			for (var i = 0; i < enemyIcons.Length; ++i) {
				if (i < iconGetCounter) {
					enemyIcons [i].gameObject.SetActive (true);
					var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (enemyMasterOjbectList [i].Key);
					enemyIcons [i].InitializeSoldierMode (masterObject.id, masterObject.element);
					
					enemyIcons[i].information.gameObject.SetActive (false);
				} else {
					enemyIcons [i].gameObject.SetActive (false);
				}
			}
			
			// The level text uses the quest fetched by the master episode's own quest id.
			enemyLevel.text = "Lv." + masterQuest.stageLevel;
		}
		
		/// <summary>
		/// Descending comparison on the dictionary value (pointMax): it returns y minus x.
		/// </summary>
		int CompareKeyValuePair (KeyValuePair<int, int> x, KeyValuePair<int, int> y)
		{
			return y.Value - x.Value;
		}
		
		/// <summary>
		/// Adds each object spawned by the spawn point unless its id is already present, so the
		/// first pointMax recorded for an id is kept. Spawn point ids of zero or below are ignored.
		/// </summary>
		void GetEnemyMasterObjectIdList (int masterSpawnPointId, Dictionary<int, int> enemyMasterObjectIdDict)
		{
			if (masterSpawnPointId <= 0) {
				return;
			}
			
			var objects = new List<Objects> ();
			if (MasterSpawnPoint.TryGetSpawnObjectInfos (masterSpawnPointId, out objects)) {
				foreach (var obj in objects) {
					if (enemyMasterObjectIdDict.ContainsKey (obj.id)) {
						continue;
					}
					
					var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (obj.id);
					enemyMasterObjectIdDict.Add (obj.id, masterObject.pointMax);
				}
			}
		}
		
		/// <summary>
		/// Alternative enemy layout: officers from quest slots 0 to 6 come first as character
		/// icons, then soldiers from slots 0 to 4 as soldier icons. For example, 2 officers and 3
		/// soldiers fill icons 0 and 1 with officers and icons 2 to 4 with soldiers.
		/// </summary>
		void SetEnemyInfo (Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode, Jalsato.Service.Noraneco.Master.Quest.Element masterQuest)
		{
			int masterQuestId = masterStoryEpisode.masterQuestId;
			var officerObjectIdList = new List<int> ();
			var soldierObjectIdList = new List<int> ();
			
			for (int i = 0; i < 7; ++i) {
				int officerObjectId;
				if (MasterQuest.TryGetOfficerObjectId (masterQuestId, i, out officerObjectId)) {
					officerObjectIdList.Add (officerObjectId);
				}
			}
			
			for (int i = 0; i < 5; ++i) {
				int soldierObjectId;
				if (MasterQuest.TryGetSoldierObjectId (masterQuestId, i, out soldierObjectId)) {
					soldierObjectIdList.Add (soldierObjectId);
				}
			}
			
			int countTotal = officerObjectIdList.Count + soldierObjectIdList.Count;
			for (var i = 0; i < enemyIcons.Length; ++i) {
				if (i < countTotal) {
					if (i < officerObjectIdList.Count) {
						var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (officerObjectIdList [i]);
						enemyIcons [i].InitializeCharacterMode (masterObject.id, true);
						enemyIcons [i].information.gameObject.SetActive (false);
					} else {
						// Index into the soldier list after the officers are skipped; at i = 3
						// with 2 officers, this reads soldier 1.
						int j = i - officerObjectIdList.Count;
						var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (soldierObjectIdList [j]);
						enemyIcons [i].InitializeSoldierMode (masterObject.id, masterObject.element);
						enemyIcons [i].information.gameObject.SetActive (false);
					}
					enemyIcons [i].gameObject.SetActive (true);
				} else {
					enemyIcons [i].gameObject.SetActive (false);
				}
			}
			
			enemyLevel.text = "Lv." + masterQuest.stageLevel;
		}
		
		/// <summary>
		/// Currently selected difficulty, kept in the range 1 to levelMax by the plus and minus
		/// handlers.
		/// </summary>
		public int StageLevel { get; private set; }
		
		/// <summary>
		/// Reads the level cap, restores the saved level and refreshes its labels. It then hooks
		/// both the release and the pressing callbacks of the plus and minus buttons to the step
		/// handlers.
		/// </summary>
		public void InitDifficulty ()
		{
			levelMax = 99;
			var masterBattleParameter = MasterBattleParameter.Get (MASTER_BATTLE_PARAMETER_STAGE_LEVEL_MAX);
			if (masterBattleParameter != null) {
				levelMax = (int)masterBattleParameter.value;
			}
			
			StageLevel = LoadDifficulty ();
			UpdateStageLevel ();
			
			this.stageDetailDifficultyPlus.button.onUpAction = IncreaseStageLevel;
			this.stageDetailDifficultyPlus.button.onPressingAction = IncreaseStageLevel;
			this.stageDetailDifficultyMinus.button.onUpAction = DecreaseStageLevel;
			this.stageDetailDifficultyMinus.button.onPressingAction = DecreaseStageLevel;
		}
		
		void IncreaseStageLevel ()
		{
			// Clamped at levelMax: with levelMax 30, pressing plus at 30 leaves the level at 30,
			// and it is still saved again.
			StageLevel++;
			if (StageLevel > levelMax) {
				StageLevel = levelMax;
			}
			UpdateStageLevel ();
		}
		
		void DecreaseStageLevel ()
		{
			StageLevel--;
			if (StageLevel < 1) {
				StageLevel = 1;
			}
			UpdateStageLevel ();
		}
		
		/// <summary>
		/// Every change updates the number and its descriptive text, and persists the level through
		/// UIGuildUtility immediately.
		/// </summary>
		void UpdateStageLevel ()
		{
			stageDetailDifficultyValue.text = StageLevel.ToString ();
			SetCopy (StageLevel);
			SaveDifficulty (StageLevel);
		}
		
		void SetCopy (int level)
		{
			stageDetailDifficultyCopy.text = UIGuildUtility.GetGuildBattleDifficultyText (level);
		}

		int LoadDifficulty ()
		{
			return UIGuildUtility.LoadDifficulty();
		}

		void SaveDifficulty (int level)
		{
			UIGuildUtility.SaveDifficulty (level);
		}
		
		void InitQuestHeader (StoryChapter.Element masterStoryChapter)
		{
			// The chapter's header id is padded to three digits, so 7 gives qheader_007.
			string banner_name = string.Format ("qheader_{0:000}", masterStoryChapter.questHeaderId);
			// The banner shows as a black blank until the sprite arrives. The callback checks that
			// banner still exists because the load completes later.
			banner.sprite = null;
			banner.color = Color.black;
			AssetLoader.GetSprite (UIUtility.GetQuestHeaderImageAssetBundlePath (banner_name), banner_name, delegate (Sprite sp) {
				if (banner != null) {
					banner.sprite = sp;
					banner.color = Color.white;
				}
			});
		}

		void InitConditions (Quest.Element masterQuest)
		{
			// Keys pad battleType to four digits, so battleType 3 gives battle_win_condition_0003.
			var key = string.Format ("battle_win_condition_{0:D4}", masterQuest.battleType);
			victoryConditionValue.text = MasterText.Localize (key);
			key = string.Format ("battle_lose_condition_{0:D4}", masterQuest.battleType);
			loseConditionValue.text = MasterText.Localize (key);
		}
    }
}
