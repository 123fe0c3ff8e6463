/*
 * Shows the player's presents one server page at a time and lets them be received all at once or
 * singly. Awake builds the pager and the empty list, then InitWithCreateList wires the buttons and
 * requests the first page. Each fetch ends in OnFinishGetPresentList, which rebuilds the visible
 * list from the pager. Each receive ends in OnFinishReceivePresent, which reports the result in a
 * modal and fetches again. The ignorePlayCommunication flag is shared by these steps, so the
 * refetch after a receive does not start its own communication indicator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;


namespace Jalsato.Service.Noraneco
{
    public class PresentBoxListWidget : Widget
    {
        /// <summary>
        /// Default page size, passed to the master parameter lookup in Awake.
        /// </summary>
        private const int ITEM_DISP = 10;

    	public RectTransform listContainer;
    	public CommonButtonWidget receiveAllButton;
        public CommonButtonWidget historyButton;
        public UIButton prevButton;
        public UIButton nextButton;
        public UIText presentNumValue;
        public UIText pageValue;
        public UIImage shadowImage;
        public UIText presentDescription;

		/// <summary>
		/// Holds the presents of the page last shown: ClearList empties it and UpdateList refills
		/// it, so receive-all sends the presents of that page.
		/// </summary>
		public List<Present> presentList;
        private List<Present> receiveList;

        public UIPresentBoxList presentBoxList;
        public UIPresentBoxListNode presentBoxListNode;

        public CommonButtonWidget openHcUsageHistory;

        UIPager<Present> presentPager;
        int itemPerPage;
        /// <summary>
        /// True from a receive until the next fetch finishes. While it is true, GetPresentList
        /// skips starting the communication indicator, and the result modals start it on OK
        /// instead.
        /// </summary>
        bool ignorePlayCommunication = false;

        /// <summary>
        /// Set by InitWithCreateList and given the present count from PresentManager after each
        /// receive.
        /// </summary>
        System.Action<int> onUpdate;

        /// <summary>
        /// Non-null while the usage history is open; Update drives it every frame and drops it once
        /// it reports exited.
        /// </summary>
        GemHistory gemHistory;

        protected void Awake()
        {

            presentList = new List<Present>();

            presentPager = new UIPager<Present>();

            // itemPerPage is fixed here and used both for the pager and for the offset of each
            // server request.
            itemPerPage = MasterParameter.GetValue<int>("present_display_per_page", ITEM_DISP);

            presentPager.Init(0, itemPerPage);

            pageValue.text = string.Empty;
            presentNumValue.text = string.Empty;

            presentDescription.gameObject.SetActive(false);

            openHcUsageHistory.button.onUpAction = OpenHcUsageHistory;
        }

        private void OpenHcUsageHistory()
        {
            // Only one history instance exists at a time, so pressing the button again while it is
            // open does nothing.
            if(gemHistory == null)
            {
                gemHistory = new GemHistory();
            }
        }

        private void ShowList(bool flag)
        {
            presentBoxList.gameObject.SetActive(flag);
        }

        /// <summary>
        /// Must be called after Awake, because Init fetches through the pager created there. The
        /// list and its template node stay hidden until the first page arrives.
        /// </summary>
        public void InitWithCreateList( System.Action<int> onUpdate )
        {
            this.onUpdate = onUpdate;

            Init();

            ShowList(false);

            presentBoxListNode.gameObject.SetActive(false);
        }

        private void Init()
        {
            prevButton.onUpAction = OnUpPrev;
            nextButton.onUpAction = OnUpNext;

            InitInternal();
        }

        private void InitInternal()
        {
            GetPresentList();

            receiveAllButton.button.onUpAction = TryToReceiveAll;
        }

        /// <summary>
        /// Does nothing when no presents are listed. Otherwise it shows the communication indicator
        /// and sends every listed present in one request, with OnFinishReceivePresent as the reply
        /// handler.
        /// </summary>
        private void TryToReceiveAll()
        {
            if( presentList == null || presentList.Count <= 0 )
            {
                return;
            }

            GameSceneManager.Instance.PlayUnderCommunication(true);

            // A new list is built for the request, so ClearList emptying presentList later does
            // not touch it.
            receiveList = new System.Collections.Generic.List<Present>();
            foreach (var item in presentList)
            {
                receiveList.Add( item );
            }

            GameDataManager.Instance.player.ReceivePresent(receiveList, OnFinishReceivePresent);
        }

        private void GetPresentList(System.Action action = null)
        {
            if (!ignorePlayCommunication)
            {
                GameSceneManager.Instance.PlayUnderCommunication(true);
            }

            // The offset is the page times the page size: on zero-based page 2 with 10 per page,
            // the request starts at 20 and asks for 10.
            GameDataManager.Instance.player.GetPresentList(Jalsato.Service.Noraneco.GameData.Player.SortOrder.NewestFirst, presentPager.currentPage * itemPerPage, itemPerPage, OnFinishGetPresentList);
        }

        /// <summary>
        /// The indicator is stopped and the flag reset even when the request fails. On failure the
        /// previous page stays on screen.
        /// </summary>
        void OnFinishGetPresentList(GameData.ErrorCode error, IList<Present> list, int count)
        {
            GameSceneManager.Instance.StopUnderCommunication();
            ignorePlayCommunication = false;

            if (error != GameData.ErrorCode.Ok)
            {
                return;
            }

            ClearList();

            // count is the total number of presents, not the page size, so the pager can work out
            // the page count and its first and last state.
            presentPager.Update(count, list);

            presentNumValue.text = count.ToString();

            prevButton.interactable = !presentPager.isFirstPage;
            nextButton.interactable = !presentPager.isLastPage;
            // Pages are shown one-based: currentPage 0 of 3 reads "1/3".
            pageValue.text = string.Format("{0}/{1}", presentPager.currentPage + 1, presentPager.maxPage);

            // An empty page disables receive-all and shows the empty description; the list itself
            // was already hidden by ClearList.
            if (list == null || list.Count == 0)
            {
                receiveAllButton.button.interactable = false;
                presentDescription.gameObject.SetActive(true);
                return;
            }

            ShowList(true);
            presentDescription.gameObject.SetActive(false);
            receiveAllButton.button.interactable = true;

            UpdateList();
        }

        /// <summary>
        /// Turns the pager's current items into list data, each carrying OnFinishReceivePresent as
        /// its receive callback, and refills presentList.
        /// </summary>
        private void UpdateList()
        {
            // The template node is active only while the list instantiates from it, and is hidden
            // again afterwards.
            presentBoxListNode.gameObject.SetActive(true);

            List<UIPresentBoxListData> presentBoxListData = new List<UIPresentBoxListData>();
            foreach( var present in presentPager.GetItems() )
            {
                presentBoxListData.Add(new UIPresentBoxListData(present, OnFinishReceivePresent));

                presentList.Add(present);
            }

            presentBoxList.InitializeWithInstantiate(
                presentBoxListData.ToArray(),
                presentBoxListNode,
                PresentBoxSortType.TimeStamp,
                SortOrder.None,
                null,
                null,
                null,
                true
                );

            presentBoxListNode.gameObject.SetActive(false);
        }

        private void ShowReceivedMany( string message )
        {
            ModalWindowSController con = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
            con.SetMessageOKMode( MasterText.Localize("present_box_desc_0001"), message, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, () =>
            {
                // Runs when OK is pressed before the refetch started by the receive has finished,
                // so the indicator covers the rest of that wait.
                if (ignorePlayCommunication)
                {
                    GameSceneManager.Instance.PlayUnderCommunication(true);
                }

            }, null, () =>
            {
                // The last callback given to the modal starts the delayed present sound.
                StartCoroutine(DelaySe());
            });
        }

        private void ShowReceivedOne(Present present)
        {
            ModalWindowSController con = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
            con.SetItemPresentMode( MasterText.Localize("present_box_desc_0001"), present, () =>
            {
                if (ignorePlayCommunication)
                {
                    GameSceneManager.Instance.PlayUnderCommunication(true);
                }
            }, null, () =>
            {
                StartCoroutine(DelaySe());
            });
        }

        /// <summary>
        /// Passed to each list entry as well as to receive-all. It first asks PresentManager for
        /// the new count, then inside that reply reports the count through onUpdate, stops the
        /// indicator and picks the result modal.
        /// </summary>
        private void OnFinishReceivePresent(GameData.ErrorCode error, List<Present> receivedList)
        {
            PresentManager.Instance.GetPresentCount((GameData.ErrorCode errorCode, int count) =>
            {
                if (onUpdate != null)
                {
                    onUpdate(count);
                }

                GameSceneManager.Instance.StopUnderCommunication();

                // Each present carries its own result; codes other than Ok and ExceedLimit count
                // toward neither total.
                int receiveCountSuccess = 0;
                int receiveCountExceed = 0;
                foreach( var item in receivedList)
                {
                    if( item.receiveErrorCode == GameData.ErrorCode.Ok )
                    {
                        ++receiveCountSuccess;
                    }
                    else if(item.receiveErrorCode == GameData.ErrorCode.ExceedLimit)
                    {
                        ++receiveCountExceed;
                    }
                }

                if ( receiveCountSuccess > 0 )
                {
                    string message = string.Format( MasterText.Localize("present_box_desc_0002"), receivedList.Count );

                    if (receiveCountExceed > 0)
                    {
                        message += string.Format("\n<color=#e55c17>{0}</color>", MasterText.Localize("present_box_desc_0007"));
                    }

                    // Only a single success with no limit hit shows the item itself. For example,
                    // 3 received with 2 Ok and 1 ExceedLimit shows the text modal formatted with
                    // 3, plus the orange limit note.
                    if (receiveCountSuccess == 1 && receiveCountExceed == 0)
                    {
                        ShowReceivedOne( receivedList[0] );
                    }
                    else
                    {
                        ShowReceivedMany(message);
                    }
                }
                else
                {
                    // With no successes, the message is the limit text if any present hit the
                    // limit, otherwise the failure text.
                    string message;
                    
                    if ( receiveCountExceed > 0 )
                    {
                        message = string.Format(MasterText.Localize("present_box_desc_0007"), receivedList.Count);
                    }
                    else
                    {
                        message = string.Format(MasterText.Localize("present_box_desc_0003"), receivedList.Count);
                    }

                    ModalWindowSController con = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                    con.SetMessageOKMode(
                          MasterText.Localize("present_box_desc_0001")
                        , message
                        , MasterText.Localize("button_label_0001")
                        , CommonButtonWidget.CommonButtonType.Normal
                        , () =>
                        {
                            if (ignorePlayCommunication)
                            {
                                GameSceneManager.Instance.PlayUnderCommunication(true);
                            }
                        }, null, null);
                }

                // The home menu badge is updated with the success count.
                UIUtility.UpdateBadgeHomeMenu(receiveCountSuccess);

                // Set before the refetch so that GetPresentList leaves the indicator to the modal;
                // OnFinishGetPresentList clears it again.
                ignorePlayCommunication = true;

                // The received count goes to the pager before the refetch, and InitInternal also
                // rebinds the receive-all button.
                presentPager.Sub( receivedList.Count );

                InitInternal();

            } );
            
        }

        private void ClearList()
        {
            presentList.Clear();

            ShowList(false);
        }

        /// <summary>
        /// Moves the pager and requests that page from the server; the buttons are re-enabled from
        /// the reply.
        /// </summary>
        private void OnUpNext()
        {
            presentPager.Next();

            GetPresentList();
        }

        private void OnUpPrev()
        {
            presentPager.Prev();

            GetPresentList();
        }

        /// <summary>
        /// Waits 0.2 seconds before playing the present sound.
        /// </summary>
        IEnumerator DelaySe()
        {
            yield return new WaitForSeconds(0.2f);

            NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);
        }

        void Update()
        {
            if(gemHistory != null)
            {
                gemHistory.Update();

                if( gemHistory.exited )
                {
                    gemHistory = null;
                }
            }
        }
    }
}
