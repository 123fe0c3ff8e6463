/*
 * Shows a weapon the player has just obtained after a battle. Init(Transform, int) builds a 3D
 * model under a given root, reads the weapon's master record to set its name and rarity, and poses
 * the model according to its category. The parameterless Init lays out the rarity badge and stars
 * from weaponRarity, and OnEntryAnimation reruns it, flies the stars in and starts the Animator
 * states. The widget owns rootObj and destroys it on each re-Init and in OnDestroy. Call
 * Init(root3d, id) before OnEntryAnimation so the stars match the weapon.
 */
using System;
using System.Collections.Generic;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultNewWeaponWidget : Widget
	{
		/// <summary>
		/// The values are zero-based, so Rare1 is 0 and Rare5 is 4, and (int)weaponRarity + 1 is
		/// the number of stars shown.
		/// </summary>
		public enum Rarity
		{
			Rare1,
			Rare2,
			Rare3,
			Rare4,
			Rare5
		}

		public UIImage rareStar;

		public UIText weaponName;

		public RectTransform weaponInfo;

		public UIImage rare3;

		public UIImage rare2;

		public UIImage rare1;

		public RectTransform rarity;

		/// <summary>
		/// Set from the master rarity in Init(Transform, int) and read by Init() to choose the
		/// badge and the star count.
		/// </summary>
		public BattleResultNewWeaponWidget.Rarity weaponRarity;

		/// <summary>
		/// Needs at least five images, because Init() indexes up to (int)Rare5, which is 4.
		/// </summary>
		public List<UIImage> rareStarList;

		public Animator weaponAnimator;

		public Animator underAnimator;

		public ParticleSystem auraParticle;

		public RawImage halo;

		private Animator animator;

		private MeshRenderer[] weaponMeshArray;

		public UIButton next;

		public GameObject rootObj;

		private UIWeapon uiWeapon;

		/// <summary>
		/// Horizontal distance between the centers of neighboring stars, in local units.
		/// </summary>
		private float starSpaceX = 70f;

		private void Awake()
		{
			animator = base.GetComponent<Animator>();
			// Lays out the stars from the serialized weaponRarity before any weapon has been
			// assigned.
			this.Init();
		}

		private void Init()
		{
			// Everything is hidden first so that only the current rarity's badge and stars remain
			// visible.
			rare1.gameObject.SetActive(false);
			rare2.gameObject.SetActive(false);
			rare3.gameObject.SetActive(false);
			for (int i = 0; i < rareStarList.Count; i++)
			{
				rareStarList[i].gameObject.SetActive(false);
			}
			// Only Rare3 to Rare5 get a badge, mapped to rare1, rare2 and rare3 in that order;
			// Rare1 and Rare2 show no badge.
			switch (weaponRarity)
			{
			case BattleResultNewWeaponWidget.Rarity.Rare3:
				rare1.gameObject.SetActive(true);
				break;
			case BattleResultNewWeaponWidget.Rarity.Rare4:
				rare2.gameObject.SetActive(true);
				break;
			case BattleResultNewWeaponWidget.Rarity.Rare5:
				rare3.gameObject.SetActive(true);
				break;
			}
			// num is the distance from the first star center to the last, for example 70*3 - 70 =
			// 140 for Rare3.
			float num = starSpaceX * (float)(weaponRarity + 1) - starSpaceX * 1f;
			for (int j = 0; j < (int)weaponRarity + 1; j++)
			{
				UIImage uIImage = rareStarList[j];
				uIImage.gameObject.SetActive(true);
				Vector3 localPosition = uIImage.rectTransform.localPosition;
				// Centers the row on x = 0: for Rare3, j = 0, 1, 2 gives -70, 0 and 70.
				localPosition.x = starSpaceX * (float)j - num / 2f;
				uIImage.rectTransform.localPosition = localPosition;
			}
		}

		public void OnEntryAnimation()
		{
			// Init runs again so the star positions are reset before rareStarAnimation doubles
			// them.
			this.Init();
			this.rareStarAnimation();
			// The weaponAnimation call is delayed by one sixth of a second, so it follows the
			// start of the star fly-in.
			base.Invoke("weaponAnimation", 0.166666672f);
			underAnimator.Play("ShowStart", 0, 0f);
			animator.Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			underAnimator.Play("HideStart", 0, 0f);
			animator.Play("HideStart", 0, 0f);
		}

		/// <summary>
		/// The color is set only when the material exposes "_AddColor". Reading .material gives the
		/// renderer its own material instance.
		/// </summary>
		private void setWeaponAddColor(Color addColor, MeshRenderer meshRenderer)
		{
			if (meshRenderer == null || meshRenderer.material == null)
			{
				return;
			}
			if (meshRenderer.material.HasProperty("_AddColor"))
			{
				meshRenderer.material.SetColor("_AddColor", addColor);
			}
		}

		/// <summary>
		/// Each star starts transparent, ten times its size, rotated -45 degrees and at twice its x
		/// offset. Over 0.4 s it then tweens to gray, unit scale, no rotation and its laid-out
		/// position. Each star starts about 1/15 s after the previous one, so the fifth starts at
		/// about 0.27 s. Hidden stars are tweened as well.
		/// </summary>
		private void rareStarAnimation()
		{
			for (int i = 0; i < rareStarList.Count; i++)
			{
				UIImage image = rareStarList[i];
				image.color = new Color(1f, 1f, 1f, 0f);
				image.rectTransform.localScale = Vector3.one * 10f;
				Vector3 localPosition = image.rectTransform.localPosition;
				// The position captured before doubling is the target of the move tween.
				image.rectTransform.localPosition = new Vector3(localPosition.x * 2f, localPosition.y, localPosition.z);
				image.rectTransform.localEulerAngles = new Vector3(0f, 0f, -45f);
				LeanTween.value(image.gameObject, delegate(Color color)
				{
					image.color = color;
				}, image.color, Color.gray, 0.4f).setDelay((float)i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
				LeanTween.scale(image.rectTransform, Vector3.one, 0.4f).setDelay((float)i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
				LeanTween.rotate(image.gameObject, Vector3.zero, 0.4f).setDelay((float)i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
				LeanTween.move(image.rectTransform, localPosition, 0.4f).setDelay((float)i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
			}
		}

		/// <summary>
		/// Applies the layer to every descendant, not just the root object.
		/// </summary>
		private void SetLayerRecursive(GameObject go, int layer)
		{
			go.layer = layer;
			for (int i = 0; i < go.transform.childCount; i++)
			{
				this.SetLayerRecursive(go.transform.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// rootObj sits under root3d rather than under this widget, so it has to be destroyed
		/// explicitly.
		/// </summary>
		private void OnDestroy()
		{
			if (rootObj != null)
			{
				UnityEngine.Object.Destroy(rootObj);
			}
		}

		public void Init(Transform root3d, int masterWeaponId)
		{
			// Any previous model is destroyed first, so repeated calls leave only one weapon.
			if (rootObj != null)
			{
				UnityEngine.Object.Destroy(rootObj);
			}
			rootObj = new GameObject("weapon");
			rootObj.transform.SetParent(root3d.transform, false);
			uiWeapon = UIWeapon.Create(rootObj.transform, masterWeaponId, 0);
			SetLayerRecursive(uiWeapon.gameObject, LayerMask.NameToLayer("LoginBonusEffect"));
			Weapon.Element element = MasterWrapperBase<Weapon, Weapon.Element, int>.Get(masterWeaponId);
			// Without a master record the model stays, but its name, rarity and pose are not set.
			if (element == null)
			{
				return;
			}
			rare1.gameObject.SetActive(false);
			rare2.gameObject.SetActive(false);
			rare3.gameObject.SetActive(false);
			// Master rarity 1 to 5 maps to the enum by subtracting one, so 4 becomes Rare4 (value
			// 3). Any other value falls back to Rare1 and is logged. The stars are laid out again
			// only when OnEntryAnimation calls Init().
			switch (element.rarity)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
				weaponRarity = ((BattleResultNewWeaponWidget.Rarity)(element.rarity - 1));
				break;
			default:
				weaponRarity = BattleResultNewWeaponWidget.Rarity.Rare1;
				Debug.LogError("unexpected weapon rarity. " + element.rarity);
				break;
			}
			NoranecoSoundEngine.GetInstance().Play("se_common_result_battle_first_reward", false, 0.5f);
			weaponName.text = MasterText.Localize(element.name);
			uiWeapon.GetModelRoot().transform.localRotation = Quaternion.Euler(new Vector3(0f, 28f, 0f));
			uiWeapon.GetModelRoot().transform.localScale = Vector3.one;
			uiWeapon.GetModelRoot().transform.localPosition = Vector3.zero;
			uiWeapon.LoadRotateMotionController();
			Transform transform = uiWeapon.GetModelRoot().transform;
			GameObject modelRootRight = uiWeapon.GetModelRootRight();
			GameObject modelRootLeft = uiWeapon.GetModelRootLeft();
			// Each category sets the z offset of both hand roots and the overall scale.
			// DoubleSword spreads the two roots to ±0.3 on x. Unlisted categories keep the unit
			// scale and zero position set above.
			switch ((Weapon.Category)element.category)
			{
			case Weapon.Category.LargeSword:
			{
				Vector3 localPosition = new Vector3(0f, 0f, -0.5f);
				modelRootLeft.transform.localPosition = localPosition;
				modelRootRight.transform.localPosition = localPosition;
				transform.localScale = Vector3.one * 0.5714f;
				transform.localPosition = Vector3.zero;
				break;
			}
			case Weapon.Category.DoubleSword:
				modelRootRight.transform.localPosition = new Vector3(0.3f, 0f, -0.4f);
				modelRootLeft.transform.localPosition = new Vector3(-0.3f, 0f, -0.4f);
				transform.localScale = Vector3.one * 0.85714f;
				transform.localPosition = Vector3.zero;
				break;
			case Weapon.Category.Hammer:
			{
				Vector3 localPosition = new Vector3(0f, 0f, -0.67f);
				modelRootLeft.transform.localPosition = localPosition;
				modelRootRight.transform.localPosition = localPosition;
				transform.localScale = Vector3.one * 0.5f;
				transform.localPosition = new Vector3(0f, 0.1f, 0f);
				break;
			}
			case Weapon.Category.Knuckle:
			{
				Vector3 localPosition = Vector3.zero;
				modelRootLeft.transform.localPosition = localPosition;
				modelRootRight.transform.localPosition = localPosition;
				transform.transform.localScale = Vector3.one;
				transform.transform.localPosition = new Vector3(0f, 0.1f, 0f);
				break;
			}
			}
		}
	}
}
