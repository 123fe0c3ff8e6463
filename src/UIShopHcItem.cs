/*
 * Fills one shop row from a store product: price, name, trimmed description and an icon chosen by
 * the product total. Tapping buy queues a purchase event and the product on the shop, only while
 * its event queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// HC表示
	/// </summary>
	public class UIShopHcItem : MonoBehaviour
	{
		public UIImage hcImage;
		public UIButton buyHcButton;
		public UIText hcName;
		public UIText hcDescription;
		public UIText price;

		Dictionary<int, UIImage> hcIconDict;

		public void Init(Shop shop, JalsatoGameLib.Product product)
		{
			var priceStr = product.getFormattedPrice();
			// With no formatted price, the raw price is cast to int: 120.5 shows as ¥120.
			if(string.IsNullOrEmpty(priceStr)) priceStr = string.Format("¥{0}", (int)product.getPrice());
			price.text = priceStr;
			hcName.text = product.getName();
			// The description needs at least five characters, or Substring throws.
			hcDescription.text = product.getDescription().Substring(5);

			var hcNum = product.getTotal();
      LoadHcIcon(hcNum);

			buyHcButton.onUpAction = delegate()
			{
			  if (shop.eventQueue.Count == 0)
			  {
			    shop.eventQueue.Enqueue("purchase");
			    shop.eventAttributeQueue.Enqueue(product);
			  }
			};
		}

    private void LoadHcIcon(int num)
    {
      // A total of 100 gives gem100, used as both the image name and the bundle asset key.
      var imageName = string.Format("gem{0}", num);
      var imageUrl = UIUtility.GetGemIconsAssetBundlePath(imageName);
      hcImage.SetImageName(imageName);
      hcImage.LoadAssetBundleImage(imageName, imageUrl);
    }
	}
}
