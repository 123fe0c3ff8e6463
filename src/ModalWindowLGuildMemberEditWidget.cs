/*
 * Shows the player's own guild roster as a list of member rows, and each row can start an
 * ownership transfer or an expulsion. Init stores the caller's callbacks and builds the rows from
 * the guild held on the player in GameDataManager, reusing pooled row objects between builds. Each
 * request goes through a yes/no dialog, then a server call wrapped in the communication indicator,
 * then a result dialog. The finish callbacks receive only an error code, so the chosen member is
 * kept in currentMember for the result text. On success, the OK button of the result dialog runs
 * the matching callback given to Init.
 */
namespace Jalsato.Service.Noraneco
{
    using Common;
    using GameData;
    using Master;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class ModalWindowLGuildMemberEditWidget : Widget
    {
        public UIText memberNumValue;
        public UIText memberNumLabel;
        public RectTransform memberNum;
        public UIButton listScrollViewItem;
        public RectTransform listContainer;
        public UIScrollView list;
        public CommonButtonWidget withdraw;
        public CommonButtonWidget masterTransfer;
        public UIText difficultyValue;
        public UIText difficultyLabel;
        public UIText highScorePt;
        public UIText highScoreValue;
        public UIText highScoreLabel;
        public UIText lastLogin;
        public UIText playerComment;
        public UIText playerName;
        public UIText playerRankNum;
        public UIText playerRankLabel;
        public CommonIconWidget charaIcon;
        public RectTransform listItem;
        /// <summary>
        /// Template row that is cloned for each member beyond the pooled rows; it is hidden again
        /// once building ends, so only the clones stay visible.
        /// </summary>
        public UIGuildMemberItem item;
        /// <summary>
        /// Parent that every member row is moved under while the list is built.
        /// </summary>
        public Transform container;

        /// <summary>
        /// Pool of row objects created so far, kept across builds so rows are reused rather than
        /// instantiated again.
        /// </summary>
        private List<GameObject> gameObjectList;
        /// <summary>
        /// Runs from the OK button of the transfer success dialog; a failed transfer never calls
        /// it.
        /// </summary>
        private Action onTransfer;
        private Action onExpel;
        private Action<string, Guild.Member, Action> onShowDetail;
        /// <summary>
        /// Member picked by the last transfer or expel prompt, shared by both flows and read by
        /// whichever finish callback runs next for the name in its message.
        /// </summary>
        private Guild.Member currentMember;
        /// <summary>
        /// Row of the member picked for expulsion, hidden by FinishExpel on success.
        /// </summary>
        private GameObject currentMemberGameObject;

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// The pool is created only on the first call, so calling Init again rebuilds the list into
        /// the rows already made.
        /// </summary>
        public void Init(Action onTransfer, Action onExpel, Action onCancel, Action<string, Guild.Member, Action> onShowDetail)
        {
            this.onTransfer = onTransfer;
            this.onExpel = onExpel;
            this.onShowDetail = onShowDetail;
            if (gameObjectList == null)
                gameObjectList = new List<GameObject>();

            // The container is hidden here and shown again by BuildMemberList.
            container.gameObject.SetActive(false);
            BuildMemberList();
        }

        private void HideList()
        {
            foreach (var go in gameObjectList)
            {
                go.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every pooled row first, then fills one row per member, reusing pooled rows by
        /// index and instantiating more when the pool runs out. For example, with 5 pooled rows and
        /// 3 members, rows 0 to 2 are refilled and rows 3 and 4 stay hidden; with 7 members, all 5
        /// are reused and 2 clones are added to the pool.
        /// </summary>
        private void BuildMemberList()
        {
            HideList();

            container.gameObject.SetActive(true);
            item.gameObject.SetActive(true);
            int index = 0;
            int goCount = gameObjectList.Count;
            UIGuildMemberItem uiGuildMemberItem = null;

            var guildName = GameDataManager.Instance.player.guild.name;
            var members = GameDataManager.Instance.player.guild.members;
            // The count label reads as members over 20, for example "12/20", with the 20 written
            // directly here.
            memberNumValue.text = string.Format("{0}/{1}", members.Count, 20);
            foreach (var member in members)
            {
                // goCount is the pool size read before the loop, so clones added during this build
                // are never looked up by index in the same pass.
                if (goCount > index)
                {
                    uiGuildMemberItem = gameObjectList[index].GetComponent<UIGuildMemberItem>();
                }
                else
                {
                    uiGuildMemberItem = Instantiate(item);
                    gameObjectList.Add(uiGuildMemberItem.gameObject);
                }
                uiGuildMemberItem.gameObject.SetActive(true);
                RectTransform rectTransform = uiGuildMemberItem.GetComponent<RectTransform>();
                rectTransform.transform.SetParent(container);
                // Scale is reset to one after reparenting because SetParent keeps the world
                // transform by default, which can leave a changed local scale.
                rectTransform.localScale = Vector3.one;
                // The row receives this widget's transfer and expel handlers along with the
                // caller's detail callback, so button presses on a row come back to ShowTransfer
                // or ShowExpel.
                uiGuildMemberItem.Init(guildName, member, ShowTransfer, ShowExpel, onShowDetail);
                index++;
            }
            item.gameObject.SetActive(false);
        }

        private void ShowTransfer(Guild.Member member)
        {
            // Stored because FinishTransfer receives only an error code and takes the member's
            // name from this field.
            this.currentMember = member;
            var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
            // Every dialog this widget opens uses this same canvas sorting order.
            modalS.GetComponent<Canvas>().sortingOrder = 9013;
            modalS.SetMessageYesNoMode(
                MasterText.Localize("guild_modal_title_0020"),
                string.Format(MasterText.Localize("guild_desc_0027"), member.name),
                string.Empty,
                () => { Transfer(member); },
                null);
        }

        private void Transfer(Guild.Member member)
        {
            // Starts the communication indicator; FinishTransfer stops it on every outcome.
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

            // Asks for the chosen member to be given the Owner role, and FinishTransfer is called
            // with the result code.
            GameDataManager.Instance.player.AppointGuildMemberRole(member.playerId, Guild.Member.Role.Owner, FinishTransfer);
        }

        private void FinishTransfer(ErrorCode errorCode)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

            // Only the success dialog passes onTransfer as its OK action; the failure dialog
            // closes without a callback.
            if (errorCode == ErrorCode.Ok)
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.GetComponent<Canvas>().sortingOrder = 9013;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0021"),
                    string.Format(MasterText.Localize("guild_desc_0028"), currentMember.name),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal,
                    onTransfer, null, null);
            }
            else
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.GetComponent<Canvas>().sortingOrder = 9013;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0022"),
                    string.Format(MasterText.Localize("guild_desc_0029"), currentMember.name),
                    MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal);
            }
        }

        private void ShowExpel(GameObject go, Guild.Member member)
        {
            this.currentMember = member;
            // The row object is kept so a successful expulsion can hide just that row without
            // rebuilding the list.
            this.currentMemberGameObject = go;

            var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
            modalS.GetComponent<Canvas>().sortingOrder = 9013;
            modalS.SetMessageYesNoMode(
                MasterText.Localize("guild_modal_title_0023"),
                string.Format(MasterText.Localize("guild_desc_0030"), member.name),
                string.Empty,
                () => { Expel(member); },
                null);
        }

        private void Expel(Guild.Member member)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

            // Sends the expel request by player id; FinishExpel receives the result code and stops
            // the indicator started just above.
            GameDataManager.Instance.player.ExpelGuildMember(member.playerId, FinishExpel);
        }

        private void FinishExpel(ErrorCode errorCode)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

            if (errorCode == ErrorCode.Ok)
            {
                // Hides only the expelled member's row; the rest of the list and the count label
                // are left as built.
                currentMemberGameObject.gameObject.SetActive(false);

                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.GetComponent<Canvas>().sortingOrder = 9013;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0024"),
                    string.Format(MasterText.Localize("guild_desc_0031"), currentMember.name),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal, onExpel, null, null);
            }
            else
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.GetComponent<Canvas>().sortingOrder = 9013;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0025"),
                    string.Format(MasterText.Localize("guild_desc_0032"), currentMember.name),
                    MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal);
            }
        }
    }
}
