/*
 * Runs the loading screen's rotating display of tips, character poses and extra pictures while a
 * load is in progress. One of the Init methods builds a shuffled list of LoadingData from
 * currently active character tips and from tips whose advanced tutorial step the player has
 * completed; InitForBattle then puts the episode's own entries in front. SetLoadingDataList starts
 * a coroutine that loads each entry's sprite through AssetLoader and hands the title, description
 * and sprite to the widget picked for that entry. It then waits for the entry's interval before
 * moving on. LoadData hands its result back to that loop through the shared fields spriteReady,
 * funcReady, titleKeyReady and descKeyReady. The loop stops after StopLoading or IsFinish clears
 * showLoading, and Clear hides the view and releases the current and previous sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using Object = Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco
{
    public class LoadingController : NoranecoViewController
    {
        /// <summary>
        /// One entry to display. Each constructor sets only the master reference that matches its
        /// own parameter type, so the other two stay null; interval is how many seconds the entry
        /// stays on screen.
        /// </summary>
        public class LoadingData
        {
            public LoadingTips.Type type;
            public Tips.Element tipsMaster;
            public Object.Element charaMaster;
            public LoadingTips.Element loadingTipsMater;
            public float interval;

            public LoadingData(LoadingTips.Type type, Tips.Element master, float interval)
            {
                this.interval = interval;
                this.type = type;
                this.tipsMaster = master;
            }

            public LoadingData(LoadingTips.Type type, Object.Element master, float interval)
            {
                this.interval = interval;
                this.type = type;
                this.charaMaster = master;
            }

            public LoadingData(LoadingTips.Type type, LoadingTips.Element master, float interval)
            {
                this.interval = interval;
                this.type = type;
                this.loadingTipsMater = master;
            }
        }

        public LoadingWorldViewWidget worldViewWidget;
        public LoadingTipsWidget tipsWidget;
        public LoadingProgressBarWidget progressBarWidget;

        public CommonButtonWidget cancelAllAsset;

        private List<LoadingData> loadingDataList;

        private bool showLoading;

        private Sprite prevSprite;
        private Sprite spriteReady;
        private string titleKeyReady;
        private string descKeyReady;
        private System.Action<string, string, Sprite> funcReady;

        /// <summary>
        /// These three times are overwritten in Awake from master parameters, with the same values
        /// as fallbacks; showTime is reassigned from each entry's interval before the entry is
        /// shown.
        /// </summary>
        private float showTime = 10.0f;
        private float defaultTime = 10.0f;
        private float episodeTime = 20.0f;
        /// <summary>
        /// The current and previous bundle path and asset name pairs are kept so that the asset
        /// shown before the current one can be unloaded once a newer one is on screen.
        /// </summary>
        private string currAssetbunlePath;
        private string currAssetName;
        private string prevAssetbunlePath;
        private string prevAssetName;

        protected override void Awake()
        {
            base.Awake();
            Canvas canvas = this.GetComponent<Canvas>();
            // Sorting order 14100 draws this canvas above canvases with a lower order, such as the
            // login bonus view's 9001.
            canvas.sortingOrder = 14100;
            defaultTime = MasterParameter.GetValue<float>("loading_tips_show_time", 10.0f);
            episodeTime = MasterParameter.GetValue<float>("loading_episode_show_time", 20.0f);
            tipsWidget.Show(false);
            worldViewWidget.Show(false);

            // The cancel button starts hidden; only InitForDownloadAllAsset turns it on.
            cancelAllAsset.gameObject.SetActive(false);
        }

        /// <summary>
        /// プログレスバー終了待機判定
        /// </summary>
        public bool IsFinish()
        {
            // This is meant to be polled. When the bar reports finished, showLoading is cleared,
            // but the display coroutine checks the flag only between passes, so it still finishes
            // the rest of its current pass through the list.
            if(progressBarWidget.IsFinish())
            {
                StopLoading();
                return true;
            }
            return false;
        }

        public void StopLoading()
        {
            showLoading = false;
        }

        /// <summary>
        /// The list is reused and cleared on every call, so calling an Init method again replaces
        /// the entries instead of adding to them.
        /// </summary>
        private void LoadListRandom()
        {
            if(loadingDataList == null)
            {
                loadingDataList = new List<LoadingData>();
            }
            loadingDataList.Clear();
            // Character entries come from the character tips active at the current server time and
            // use the shorter defaultTime interval.
            var activeCharaTipsList = MasterEnableCharaTips.GetActiveList(ServerTime.now);
            foreach(var element in activeCharaTipsList)
            {
                var charaMaster = MasterWrapperBase<Object, Object.Element, int>.Get(element.id);
                if(charaMaster != null)
                {
                    loadingDataList.Add(new LoadingData(LoadingTips.Type.Character, charaMaster, defaultTime));
                }
            }
            var tipsList = MasterTips.GetLoadingTips();
            foreach(var element in tipsList)
            {
                var progress = AdvancedTutorial.Progress.Tutorial01;
                
                // A tip is skipped when its tipId has no advanced-tutorial progress mapped to it,
                // and also when the player has not finished that step yet.
                if (!Singleton<TutorialManager>.Instance.TryGetAdvanceTutorialProgress(element.tipId, out progress))
                {
                    continue;
                }
                
                if(!GameDataManager.Instance.player.advancedTutorial.IsDone(progress))
                {
                    continue;
                }
                loadingDataList.Add(new LoadingData(LoadingTips.Type.Tips, element, defaultTime));
            }
            Suffle(loadingDataList);
        }

        /// <summary>
        /// Swaps each position i with a random position anywhere in the list; the int overload of
        /// Random.Range excludes its upper bound, so indices fall in 0..Count-1. An empty or
        /// one-item list is left as it is.
        /// </summary>
        private void Suffle(List<LoadingData> list)
        {
            for(int i = 0; i < list.Count; ++i)
            {
                var temp = list[i];
                int randomIndex = UnityEngine.Random.Range(0, list.Count);
                list[i] = list[randomIndex];
                list[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Builds the random list first and then inserts the episode's entries at index 0 with the
        /// longer episodeTime. Because each insert goes to the front, the episode entries end up in
        /// reverse order: episode entries [A, B] give [B, A, shuffled...].
        /// </summary>
        public void InitForBattle(int masterEpisodeId, bool setDefaultText = true)
        {
            LoadListRandom();

            cancelAllAsset.gameObject.SetActive(false);

            progressBarWidget.Init(setDefaultText);
            List<LoadingTips.Element> list = MasterLoadingTips.GetByMasterEpisodeId(masterEpisodeId);
            foreach(LoadingTips.Element element in list)
            {
                if(element.type == LoadingTips.Type.Character)
                {
                    int masterId = element.masterId;
                    Object.Element charaMaster = MasterWrapperBase<Object, Object.Element, int>.Get(masterId);
                    if(charaMaster != null)
                    {
                        loadingDataList.Insert(0, new LoadingData(element.type, charaMaster, episodeTime));
                    }
                }
                else if(element.type == LoadingTips.Type.Tips)
                {
                    Tips.Element master = MasterWrapperBase<Tips, Tips.Element, int>.Get(element.masterId);
                    if(master != null)
                    {
                        loadingDataList.Insert(0, new LoadingData(element.type, master, episodeTime));
                        // Queuing an episode tip also asks TutorialManager to progress the
                        // advanced tutorial for that tip's tipId.
                        Singleton<TutorialManager>.Instance.DoProgressAdvancedTutorial(master.tipId);
                    }
                }
                else if(element.type == LoadingTips.Type.Extra)
                {
                    // Extra entries keep the LoadingTips element itself, because their title,
                    // description and asset id are read straight from it.
                    loadingDataList.Insert(0, new LoadingData(element.type, element, episodeTime));
                }
            }
        }

        /// <summary>
        /// onPush becomes the cancel button's release action.
        /// </summary>
        public void InitForDownloadAllAsset(System.Action onPush)
        {
            LoadListRandom();

            cancelAllAsset.gameObject.SetActive(true);
            cancelAllAsset.button.onUpAction = onPush;

            progressBarWidget.Init(false);
        }

        /// <summary>
        /// Must be called after one of the Init methods, because the coroutine reads
        /// loadingDataList; every call starts another coroutine.
        /// </summary>
        public void SetLoadingDataList()
        {
            StartCoroutine(ShowLoadingDataInfo());
        }

        public override void Hide()
        {
            tipsWidget.Show(false);
            worldViewWidget.Show(false);
            gameObject.SetActive(false);
            base.Hide();
        }

        private IEnumerator ShowLoadingDataInfo()
        {
            showLoading = true;
            LoadingData data = null;
            // The count is read once, so the coroutine cycles over the entries that existed when
            // it started.
            int cnt = loadingDataList.Count;
            tipsWidget.Show(false);
            worldViewWidget.Show(false);
            float waitTime = 0.0f;
            while(showLoading)
            {
                // Only an entry whose load leaves spriteReady non-null is shown and waited on, and
                // this is the only place spriteReady is cleared: once at the start of each pass.
                spriteReady = null;
                tipsWidget.Show(false);
                worldViewWidget.Show(false);
                for(int i = 0; i < cnt; ++i)
                {
                    data = loadingDataList[i];
                    showTime = data.interval;

                    // Yielding the IEnumerator runs LoadData as a nested coroutine and resumes
                    // only after its sprite callback has fired.
                    yield return LoadData(data.type, data);
                    if(spriteReady == null)
                    {
                        continue;
                    }

                    if(funcReady != null)
                    {
                        funcReady(titleKeyReady, descKeyReady, spriteReady);
                        // The old assets are released only after the new picture has been handed
                        // to the widget, so the picture on screen is never the one being unloaded.
                        UnloadPrevCachingAsset();
                    }

                    waitTime = showTime;
                        
                    yield return new WaitForSeconds(waitTime);
                }
                // Without this frame yield, a pass in which every entry is skipped, or an empty
                // list, would loop forever within a single frame.
                yield return null;
            }
        }

        private IEnumerator LoadData(LoadingTips.Type type, LoadingData data)
        {
            string assetName = string.Empty;
            string imageName = string.Empty;
            string bundleName = string.Empty;
            // funcReady is cleared first, so an entry that returns early leaves no setter behind
            // and the caller skips the display call for it.
            funcReady = null;

            switch(type)
            {
                default:
                    Debug.LogWarning("unsupported dataType:" + type);
                    yield break;
                case LoadingTips.Type.Tips:
                    Tips.Element tipsMaster = data.tipsMaster;
                    if(tipsMaster == null)
                    {
                        yield break;
                    }
                    // For example, assetbundleId 12 gives the image name "tips_12".
                    imageName = string.Format("tips_{0}", tipsMaster.assetbundleId);
                    bundleName = UIUtility.GetTipsAssetBundlePath(imageName);
                    titleKeyReady = tipsMaster.title;
                    descKeyReady = tipsMaster.description;
                    // Layout 0 goes to the plain tips widget; every other layout value uses the
                    // world-view widget's large tips layout.
                    if(tipsMaster.layout == 0)
                    {
                        funcReady = tipsWidget.Set;
                    }
                    else
                    {
                        funcReady = worldViewWidget.SetTipsL;
                    }
                    break;
                case LoadingTips.Type.Character:
                    Object.Element charaMaster = data.charaMaster;
                    if(charaMaster == null)
                    {
                        yield break;
                    }
                    int masterObjectId = charaMaster.id;
                    assetName = MasterObject.GetAssetName(masterObjectId);
                    bundleName = UIUtility.GetUICharacterPoseAssetBundlePath(assetName);
                    imageName = string.Format("charaPose_{0:D3}", assetName);
                    titleKeyReady = charaMaster.name;
                    var asset = MasterWrapperBase<Asset, Asset.Element, int>.Get(charaMaster.masterAssetId);
                    descKeyReady = asset.loadingDescription;
                    funcReady = worldViewWidget.SetCharacter;
                    break;
                case LoadingTips.Type.Extra:
                    LoadingTips.Element extraMaster = data.loadingTipsMater;
                    if(extraMaster == null)
                    {
                        yield break;
                    }
                    // The "0000" custom format pads a numeric id to four digits, so assetId 7
                    // gives "extra_0007".
                    imageName = string.Format("extra_{0:0000}", extraMaster.assetId);
                    bundleName = UIUtility.GetTipsAssetBundlePath(imageName);
                
                    titleKeyReady = extraMaster.title;
                    descKeyReady = extraMaster.description;
                    funcReady = worldViewWidget.SetTipsL;
                    break;
            }
            bool loaded = false;
            // The callback sets loaded even when the sprite is null, so the wait below always
            // ends. The this != null check uses Unity's overloaded equality, which is false for a
            // destroyed controller, so a destroyed controller's fields are not written.
            AssetLoader.GetSprite(bundleName, imageName, delegate(Sprite sp)
            {
                loaded = true;
                if(sp != null && this != null)
                {
                    // The sprite being replaced is kept in prevSprite so that
                    // UnloadPrevCachingAsset can free it after the next display.
                    prevSprite = spriteReady;
                    spriteReady = sp;
                }
            });
            while(!loaded)
            {
                yield return null;
            }
            // The current pair is recorded even when no sprite came back.
            currAssetbunlePath = bundleName;
            currAssetName = imageName;
        }

        /// <summary>
        /// Unloads the pair recorded on the previous call, then moves the current pair into the
        /// previous slot. Trace: showing A records A with nothing to unload; showing B unloads A
        /// and records B.
        /// </summary>
        private void UnloadPrevCachingAsset()
        {
            if(!string.IsNullOrEmpty(prevAssetbunlePath) && !string.IsNullOrEmpty(prevAssetName))
            {
                AssetLoader.UnloadSprite(prevAssetbunlePath, prevAssetName);
            }
            prevAssetbunlePath = currAssetbunlePath;
            prevAssetName = currAssetName;

            if(prevSprite != null)
            {
                Resources.UnloadAsset(prevSprite);
                prevSprite = null;
            }
        }

        /// <summary>
        /// Hide deactivates the GameObject, which stops the display coroutine, before the previous
        /// and current assets and sprites are released.
        /// </summary>
        public void Clear()
        {
            Hide();
            UnloadPrevCachingAsset();
            if(!string.IsNullOrEmpty(currAssetbunlePath) && !string.IsNullOrEmpty(currAssetName))
            {
                AssetLoader.UnloadSprite(currAssetbunlePath, currAssetName);
            }
            
            if(spriteReady != null)
            {
                Resources.UnloadAsset(spriteReady);
                spriteReady = null;
            }
        }
    }
}
