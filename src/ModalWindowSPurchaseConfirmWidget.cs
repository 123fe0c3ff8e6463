/*
 * Confirms a purchase with a description, a confirm button, a deny button and a legal-notice
 * button. Init shows the plain description; InitForGemsBox shows the ticket description plus a
 * fixed localized explanation. Both place the two buttons side by side, set their localized labels
 * and actions, and wire the legal button to ShowLegislation.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class ModalWindowSPurchaseConfirmWidget : Widget
    {
        public UIText lawLabel;
        public UIButton law;

        public CommonButtonWidget rightButtonConfirm;
        public CommonButtonWidget leftButtonDeny;

        public RectTransform footer;
        public UIText description;
        public UIText descriptionTicket;
        public UIText descriptionTicketExp;

        /// <summary>
        /// Anchored positions for the button layouts, all on one row at y −191.
        /// </summary>
        Vector2 rightButtonPos = new Vector2(217f, -191f);
        Vector2 leftButtonPos = new Vector2(-225f, -191f);
        Vector2 centerButtonPos = new Vector2(0, -191f);

        public void OnEntryAnimation ()
        {
            GetComponent<Animator> ().Play ("ShowStart");
        }

        public void OnExitAnimation ()
        {
            GetComponent<Animator> ().Play ("HideStart");
        }

        private void SetButtonPos(bool okOnly)
        {
            // With okOnly, only the confirm button is shown, and it moves to the center. Otherwise
            // both buttons are shown at their left and right positions, which undoes any earlier
            // centering.
            if (okOnly)
            {
                this.rightButtonConfirm.gameObject.SetActive(true);
                this.leftButtonDeny.gameObject.SetActive(false);
                this.rightButtonConfirm.GetComponent<RectTransform>().anchoredPosition = centerButtonPos;
            }
            else
            {
                this.rightButtonConfirm.gameObject.SetActive(true);
                this.leftButtonDeny.gameObject.SetActive(true);
                this.rightButtonConfirm.GetComponent<RectTransform>().anchoredPosition = rightButtonPos;
                this.leftButtonDeny.GetComponent<RectTransform>().anchoredPosition = leftButtonPos;
            }
        }

        public void Init (string text, System.Action onDecide, System.Action onCancel)
        {
            SetButtonPos(false);
            // Each Init sets the visibility of all three description texts, so the text shown by
            // the last call replaces the previous one instead of stacking on it.
            descriptionTicket.gameObject.SetActive(false);
            descriptionTicketExp.gameObject.SetActive(false);
            description.gameObject.SetActive(true);
            
            this.description.text = text;
            // The actions are assigned, not added, so each Init replaces the handlers set by the
            // previous one.
            this.rightButtonConfirm.button.onUpAction = onDecide;
            this.rightButtonConfirm.buttonLabel.text = MasterText.Localize ("gem_purchase_button_0001");
            this.leftButtonDeny.button.onUpAction = onCancel;
            this.leftButtonDeny.buttonLabel.text = MasterText.Localize ("button_label_0005");
            this.law.onUpAction = ShowLegislation;

            this.law.gameObject.SetActive(true);
        }
        
        public void InitForGemsBox (string text, System.Action onDecide, System.Action onCancel)
        {
            SetButtonPos(false);
            descriptionTicket.gameObject.SetActive(true);
            descriptionTicketExp.gameObject.SetActive(true);
            description.gameObject.SetActive(false);

            descriptionTicket.text = text;
            descriptionTicketExp.text = MasterText.Localize ("gem_purchase_description_0006");
            this.rightButtonConfirm.button.onUpAction = onDecide;
            this.rightButtonConfirm.buttonLabel.text = MasterText.Localize ("gem_purchase_button_0001");
            this.leftButtonDeny.button.onUpAction = onCancel;
            this.leftButtonDeny.buttonLabel.text = MasterText.Localize ("button_label_0005");
            this.law.onUpAction = ShowLegislation;

            this.law.gameObject.SetActive(true);
        }

        void ShowLegislation()
        {
            // Opens the terms view with the currency title key, a fixed page address and null as
            // the third argument.
            UIUtility.OpenTerms (
                "modal_title_currency",
                "https://legal.example/aos/fta.html",
                null);
        }
    }
}
