/*
 * Sets up a gacha menu banner by using a supplied sprite or loading one asynchronously from the
 * gacha asset bundle, then switches the frame and dark overlay for the enabled state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class UIGachaItem : UnityEngine.EventSystems.UIBehaviour
	{
	    public UIImage banner;
	    public UIImage black;
	    public UIImage frame;
		public UIButton button;

		public UIGachaItem()
		{
		}

	    public void Init(Noraneco.Master.Gacha.Element masterGacha, Sprite bannerS, bool isEnable)
		{
			if (masterGacha == null) return;

			if (bannerS == null)
			{
				string assetBundleId = UIUtility.GetGachaAssetBundlePath(masterGacha.assetName) ;
				string imageName = string.Format("menu_banner_{0}", masterGacha.assetName);

				// バナー
				AssetLoader.GetSprite(assetBundleId, imageName, (sprite) =>
				{
					// The callback can arrive after this component is destroyed; Unity's
					// overloaded null check skips the assignment in that case.
					if (this != null)
						banner.sprite = sprite;
				});
			} else
			{
				banner.sprite = bannerS;
			}

	        SetEnable(isEnable);
	        frame.Initialize();
	    }


	    public void SetEnable(bool b)
	    {
	        // Enabled uses the highlighted frame and hides the black cover; disabled uses the
	        // plain frame and shows the cover.
	        if(b)
	        {
	            frame.imageName = "innerFrameLine_fff499";
	            black.enabled = false;
	        }
	        else
	        {
	            frame.imageName = "innerFrameLine";
	            black.enabled = true;
	        }
	        frame.Initialize();
	    }
	}
}
