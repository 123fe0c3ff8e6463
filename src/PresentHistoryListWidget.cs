/*
 * Shows the locally stored present history page by page, with no server request. Awake sets up the
 * pager and hides the template node and the empty text, while Init wires the page buttons. Each
 * page change rereads the whole history list and rebuilds the visible page from the pager.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;


namespace Jalsato.Service.Noraneco
{
    public class PresentHistoryListWidget : Widget
    {
        private const int ITEM_DISP = 10;

        public RectTransform listContainer;
    	public CommonButtonWidget backButton;
        public UIButton prevButton;
        public UIButton nextButton;
        public UIText presentNumValue;
        public UIText pageValue;
        public UIImage shadowImage;
        public UIText historyDescription;

        private List<Present> receiveList;

        public UIPresentBoxHistoryList presentBoxHistoryList;
        public UIPresentBoxHistoryListNode presentBoxHistoryListNode;

        UIPager<Present> historyPager;

        int itemPerPage;

        protected void Awake()
        {
            historyPager = new UIPager<Present>();

            // The page size comes from the master parameter, with ITEM_DISP as the default, and is
            // fixed for the widget's life.
            itemPerPage = MasterParameter.GetValue<int>("present_history_display_per_page", ITEM_DISP);

            historyPager.Init(0, itemPerPage);

            pageValue.text = string.Empty;
            presentNumValue.text = string.Empty;

            presentBoxHistoryListNode.gameObject.SetActive(false);
            historyDescription.gameObject.SetActive(false);


        }

        /// <summary>
        /// The template node is hidden here whichever way the list is switched.
        /// </summary>
        private void ShowList(bool flag)
        {
            presentBoxHistoryListNode.gameObject.SetActive(false);
            presentBoxHistoryList.gameObject.SetActive(flag);
        }

        public void Init()
        {
            prevButton.onUpAction = OnUpPrev;
            nextButton.onUpAction = OnUpNext;

            ShowList(false);

            InitInternal();
        }

        private void InitInternal()
        {
            GetPresentHistoryList();
        }

        /// <summary>
        /// The full list is passed to the pager along with its length, so the pager picks out the
        /// page itself. Page labels are one-based, so page 0 of 3 reads "1/3".
        /// </summary>
        private void GetPresentHistoryList()
        {
            var list = GameDataManager.Instance.presentHistoryList.GetList();
            var num = list.Count;

            historyPager.Update(num, list);

            presentNumValue.text = num.ToString();

            prevButton.interactable = !historyPager.isFirstPage;
            nextButton.interactable = !historyPager.isLastPage;
            pageValue.text = string.Format("{0}/{1}", historyPager.currentPage + 1, historyPager.maxPage);

            // An empty history shows the description text in place of the list.
            if (list == null || list.Count == 0)
            {
                historyDescription.gameObject.SetActive(true);
                ShowList(false);
                return;
            }

            historyDescription.gameObject.SetActive(false);


            UpdateList();
        }

        private void UpdateList()
        {
            ShowList(true);

            List<UIPresentBoxHistoryListData> presentBoxListData = new List<UIPresentBoxHistoryListData>();
            // GetItemsRange yields only the current page's entries from the full list.
            foreach (var present in historyPager.GetItemsRange())
            {
                presentBoxListData.Add(new UIPresentBoxHistoryListData(present));
            }

            // The template is active only while the list instantiates from it, and is hidden again
            // afterwards.
            presentBoxHistoryListNode.gameObject.SetActive(true);

            presentBoxHistoryList.InitializeWithInstantiate(
                presentBoxListData.ToArray(),
                presentBoxHistoryListNode,
                PresentBoxHistorySortType.TimeStamp,
                SortOrder.None,
                null,
                null,
                null,
                true
                );

            presentBoxHistoryListNode.gameObject.SetActive(false);
        }

        private void SetListItem(GameObject item, Present present)
        {
            item.gameObject.SetActive(true);
            var itemWidget = item.GetComponentInChildren<UIPresentListItem>();
            itemWidget.InitForHistory(present);
        }

        private void ClearList()
        {
            ShowList(false);
        }

        /// <summary>
        /// Moves the pager and rebuilds from the local list at once, since no request is involved.
        /// </summary>
        private void OnUpNext()
        {
            historyPager.Next();

            GetPresentHistoryList();
        }

        private void OnUpPrev()
        {
            historyPager.Prev();

            GetPresentHistoryList();
        }
    }
}
