/*
 * Shows a stage detail panel for a story episode that slides in from the right. Initialize fills
 * the title, three mission rows with their star state and reward, and the enemy level, all from
 * master and player data. It then starts SetEnemyInfo as a coroutine. The coroutine waits for the
 * stage asset bundles that Initialize began loading and parses the stage UI JSON. It fills enemy
 * icon slots in a fixed sequence, then ends by calling SetDropItemInfo, which fills drop icons
 * sorted by DropItemSet priority. The icon arrays are reused across calls, so slots are hidden
 * before each pass refills them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.GameData.Battle;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
    public class SingleStageDetailWidget : Widget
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
        public RectTransform wrapper;
        public CanvasGroup canvasGroup;
        public UIText mission1Value;
        public UIText mission2Value;
        public UIText mission3Value;
        public UIImage mission1Star;
        public UIImage mission2Star;
        public UIImage mission3Star;
        public CommonIconWidget mission1RewardIcon;
        public CommonIconWidget mission2RewardIcon;
        public CommonIconWidget mission3RewardIcon;
        public UIText mission1RewardName;
        public UIText mission2RewardName;
        public UIText mission3RewardName;
        /// <summary>
        /// Drop slots are filled in priority order. Surplus slots are hidden, and drops beyond the
        /// array length are not shown.
        /// </summary>
        public CommonIconWidget[] dropItemIcons;
        /// <summary>
        /// Enemy slots are filled one after another through a shared iconIndex. Candidates past the
        /// array end make ShowEnemyIcon or ShowEnemySoldierIcon return false and are not shown.
        /// </summary>
        public CommonIconWidget[] enemyIcons;
        /// <summary>
        /// Indexed with the same slot number as enemyIcons, so it needs an entry for every slot a
        /// boss icon can occupy.
        /// </summary>
        public GameObject[] bossLabels;

        /// <summary>
        /// The wrapper's x offset when hidden. The panel rests at x = width when hidden and at 0
        /// when shown.
        /// </summary>
        private float width = 718f;

        /// <summary>
        /// Starts off-screen, transparent and not receiving raycasts, so the panel is neither
        /// visible nor clickable before its first show.
        /// </summary>
        public void Awake()
        {
            this.wrapper.anchoredPosition = new Vector2(width, 0f);
            this.canvasGroup.alpha = 0f;
            this.canvasGroup.blocksRaycasts = false;
        }

        public void OnShowAnimation()
        {
            // Resets to the hidden position first, so every show slides in from the right even if
            // a hide was interrupted.
            this.wrapper.anchoredPosition = new Vector3(width, 0f);
            this.canvasGroup.alpha = 0f;
            // Raycasts are enabled as soon as the show starts. Hide disables them only after its
            // slide completes.
            this.canvasGroup.blocksRaycasts = true;

            // The tween writes only x and keeps the current y of anchoredPosition. It runs for
            // 0.2s alongside the fade.
            LeanTween.value(this.wrapper.gameObject, (float value) =>
            {
                var v = this.wrapper.anchoredPosition;
                v.x = value;
                this.wrapper.anchoredPosition = v;
            }, width, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);

            LeanTween.value(gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 0f, 1f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
        }

        public void OnHideAnimation()
        {
            // Slides back out to width. Raycast blocking is switched off only on completion, so
            // the panel still catches input during the 0.2s exit.
            LeanTween.value(this.wrapper.gameObject, (float value) =>
            {
                var v = this.wrapper.anchoredPosition;
                v.x = value;
                this.wrapper.anchoredPosition = v;
            }, 0f, width, 0.2f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() => { this.canvasGroup.blocksRaycasts = false; });

            LeanTween.value(gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 1f, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
        }

        /// <summary>
        /// Resolves the master episode, then the player episode via StoryUtility, then the quest it
        /// names. With a quest, it starts the stage bundle load, fills the mission rows and level,
        /// and starts the enemy coroutine. Without a quest, it shows noMission and starts no
        /// coroutine. Drop icons are hidden here in both cases. Enemy icons are only cleared inside
        /// the coroutine.
        /// </summary>
        public void Initialize(int masterStoryEpisodeId)
        {
            Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode = Jalsato.Service.Noraneco.Master.StoryEpisode.Get(masterStoryEpisodeId);

            this.stageTitle.text = MasterText.Localize(masterStoryEpisode.episodeTitle);

            for (int j = 0; j < dropItemIcons.Length; ++j)
            {
                dropItemIcons[j].gameObject.SetActive(false);
            }

            Episode episodedata = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisodeId);
            Master.Quest.Element masterQuest = Master.Quest.Get(episodedata.masterStoryEpisode.masterQuestId);
            if (masterQuest != null)
            {
                // Starts loading the stage bundles. SetEnemyInfo polls
                // IsLoadedAssetBundlesOfStageInfo until this finishes.
                Map.Stage.LoadAssetBundlesOfStageInfo(masterQuest.stageId);
                this.missions.gameObject.SetActive(true);
                this.noMission.gameObject.SetActive(false);

                // フレーバーテキストをクエストテキストに変更
                Master.QuestMission.Element questMissionElement = QuestMission.Get(masterQuest.masterQuestMissionId1);
                mission1Value.text = MasterText.Localize(questMissionElement.description);
                if(mission1Star == null)
                {
                    Debug.LogWarning("mission1star is null");
                }
                if(episodedata == null)
                {
                    Debug.LogWarning("episode is null");
                }
                if(episodedata.missionStates == null)
                {
                    Debug.LogWarning("episode missionStates null");
                }
                // missionStates indices 0, 1 and 2 correspond to missions 1, 2 and 3. Any value
                // above 0 lights the star.
                mission1Star.gameObject.SetActive(episodedata.missionStates[0] > 0);
                mission1RewardIcon.InitializeHCMode(1);
                mission1RewardIcon.DisableTap();
                // The reward is fixed here, independent of the mission entry. The icon uses
                // InitializeHCMode(1), and the name is the localized "hc_name" followed by a new
                // line and "×1".
                mission1RewardName.text = MasterText.Localize("hc_name") + System.Environment.NewLine + "×1";

                questMissionElement = QuestMission.Get(masterQuest.masterQuestMissionId2);
                mission2Value.text = MasterText.Localize(questMissionElement.description);
                mission2Star.gameObject.SetActive(episodedata.missionStates[1] > 0);
                mission2RewardIcon.InitializeHCMode(1);
                mission2RewardIcon.DisableTap();
                mission2RewardName.text = MasterText.Localize("hc_name") + System.Environment.NewLine + "×1";

                questMissionElement = QuestMission.Get(masterQuest.masterQuestMissionId3);
                mission3Value.text = MasterText.Localize(questMissionElement.description);
                mission3Star.gameObject.SetActive(episodedata.missionStates[2] > 0);
                mission3RewardIcon.InitializeHCMode(1);
                mission3RewardIcon.DisableTap();
                mission3RewardName.text = MasterText.Localize("hc_name") + System.Environment.NewLine + "×1";

                // For example, a stageLevel of 12 shows "Lv.12".
                enemyLevel.text = "Lv." + masterQuest.stageLevel.ToString();

                // Enemy and drop info need the stage UI JSON from the bundles, so they arrive
                // later than the text filled above.
                StartCoroutine(SetEnemyInfo(masterQuest));
            }
            else
            {
                this.missions.gameObject.SetActive(false);
                this.noMission.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Builds four flags from the stage UI data. Officer types 0, 1 and 3 set officer, soldier
        /// and spawnPoint. The gimmick flag is set when any gimmick index exists. The flags are
        /// passed to the master queries for weapon and item id sets. Items and weapons are merged
        /// into DropItemSet entries, sorted by descending priority, and written into the drop
        /// slots.
        /// </summary>
        private void SetDropItemInfo(Master.Quest.Element masterQuest, Jalsato.Service.Noraneco.GameData.Battle.UI uiInfo)
        {
            bool officer = false;
            bool soldier = false;
            bool spawnPoint = false;
            bool gimmick = uiInfo.gimmickIndex != null && uiInfo.gimmickIndex.Length > 0;
            // A null officerIndex counts as empty and leaves all three flags false. Types other
            // than 0, 1 and 3 set no flag.
            foreach (UIInfo info in uiInfo.officerIndex ?? new UIInfo[0])
            {
                if (info.type == 0)
                {
                    officer = true;
                }
                else if (info.type == 1)
                {
                    soldier = true;
                }
                else if (info.type == 3)
                {
                    spawnPoint = true;
                }
            }

            HashSet<int> itemIdHash = new HashSet<int>();
            HashSet<int> weaponIdHash = new HashSet<int>();
            // The out parameters replace the sets created above. Null results are skipped below.
            Jalsato.Service.Noraneco.Master.MasterQuest.TryGetAllMasterDropWeaponIds(masterQuest.id, out weaponIdHash, officer, soldier, spawnPoint, gimmick);
            Jalsato.Service.Noraneco.Master.MasterQuest.TryGetAllMasterItemIds(masterQuest.id, out itemIdHash, officer, soldier, spawnPoint, gimmick);

            List<DropItemSet> dropItemSetList = new List<DropItemSet>();
            if (itemIdHash != null)
            {
                List<int> idList = new List<int>(itemIdHash);
                foreach (int id in idList)
                {
                    // Item entries carry weapon id 0, and weapon entries carry item id 0, so only
                    // one of the two ids is positive.
                    dropItemSetList.Add(new DropItemSet(id, 0));
                }
            }
            if (weaponIdHash != null)
            {
                List<int> idList = new List<int>(weaponIdHash);
                foreach (int id in idList)
                {
                    dropItemSetList.Add(new DropItemSet(0, id));
                }
            }

            // ★の高いものから表示するようソート
            dropItemSetList.Sort((DropItemSet a, DropItemSet b) =>
            {
                // Sorts in descending order, so for example an entry scoring 5001 comes before one
                // scoring 3004.
                return b.GetPriority() - a.GetPriority();
            });

            int i = 0;
            for (; i < dropItemSetList.Count; ++i)
            {
                // Once the slots run out, the remaining lower-priority drops are not shown.
                if (i >= dropItemIcons.Length)
                {
                    break;
                }

                // アイテム、武器それぞれのモードで初期化
                if (dropItemSetList[i].masterItemId > 0)
                {
                    dropItemIcons[i].InitializeItemMode(dropItemSetList[i].masterItemId);
                }
                else if (dropItemSetList[i].masterWeaponId > 0)
                {
                    dropItemIcons[i].InitializeWeaponMode(dropItemSetList[i].masterWeaponId);
                }
                dropItemIcons[i].DisableTap();
                dropItemIcons[i].information.gameObject.SetActive(false);
                dropItemIcons[i].gameObject.SetActive(true);
            }

            // Continues from where the fill stopped and hides leftover slots, which may still show
            // an earlier stage's drops.
            for (; i < dropItemIcons.Length; ++i)
            {
                dropItemIcons[i].gameObject.SetActive(false);
            }
        }

        // ドロップアイテムのパラメータ群です
        public class DropItemSet
        {
            public int masterItemId;
            public int masterWeaponId;
            public int priority;

            public DropItemSet(int masterItemId, int masterWeaponId)
            {
                this.masterItemId = masterItemId;
                this.masterWeaponId = masterWeaponId;
            }

            /// <summary>
            /// Computes a band plus rarity. Whole weapons get 3000 and other weapon parts 2000.
            /// Character evolve materials get 5000, weapon evolve materials 4000 and character
            /// enhance materials 1000. Other item categories get no band. Missing master entries
            /// add nothing. For example, a whole weapon of rarity 4 scores 3004, which ranks below
            /// a rarity-1 character evolve material at 5001. The bands keep their order only while
            /// rarity stays under 1000. The value is recomputed with master lookups on every
            /// comparison.
            /// </summary>
            public int GetPriority()
            {
                int priority = 0;
                if (masterWeaponId > 0)
                {
                    Master.Weapon.Element weapon = Master.Weapon.Get(masterWeaponId);
                    if (weapon != null)
                    {
                        if (weapon.part == Master.Weapon.Part.Whole)
                        {
                            priority += 3000;
                        }
                        else
                        {
                            priority += 2000;
                        }
                        priority += weapon.rarity;
                    }
                }
                if (masterItemId > 0)
                {
                    Master.Item.Element item = Master.Item.Get(masterItemId);
                    if (item != null)
                    {
                        // 大元を辿ると ★順にソートしてるだけだが、複雑なので堅く実装
                        switch (item.category)
                        {
                            case Master.Item.Category.CharacterEnhanceMaterial:
                                priority += 1000;
                                break;
                            case Master.Item.Category.CharacterEvolveMaterial:
                                priority += 5000;
                                break;
                            case Master.Item.Category.WeaponEvolveMaterial:
                                priority += 4000;
                                break;
                        }
                        priority += item.rarity;
                    }
                }
                return priority;
            }
        }


        /// <summary>
        /// Hides every enemy slot and boss label, waits for the bundles, then parses the stage UI.
        /// It fills slots in this order: bosses, other officers deduped by asset name, spawned
        /// units that are not soldiers, soldiers with a non-zero element deduped by asset name, and
        /// finally element-0 soldiers. If the UI data fails to load, enemy and drop slots all stay
        /// hidden.
        /// </summary>
        private IEnumerator SetEnemyInfo(Master.Quest.Element masterQuest)
        {
            // 事前に表示を消しておかないと、使い回しで昔の画像が見えるため
            for (int i = 0; i < enemyIcons.Length; ++i)
            {
                enemyIcons[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < bossLabels.Length; ++i)
            {
                bossLabels[i].SetActive(false);
            }

            // アセットバンドルの読み込み待ち
            while (!Map.Stage.IsLoadedAssetBundlesOfStageInfo())
            {
                // Yields one frame per check. The coroutine stops with the object if it is
                // disabled, so the slots would then stay hidden.
                yield return null;
            }
            string json = Map.Stage.LoadUIJson(masterQuest.stageId);
            Jalsato.Service.Noraneco.GameData.Battle.UI uiInfo = Jalsato.Service.Noraneco.GameData.Battle.UI.Load(json);
            if (uiInfo != null)
            {
                int iconIndex = 0;

                // ボスリストを先に登録
                HashSet<int> bossHash = GetBossIndexHash(uiInfo.officerIndex);
                // Boss icons are not deduplicated and their asset names are not recorded, so a
                // later non-boss with the same asset can still get a slot.
                foreach (int officerIndex in bossHash)
                {
                    int masterObjectId;
                    if (masterQuest.TryGetOfficerObjectId(officerIndex, out masterObjectId)
                        && ShowEnemyIcon(Master.Object.Get(masterObjectId), iconIndex))
                    {
                        // The label goes under the same slot, but only when the quest reports a
                        // boss. Otherwise type 0 and 1 officers still take the first slots, just
                        // without a label.
                        if (masterQuest.IsBossExist())
                        {
                            bossLabels[iconIndex].gameObject.SetActive(true);
                        }

                        iconIndex++;
                    }
                }

                // ボスリスト、ソルジャーリスト以外の部隊を追加
                HashSet<int> notBossHash = GetNotBossIndexHash(uiInfo.officerIndex);
                HashSet<string> assetNameHash = new HashSet<string>();
                foreach (int officerIndex in notBossHash)
                {
                    int masterObjectId;
                    if (masterQuest.TryGetOfficerObjectId(officerIndex, out masterObjectId))
                    {
                        Master.Object.Element masterObject = Master.Object.Get(masterObjectId);
                        if (masterObject == null)
                        {
                            continue;
                        }

                        // マスターアセットは重複しないように
                        if (assetNameHash.Add(GetMasterAssetName(masterObject)) && ShowEnemyIcon(masterObject, iconIndex))
                        {
                            iconIndex++;
                        }
                    }
                }

                // スポーンポイントから出現するソルジャーも追加
                HashSet<int> spawnPointSoldierHash = GetSpawnPointSoldierHash(masterQuest, uiInfo.gimmickIndex);
                HashSet<int> soldierHash = new HashSet<int>();
                foreach (int masterObjectId in spawnPointSoldierHash)
                {
                    Master.Object.Element masterObject = Master.Object.Get(masterObjectId);
                    if (masterObject == null)
                    {
                        continue;
                    }

                    Jalsato.Service.Noraneco.Master.Asset.Element asset = Jalsato.Service.Noraneco.Master.Asset.Get(masterObject.masterAssetId);
                    if (asset == null)
                    {
                        continue;
                    }

                    // ソルジャーかスポーンポイントかで判別して、場合は個別アイコンを表示する
                    if (asset.IsSoldier())
                    {
                        soldierHash.Add(masterObjectId);
                    }
                    else if (assetNameHash.Add(asset.assetName) && ShowEnemyIcon(masterObject, iconIndex))
                    {
                        iconIndex++;
                    }
                }

                // ソルジャーを集約して追加
                foreach (UIInfo info in uiInfo.soldierIndex)
                {
                    int soldierObjectId;
                    if (masterQuest.TryGetSoldierObjectId(info.index, out soldierObjectId))
                    {
                        soldierHash.Add(soldierObjectId);
                    }
                }

                // 敵兵はマスター設定っぽいが、タワー設定っぽい風情も感じられるのでこちらで出す
                // さらに集約したソルジャーも追加
                List<Master.Object.Element> towerSoldiers = new List<Master.Object.Element>();
                foreach (int objectId in soldierHash)
                {
                    Master.Object.Element masterObject = Master.Object.Get(objectId);
                    if (masterObject == null)
                    {
                        continue;
                    }
                    // Soldiers without a weapon master entry are skipped entirely.
                    Master.Weapon.Element masterWeapon = Master.Weapon.Get(masterObject.masterWeaponId);
                    if (masterWeapon == null)
                    {
                        continue;
                    }
                    // Element-0 soldiers are collected and shown last, without the asset-name
                    // check, so each distinct object id among them takes its own slot.
                    if (masterObject.element == 0)
                    {
                        towerSoldiers.Add(masterObject);
                        continue;
                    }
                    // Soldiers with an element use soldier-mode icons, deduped by asset name
                    // against every icon recorded so far.
                    if (assetNameHash.Add(GetMasterAssetName(masterObject)) && ShowEnemySoldierIcon(masterObject, iconIndex))
                    {
                        iconIndex++;
                    }
                }
                foreach (Master.Object.Element masterObject in towerSoldiers)
                {
                    if (ShowEnemySoldierIcon(masterObject, iconIndex))
                    {
                        iconIndex++;
                    }
                }

                // ドロップアイテムを設定
                SetDropItemInfo(masterQuest, uiInfo);
            }
        }

        /// <summary>
        /// Gives the asset name used as the dedup key. It returns an empty string when the object
        /// or its asset is missing, so all such objects share one key.
        /// </summary>
        public static string GetMasterAssetName(Master.Object.Element masterObject)
        {
            if (masterObject == null)
            {
                return string.Empty;
            }

            Jalsato.Service.Noraneco.Master.Asset.Element asset = Jalsato.Service.Noraneco.Master.Asset.Get(masterObject.masterAssetId);
            if (asset == null)
            {
                return string.Empty;
            }
            return asset.assetName;
        }

        /// <summary>
        /// Collects the indices of type 0 officers and then type 1 officers. An index present under
        /// both types appears once.
        /// </summary>
        private HashSet<int> GetBossIndexHash(UIInfo[] officerIndex)
        {
            HashSet<int> bossHash = new HashSet<int>();
            if (officerIndex == null)
            {
                return bossHash;
            }

            // 将軍を先に登録
            foreach (UIInfo info in officerIndex)
            {
                if (info.type == 0)
                {
                    bossHash.Add(info.index);
                }
            }
            // 所属を後に登録
            foreach (UIInfo info in officerIndex)
            {
                if (info.type == 1)
                {
                    bossHash.Add(info.index);
                }
            }

            return bossHash;
        }

        /// <summary>
        /// Every officer type other than 0 and 1 lands here, including type 3, which
        /// SetDropItemInfo treats as a spawn point.
        /// </summary>
        private HashSet<int> GetNotBossIndexHash(UIInfo[] officerIndex)
        {
            HashSet<int> notBossHash = new HashSet<int>();
            if (officerIndex == null)
            {
                return notBossHash;
            }

            foreach (UIInfo info in officerIndex)
            {
                if (info.type != 0 && info.type != 1)
                {
                    notBossHash.Add(info.index);
                }
            }

            return notBossHash;
        }

        /// <summary>
        /// Fills the slot in character mode with tapping disabled. It returns false without
        /// touching anything when the object is null or the slots are exhausted, and callers
        /// advance iconIndex only on true.
        /// </summary>
        private bool ShowEnemyIcon(Master.Object.Element masterObject, int iconIndex)
        {
            if (masterObject == null || iconIndex >= enemyIcons.Length)
            {
                return false;
            }

            enemyIcons[iconIndex].InitializeCharacterMode(masterObject.id, true);
            enemyIcons[iconIndex].information.gameObject.SetActive(false);
            enemyIcons[iconIndex].gameObject.SetActive(true);
            enemyIcons[iconIndex].DisableTap();

            return true;
        }

        /// <summary>
        /// Same contract as ShowEnemyIcon, but in soldier mode, passing the object's element.
        /// </summary>
        private bool ShowEnemySoldierIcon(Master.Object.Element masterObject, int iconIndex)
        {
            if (masterObject == null || iconIndex >= enemyIcons.Length)
            {
                return false;
            }

            enemyIcons[iconIndex].InitializeSoldierMode(masterObject.id, masterObject.element);
            enemyIcons[iconIndex].information.gameObject.SetActive(false);
            enemyIcons[iconIndex].gameObject.SetActive(true);
            enemyIcons[iconIndex].DisableTap();

            return true;
        }

        /// <summary>
        /// For each gimmick index that resolves to an object whose asset is a spawn point, adds the
        /// ids it spawns. Unresolved gimmicks and other gimmicks are skipped, and a null array
        /// gives an empty set.
        /// </summary>
        private HashSet<int> GetSpawnPointSoldierHash(Master.Quest.Element masterQuest, UIInfo[] gimmickIndex)
        {
            HashSet<int> objectIdHash = new HashSet<int>();
            if (gimmickIndex == null)
            {
                return objectIdHash;
            }

            foreach (UIInfo info in gimmickIndex)
            {
                int masterObjectId;
                if (masterQuest.TryGetGimmickObjectId(info.index, out masterObjectId))
                {
                    Master.Object.Element masterObject = Master.Object.Get(masterObjectId);
                    if (masterObject == null)
                    {
                        continue;
                    }

                    Jalsato.Service.Noraneco.Master.Asset.Element asset = Jalsato.Service.Noraneco.Master.Asset.Get(masterObject.masterAssetId);
                    if (asset == null)
                    {
                        continue;
                    }

                    if (asset.IsSpawnPoint())
                    {
                        SetSpwnPointSoldiers(masterObjectId, objectIdHash);
                    }
                }
            }

            return objectIdHash;
        }

        private void SetSpwnPointSoldiers(int masterSpawnPointId, HashSet<int> objectIdHash)
        {
            // A non-positive spawn point id adds nothing.
            if (masterSpawnPointId <= 0)
            {
                return;
            }

            // スポーンポイントからスポーンするソルジャー
            List<Objects> objectInfos = new List<Objects>();
            // Writes into the caller's set, so units spawned by several spawn points contribute
            // each id once.
            if (MasterSpawnPoint.TryGetSpawnObjectInfos(masterSpawnPointId, out objectInfos))
            {
                foreach (Objects objects in objectInfos)
                {
                    objectIdHash.Add(objects.id);
                }
            }
        }

    }
}
