/*
 * Builds and manages a scrolling list of a character's upgrade quests. Init resolves the
 * character's story part into one entry per story episode across all of that part's chapters,
 * marking each entry open or cleared, and then clones a template row for each entry into the list
 * container. Each entry keeps a reference to its row so that Refresh can update the rows and a
 * later rebuild can destroy them. The open and cleared flags are computed only while the list is
 * built, so ShouldShowBadge reflects the state as of the last Init that rebuilt the list.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using GameData;
    using Master;

    public class CharaUpgradeQuestWidget : Widget
    {
        [SerializeField]
        public CommonButtonWidget quest3Start;
        [SerializeField]
        public UIText quest3ConditionValue;
        [SerializeField]
        public UIText quest3ConditionLabel;
        [SerializeField]
        public UIText quest3Name;
        [SerializeField]
        public RectTransform quest3;
        [SerializeField]
        public CommonButtonWidget quest2Start;
        [SerializeField]
        public UIText quest2ConditionValue;
        [SerializeField]
        public UIText quest2ConditionLabel;
        [SerializeField]
        public UIText quest2Name;
        [SerializeField]
        public RectTransform quest2;
        [SerializeField]
        public CommonButtonWidget quest1Start;
        [SerializeField]
        public UIText quest1ConditionValue;
        [SerializeField]
        public UIText quest1ConditionLabel;
        [SerializeField]
        public UIText quest1Name;
        [SerializeField]
        public RectTransform quest1;
        [SerializeField]
        public UIText description;
        [SerializeField]
        public UIImage questDescription;
        [SerializeField]
        public CanvasGroup canvasGroup;
        [SerializeField]
        public UICharaUpgradeQuestListItem questListItem;
        [SerializeField]
        public RectTransform listContainer;
        [SerializeField]
        public UIScrollView scrollView;

        /// <summary>
        /// One quest row's state: the episode it represents, the row created for it (null until
        /// InitScrollView runs), and flags computed once when the list is built.
        /// </summary>
        public class CharaQuestData
        {
            public Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode;
            public UICharaUpgradeQuestListItem listItem;
            public bool open;
            public bool cleared;
        }

        private Jalsato.Service.Noraneco.GameData.ICharacter character;
        /// <summary>
        /// Together with character, this lets Init skip rebuilding when it is called again for the
        /// same character.
        /// </summary>
        private bool initialized = false;
        private List<CharaUpgradeQuestWidget.CharaQuestData> charaQuestList = new List<CharaUpgradeQuestWidget.CharaQuestData>();

        /// <summary>
        /// Returns true as soon as any quest is open but not yet cleared; an empty list gives
        /// false.
        /// </summary>
        public bool ShouldShowBadge()
        {
            for (int i = 0; i < charaQuestList.Count; i++)
            {
                if (charaQuestList[i].open && !charaQuestList[i].cleared)
                {
                    return true;
                }
            }
            return false;
        }

        public void Init(Jalsato.Service.Noraneco.GameData.ICharacter chara, Action<int> onStartBattle)
        {
            // Repeat calls with the same character return here, so the onStartBattle from the
            // first call stays wired to the existing rows.
            if (initialized && this.character == chara) return;
            this.character = chara;
            initialized = true;

            // The list must be built before the scroll view, because InitScrollView creates one
            // row per entry in charaQuestList.
            InitCharaQuestList(chara.masterObject.masterStoryPartId);
            InitScrollView(onStartBattle);
        }

        /// <summary>
        /// Only asks existing rows to redraw; it does not recompute the open or cleared flags.
        /// </summary>
        public void Refresh()
        {
            for (int i = 0; i < charaQuestList.Count; i++)
            {
                if (charaQuestList[i].listItem != null)
                {
                    charaQuestList[i].listItem.Refresh();
                }
            }
        }

        private void InitCharaQuestList(int masterStoryPartId)
        {
            // Rows from a previous character are destroyed before the list is cleared, because
            // after Clear nothing would reference them.
            for (int i = 0; i < charaQuestList.Count; i++)
            {
                if (charaQuestList[i].listItem != null)
                {
                    GameObject.Destroy(charaQuestList[i].listItem.gameObject);
                }
            }
            charaQuestList.Clear();

            Jalsato.Service.Noraneco.Master.StoryPart.Element masterStoryPart = Jalsato.Service.Noraneco.Master.StoryPart.Get(masterStoryPartId);
            // An unknown part leaves the list empty, so the scroll view gets no rows and
            // ShouldShowBadge returns false.
            if (masterStoryPart == null) return;

            List<Jalsato.Service.Noraneco.Master.StoryChapter.Element> masterStoryChapterList = Jalsato.Service.Noraneco.Master.MasterStoryChapter.GetByMasterStoryPartId(masterStoryPartId);
            for (int l = 0; l < masterStoryChapterList.Count; l++)
            {
                List<Jalsato.Service.Noraneco.Master.StoryEpisode.Element> masterStoryEpisodeList = Jalsato.Service.Noraneco.Master.MasterStoryEpisode.GetByMasterStoryChapterId(masterStoryChapterList[l].id);
                for (int s = 0; s < masterStoryEpisodeList.Count; s++)
                {
                    Jalsato.Service.Noraneco.Master.StoryEpisode.Element masterStoryEpisode = masterStoryEpisodeList[s];

                    CharaUpgradeQuestWidget.CharaQuestData quest = new CharaUpgradeQuestWidget.CharaQuestData();
                    quest.masterStoryEpisode = masterStoryEpisode;

                    // Both requirements must be met. For example, requiredRank 10 and
                    // requiredCharacterLevel 30 with player rank 12 and character level 25 give
                    // open false because of the level.
                    bool open = masterStoryEpisode.requiredRank <= GameDataManager.Instance.player.rank && masterStoryEpisode.requiredCharacterLevel <= this.character.level;
                    quest.open = open;

                    GameData.Player.Episode epData = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.id);
                    // An episode with no player record counts as not cleared.
                    if (epData != null)
                    {
                        quest.cleared = epData.IsDone();
                    }
                    else
                    {
                        quest.cleared = false;
                    }
                    charaQuestList.Add(quest);
                }
            }
        }

        private void InitScrollView(Action<int> onStartBattle)
        {
            // The template is activated so that clones start active, and it is hidden again at the
            // end so that only the clones show.
            questListItem.gameObject.SetActive(true);
            for (int i = 0; i < charaQuestList.Count; i++)
            {
                if (charaQuestList[i].listItem != null)
                {
                    GameObject.Destroy(charaQuestList[i].listItem.gameObject);
                }
            }

            for (int j = 0; j < charaQuestList.Count; j++)
            {
                Jalsato.Service.Noraneco.Master.StoryEpisode.Element ep = charaQuestList[j].masterStoryEpisode;
                GameObject itemObject = GameObject.Instantiate(questListItem.gameObject);
                UICharaUpgradeQuestListItem stageListItem = itemObject.GetComponent<UICharaUpgradeQuestListItem>();
                // Passing false keeps the clone's local layout values instead of preserving its
                // world position when it is reparented.
                stageListItem.transform.SetParent(listContainer, false);
                // stageListItem is declared inside the loop, so each callback captures its own row
                // and reports that row's masterStoryEpisodeId.
                stageListItem.Init(this.character, ep, delegate
                {
                    onStartBattle(stageListItem.masterStoryEpisodeId);
                });
                charaQuestList[j].listItem = stageListItem;
                itemObject.SetActive(true);
            }

            // Scrolling is enabled only when the rows are taller than the visible area; the layout
            // is rebuilt first so the sizes include the rows just added.
            LayoutRebuilder.ForceRebuildLayoutImmediate(listContainer);
            bool isScrollable = listContainer.rect.height > (scrollView.transform as RectTransform).rect.height;
            scrollView.vertical = isScrollable;

            questListItem.gameObject.SetActive(false);
        }
    }
}
