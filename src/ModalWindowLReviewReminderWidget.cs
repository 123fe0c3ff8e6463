/*
 * Fills the review-request modal: it sets the localized description, loads its picture from an
 * asset bundle, and wires two buttons. The review button reads a store link from the master
 * parameters when tapped and opens it. The inquiry button opens the inquiry view and then raises
 * the sorting order of the webview modal's canvas.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Noraneco.GameData;
    using JalsatoGameLib;

    /// <summary>
    /// レビュー依頼ウィジェット
    /// </summary>
    public class ModalWindowLReviewReminderWidget : Widget
    {
        /// <summary>
        /// お問い合わせ
        /// </summary>
        public CommonButtonWidget inquiry = null;

        /// <summary>
        /// なんでもない
        /// </summary>
        public CommonButtonWidget no = null;

        /// <summary>
        /// レビューへ
        /// </summary>
        public UIText reviewLabel = null;

        /// <summary>
        /// レビューする
        /// </summary>
        public UIButton goReview = null;

        /// <summary>
        /// イメージ
        /// </summary>
        public UIImage image = null;

        /// <summary>
        /// 説明
        /// </summary>
        public UIText description = null;

        /// <summary>
        /// ストア
        /// </summary>
        private string store_url = string.Empty;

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
        public void Init()
        {
            this.description.text = MasterText.Localize("modal_desc_review_reminder");

            string name = "review_reminder_image";
            string path = UIUtility.GetReviewReminderAssetBundlePath(name);
            this.image.imageName = name;
            // The same name is used for imageName and as the key for loading from the bundle path;
            // null is passed as the last argument.
            this.image.LoadAssetBundleImage(name, path, null);

            this.goReview.onUpAction = () =>
            {
                // The link is read on every tap, with an empty string as the fallback, and stored
                // in store_url before opening.
                this.store_url = MasterParameter.GetValue<string>("store_url_android", string.Empty);
                Application.OpenURL(store_url);
            };

            this.inquiry.button.onUpAction = () =>
                {
                    UIUtility.OpenInquiry(null);

                    // The view is looked up right after OpenInquiry; if none is found under these
                    // names the sorting order is left alone.
                    var uiView = ((ModalWindowLController)UIManager.instance.GetView("modalWindowL", "webview"));
                    if (uiView != null)
                    {
                        uiView.GetComponent<Canvas>().sortingOrder = 9012;
                    }
                };
        }

    }
}
