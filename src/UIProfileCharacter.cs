/*
 * Shows a character profile card. Init stores the levels and master records, sizes the rarity star
 * strip and loads the thumbnail illustration from an asset bundle. The name and level texts are
 * set only through SetCharaName and SetLevel, which are separate from Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UIProfileCharacter : MonoBehaviour
	{
		protected int characterLevel;
		protected Master.Object.Element masterObject;
		protected int weaponLevel;
		protected Master.Weapon.Element masterWeapon;

		public UIImage illustration;
		public UIText charaName;
		public UIText rarity;
		public UIText level;
		public UIImage star;

		public void Init(int level, Master.Object.Element masterObject, int weaponLevel, Master.Weapon.Element masterWeapon, bool statusWithWeapon = false)
		{
			this.characterLevel = level;
			this.weaponLevel = weaponLevel;
			this.masterObject = masterObject;
			this.masterWeapon = masterWeapon;

			SetRarity(masterObject.rarity);

			// The illustration is loaded from the master object id, not from the level or weapon.
			SetIllustrationByMasterObjectId(masterObject.id);
		}


		private void SetIllustration(ICharacter chara)
		{
			SetIllustrationByMasterObjectId(chara.masterObject.id);
		}

		private void SetIllustrationByMasterObjectId(int masterObjectId)
		{
			// The asset name from the master id gives both the bundle path and the image name. The
			// load is started with a null callback.
			string assetName = MasterObject.GetAssetName(masterObjectId);
			string bundleName = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
			illustration.imageName = string.Format ("charaThumb_{0:D3}", assetName);
			illustration.LoadAssetBundleImageWithLoading (assetName, bundleName, null);
		}

		public void SetCharaName(string name)
		{
			charaName.text = name;
		}

		public void SetRarity(int value)
		{
			// The star image is optional. Without it, rarity is not shown.
			if (star != null) {
				// The starS sprite is loaded from the common bundle only when no sprite is
				// assigned yet.
				if (star.sprite == null) {
					star.LoadImageFromAssetBundle ("common", "starS");
				}
			
				float starSizeX = star.sprite.textureRect.width;
				// A tiled image repeats its sprite, so the width becomes one star width times
				// rarity. A 20-pixel star at rarity 3 gives 60 pixels, or three stars. Height is
				// kept.
				float starSizeY = starSizeX * value;
				star.type = Image.Type.Tiled;
				star.rectTransform.sizeDelta = new Vector2 (starSizeY, star.rectTransform.sizeDelta.y);
			}
		}

		public void SetLevel(int value)
		{
			level.text = value.ToString();
		}

		void ShowCharaDetail()
		{
		}
	}
}
