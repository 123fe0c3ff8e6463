/*
 * Shows paged help over a filtered list of tips sorted by priority. Init filters the given list
 * and stores the sprite table, header title and close callback, then draws page 0. Prev and Next
 * move currentPage and redraw through UpdatePage, which first clamps the page in CheckPage. On the
 * last page the Next button is relabeled OK and calls the close callback, and with a single tip
 * only the OK button is shown.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using System.Collections.Generic;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.Master;

    /// <summary>
    /// ヘルプ
    /// </summary>
    public class ModalWindowLTipsWidget : Widget
    {
        /// <summary>
        /// ページ数字
        /// </summary>
        public UIText pageNum = null;

        /// <summary>
        /// ページに移行するボタン
        /// </summary>
        public CommonButtonWidget pageNext = null;

        /// <summary>
        /// ページに戻るボタン
        /// </summary>
        public CommonButtonWidget pageBack = null;

        /// <summary>
        /// ページング
        /// </summary>
        public RectTransform paging = null;

        /// <summary>
        /// 画面を閉じる
        /// </summary>
        public CommonButtonWidget ok = null;

        /// <summary>
        /// 語尾
        /// </summary>
        public UIText text = null;

        /// <summary>
        /// 写真
        /// </summary>
        public RectTransform image = null;

        /// <summary>
        /// 背景の画像
        /// </summary>
        public UIImage worldImage = null;

        /// <summary>
        /// コンテンツ
        /// </summary>
        public UIImage charaPose = null;

        /// <summary>
        /// 説明文
        /// </summary>
        public UIText description = null;

        /// <summary>
        /// タイトル
        /// </summary>
        public UIText title = null;

        /// <summary>
        /// ヘルプのリストのイメージ
        /// </summary>
        public UIImage tipsImage = null;

        /// <summary>
        /// ヘッダーのタイトル
        /// </summary>
        private UIText headerTitle = null;

        /// <summary>
        /// 表示するヘルプ一覧
        /// </summary>
        private List<Master.Tips.Element> tipsList;

        /// <summary>
        /// サムネイル用の画像テーブル
        /// </summary>
        private Dictionary<int, Sprite> imageTable;

        /// <summary>
        /// 現在のページ数
        /// </summary>
        private int currentPage;

        /// <summary>
        /// 全ページの合計ページ数
        /// </summary>
        private int maxPage;

        /// <summary>
        /// クローズイベントする
        /// </summary>
        private System.Action onClose;

        /// <summary>
        /// 上に移行する
        /// </summary>
        public void OnEntryAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// 下に移行する
        /// </summary>
        public void OnExitAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// Get valid tips list
        /// </summary>
        /// <returns>The validate tips list.</returns>
        /// <param name="list">List.</param>
        List<Master.Tips.Element> GetValidateTipsList(List<Master.Tips.Element> list)
        {
            List<Master.Tips.Element> pickList = new List<Master.Tips.Element>();
            foreach (Master.Tips.Element item in list)
            {
                // Tips with an id of 0, an asset bundle id of 0 or a layout other than 1 are
                // dropped.
                if (0 == item.tipId)
                {
                    continue;
                }
                if (0 == item.assetbundleId)
                {
                    continue;
                }
                // ポップアップタイプは除外
                if (1 != item.layout)
                {
                    continue;
                }
                pickList.Add(item);
            }

            // 優先順 大＞小 にソート
            pickList.Sort((Master.Tips.Element a, Master.Tips.Element b) => {return b.priority - a.priority; });

            // The comparison b - a puts larger priorities first, so priorities 3, 10 and 5 come
            // out as 10, 5 and 3.
            return pickList;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="tipsList">List.</param>
        public void Init(List<Master.Tips.Element> tipsList, Dictionary<int, Sprite> spriteDict, UIText headerTitle, System.Action onClose)
        {
            this.charaPose.gameObject.SetActive(false);
            // Pages index into the filtered list, so maxPage is the number of tips that passed the
            // filter, not the number passed in.
            this.tipsList = this.GetValidateTipsList(tipsList);
            this.headerTitle = headerTitle;
            this.imageTable = spriteDict;
            this.onClose = onClose;

            this.currentPage = 0;
            this.maxPage = this.tipsList.Count;

            this.pageBack.button.onUpAction = this.Prev;
            this.pageNext.button.onUpAction = this.Next;

            this.ok.button.onUpAction = onClose;

            // The visibility set below runs after UpdatePage, so it overrides what CheckPage set
            // for the back, next and OK buttons on the first page.
            this.UpdatePage();

            // ヘルプが複数あるときは戻る次へ、1枚のときはOKボタン
            if (1 < this.tipsList.Count)
            {
                this.ok.gameObject.SetActive(false);
                this.pageBack.gameObject.SetActive(true);
                this.pageNext.gameObject.SetActive(true);
            }
            else
            {
                this.ok.gameObject.SetActive(true);
                this.pageBack.gameObject.SetActive(false);
                this.pageNext.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ページチェック
        /// </summary>
        void CheckPage()
        {
            // Pages below 0 are clamped to 0, and the back button is hidden there.
            if (this.currentPage <= 0)
            {
                this.currentPage = 0;
                this.pageBack.gameObject.SetActive(false);
            }
            else
            {
                this.pageBack.gameObject.SetActive(true);
            }

            // Label and handler are reset on every check, so leaving the last page restores the
            // normal Next behavior.
            this.pageNext.buttonLabel.text = MasterText.Localize("tips_button_next");
            this.pageNext.button.onUpAction = this.Next;

            // On the last page or past it the page is clamped to maxPage - 1 and Next becomes a
            // close button; with 3 tips, page 2 gives 3 >= 3 and the label becomes OK.
            if ((this.currentPage + 1) >= maxPage)
            {
                this.currentPage = (maxPage - 1);
                // NextだとOK
                this.pageNext.buttonLabel.text = MasterText.Localize("tips_button_ok");
                this.pageNext.button.onUpAction = () =>
                {
                    if (null != this.onClose)
                    {
                        this.onClose();
                    }

                    // The sound effect is set inside the handler, after onClose has run.
                    this.pageNext.button.SetSe("se_common_ui_admit1");
                };
            }
            else
            {
                this.pageNext.gameObject.SetActive(true);
                this.pageNext.button.SetSe("se_common_ui_general2");
            }

            // The counter is shown one-based, so page 0 of 3 tips reads "1/3".
            this.pageNum.text = string.Format("{0}/{1}",
                (this.currentPage + 1).ToString(),
                maxPage.ToString()
            );
        }

        /// <summary>
        /// 現在のページに合わせて画像とページ数を更新する
        /// </summary>
        void UpdatePage()
        {
            this.CheckPage();

            // CheckPage has already clamped currentPage, so the index falls between 0 and maxPage
            // - 1.
            Master.Tips.Element item = this.tipsList[this.currentPage];

            // タイトル
            this.headerTitle.text = MasterText.Localize(item.title);

            // 画像
            if (this.imageTable.ContainsKey(item.assetbundleId))
            {
                this.tipsImage.sprite = this.imageTable[item.assetbundleId];
            }
            else
            {
                Debug.LogError("not found tips image: " + item.assetbundleId + ", " + imageTable.Count);
            }

            // 説明
            this.description.text = MasterText.Localize(item.description);
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Prev()
        {
            // May go to -1 for a moment; CheckPage inside UpdatePage clamps it back to 0.
            this.currentPage--;
            this.UpdatePage();
        }

        /// <summary>
        /// 進む
        /// </summary>
        private void Next()
        {
            // May pass the last page for a moment; CheckPage clamps it to maxPage - 1.
            this.currentPage++;
            this.UpdatePage();
        }
    }
}
