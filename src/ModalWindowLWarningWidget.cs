namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Common;
    using static Jalsato.Service.Noraneco.GameData.Player;

    /// <summary>
    /// 運営からのおしらせ画面
    /// </summary>
    public class ModalWindowLWarningWidget : Widget
    {
        /// <summary>
        /// ok
        /// </summary>
        public CommonButtonWidget ok = null;

        /// <summary>
        /// footer下線
        /// </summary>
        public UIImage footerLine = null;

        /// <summary>
        /// ウーニングメッセージ内容
        /// </summary>
        public UIText messageValue = null;

        /// <summary>
        /// line
        /// </summary>
        public UIImage line = null;

        /// <summary>
        /// 月日
        /// </summary>
        public UIText date = null;

        /// <summary>
        /// ウーニングメッセージタイトル
        /// </summary>
        public UIText messageTitle = null;

        /// <summary>
        /// 問い合わせを開く
        /// </summary>
        public CommonButtonWidget openInquiry = null;

        /// <summary>
        /// OnEntryAnimation
        /// </summary>
        public void OnEntryAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// OnExitAnimation
        /// </summary>
        public void OnExitAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="providerMessage">Provider message.</param>
        /// <param name="onClose">クローズイベントデリゲート.</param>
        /// <param name="onInquiry">お問い合わせイベントデリゲート.</param>
        public void Init(ProviderMessage providerMessage, System.Action onClose, System.Action onInquiry)
        {
            // popup表示データ
           this.messageTitle.text = providerMessage.subject;
           this.messageValue.text = providerMessage.message;
           // Month, day, hour and minute are not zero padded, so 9:05 is shown as "9:5".
           this.date.text = string.Format("送信日時 {0}", UIUtility.GetDateString(providerMessage.sendAt, "yyyy/M/d H:m"));

            // 閉じるとき
            this.ok.button.onUpAction = onClose;

            // お問い合わせ
            this.openInquiry.button.onUpAction = onInquiry;
        }
    }
}
