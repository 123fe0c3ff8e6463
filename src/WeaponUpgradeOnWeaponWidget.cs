/*
 * Shows the result of a weapon upgrade: SetDegreeOfSuccess maps the outcome to a SuccessRank. That
 * rank then picks the label shown, the sound, the effect animation state and the base effect
 * colour. Rarity stars are laid out around x = 0 by count, and OnRareStarAnimation flies them in
 * one after another. Awake must run first, because the animator and the base effect's mesh
 * renderers are cached there.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeOnWeaponWidget : Widget
	{
		/// <summary>
		/// InitializeAnimation shows only the entry whose index equals (int)currentRank; if the
		/// list is shorter than that, none is shown.
		/// </summary>
		public List<UIImage> levelUpLabelList;
		public List<UIImage> successLabelList;
		public List<UIImage> rarityStarList;
		public SuccessRank currentRank;
		/// <summary>
		/// Indexed directly by (int)currentRank in OnLevelUpAnimation, so it needs an entry for
		/// each rank used.
		/// </summary>
		public List<Color> homeBaseEffectColor;
		public Color evolutionColor;

		public Animator levelUpEffectAnimator;
		public Animator levelUpLabelAnimator;
		public ParticleSystem levelUpParticle;
		public GameObject homeBaseEffect;
		MeshRenderer[] homeBaseEffectRenderer;
		Animator animator;
		public UIButton skip;

		public int rarityNum = 3;
		/// <summary>
		/// Horizontal distance between neighbouring rarity stars.
		/// </summary>
		float starSpaceX = 70;

		void Awake()
		{
			animator = GetComponent<Animator>();

			homeBaseEffectRenderer = homeBaseEffect.GetComponentsInChildren<MeshRenderer>();
		}

		public void InitializeAnimation()
		{
			animator.Play("Idle", 0, 0f);

			for(int i = 0; i < levelUpLabelList.Count; i++)
			{
				if(i != (int)currentRank)
				{
					levelUpLabelList[i].gameObject.SetActive(false);
				}
				else
				{
					levelUpLabelList[i].gameObject.SetActive(true);
				}
			}

			for(int i = 0; i < successLabelList.Count; i++)
			{
				if(i != (int)currentRank)
				{
					successLabelList[i].gameObject.SetActive(false);
				}
				else
				{
					successLabelList[i].gameObject.SetActive(true);
				}
			}

			setRareStarPosition();
		}

		// 強化成功モーション呼び出し
		public void OnUpgradeSuccessStart()
		{
			switch(currentRank)
			{
				case SuccessRank.Rank1:
					NoranecoSoundEngine.GetInstance().Play("se_home_buki_kyouka_success", false, 0.5f);
					break;
				case SuccessRank.Rank2:
					NoranecoSoundEngine.GetInstance().Play("se_home_buki_kyouka_success_big", false, 0.5f);
					break;
				case SuccessRank.Rank3:
					NoranecoSoundEngine.GetInstance().Play("se_home_buki_kyouka_success_ultra", false, 0.5f);
					break;
			}
			animator.Play("UpgradeSuccessStart", 0, 0f);
		}

		// 強化成功表示の終了モーション
		public void OnUpgradeSuccessEnd()
		{
			animator.Play("UpgradeSuccessEnd", 0, 0f);
		}

		// 進化成功モーションの呼び出し
		public void OnEvolutionSuccessStart()
		{
			animator.Play("EvolutionSuccessStart", 0, 0f);
		}

		// 進化成功表示の終了モーション
		public void OnEvolutionSuccessEnd()
		{
			animator.Play("EvolutionSuccessEnd", 0, 0f);
		}

		public void OnLevelUpAnimation()
		{
			levelUpParticle.Play();
			levelUpLabelAnimator.Play("ShowStart", 0, 0f);
			// The state name is built from the enum name, so Rank2 selects ShowStart_SuccessRank2.
			levelUpEffectAnimator.Play("ShowStart_Success" + currentRank.ToString(), 0, 0f);

			for(int i = 0; i < homeBaseEffectRenderer.Length; i++)
			{
				MeshRenderer mesh = homeBaseEffectRenderer[i];

				// Each renderer's _TintColor tweens from its current value to the rank colour and
				// back, 0.25 s per leg, repeated twice; setMeshTintColor skips materials without
				// that property.
				LeanTween.value(mesh.gameObject, mesh.material.GetColor("_TintColor"), homeBaseEffectColor[(int)currentRank], 0.25f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setRepeat(2).setOnUpdate((Color val) =>
				{
					setMeshTintColor(val, mesh);
				});
			}
		}

		public void OnEvolutionAnimation()
		{
			levelUpParticle.Play();
			levelUpEffectAnimator.Play("ShowStart_Evolution", 0, 0f);

			for(int i = 0; i < homeBaseEffectRenderer.Length; i++)
			{
				MeshRenderer mesh = homeBaseEffectRenderer[i];

				LeanTween.value(mesh.gameObject, mesh.material.GetColor("_TintColor"), evolutionColor, 0.25f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setRepeat(2).setOnUpdate((Color val) =>
				{
					setMeshTintColor(val, mesh);
				});
			}
		}

		// レアリティ★表示
		public void OnRareStarAnimation(int newRarity)
		{
			// Each shown star starts transparent, at ten times its scale, tilted -45° and at twice
			// its laid-out x. It then tweens back over 0.4 s, with delays growing by about 1/15 s
			// per index, so the fifth star starts about 0.27 s in.
			rarityNum = newRarity;

			setRareStarPosition ();

			for(int i = 0; i < rarityStarList.Count; i++)
			{
				if(i < rarityNum)
				{
					UIImage image = rarityStarList[i];

					image.gameObject.SetActive(true);

					image.color = new Color(1f, 1f, 1f, 0f);
					image.rectTransform.localScale = Vector3.one * 10f;

					// Read after setRareStarPosition, so the star ends in its centred slot.
					Vector3 targetPosition = image.rectTransform.localPosition;
					image.rectTransform.localPosition = new Vector3(targetPosition.x * 2f, targetPosition.y, targetPosition.z);
					image.rectTransform.localEulerAngles = new Vector3(0f, 0f, -45f);

					LeanTween.value(image.gameObject, (Color color) =>
					{
						image.color = color;

					}, image.color, Color.gray, 0.4f).setDelay(i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);

					LeanTween.scale(image.rectTransform, Vector3.one, 0.4f).setDelay(i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.rotate(image.gameObject, Vector3.zero, 0.4f).setDelay(i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.move(image.rectTransform, targetPosition, 0.4f).setDelay(i * 0.06666f).setEase(LeanTweenType.easeInOutExpo);
				}
				else
				{
					rarityStarList[i].gameObject.SetActive(false);
				}
			}
		}

		void setMeshTintColor(Color addColor, MeshRenderer meshRenderer)
		{
			if(meshRenderer != null && meshRenderer.material != null && meshRenderer.material.HasProperty("_TintColor"))
				meshRenderer.material.SetColor("_TintColor", addColor);
		}

		void setRareStarPosition()
		{
			// Positions are centred on zero: with 3 stars, max is 140 and x comes out as -70, 0
			// and 70.
			float max = starSpaceX * (rarityNum - 1);

			for(int i = 0; i < rarityStarList.Count; i++)
			{
				if(i < rarityNum)
				{
					UIImage image = rarityStarList[i];

					image.gameObject.SetActive(true);

					Vector3 position = image.rectTransform.localPosition;
					position.x = (starSpaceX * i) - (max / 2);
					image.rectTransform.localPosition = position;
				}
				else
				{
					rarityStarList[i].gameObject.SetActive(false);
				}
			}
		}

		public void Init(IWeapon weapon)
		{
			SetRarity(weapon.masterWeapon.rarity);
		}

		/// <summary>
		/// Any other outcome falls back to Rank1.
		/// </summary>
		public void SetDegreeOfSuccess(GameData.Player.DegreeOfSuccess success)
		{
			switch (success)
			{
			case GameData.Player.DegreeOfSuccess.NormalSuccess:
				currentRank = SuccessRank.Rank1;
				break;
			case GameData.Player.DegreeOfSuccess.GreatSuccess:
				currentRank = SuccessRank.Rank2;
				break;
			case GameData.Player.DegreeOfSuccess.SuperGreatSuccess:
				currentRank = SuccessRank.Rank3;
				break;
			default:
				currentRank = SuccessRank.Rank1;
				break;
			}
		}

		void SetRarity(int value)
		{
			rarityNum = value;
			setRareStarPosition();
		}

		/// <summary>
		/// Returns to Idle and hides every level-up label; success labels and stars keep their
		/// current visibility.
		/// </summary>
		public void SkipAnimation()
		{
			animator.Play("Idle", 0, 0f);

			for(int i = 0; i < levelUpLabelList.Count; i++)
			{
				levelUpLabelList[i].gameObject.SetActive(false);
			}
		}

		public enum SuccessRank
		{
			Rank1,
			Rank2,
			Rank3,
		}
	}
}
