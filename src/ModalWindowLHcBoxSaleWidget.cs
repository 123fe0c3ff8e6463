/*
 * Shows a paid currency box sale: localized texts, the price and banner of a store product, and
 * buttons that post named events to the shop's event queue. Init loads the default texts, then
 * BuildHcList overwrites them from the first matching product and remembers that product for the
 * buy button.
 */
using UnityEngine;
using System.Collections;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLHcBoxSaleWidget : Widget
	{
		public CommonButtonWidget openHcUsageHistory;

		public UIText lawLabel;
		public UIButton law;
		public UIText termsLebel;
		public UIText ageConfirmLebel;
		public UIText contactLebel;

		public RectTransform underButtons;

		public UIText hcDescription;
		public UIText attentionText;
		public RectTransform attention;

		public UIText price;
		public UIButton buy;
		public UIImage banner;
		public UIText description;

		public UIButton contact;
		public UIButton ageVerification;
		public UIButton terms;

		/// <summary>
		/// Set by BuildHcList and enqueued alongside each purchase event.
		/// </summary>
		private JalsatoGameLib.Product gglProduct;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		private void LoadText()
		{
			description.text = MasterText.Localize("ggl_pa_ticket170_description");
			hcDescription.text = MasterText.Localize("hc_box_description_0002");
			attentionText.text = MasterText.Localize("ggl_pa_ticket170_attention");
		}

		public void Init(Shop shop)
		{
			LoadText();
			BuildHcList(shop);

			buy.onUpAction = () =>
			{
				// A second purchase event is not queued while one is still pending. The product
				// goes into eventAttributeQueue at the same time, so the two queues stay paired.
				if (!shop.eventQueue.Contains("purchase")) {
					shop.eventQueue.Enqueue("purchase");
					shop.eventAttributeQueue.Enqueue(gglProduct);
				}
			};

			contact.onUpAction = () =>
			{
				// Unlike purchase, this event and the ones below are queued again on every press.
				shop.eventQueue.Enqueue("inquiry");
			};

			ageVerification.onUpAction = () =>
			{
				shop.eventQueue.Enqueue("age");
			};

			terms.onUpAction = () =>
			{
				shop.eventQueue.Enqueue("terms");
			};

			law.onUpAction = () =>
			{
				shop.eventQueue.Enqueue("laws");
			};

			openHcUsageHistory.button.onUpAction = () =>
			{
				shop.eventQueue.Enqueue("gem_history");
			};
		}

		private void BuildHcList(Shop shop)
		{
			var list = shop.gglProductList;

			for (int i = 0;i < list.getProductCount();i++) {
				var product = list.getProduct(i);

				// Only the first product with type 1 is used; the loop stops there.
				if (product.getProductType() == 1) {
					// The greedy pattern replaces everything up to the last "ticket" with
					// "ticket", so an id ending in "x.ticket170" becomes "ticket170", which then
					// builds the text keys.
					string pattern = @"^.*ticket";
					string id = System.Text.RegularExpressions.Regex.Replace(product.getProductId(), pattern, "ticket");
					hcDescription.text = MasterText.Localize("ggl_pa_" + id + "_description");
					attentionText.text = MasterText.Localize("ggl_pa_" + id + "_attention");

					// The price is shown with a yen sign in front of the product's price value.
					price.text = "￥" + product.getPrice();
					LoadBanner(product);
					gglProduct = product;
					break;
				}
			}
		}

		IEnumerator LoadBannerWWW(JalsatoGameLib.Product product)
		{
			WWW www = new WWW(product.getThumbnail());

			yield return www;

			// The sprite is built only if the download succeeded and the banner still exists, with
			// its pivot at the bottom-left corner.
			if (string.IsNullOrEmpty(www.error) && banner != null) {
				Texture2D original = www.texture as Texture2D;

				banner.sprite = Sprite.Create(original,
			                                        new Rect(0, 0, original.width, original.height),
			                                        Vector2.zero);
			}
		}
		void LoadBanner(JalsatoGameLib.Product product)
		{
			//画像のアセットバンドル名を作成する
			string labelName = product.getAmenityLabel();
			// The banner comes from an asset bundle whose path is derived from the product's
			// amenity label, not from the thumbnail URL.
			string bundleName = UIUtility.GetGemBoxSaleAssetBundlePath(labelName);
			banner.imageName = labelName;

			banner.LoadAssetBundleImage(labelName, bundleName, null);
		}
	}
}
