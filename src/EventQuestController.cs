using System;
using System.Collections.Generic;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// EventQuestController
    /// </summary>
    public class EventQuestController : NoranecoViewController
    {
        /// <summary>
        /// The event view widget.
        /// </summary>
        public EventQuestViewWidget eventViewWidget;

        /// <summary>
        /// The quest list widget.
        /// </summary>
        public EventQuestListWidget questListWidget;

        /// <summary>
        /// The stage list widget.
        /// </summary>
        public EventStageListWidget stageListWidget;

        /// <summary>
        /// The stage detail widget.
        /// </summary>
        public EventStageDetailWidget stageDetailWidget;

        /// <summary>
        /// The tap area.
        /// </summary>
        public UIButton tapArea;

        /// <summary>
        /// The event data list.
        /// </summary>
        private List<EventData> eventDataList;

        /// <summary>
        /// The index of the banner.
        /// </summary>
        private int bannerIndex = 0;

        /// <summary>
        /// The on select.
        /// </summary>
        private Action<int> onSelect;

        /// <summary>
        /// Preloads the assets.
        /// </summary>
        public static void PreloadAssets()
        {
            // Loads the story-part bundles of every event that is open now, so the list can show
            // them without waiting.
            var allEventDataList = CreateEventList();

            List<string> infoPaths = new List<string>();

            for (int index = 0; index < allEventDataList.Count; ++index)
            {
                infoPaths.Add(UIUtility.GetStoryPartAssetBundlePath(string.Format("story_part_{0}",
                    allEventDataList[index].masterStoryPart.id)));
            }

            AssetLoader.LoadAssets(infoPaths.ToArray());
        }

        /// <summary>
        /// Init the specified masterStoryEpisodeId and onSelect.
        /// </summary>
        /// <param name="masterStoryEpisodeId">Master story episode identifier.</param>
        /// <param name="onSelect">On select.</param>
        public void Init(int masterStoryEpisodeId, Action<int> onSelect)
        {
            this.onSelect = onSelect;

            eventDataList = CreateEventList();

            // A value of zero or less means opening the list with nothing selected; a positive id
            // opens that episode's stage list directly.
            if (masterStoryEpisodeId <= 0)
            {
                // With no open events the view widget is left as it was.
                if (eventDataList.Count > 0)
                {
                    eventViewWidget.Init(eventDataList[0].masterStoryPart.id);
                }
                ShowQuestList();
            }
            else
            {
                //masterStoryEpisodeId から遷移したら
                Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisodeId);
                eventViewWidget.Init(episode.chapter.part.masterStoryPart.id);

                ShowQuestList();
                this.ShowStageList(episode.chapter.part.masterStoryPart.id);

                // The tab follows the episode's part type, so the matching list is shown.
                if (episode.chapter.part.masterStoryPart.type == (int)MasterDataDefineLabel.StoryPartType.ENERGY_BENEFIT)
                {
                    questListWidget.SwitchEnergyQuestMode();
                }
                else
                {
                    questListWidget.SwitchLimitedQuestMode();
                }
            }
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            eventDataList = CreateEventList();

            if (eventDataList.Count > 0)
            {
                eventViewWidget.Init(eventDataList[0].masterStoryPart.id);
            }
            ShowQuestList();
        }

        /// <summary>
        /// Shows the quest list.
        /// </summary>
        private void ShowQuestList()
        {
            List<int> masterStoryPartIds = new List<int>();
            eventDataList.ForEach((data) => { masterStoryPartIds.Add(data.masterStoryPart.id); });

            questListWidget.switchEnergy.onUpAction = () =>
            {
                questListWidget.SwitchEnergyQuestMode();
            };

            questListWidget.switchLimited.onUpAction = () =>
            {
                questListWidget.SwitchLimitedQuestMode();
            };

            questListWidget.Init(masterStoryPartIds, (masterStoryPartId) =>
            {
                Master.StoryPart.Element masterStoryPart = Master.StoryPart.Get(masterStoryPartId);

                // Open state is checked again on tap, because the event may have closed since the
                // list was built.
                if (IsOpen(masterStoryPart, ServerTime.now))
                {
                    eventViewWidget.Init(masterStoryPartId);

                    this.ShowStageList(masterStoryPartId);
                }
                else
                {
                    EventQuestScene.ShowEventFinishedWindow();
                }
            });

            // Tapping outside does nothing on the top-level list.
            tapArea.enabled = false;

            //back のときは常に home に戻る
            UIUtility.PushBackButtonCallback(() =>
            {
                SceneChangeUtility.ChangeHomeScene(false, HomeScene.InitState.Initialize);
            });
        }

        /// <summary>
        /// Shows the stage list.
        /// </summary>
        /// <param name="masterStoryPartId">Master story part identifier.</param>
        private void ShowStageList(int masterStoryPartId)
        {
            stageListWidget.OnShowAnimation();

            stageListWidget.Init(masterStoryPartId, onSelect, (masterStoryEpisodeId) =>
            {
                ShowStageDetail(masterStoryEpisodeId);
            });

            tapArea.enabled = true;

            // Tapping outside acts like back and runs the callback pushed last.
            tapArea.onUpAction = () =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.OnBack();
            };

            //default 画面に back
            UIUtility.PushBackButtonCallback(() =>
            {
                tapArea.enabled = false;
                
                // This uses the first entry; with no open events the view widget is left as it was.
                if (eventDataList.Count > 0)
                {
                    eventViewWidget.Init(eventDataList[0].masterStoryPart.id);
                }
                stageListWidget.OnHideAnimation();
            });
        }

        /// <summary>
        /// Shows the stage detail.
        /// </summary>
        /// <param name="masterStoryEpisodeId">Master story episode identifier.</param>
        private void ShowStageDetail(int masterStoryEpisodeId)
        {
            stageDetailWidget.Init(masterStoryEpisodeId);

            stageDetailWidget.OnShowAnimation();

            stageDetailWidget.goBattle.button.onUpAction = () =>
            {
                // Sends the chosen episode to the caller to start the battle.
                onSelect.Invoke(masterStoryEpisodeId);
            };

            tapArea.onUpAction = () =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.OnBack();
            };

            UIUtility.PushBackButtonCallback(() =>
            {
                stageDetailWidget.OnHideAnimation();
            });
        }

        /// <summary>
        /// Determines whether this instance is open the specified masterStoryPart now.
        /// </summary>
        /// <returns><c>true</c> if this instance is open the specified masterStoryPart now; otherwise, <c>false</c>.</returns>
        /// <param name="masterStoryPart">Master story part.</param>
        /// <param name="now">Now.</param>
        public static bool IsOpen(Master.StoryPart.Element masterStoryPart, int now)
        {
            //オープン時間はJST

            var serverDateTime = ServerTime.ToJstDateTime(now);

            if ((int)MasterDataDefineLabel.StoryPartType.EASY_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Monday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.NORMAL_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Tuesday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.TALENT_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Wednesday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.HARD_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Thursday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.ORCALE_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Friday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.GOLD_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Saturday)
            {
                return false;
            }
            else if ((int)MasterDataDefineLabel.StoryPartType.TREASURE_EVENT == masterStoryPart.type && serverDateTime.DayOfWeek != DayOfWeek.Sunday)
            {
                return false;
            }

            var open = ServerTime.UtcToUtcDateTime(masterStoryPart.openAt);
            var close = ServerTime.UtcToUtcDateTime(masterStoryPart.closeAt);
            var currnet = ServerTime.ToUtcDateTime(now);

            // Open is inclusive and close is exclusive, so at exactly closeAt the event counts as
            // closed.
            return open <= currnet && currnet < close;
        }

        /// <summary>
        /// Determines whether the specified story part type is an event quest type.
        /// </summary>
        /// <returns><c>true</c> if the type is an event quest type; otherwise, <c>false</c>.</returns>
        public static bool IsEventQuestType(int storyPartType)
        {
            // LIMITED and ENERGY_BENEFIT have no weekday rule in IsOpen and depend only on their
            // time window.
            if (storyPartType == (int)MasterDataDefineLabel.StoryPartType.EASY_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.NORMAL_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.TALENT_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.HARD_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.ORCALE_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.GOLD_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.TREASURE_EVENT ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.LIMITED ||
                storyPartType == (int)MasterDataDefineLabel.StoryPartType.ENERGY_BENEFIT)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the event list.
        /// </summary>
        /// <returns>The event list.</returns>
        private static List<EventData> CreateEventList()
        {
            List<EventData> eventDataList = new List<EventData>();

            //マスターデータから現在開催中の event quest を取得する

            foreach (var masterStoryPart in Master.StoryPart.instance)
            {
                if (IsEventQuestType(masterStoryPart.type) && IsOpen(masterStoryPart, ServerTime.now))
                {
                    EventData data = new EventData();
                    data.masterStoryPart = masterStoryPart;

                    eventDataList.Add(data);
                }
            }

            // Sorted by priority, smaller first, then by id, so the first entry is the default
            // shown on the view widget.
            eventDataList.Sort(CompareEvent);

            return eventDataList;
        }

        /// <summary>
        /// Compares the event.
        /// </summary>
        /// <returns>The event.</returns>
        /// <param name="a">First event data.</param>
        /// <param name="b">Second event data.</param>
        private static int CompareEvent(EventData a, EventData b)
        {
            if (a.masterStoryPart.priority != b.masterStoryPart.priority)
            {
                // Subtraction gives the sign of the comparison; values far enough apart to
                // overflow an int would sort wrongly.
                return a.masterStoryPart.priority - b.masterStoryPart.priority;
            }

            return a.masterStoryPart.id - b.masterStoryPart.id;
        }

        /// <summary>
        /// Shows the not open window.
        /// </summary>
        private void ShowNotOpenWindow()
        {
            ModalWindowSController window = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            window.SetMessageOKMode(string.Empty, Master.MasterText.Localize("ui_event_quest_in_preparation"), Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null);
        }

        /// <summary>
        /// Event data.
        /// </summary>
        public class EventData
        {
            /// <summary>
            /// The master story part.
            /// </summary>
            public Master.StoryPart.Element masterStoryPart;
        }
    }
}
