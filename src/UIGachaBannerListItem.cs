/*
 * Looks up the gacha master record from the info's id and loads its news banner image from the
 * gacha asset bundle, showing the loading image while it loads.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class UIGachaBannerListItem : MonoBehaviour
	{
		public UIImage banner ;
		public UIButton button ;
		public UIText timeLeft ;
		public UIImage loading;

		public UIGachaBannerListItem ()
		{
		}

		public void Init(int now, int closeAt, GachaIndexController.GachaInfo info){
			var masterGacha = Master.MasterGacha.Get (info.masterGachaId);
			string assetBundleId = UIUtility.GetGachaAssetBundlePath(masterGacha.assetName) ;
			string imageName = string.Format("news_banner_{0}", masterGacha.assetName);

			banner.LoadAssetBundleImageWithLoading(imageName, assetBundleId, loading);
		}
	}
}
