/*
 * Shows a character's name header: localized name, voice actor, rarity stars, weapon category icon
 * and element colour, all looked up from master data in Init. The voice button cycles through five
 * voice cues for the character's asset, stopping the cue that is still playing before it starts
 * the next.
 */
using UnityEngine;
using System;
using Jalsato.Service.Common;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailCharaNameWidget : Widget
	{
		public UIImage charaNameBg;
		public UIButton playVoice;
		public UIText cvValue;
		public UIImage line;
		public UIText charaNameValue;
		public UIImage weaponElementColor;
		public UIImage weaponTypeIcon;
		public RectTransform weaponType;
		public UIImage[] rareStars;

		/// <summary>
		/// Format strings filled in with the asset name; PlayVoice steps through them in order.
		/// </summary>
		private static string[] voiceList = new string[5] { "voice_home_{0}_gacha", "voice_home_{0}_signature1", "voice_home_{0}_signature2", "voice_home_{0}_signature3", "voice_home_{0}_hate" };

		private int voiceIndex;

		/// <summary>
		/// -1 means no voice has been started yet, so there is nothing to stop.
		/// </summary>
		private int playingSoundId = -1;

		public void Init(Master.Object.Element masterObject, Master.Weapon.Element masterWeapon)
		{
			Master.Asset.Element element = MasterWrapperBase<Master.Asset, Master.Asset.Element, int>.Get(masterObject.masterAssetId);
			charaNameValue.text = MasterText.Localize(masterObject.name);
			cvValue.text = "CV:" + MasterText.Localize(element.voiceActorName);
			playVoice.onUpAction = delegate
			{
				PlayVoice(element.assetName);
			};
			SetRarity(masterObject.rarity);
			SetWeaponCategory(masterWeapon.category);
			SetWeaponElement(masterObject.element);
		}

		private void PlayVoice(string assetName)
		{
			// The index advances before playing, so the first press plays entry 1. After entry 4
			// it wraps back to entry 0.
			voiceIndex++;
			if (voiceIndex == voiceList.Length)
			{
				voiceIndex = 0;
			}
			if (playingSoundId >= 0)
			{
				NoranecoSoundEngine.GetInstance().Stop(playingSoundId, false, -1f);
			}
			playingSoundId = NoranecoSoundEngine.GetInstance().Play(string.Format(voiceList[voiceIndex], assetName), false, 0.5f);
		}

		private void SetRarity(int rarity)
		{
			// Stars past the rarity are disabled: rarity 3 enables stars 0, 1 and 2.
			for (int i = 0; i < rareStars.Length; i++)
			{
				rareStars[i].enabled = i < rarity;
			}
		}

		public void SetWeaponCategory(int category)
		{
			weaponTypeIcon.imageName = UIUtility.GetWeaponCategoryIconImageName(category);
			weaponTypeIcon.Initialize();
		}

		public void SetWeaponElement(int element)
		{
			weaponElementColor.color = UIUtility.GetElementColor(element);
		}
	}
}
