/*
 * Runs the friend search panel. Init shows the panel, hides the template row and the not-found
 * label, and connects the search button to Search. Search sends the typed text to FriendManager,
 * and the reply reaches Open, which rebuilds the rows from the manager's stored results and not
 * from the list it is given. Each row gets a handler that asks for confirmation and sends a friend
 * request. When the request succeeds, the list is rebuilt and a message names the friend.
 * targetFriend carries the chosen friend from the confirm step to the completion callback.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Common;

    /// <summary>
    /// フレンド検索メニュー
    /// </summary>
    public class UIFriendSearchMenu : Widget
    {
        public RectTransform listItem;
        public RectTransform container;

        public InputField searchInputField;
        public CommonButtonWidget searchButtonWidget;
        public UIText notFound;
        public UIFriendSearchList friendSearchList;

        public UIFriendSearchListNode friendSearchListNode;

        /// <summary>
        /// This is set when a row's request button is pressed, so OnFinishRequestBecomeFriend can
        /// name the friend in its success message.
        /// </summary>
        private Friend targetFriend;

        /// <summary>
        /// The handler is passed into every row, so tapping a result's icon reaches the handler
        /// that was given to Init.
        /// </summary>
        private System.Action<Friend, FriendStatus> onIconPush;

        /// <summary>
        /// 起動時に実行されるメソッド
        /// </summary>
        public void Init(System.Action<Friend, FriendStatus> onIconPush)
        {
            this.onIconPush = onIconPush;
            this.gameObject.SetActive(true);
            listItem.gameObject.SetActive(false);
            notFound.gameObject.SetActive(false);

            searchButtonWidget.button.onUpAction = Search;
        }

        /// <summary>
        /// 検索を行う
        /// </summary>
        private void Search()
        {
            var searchStr = searchInputField.text;
            // Empty input shows an OK-only warning and sends no request.
            if (string.IsNullOrEmpty(searchStr))
            {
                ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                modal.SetMessageOKMode(MasterText.Localize("friend_desc_0039"), MasterText.Localize("friend_desc_0040"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
                return;
            }
            // The communication indicator started here is stopped in BuildSearchFriendList once
            // the reply arrives.
            GameSceneManager.Instance.PlayUnderCommunication(true);
            Singleton<FriendManager>.Instance.RequestGetSearchList(searchStr, Open);
        }

        /// <summary>
        /// 子メニューの表示
        /// </summary>
        public void Open(List<Friend> searchList)
        {
            // The searchList argument is ignored, and the results are read again from
            // FriendManager.
            BuildSearchFriendList();
        }

        private void BuildSearchFriendList()
        {
            GameSceneManager.Instance.StopUnderCommunication();
            var searchList = Singleton<FriendManager>.Instance.GetSearchResultList();
            var num = searchList.Count;
            // notFound is shown only when the result count is zero, so an empty search shows the
            // label and no rows.
            notFound.gameObject.SetActive((num <= 0));
            UpdateList(searchList);
        }

        //-----------------
        // フレンドマネージャで使われるUIイベントリスナ
        //-----------------

        /// <summary>
        /// 検索したユーザーをフレンド申請ボタンを押した際の処理。
        /// </summary>
        private void ConfirmRequestBecomeFriend(Friend friend)
        {
            targetFriend = friend;
            ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
            // Yes sends the friend request with OnFinishRequestBecomeFriend as its callback, and
            // No closes the window and does nothing else.
            modal.SetMessageYesNoMode(
                MasterText.Localize("friend_desc_0003"),
                string.Format(MasterText.Localize("friend_desc_0019"), friend.name),
                string.Empty,
                () => Singleton<FriendManager>.Instance.RequestBecomeFriend(friend, OnFinishRequestBecomeFriend),
                () => {}
            );
        }

        private void OnFinishRequestBecomeFriend(ErrorCode errorCode)
        {
            // For any error code other than Ok, the list is not rebuilt and no message appears.
            if (errorCode == ErrorCode.Ok) {
                // Rebuilding refreshes the rows from FriendManager's results and also stops the
                // communication indicator.
                BuildSearchFriendList();

                ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("friend_desc_0054"),
                    string.Format(MasterText.Localize("friend_desc_0011"), targetFriend.name),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => {},
                    null,
                    null
                );
            }
        }

        /// <summary>
        /// リストを更新
        /// </summary>
        private void UpdateList(List<Friend> list)
        {
            // The template node is active only while the list copies it. It is then hidden again
            // so the template never shows as a row.
            friendSearchListNode.gameObject.SetActive(true);
            List<UIFriendSearchListData> data = new List<UIFriendSearchListData>();

            foreach(Friend friend in list)
            {
                data.Add(new UIFriendSearchListData(friend, ConfirmRequestBecomeFriend, onIconPush));
            }
            friendSearchList.InitializeWithInstantiate(data.ToArray(), friendSearchListNode, FriendSortType.TimeStamp, SortOrder.None, null, null, null, true);
            friendSearchListNode.gameObject.SetActive(false);
            return;
        }
    }
}
