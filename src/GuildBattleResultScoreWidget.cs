/*
 * Shows the guild battle score screen: quest difficulty, up to ten rows of defeated enemies, the
 * party's icons, and three counters (score, survival bonus and total) that tween up from zero.
 * Initialize stores the targets, builds the character and enemy rows and wires up the next button.
 * The Animator plays "ShowStart" and "HideStart", and the public Play methods run the counters.
 * PlayCharaLiveBonusValue also reveals the party icons one by one. PlayTotalScoreValue fades in
 * the next button when it completes; pressing that button runs the caller's action, plays
 * "HideStart" and deactivates the widget.
 */
using static Jalsato.Service.Noraneco.BattleScene;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Noraneco.Map;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class GuildBattleResultScoreWidget : Widget
	{
		/// <summary>
		/// Added at runtime to an enemy row. It finds child objects by path and fills in the point
		/// text, kill count and icon, skipping any child that is missing.
		/// </summary>
		private class Enemy : MonoBehaviour
		{
			public UIText point;

			public UIText num;

			public CommonIconWidget icon;

			public void Init(Jalsato.Service.Noraneco.Master.Object.Element masterObject, Jalsato.Service.Noraneco.Master.Asset.Element masterAsset, Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon, int point, int num)
			{
				Transform enemyPointTransform = base.transform.Find("enemyPoint");
				if (enemyPointTransform != null)
				{
					this.point = enemyPointTransform.GetComponent<UIText>();
					this.point.text = point + "pt";
				}
				Transform enemyNumTransform = base.transform.Find("enemyNum");
				if (enemyNumTransform != null)
				{
					this.num = enemyNumTransform.GetComponent<UIText>();
					this.num.text = num.ToString();
				}
				Transform iconTransform = base.transform.Find("charaIcon/commonIcon");
				if (iconTransform != null)
				{
					icon = iconTransform.GetComponent<CommonIconWidget>();
					if (icon == null)
					{
						return;
					}
					// Officer assets get a character icon with no rarity shown; other assets get a
					// soldier icon built from the object's id and element.
					if (masterAsset.IsOfficer())
					{
						icon.InitializeCharacterMode(masterObject);
						icon.HideRarity();
					}
					else
					{
						icon.InitializeSoldierMode(masterObject.id, masterObject.element);
					}
				}
			}
		}

		public UIImage bg;

		public UIText totalScoreValue;

		public UIText totalScoreTItle;

		public RectTransform totalScore;

		public UIText charaLiveBonusValue;

		public CommonIconWidget charaIcon3;

		public CommonIconWidget charaIcon2;

		public CommonIconWidget charaIcon1;

		public UIText charaLiveBonusTitle;

		public RectTransform charaLiveBonus;

		public UIText scoreValue;

		public UIText scoreTitle;

		public RectTransform score;

		public RectTransform enemy10;

		public RectTransform enemy9;

		public RectTransform enemy8;

		public RectTransform enemy7;

		public RectTransform enemy6;

		public RectTransform enemy5;

		public RectTransform enemy4;

		public RectTransform enemy3;

		public RectTransform enemy2;

		public UIText enemyOtherNum;

		public UIText enemyOtherMultiply;

		public UIText enemyOtherPoint;

		public RectTransform enemyOther;

		public UIText enemyNum;

		public UIText enemyMultiply;

		public UIText enemyPoint;

		public CommonIconWidget charaIcon;

		public RectTransform enemy1;

		public UIText enemyTitle;

		public RectTransform enemy;

		public UIText difficultyValue;

		public UIText difficultyLabel;

		public RectTransform difficulty;

		public UIText questTitle;

		public RectTransform questInfo;

		public UIText titleEnglish;

		public UIText tItleJapanese;

		public RectTransform title;

		public CommonButtonWidget next;

		public Action hideStartEnd;

		private Animator animator;

		private int fromScoreValue;

		private int fromCharaLiveBonusValue;

		private int fromTotalScoreValue;

		/// <summary>
		/// Defaults only; Initialize replaces all three targets and sets every starting value to 0.
		/// </summary>
		private int toScoreValue = 9999999;

		private int toCharaLiveBonusValue = 9876543;

		private int toTotalScoreValue = 8999999;

		private BattleInfo battleInfo;

		private List<CommonIconWidget> charaIcons;

		private Action onPlayCharaLiveBonus;

		private UIText noKillText;

		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void OnEntryAnimation()
		{
			Init();
			animator.Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			animator.Play("HideStart", 0, 0f);
		}

		private void Init()
		{
			// The counters show their starting values, which are 0 after Initialize, and the next
			// button stays invisible until ShowNextButton runs.
			scoreValue.text = fromScoreValue.ToString("N0");
			totalScoreValue.text = fromTotalScoreValue.ToString("N0");
			next.GetComponent<CanvasGroup>().alpha = 0f;
		}

		public void OnShowIdleEnd()
		{
		}

		public void OnHideStartEnd()
		{
			// hideStartEnd is called without a null check, so it must be assigned before
			// OnHideStartEnd runs.
			hideStartEnd();
		}

		public void PlayScoreValue()
		{
			// Counts from the start value to the target over 0.4 s. N0 rounds the float and adds
			// group separators, so 1234567.4 shows as 1,234,567 in a culture that groups digits
			// with commas.
			LeanTween.value(base.gameObject, fromScoreValue, toScoreValue, 0.4f).setEase(LeanTweenType.linear).setOnUpdate(delegate(float val, object obj)
			{
				scoreValue.text = val.ToString("N0");
			});
		}

		public void PlayCharaLiveBonusValue()
		{
			if (onPlayCharaLiveBonus != null)
			{
				onPlayCharaLiveBonus();
			}
			// Same count-up, but shown as a percentage with a leading plus sign.
			LeanTween.value(base.gameObject, fromCharaLiveBonusValue, toCharaLiveBonusValue, 0.4f).setEase(LeanTweenType.linear).setOnUpdate(delegate(float val, object obj)
			{
				charaLiveBonusValue.text = "+" + val.ToString("N0") + "%";
			});
		}

		public void PlayTotalScoreValue()
		{
			// Finishing the total count starts the fade-in of the next button.
			LeanTween.value(base.gameObject, fromTotalScoreValue, toTotalScoreValue, 0.4f).setEase(LeanTweenType.linear).setOnUpdate(delegate(float val, object obj)
			{
				totalScoreValue.text = val.ToString("N0");
			}).setOnComplete((Action)ShowNextButton);
		}

		public void ShowNextButton()
		{
			// Waits 0.2 s, then fades the button's CanvasGroup in over 0.4 s.
			LeanTween.value(base.gameObject, 0f, 1f, 0.4f).setDelay(0.2f).setEase(LeanTweenType.easeInOutQuart)
				.setOnUpdate(delegate(float val, object obj)
				{
					next.GetComponent<CanvasGroup>().alpha = val;
				});
		}

		public void HideNextButton()
		{
			LeanTween.value(base.gameObject, 1f, 0f, 0.2f).setEase(LeanTweenType.easeInOutQuart).setOnUpdate(delegate(float val, object obj)
			{
				next.GetComponent<CanvasGroup>().alpha = val;
			});
		}

		public void Initialize(BattleInfo battleInfo, BattleScene.ServerResult resultData, List<Jalsato.Service.Noraneco.Map.MapEngine.FieldObjectStatus> charaStatus, Action onUpAction)
		{
			this.battleInfo = battleInfo;
			// The quest title is set only when the battle has a story episode; the difficulty
			// label is always set.
			if (battleInfo.masterStoryEpisode != null)
			{
				questTitle.text = UIGuildUtility.GetGuildBattleDifficultyText(resultData.result.questLevel);
			}
			difficultyValue.text = battleInfo.GetDifficulty().ToString();
			SetScore(0, resultData.result.score);
			SetCharaLiveBonus(0, resultData.result.deadCountBonus);
			SetTotalBonus(0, resultData.result.totalScore);
			next.button.onUpAction = delegate
			{
				if (onUpAction != null)
				{
					onUpAction();
				}
				// The button is made non-interactable first so a second press cannot run the
				// action again before the widget deactivates.
				next.button.interactable = false;
				OnExitAnimation();
				base.gameObject.SetActive(false);
			};
			InitializeCharacter(charaStatus, battleInfo.serverData.player.characters);
			InitializeEnemy(resultData.result.killObjects);
		}

		/// <summary>
		/// Needs charaStatus. When it is null nothing is set up, and the icon reveal never runs
		/// because onPlayCharaLiveBonus stays unset.
		/// </summary>
		private void InitializeCharacter(List<Jalsato.Service.Noraneco.Map.MapEngine.FieldObjectStatus> charaStatus, Jalsato.Service.Noraneco.GameData.Battle.Character[] serverCharacters)
		{
			if (charaStatus == null)
			{
				Debug.LogError("charaStatus is null");
				return;
			}
			charaIcons = new List<CommonIconWidget>
			{
				charaIcon1,
				charaIcon2,
				charaIcon3
			};
			int num = 0;
			foreach (Jalsato.Service.Noraneco.GameData.Battle.Character character in serverCharacters)
			{
				// The slot index advances only for non-helper characters, so the next character
				// reuses a helper's slot: for A, helper H, B the slots are A→0, H→1, B→1.
				// charaStatus is read by slot, and a slot is greyed out when its hp percent is 0
				// or less.
				if (character != null && num < charaIcons.Count)
				{
					CommonIconWidget commonIconWidget = charaIcons[num];
					if (commonIconWidget != null)
					{
						commonIconWidget.InitializeCharacterMode(character.masterObjectId, true);
						commonIconWidget.HideExtraInfo();
						commonIconWidget.grayout.gameObject.SetActive(charaStatus[num].hpPercent <= 0);
					}
					if (!character.helper)
					{
						num++;
					}
				}
			}
			// All three icon frames start hidden; CoroutinePlayCharaLiveIcon shows them later.
			for (int j = 0; j < 3; j++)
			{
				charaIcons[j].transform.parent.gameObject.SetActive(false);
			}
			onPlayCharaLiveBonus = PlayCharaLiveIcon;
		}

		/// <summary>
		/// Fills up to ten rows, in kill order, with non-gimmick kills that have object, weapon and
		/// asset master data; kills missing any of these are dropped. Gimmick kills and kills
		/// beyond the tenth row only add their counts to num2.
		/// </summary>
		private void InitializeEnemy(List<KillObject> killObjects)
		{
			List<GameObject> list = new List<GameObject>
			{
				enemy1.gameObject,
				enemy2.gameObject,
				enemy3.gameObject,
				enemy4.gameObject,
				enemy5.gameObject,
				enemy6.gameObject,
				enemy7.gameObject,
				enemy8.gameObject,
				enemy9.gameObject,
				enemy10.gameObject
			};
			int num = 0;
			int num2 = 0;
			foreach (KillObject killObject in killObjects)
			{
				Jalsato.Service.Noraneco.Master.Object.Element element = Jalsato.Service.Noraneco.Master.Object.Get(killObject.masterObjectId);
				if (element == null)
				{
					continue;
				}
				Jalsato.Service.Noraneco.Master.Weapon.Element element2 = Jalsato.Service.Noraneco.Master.Weapon.Get(element.masterWeaponId);
				Jalsato.Service.Noraneco.Master.Asset.Element element3 = Jalsato.Service.Noraneco.Master.Asset.Get(element.masterAssetId);
				if (element3 != null && element2 != null)
				{
					if (num < list.Count && !element3.IsGimmick())
					{
						Enemy enemy = list[num].AddComponent<Enemy>();
						enemy.Init(element, element3, element2, killObject.point, killObject.count);
						num++;
					}
					else
					{
						num2 += killObject.count;
					}
				}
			}
			for (int i = num; i < list.Count; i++)
			{
				list[i].SetActive(false);
			}
			// The "other" row appears only when there are leftover kills and a free row, and it
			// takes the position of the first unused row. With twelve plain kills, all ten rows
			// fill and the two leftover counts are not shown.
			if (num2 > 0 && num <= list.Count - 1)
			{
				Transform transform = enemyOther.transform.Find("enemyOtherNum");
				if (transform != null)
				{
					UIText component = transform.GetComponent<UIText>();
					if (component != null)
					{
						component.text = num2.ToString();
					}
					enemyOther.transform.position = list[num].transform.position;
				}
			}
			else
			{
				enemyOther.gameObject.SetActive(false);
			}
			Transform noKillTransform = base.transform.Find("noKill");
			if (noKillTransform != null)
			{
				// The no-kill message shows only when no enemy row was filled.
				noKillTransform.gameObject.SetActive(num == 0);
			}
		}

		public void PlayTotalExpValue()
		{
		}

		private void PlayCharaLiveIcon()
		{
			StartCoroutine(CoroutinePlayCharaLiveIcon());
		}

		/// <summary>
		/// Waits 0.1 s, then shows one icon frame every 0.1 s for each non-null character, helpers
		/// included, up to three.
		/// </summary>
		private IEnumerator CoroutinePlayCharaLiveIcon()
		{
			yield return new WaitForSeconds(0.1f);
			int chInterval = 0;
			Jalsato.Service.Noraneco.GameData.Battle.Character[] characters = battleInfo.serverData.player.characters;
			foreach (Jalsato.Service.Noraneco.GameData.Battle.Character chara in characters)
			{
				if (chara != null && chInterval < charaIcons.Count)
				{
					charaIcons[chInterval].transform.parent.gameObject.SetActive(true);
					chInterval++;
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		public void PlayClearTimeBonusValue()
		{
		}

		private void SetScore(int from, int to)
		{
			fromScoreValue = from;
			toScoreValue = to;
		}

		private void SetCharaLiveBonus(int from, int to)
		{
			fromCharaLiveBonusValue = from;
			toCharaLiveBonusValue = to;
		}

		private void SetTotalBonus(int from, int to)
		{
			fromTotalScoreValue = from;
			toTotalScoreValue = to;
		}
	}
}
