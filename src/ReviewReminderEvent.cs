/*
 * Loads the review reminder image bundle in Preload, then shows the large modal in review mode
 * above lower canvases with its header close button hidden. The event finishes only through the
 * callback given to SetReviewReminderMode.
 */
using System.Collections;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// レビュー催促.
    /// </summary>
    public class ReviewReminderEvent : UIEvent
    {
        public ReviewReminderEvent(int sceneBitFlag)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            
        }

        public override IEnumerator Preload()
        {

            string[] assets = new string[] 
            {
                UIUtility.GetReviewReminderAssetBundlePath("review_reminder_image"),
            };

            AssetLoader.LoadAssets(assets, AssetLoader.AssetType.NoBattle, false);
            // Polls the static allAssetsReady flag once per frame until it is true.
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        public override void Execute()
        {
            ModalWindowLController modalWindowSController = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", "review") as ModalWindowLController;
            modalWindowSController.GetComponent<Canvas>().sortingOrder = 9011;
            // With the header close button hidden, the modal's own review flow is the way out of
            // the event.
            modalWindowSController.headerWidget.close.gameObject.SetActive(false);

            modalWindowSController.SetReviewReminderMode(() => 
            {
                SetFinish();
            });
        }

    }
}
