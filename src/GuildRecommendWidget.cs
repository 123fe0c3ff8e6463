/*
 * Shows a list of recommended guilds, one cloned UIGuildItem row per guild. Init stores the list
 * and the visit callback, then builds the rows unless existRequest is true, in which case the
 * container is hidden. A row's join action opens a yes/no modal, and answering yes sends a join
 * request whose result opens a success or failure modal. A row's visit action is forwarded to the
 * caller's callback. PlayLoading and StopLoading share finishLoading and loadingCoroutine to run
 * and stop a spinning indicator, and OnDestroy calls StopLoading.
 */
using UnityEngine;
using Jalsato.Service.Common;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{

    public class GuildRecommendWidget : Widget
    {
        #region Widget
        public UIButton listScrollViewItem;
        public RectTransform listContainer;
        public UIScrollView list;

        // 操作ボタン系
        public CommonButtonWidget apply;
        public CommonButtonWidget visit;

        // トレーナー ギルドを見る 系
        public UIText commentValue;
        public UIText lastTimeRankValue;
        public UIText lastTimeRankLabel;
        public UIText memberNumValue;
        public UIText memberNumLabel;
        public UIText autoApprovalValue;
        public UIText autoApprovalLabel;
        public UIText guildStyleValue;
        public UIText guildStyleLabel;
        public UIText guildMasterValue;
        public UIText guildMasterLabel;
        public UIText guildIdValue;
        public UIText guildIdLabel;
        public UIText guildName;
        public UIText rankNum;

        // 一覧リスト系
        public RectTransform listItem;
        public UIText recommendLabelValue;
        public RectTransform recommendLabel;
        public UIGuildItem item;
        public RectTransform container;
        public UIImage loadingIndicator;
        #endregion

        /// <summary>
        /// Holds the list from the latest Init; AlreadyExistGuildList reports whether it holds any
        /// guild.
        /// </summary>
        IList<Guild> guildList;
        /// <summary>
        /// Holds the row objects created by BuildGuildList, which destroys them at the start of the
        /// next build.
        /// </summary>
        private List<GameObject> gameObjectList;
        private System.Action<Guild, GuildScene.VisitType> onVisit;

        private Coroutine loadingCoroutine;
        private bool finishLoading = false;

        private void Awake()
        {
            // Created here because BuildGuildList iterates over it, even on the first build.
            gameObjectList = new List<GameObject>();

            //初期表示はオフにしておく
            item.gameObject.SetActive(false);
            container.gameObject.SetActive(false);
            loadingIndicator.enabled = false;
        }
        /// <summary>
        /// ギルドリストが既に存在するかどうかを調べる
        /// </summary>
        public bool AlreadyExistGuildList()
        {
            return guildList != null && guildList.Count > 0;
        }
        public void Init(IList<Guild> list, System.Action<Guild, GuildScene.VisitType> onVisit, bool existRequest)
        {
            this.onVisit = onVisit;
            guildList = list;

            item.gameObject.SetActive(false);

            // With existRequest set, the rows are not rebuilt; rows from an earlier build stay in
            // the hidden container while guildList is replaced.
            if (existRequest)
            {
                container.gameObject.SetActive(false);
            }
            else
            {
                container.gameObject.SetActive(true);
                BuildGuildList();
            }
        }

        private void BuildGuildList()
        {
            foreach (GameObject obj in gameObjectList)
            {
                // A row already destroyed elsewhere compares equal to null through Unity's
                // overloaded equality, so it is skipped.
                if (obj != null)
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }

            gameObjectList.Clear();

            // The template is switched on only while cloning and switched off again after the
            // loop, so only the clones remain visible.
            item.gameObject.SetActive(true);
            foreach (Guild data in guildList)
            {
                UIGuildItem listItem = UnityEngine.Object.Instantiate<UIGuildItem>(this.item);
                listItem.gameObject.SetActive(true);
                RectTransform rect = listItem.GetComponent<RectTransform>();
                // SetParent with one argument keeps the world transform, so the local scale is
                // reset to one afterwards to keep each row at its template size.
                rect.transform.SetParent(container);
                rect.localScale = Vector3.one;
                gameObjectList.Add(listItem.gameObject);

                // Rows built here always report the Recommend visit type, and both callbacks are
                // this widget's own handlers.
                listItem.Init(GuildScene.VisitType.Recommend, data, OnPushGuild, OnPushVisit);
            }
            item.gameObject.SetActive(false);
        }

        /// <summary>
        /// 一覧から参加ボタンを押したとき
        /// </summary>
        private void OnPushGuild(Guild guild)
        {
            

            ModalWindowSController window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
            string title = MasterText.Localize("guild_modal_title_0009");
            string message = string.Format(MasterText.Localize("guild_desc_0011"), guild.name);

            // The join request is sent only from the yes callback; answering no does nothing.
            window.SetMessageYesNoMode(title, message, string.Empty, ()=> { RequestJoinGuild(guild); });
        }

        /// <summary>
        /// ギルドを見る
        /// </summary>
        private void OnPushVisit(Guild guild, GuildScene.VisitType visitType)
        {
            if (onVisit != null)
            {
                onVisit(guild, visitType);
            }
        }

        /// <summary>
        /// ギルド参加申請
        /// </summary>
        private void RequestJoinGuild(Guild guild)
        {
            GuildJoinRequest req = new GuildJoinRequest();

            req.SetGuildId(guild.id);
            req.SetPlayerId(NoranecoMain.Instance.UserId);

            // The communication overlay is shown before the request, and it is stopped first thing
            // in the callback for both success and failure.
            GameSceneManager.Instance.PlayUnderCommunication(true);
            GameDataManager.Instance.player.RequestJoinGuild(req, (error, guildId) =>
            {
                GameSceneManager.Instance.StopUnderCommunication();
                if (error == ErrorCode.Ok)
                {
                    var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
                    // A returned guildId of 0 selects one title and message pair, and any other
                    // value selects the other. Only this success path passes
                    // UIGuildUtility.onChangeGuildInfo as the OK callback.
                    string title = (guildId == 0) ? MasterText.Localize("guild_modal_title_0010") : MasterText.Localize("guild_modal_title_0037");
                    string message = (guildId == 0) ? MasterText.Localize("guild_desc_0012") : MasterText.Localize("guild_desc_0043");
                    window.SetMessageOKMode(title, string.Format(message, guild.name), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, UIGuildUtility.onChangeGuildInfo);
                }
                else
                {
                    var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
                    window.SetMessageOKMode(MasterText.Localize("guild_modal_title_0011"), string.Format(MasterText.Localize("guild_desc_0013"), guild.name), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal);
                }
            });
        }

        private IEnumerator AnimateLoading()
        {
            while (finishLoading == false)
            {
                // Ends the loop if the indicator has been destroyed, so the coroutine does not
                // touch a dead object.
                if (loadingIndicator == null)
                {
                    break;
                }

                // The angle is the shared timer modulo 360, times 120, and it is applied as a
                // negative z rotation. For example, a timer of 1.5 gives 180, so the indicator is
                // set to -180 degrees.
                float rotate = (GameSceneManager.Instance.animationTimer % 360f) * 120f;
                Vector3 euler = loadingIndicator.transform.rotation.eulerAngles;
                loadingIndicator.transform.rotation = Quaternion.Euler(new Vector3(euler.x, euler.y, -rotate));
                yield return null;
            }
        }

        public void PlayLoading()
        {
            // The list is hidden while loading and is shown again only when Init rebuilds it.
            container.gameObject.SetActive(false);

            finishLoading = false;

            // Stopping any earlier coroutine keeps a single spinner loop running when PlayLoading
            // is called twice.
            if (loadingCoroutine != null)
            {
                StopCoroutine(loadingCoroutine);
            }

            loadingIndicator.enabled = true;
            loadingCoroutine = StartCoroutine(AnimateLoading());
        }

        public void StopLoading()
        {
            // The null check matters because this method also runs from OnDestroy, when the
            // indicator may already be gone.
            if (loadingIndicator != null)
            {
                loadingIndicator.enabled = false;
            }

            // Setting this flag also ends the loop in AnimateLoading if that loop is still being
            // resumed.
            finishLoading = true;

            if (loadingCoroutine != null)
            {
                StopCoroutine(loadingCoroutine);
            }

            loadingCoroutine = null;
        }

        private void OnDestroy()
        {
            StopLoading();
        }
    }

}
