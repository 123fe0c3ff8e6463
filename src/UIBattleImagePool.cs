/*
 * Builds the battle HUD's character icons. For up to four deck characters, it pairs a thumbnail
 * slot with a weapon icon slot and resolves the character's master object, asset and weapon
 * records. It then loads the thumbnail from an asset bundle and the weapon icon from an image
 * chosen by weapon category. LoadCharacterSprites creates one IconSet per character and keys it by
 * deck index, assigning its image slots before IconSet.Load runs.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;
using UnityEngine;
using ASAsset = Jalsato.Service.Noraneco.Master.Asset;
using MasterElement = Jalsato.Service.Noraneco.Master.Object.Element;
using MasterWeaponCategory = Jalsato.Service.Noraneco.Master.Weapon.Category;
using ObjData = Jalsato.Service.Noraneco.Master.Object;
using WeaponElement = Jalsato.Service.Noraneco.Master.Weapon.Element;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleImagePool : MonoBehaviour
	{
		/// <summary>
		/// One deck slot's pair of image slots plus the master data resolved for that character;
		/// thumbnail and weaponIcon must be assigned before Load is called.
		/// </summary>
		public class IconSet
		{
			public int deckIndex;

			public UIImage thumbnail;

			public UIImage weaponIcon;

			public int elementType;

			private string thumbnailOrigin;

			private string thumbnailID;

			private MasterWeaponCategory weaponCategory;

			/// <summary>
			/// The master object is looked up first; without it nothing is loaded and both images
			/// keep what they showed. A missing asset record leaves thumbnailOrigin and thumbnailID
			/// unset, but both images are still refreshed.
			/// </summary>
			public void Load(Character character)
			{
				ObjData.Element element = Master.Object.Get(character.masterObjectId);
				if (element != null)
				{
					ASAsset.Element element2 = Master.Asset.Get(element.masterAssetId);
					elementType = element.element;
					if (element2 != null)
					{
						thumbnailOrigin = element2.assetName;
						thumbnailID = $"charaIcon_{thumbnailOrigin:D3}";
					}
					else
					{
						Debug.LogError($"MasterAsset not found : id = {element.masterAssetId}");
					}
					WeaponElement weaponElement = Master.Weapon.Get(character.weapon.masterWeaponId);
					if (weaponElement != null)
					{
						weaponCategory = (MasterWeaponCategory)weaponElement.category;
					}
					else
					{
						Debug.LogError($"MasterWeapon not found : id = {element.masterWeaponId}");
						// A missing weapon record falls back to the LargeSword category, so the
						// weapon slot still gets an icon.
						weaponCategory = MasterWeaponCategory.LargeSword;
					}
					SetThumbnail();
					SetWeaponIcon();
				}
				else
				{
					Debug.LogError(character.masterObjectId + ":" + element);
				}
			}

			public void SetThumbnail()
			{
				thumbnail.imageName = thumbnailID;
				string uICharacterIconAssetBundlePath = UIUtility.GetUICharacterIconAssetBundlePath(thumbnailOrigin);
				thumbnail.LoadAssetBundleImage(thumbnailOrigin, uICharacterIconAssetBundlePath, null);
			}

			public void SetWeaponIcon()
			{
				weaponIcon.imagePath = "UIImage/battle";
				weaponIcon.gameObject.SetActive(value: true);
				// Only these four categories set a name; any other category keeps the image's
				// previous imageName when Initialize runs.
				switch (weaponCategory)
				{
				case MasterWeaponCategory.DoubleSword:
					weaponIcon.imageName = "doubleSwordIcon";
					break;
				case MasterWeaponCategory.LargeSword:
					weaponIcon.imageName = "largeSwordIcon";
					break;
				case MasterWeaponCategory.Knuckle:
					weaponIcon.imageName = "knuckleIcon";
					break;
				case MasterWeaponCategory.Hammer:
					weaponIcon.imageName = "hammerIcon";
					break;
				}
				weaponIcon.Initialize();
			}
		}

		public UIImage thumbnail1;

		public UIImage weaponIcon1;

		public UIImage thumbnail2;

		public UIImage weaponIcon2;

		public UIImage thumbnail3;

		public UIImage weaponIcon3;

		public UIImage thumbnail4;

		public UIImage weaponIcon4;

		public Dictionary<int, IconSet> deckCharacterSprites;

		public void LoadCharacterSprites(Character[] characters)
		{
			if (deckCharacterSprites == null)
			{
				deckCharacterSprites = new Dictionary<int, IconSet>();
			}
			// Clearing before adding keeps Add from throwing on an existing deck index when this
			// is called again.
			deckCharacterSprites.Clear();
			UIImage[] array = new UIImage[4]
			{
				thumbnail1,
				thumbnail2,
				thumbnail3,
				thumbnail4
			};
			UIImage[] array2 = new UIImage[4]
			{
				weaponIcon1,
				weaponIcon2,
				weaponIcon3,
				weaponIcon4
			};
			// More than four characters is logged and cut to four, because there are only four
			// slot pairs; six characters fill slots 0 to 3 and the last two are dropped.
			int num = characters.Length;
			if (num > 4)
			{
				Debug.LogError("Character number is over 4!!");
				num = 4;
			}
			for (int i = 0; i < num; i++)
			{
				Character character = characters[i];
				IconSet iconSet = new IconSet();
				iconSet.deckIndex = i;
				iconSet.thumbnail = array[i];
				iconSet.thumbnail.Initialize();
				iconSet.weaponIcon = array2[i];
				iconSet.weaponIcon.Initialize();
				iconSet.Load(character);
				deckCharacterSprites.Add(i, iconSet);
			}
		}
	}
}
