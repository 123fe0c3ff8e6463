/*
 * Drives the 3D expedition map by filling in the hooks of the shared quest-map base: camera
 * placement, which assets to load, how chapter symbols are built, which part follows which, and
 * what counts as tappable. Part and chapter data come from the player's expedition data, and
 * difficulty is fixed to Normal, so every map chapter holds only a normal chapter.
 * InitForExpedition must run first, because the UI show and hide hooks call into the expedition
 * map controller it stores. Page changes are saved to player prefs and read back when no episode
 * is selected.
 */
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.GameData.Player;
using static Jalsato.Service.Noraneco.Master.StoryEpisode;
using UnityEngine;
using static Jalsato.Service.Noraneco.Master.StoryPart;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {
    public class ExpeditionMap3DController : QuestMap3DControllerBase {
        ExpeditionMapController expeditionMap;
        protected override Vector3 GetCameraCraneDeffaultPosition() {
            return new Vector3(23f, 0, 0);
        }

        protected override Vector3 GetCameraDeffaultPosition() {
            return new Vector3(0, 0, -80);
        }

        protected override float GetCameraMoveDistance() {
            return 48;
        }

        public void InitForExpedition(QuestMapController questMap, ExpeditionMapController expeditionMap, Part originPart, Master.StoryEpisode.Element selection) {
            this.expeditionMap = expeditionMap;
            this.InitCommon(questMap, originPart, selection, QuestModeDifficulty.Normal);
        }

        protected override void LoadResource() {
            // The symbol prefab loaded here must produce UIExpeditionMapSymbol instances,
            // otherwise CreateMapSymbol rejects every symbol.
            this.mapSymbolBase = Resources.Load<UIQuestMapSymbol>("QuestMap/expedition_map_symbol");
            var obj = Instantiate(Resources.Load<GameObject>("QuestMap/map_deco_001"));
            obj.transform.SetParent(mapSymbolTransform.parent);
            this.mapDeco = obj;

            var path = UIUtility.GetQuestMapAssetBundlePath("qmap_expedition_001");
            var name = "qmap_expedition_001";
            this.mapImage.LoadAssetBundleImage(name, path, null);
        }

        protected override UIQuestMapSymbol CreateMapSymbol(Chapter chapter, Chapter chapterHard) {
            var symbol = base.CreateMapSymbol(chapter, chapterHard) as UIExpeditionMapSymbol;
            if (symbol == null) {
                Debug.LogError("failed to CreateMapSymbol.");
                return null;
            }

            // Cleared stages shift the chest balloon 60 units left in local space, e.g. x 100
            // becomes 40, before the chest state is refreshed for every symbol.
            if (symbol.currentState == UIExpeditionMapSymbol.StageState.Cleared) {
                var position = symbol.plateItem.chestBalloon.transform.localPosition;
                position.x -= 60f;
                symbol.plateItem.chestBalloon.transform.localPosition = position;
            }
            symbol.UpdateChestSate();

            return symbol;
        }

        protected override Part GetPartDataById(int masterStoryPartId) {
            if (GameDataManager.Instance.player.expedition.parts.ContainsKey(masterStoryPartId)) {
                return GameDataManager.Instance.player.expedition.parts[masterStoryPartId];
            }
            return null;
        }

        protected override Chapter GetNextChapter(int masterStoryChapterId) {
            // Finds the chapter whose master data names the given chapter as its predecessor; if
            // several do, the first met in dictionary enumeration wins.
            foreach (MapChapter mapChapter in this.connectionChapters.Values) {
                if (mapChapter.normal.masterStoryChapter.from == masterStoryChapterId) {
                    return mapChapter.normal;
                }
            }
            return null;
        }

        protected override Part GetNextPart(int masterStoryPartId) {
            // Same predecessor lookup as GetNextChapter, run over all expedition parts the player
            // holds.
            foreach (Part part in GameDataManager.Instance.player.expedition.parts.Values) {
                if (part.masterStoryPart.from == masterStoryPartId) {
                    return part;
                }
            }
            return null;
        }

        protected override Dictionary<int, MapChapter> GetConnetionChapters(Part part) {
            var results = new Dictionary<int, MapChapter>();
            // Only the given part contributes; each chapter is keyed by its master id with no hard
            // variant, and a repeated id would make Dictionary.Add throw.
            var partList = new List<Part>{part};
            foreach (var p in partList) {
                foreach (var chapter in p.chapters) {
                    results.Add(chapter.masterStoryChapter.id, new MapChapter(chapter, null));
                }
            }
            return results;
        }

        protected override bool IsTappable(UIQuestMapSymbol symbol) {
            if (symbol.chapter == null) {
                return false;
            }
            // A symbol is tappable only when it has a chapter, that chapter is new or playable,
            // and the symbol sits on the page currently shown.
            return (symbol.chapter.currentState == StoryNodeState.New || symbol.chapter.currentState == StoryNodeState.Playable) && this.currentPageIndex == symbol.pageIndex;
        }

        public void OnRestart(Part originPart) {
            this.originPart = originPart;
            var chapters = GetConnetionChapters(originPart);

            // Symbols are matched to the new part's chapters by their origin chapter id; unmatched
            // symbols keep their current chapter but are still re-initialized and re-checked for
            // tapping.
            foreach (var symbol in mapSymbols.Values) {
                var key = symbol.originChapter.masterStoryChapter.id;
                if (chapters.ContainsKey(key)) {
                    // 難易度の切り替え
                   symbol.SetChapter(chapters[key].normal, null);
                }
                symbol.plateItem.Initialize(symbol.chapter);
                symbol.plateItem.button.enabled = IsTappable(symbol);
            }

            OnChangeDifficultyAnimation(null);
            // Swipe and page arrows stay off while the camera travels back to page 0's crane
            // position, and swipe comes back only in the completion callback.
            questMap.swipe.SetEnable(false);
            questMap.singleArrowWidget.ShowNextArrow(false);
            questMap.singleArrowWidget.ShowBackArrow(false);

            OnCameraChapterMove(GetCameraCranePosition(0), () => {
                questMap.swipe.SetEnable(true);
                SwitchPage(0);
                }, 0);
        }

        public override void OnTestStageClearAnimation() {
            // Replays the clear sequence on timers; the Invoke calls name methods by string, so
            // renaming any of them silently drops that step.
            this.OnZoomInClearStage(this.mapSymbols[zoomTargetID].gameObject.transform.localPosition);
            selectStartBild();
            Invoke ("delayStageClear", 0.33333334f);
            Invoke ("OnZoomOut", 1.5f);
            Invoke ("stageClearEnd", 1.5f);
            // With a reward the treasure box appears at 1.5 s and the sequence ends at 2.8 s;
            // otherwise the next stage shows at about 2.33 s and it ends at about 3.33 s.
            if (masterStoryRewardId != 0) {
                Invoke ("callTreasureBoxEntry", 1.5f);
                Invoke ("OnFinishAnimation", 2.8f);
            } else {
                Invoke ("showNextStage", 2.3333333f);
                Invoke ("OnFinishAnimation", 3.3333333f);
            }
        }

        protected override void OnMapUIShow() {
            expeditionMap.SetLevelSelectorVisible(true);
        }

        protected override void OnMapUIHide() {
            expeditionMap.SetLevelSelectorVisible(false);
        }

        protected override void OnSwitchPage() {
            // Saved before the base handling so GetInitialPageIndex can restore this page next
            // time.
            UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_CURRENT_EXPEDITION_PAGE_INDEX, currentPageIndex);
            base.OnSwitchPage();
        }

        protected override int GetInitialPageIndex(QuestModeDifficulty difficulty) {
            if (this.selection != null) {
                return this.GetPageIndexByEpisode(this.selection);
            } else {
                return UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_EXPEDITION_PAGE_INDEX, 0);
            }
        }

        protected Chapter GetChapterByEpisodeId(int masterStoryEpisodeId) {
            foreach (MapChapter mapChapter in this.connectionChapters.Values) {
                // Each chapter is identified by its first episode, so a chapter with no episodes
                // would make this index throw.
                if (mapChapter.normal.episodes[0].masterStoryEpisode.id == masterStoryEpisodeId) {
                    return mapChapter.normal;
                }
            }
            return null;
        }

        private int GetPageIndexByEpisode(Master.StoryEpisode.Element masterStoryEpisode) {
            if (masterStoryEpisode == null) {
                return 0;
            }

            var chapter = GetChapterByEpisodeId(masterStoryEpisode.id);
            if (chapter == null) {
                return 0;
            }

            return chapter.masterStoryChapter.pageIndex;
        }
    }
}
