namespace Jalsato.Service.Noraneco
{
    using Common;
    using UnityEngine;

    /// <summary>
    /// プレゼントボックスの大枠
    /// </summary>
    public class ModalWindowLPresentBoxWidget : Widget
    {
        /// <summary>
        /// 現在のプレゼント履歴ページ番号
        /// </summary>
        public UIText historyPageNum = null;

        /// <summary>
        /// 履歴ページ押下で次のページに移行するボタン
        /// </summary>
        public UIButton historyPageNext = null;

        /// <summary>
        /// 履歴ページ押下で前のページに移行するボタン
        /// </summary>
        public UIButton historyPageBack = null;

        /// <summary>
        /// 履歴件数の数字表記
        /// </summary>
        public UIText totalHistoryNumValue = null;

        /// <summary>
        /// 履歴件数の文字表記
        /// </summary>
        public UIText totalHistoryNumLabel = null;

        /// <summary>
        /// 履歴デッキスクロールのなかのアイテム
        /// </summary>
        public UIButton historyListDeckScrollViewItem = null;

        /// <summary>
        /// 履歴デッキスクロールのなかのコンテナ（座標的なやつ）
        /// </summary>
        public RectTransform historyListContainer = null;

        /// <summary>
        /// Scroll view for the history list.
        /// </summary>
        public UIScrollView historyList = null;

        /// <summary>
        /// 履歴受取期限テキスト
        /// このアイテムの受取期限
        /// </summary>
        public UIText historyDeadLine = null;

        /// <summary>
        /// 履歴プレゼント詳細テキスト
        /// このアイテムの詳細
        /// </summary>
        public UIText historyDescription = null;

        /// <summary>
        /// 履歴プレゼントアイテム名
        /// </summary>
        public UIText historyItemName = null;

        /// <summary>
        /// 履歴プレゼント画像
        /// </summary>
        public CommonIconWidget historyItemIcon = null;

        /// <summary>
        /// このアイテム
        /// </summary>
        public RectTransform historyListItem = null;

        /// <summary>
        /// ボックス画面に切り替えるボタン
        /// </summary>
        public CommonButtonWidget switchHistoryButton = null;

        /// <summary>
        /// プレゼント履歴画面
        /// </summary>
        public RectTransform presentHistory = null;

        /// <summary>
        /// 現在のプレゼントページ番号
        /// </summary>
        public UIText presentPageNum = null;

        /// <summary>
        /// プレゼントページ押下で次のページに移行するボタン
        /// </summary>
        public UIButton presentPageNext = null;

        /// <summary>
        /// プレゼントページ押下で前のページに移行するボタン
        /// </summary>
        public UIButton presentPageBack = null;

        /// <summary>
        /// プレゼント件数の数字表記
        /// </summary>
        public UIText totalPresentNumValue = null;

        /// <summary>
        /// プレゼント件数の文字表記
        /// </summary>
        public UIText totalPresentNumLabel = null;

        /// <summary>
        /// ２けたバージョンにして複数
        /// まとめて受け取るボタン
        /// </summary>
        public CommonButtonWidget allReceive = null;

        /// <summary>
        /// プレゼントデッキスクロールのなかのアイテム
        /// </summary>
        public UIButton presentListDeckScrollViewItem = null;

        /// <summary>
        /// プレゼントデッキスクロールのなかのコンテナ（座標的なやつ）
        /// </summary>
        public RectTransform presentListContainer = null;

        /// <summary>
        /// プレゼントスクロールビュー
        /// </summary>
        public UIScrollView presentList = null;

        /// <summary>
        /// 受取ボタン
        /// </summary>
        public CommonButtonWidget presentReceive = null;

        /// <summary>
        /// プレゼント受取期限テキスト
        /// このアイテムの受取期限
        /// </summary>
        public UIText presentDeadLine = null;

        /// <summary>
        /// プレゼント詳細テキスト
        /// このアイテムの詳細
        /// </summary>
        public UIText presentDescription = null;

        /// <summary>
        ///了 プレゼントアイテム名
        /// </summary>
        public UIText presentItemName = null;

        /// <summary>
        /// プレゼント画像
        /// </summary>
        public CommonIconWidget presentItemIcon = null;

        /// <summary>
        /// このアイテム
        /// </summary>
        public RectTransform presentListItem = null;

        /// <summary>
        /// 履歴ボタンをクリックしたときボックス画面を表示する
        /// </summary>
        public CommonButtonWidget switchPresentButton = null;

        /// <summary>
        /// プレゼントボックス画面
        /// </summary>
        public RectTransform presentBox = null;

        /// <summary>
        /// プレゼントボックス一覧画面
        /// </summary>
        public PresentBoxListWidget presentBoxListWidget = null;

        /// <summary>
        /// プレゼント履歴一覧画面
        /// </summary>
        public PresentHistoryListWidget presentHistoryListWidget = null;

        /// <summary>
        /// アニメーション挿入
        /// </summary>
        public void OnEntryAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// アニメーション削除
        /// </summary>
        public void OnExitAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// ウィジェット初期化
        /// </summary>
        public void Init(System.Action<int> onUpdate)
        {
            // デフォルトでプレゼント一覧に切り替え
            this.OnGoToPresentBox();

            // プレゼント画面初期化
            this.presentBoxListWidget.InitWithCreateList(onUpdate);

            // ヘッダーのプレゼント履歴ボタン
            this.presentBoxListWidget.historyButton.button.onUpAction = () =>
                {
                    // プレゼント履歴画面に切り替え
                    this.OnGoToPresentHistory();
                };
        }

        /// <summary>
        /// プレゼント履歴画面へいく
        /// </summary>
        private void OnGoToPresentHistory()
        {
            // The box list and the history list are never shown at the same time.
            this.presentBoxListWidget.gameObject.SetActive(false);
            this.presentHistoryListWidget.gameObject.SetActive(true);

            // プレゼント履歴初期化
            this.presentHistoryListWidget.Init();

            // ヘッダーの戻るボタン
            this.presentHistoryListWidget.backButton.button.onUpAction = () =>
            {
                // プレゼント一覧画面に切り替え
                this.OnGoToPresentBox();
            };
        }

        /// <summary>
        /// プレゼント一覧でいく
        /// </summary>
        private void OnGoToPresentBox()
        {
            this.presentBoxListWidget.gameObject.SetActive(true);
            this.presentHistoryListWidget.gameObject.SetActive(false);
        }
    }
}
