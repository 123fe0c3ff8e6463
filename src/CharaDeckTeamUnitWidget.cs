/*
 * Shows a three-page carousel of character decks: the previous, current and next deck sit side by
 * side, 1920 units apart, so a slide brings a neighbour into view. Init wires the status/skill
 * toggle, builds the three pages once through BuildPrefab, then calls Refresh. Refresh fills the
 * pages from the player's deck collection, sets the team number and total cost, and puts the pages
 * back in their slots. The slide tweens move the centre page out and a neighbour in. On completion
 * they snap all pages back to their slots and run onComplete, so the new neighbours only appear
 * after Refresh runs again. slideTween is the busy flag: while it is set, new slides are ignored
 * and input stays guarded.
 */
using UnityEngine;
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class CharaDeckTeamUnitWidget : Widget
	{
		public RectTransform frame;
		public RectTransform unitAllEmpty;
		public UIText onSkillLabel;
		public UIImage onSkill;
		public UIText switchSkillLabel;
		public UIButton switchSkill;
		public UIText onStatusLabel;
		public UIImage onStatus;
		public UIText switchStatusLabel;
		public UIButton switchStatus;
		public RectTransform switchButton;
		public UIText totalCostValue;
		public UIText totalCostLabel;
		public UIText teamNumberValue;
		public RectTransform deckTotalCost;
		public RectTransform character3;
		public RectTransform character2;
		public CommonButtonWidget charaEmptyChange;
		public UIText emptyLabel;
		public RectTransform empty;
		public UIText weaponSkillName;
		public UIText weaponSkillLabel;
		public CommonButtonWidget weaponSkillInfo;
		public UIText charaPassiveSkillName;
		public UIText charaPassiveSkillLabel;
		public UIText charaActiveSkillName;
		public UIText charaActiveSkillLabel;
		public CommonButtonWidget charaSkillInfo;
		public RectTransform skill;
		public UIImage illustration;
		public CommonIconWidget weaponIcon;
		public UIText costValue;
		public UIImage costLabel;
		public UIImage rare;
		public UIText charaName;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText spChargeValue;
		public UIText spChargeLabel;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText hpValue;
		public UIText hpLabel;
		public UIText lvValue;
		public CommonButtonWidget weaponChange;
		public CommonButtonWidget characterChange;
		public RectTransform buttons;
		public RectTransform status;
		public RectTransform character1;
		public RectTransform characters;

		private const int DECK_CHARACTER_MAX = 3;
		private const int CREATE_DECK_UNIT_NUM = 3;
		private const float SLIDE_ANIMATION_TIME_IN_SEC = 0.45f;
		private const LeanTweenType SLIDE_ANIMATION_TYPE = LeanTweenType.easeOutQuad;
		/// <summary>
		/// Holds the incoming page's tween. It is non-null only while a slide runs and is cleared
		/// in the completion callback, which is what IsTweening reports.
		/// </summary>
		private LTDescr slideTween = null;

		/// <summary>
		/// Index 0 shows the previous deck, 1 the current and 2 the next. BuildPrefab replaces
		/// whatever array is assigned here with three generated pages.
		/// </summary>
		public UICharaDeckCharaDeckUnit[] charaDeckUnits;

		/// <summary>
		/// Template for one character slot. BuildPrefab hides it and clones it three times for each
		/// page.
		/// </summary>
		public CommonLordStatusWidget charaStatusUnit;

		/// <summary>
		/// Kept so Refresh can hand the detail callbacks to every page each time it reinitializes
		/// them.
		/// </summary>
		private Action<ICharacter> onCharaDetail;
		private Action<IWeapon> onWeaponDetail;

		public GameObject lockIcon;

		/// <summary>
		/// Set by BuildPrefab so the pages are created only once, however often Init runs.
		/// </summary>
		private bool isInitialized = false;

		/// <summary>
		/// Order matters: BuildPrefab must create the pages before Refresh, because Refresh indexes
		/// charaDeckUnits[0], [1] and [2] directly.
		/// </summary>
		public void Init(Action<int, ICharacter> onCharaChangeButtonUp, Action<int, IWeapon> onWeaponChangeButtonUp, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail)
		{
			this.onCharaDetail = onCharaDetail;
			this.onWeaponDetail = onWeaponDetail;
			unitAllEmpty.gameObject.SetActive(false);
			// Clears the input guard, the same guard the slide tweens raise while they animate.
			SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
			switchSkill.onUpAction = new Action(ShowCharacterSkill);
			switchSkill.EnableDoubleClicks();
			switchStatus.onUpAction = new Action(ShowCharacterStatus);
			switchStatus.EnableDoubleClicks();
			ShowCharacterStatus();
			BuildPrefab();
			Refresh(onCharaChangeButtonUp, onWeaponChangeButtonUp);
		}

		/// <summary>
		/// The two change callbacks are not stored; they go straight into each page's Init along
		/// with the stored detail callbacks.
		/// </summary>
		public void Refresh(Action<int, ICharacter> onCharaChange, Action<int, IWeapon> onWeaponChange)
		{
			ICharacterDeckCollection characterDeckCollection = GameDataManager.Instance.player.characterDeckCollection;
			ICharacterDeck currentDeck = characterDeckCollection.GetCurrentDeck();
			// Counts each deck's position in enumeration order so it can be matched against the
			// collection's index and its neighbours.
			int deckIndex = 0;
			// Wraps around both ways: with 4 decks and index 0, prev is 3 and next is 1. With a
			// single deck, prev, current and next are all 0, so every unit is initialized with
			// that deck.
			int prevIndex = ((characterDeckCollection.index - 1 >= 0) ? (characterDeckCollection.index - 1) : (characterDeckCollection.Count() - 1));
			int nextIndex = ((characterDeckCollection.index + 1 >= characterDeckCollection.Count()) ? 0 : (characterDeckCollection.index + 1));
			// The three checks are independent rather than else-if, so one deck can fill several
			// pages. With two decks and index 0, prev and next are both 1, so pages 0 and 2 get
			// the same deck.
			foreach (ICharacterDeck item in characterDeckCollection)
			{
				if (deckIndex == prevIndex)
				{
					charaDeckUnits[0].Init(item, onCharaChange, onWeaponChange, onCharaDetail, onWeaponDetail);
				}
				if (deckIndex == characterDeckCollection.index)
				{
					charaDeckUnits[1].Init(item, onCharaChange, onWeaponChange, onCharaDetail, onWeaponDetail);
				}
				if (deckIndex == nextIndex)
				{
					charaDeckUnits[2].Init(item, onCharaChange, onWeaponChange, onCharaDetail, onWeaponDetail);
				}
				deckIndex++;
			}
			string format = MasterText.Localize("ui_chara_deck_team_number_format");
			// The team number is shown 1-based: index 2 in a collection of 5 passes 3 and 5 to the
			// localized format.
			teamNumberValue.text = $"{string.Format(format, characterDeckCollection.index + 1, characterDeckCollection.Count())}";
			SetTotalCost(currentDeck.GetCost(), currentDeck.GetCapacity());
			ShowCharacterStatus();
			// A zero offset puts the pages at x = -1920, 0 and 1920.
			MoveCharacterUnits(Vector2.zero);
			UpdateLockState();
		}

		private void UpdateLockState()
		{
			// Hidden first; each character slot's UpdateLockState is then handed the icon.
			lockIcon.gameObject.SetActive(false);
			UICharaDeckCharaDeckUnit[] deckUnits = charaDeckUnits;
			foreach (UICharaDeckCharaDeckUnit deckUnit in deckUnits)
			{
				var characterUnits = deckUnit.GetCharacterUnits();
				foreach (CommonLordStatusWidget widget in characterUnits)
				{
					widget.UpdateLockState(lockIcon);
				}
			}
		}

		/// <summary>
		/// Shows "current/max", colouring only the current value when it exceeds the cap. 12 and 10
		/// give a negative-coloured "12" then "/10"; 10 and 10 stay uncoloured.
		/// </summary>
		public void SetTotalCost(int current, int max)
		{
			string text = current.ToString();
			if (current > max)
			{
				text = UIUtility.AddColorTag(text, UIUtility.NegativeColor);
			}
			totalCostValue.text = $"{text}/{max.ToString()}";
		}

		/// <summary>
		/// Puts every slot on all three pages into status view. It then shows the status marker and
		/// the button that switches to skills; ShowCharacterSkill is its mirror image.
		/// </summary>
		private void ShowCharacterStatus()
		{
			UICharaDeckCharaDeckUnit[] deckUnits = charaDeckUnits;
			foreach (UICharaDeckCharaDeckUnit deckUnit in deckUnits)
			{
				var characterUnits = deckUnit.GetCharacterUnits();
				foreach (CommonLordStatusWidget commonLordStatusWidget in characterUnits)
				{
					commonLordStatusWidget.ShowCharacterStatus();
				}
			}
			onSkill.gameObject.SetActive(value: false);
			switchSkill.gameObject.SetActive(value: true);
			onStatus.gameObject.SetActive(value: true);
			switchStatus.gameObject.SetActive(value: false);
		}

		private void ShowCharacterSkill()
		{
			UICharaDeckCharaDeckUnit[] deckUnits = charaDeckUnits;
			foreach (UICharaDeckCharaDeckUnit deckUnit in deckUnits)
			{
				var characterUnits = deckUnit.GetCharacterUnits();
				foreach (CommonLordStatusWidget commonLordStatusWidget in characterUnits)
				{
					commonLordStatusWidget.ShowCharacterSkill();
				}
			}
			onSkill.gameObject.SetActive(value: true);
			switchSkill.gameObject.SetActive(value: false);
			onStatus.gameObject.SetActive(value: false);
			switchStatus.gameObject.SetActive(value: true);
		}

		public bool IsTweening()
		{
			return slideTween != null;
		}

		/// <summary>
		/// Puts page i at x = 1920*(i-1) plus vec and keeps each y, so all three move together. A
		/// vec of (-300, 0) gives -2220, -300 and 1620.
		/// </summary>
		public void MoveCharacterUnits(Vector2 vec)
		{
			for (int i = 0; i < charaDeckUnits.Length; i++)
			{
				charaDeckUnits[i].rectTransform.anchoredPosition = new Vector2(1920 * (i - 1), charaDeckUnits[i].rectTransform.anchoredPosition.y) + vec;
			}
		}

		/// <summary>
		/// Ignored while a slide is running. It guards input, resets the header toggle to status
		/// and puts the incoming page in status view. It then tweens the next page to 0 and the
		/// current page to -1920 over 0.45 s.
		/// </summary>
		public void StartSlideInNextDeckTween(Action onComplete)
		{
			if (IsTweening())
			{
				return;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
			onSkill.gameObject.SetActive(value: false);
			switchSkill.gameObject.SetActive(value: true);
			onStatus.gameObject.SetActive(value: true);
			switchStatus.gameObject.SetActive(value: false);
			int currentUnitIndex = 1;
			int nextUnitIndex = 2;
			charaDeckUnits[nextUnitIndex].ShowCharacterStatus();
			// Only the incoming page's tween is stored and carries the callback. The outgoing
			// tween uses the same duration and ease, so both end together.
			slideTween = LeanTween.moveLocalX(charaDeckUnits[nextUnitIndex].gameObject, 0f, 0.45f).setEase(LeanTweenType.easeOutQuad).setOnComplete((Action)delegate
			{
				// Snaps all pages back to their base slots. Page 1 is at 0 again but still holds
				// the old current deck until Refresh reloads the contents.
				for (int i = 0; i < 3; i++)
				{
					charaDeckUnits[i].rectTransform.anchoredPosition = new Vector2(1920 * (i - 1), charaDeckUnits[i].rectTransform.anchoredPosition.y);
				}
				SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
				slideTween = null;
				// Runs after the guard is released and slideTween is cleared, so onComplete may
				// start another slide right away.
				onComplete();
			});
			LeanTween.moveLocalX(charaDeckUnits[currentUnitIndex].gameObject, -1920f, 0.45f).setEase(LeanTweenType.easeOutQuad);
		}

		/// <summary>
		/// Mirror of the next-deck slide: the previous page tweens to 0 and the current page to
		/// 1920.
		/// </summary>
		public void StartSlideInPrevDeckTween(Action onComplete)
		{
			if (IsTweening())
			{
				return;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
			onSkill.gameObject.SetActive(value: false);
			switchSkill.gameObject.SetActive(value: true);
			onStatus.gameObject.SetActive(value: true);
			switchStatus.gameObject.SetActive(value: false);
			int currentUnitIndex = 1;
			int prevUnitIndex = 0;
			charaDeckUnits[prevUnitIndex].ShowCharacterStatus();
			slideTween = LeanTween.moveLocalX(charaDeckUnits[prevUnitIndex].gameObject, 0f, 0.45f).setEase(LeanTweenType.easeOutQuad).setOnComplete((Action)delegate
			{
				for (int i = 0; i < 3; i++)
				{
					charaDeckUnits[i].rectTransform.anchoredPosition = new Vector2(1920 * (i - 1), charaDeckUnits[i].rectTransform.anchoredPosition.y);
				}
				SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
				slideTween = null;
				onComplete();
			});
			LeanTween.moveLocalX(charaDeckUnits[currentUnitIndex].gameObject, 1920f, 0.45f).setEase(LeanTweenType.easeOutQuad);
		}

		/// <summary>
		/// Creates three pages under characters, each anchored to fill it. Each page is a one-row
		/// grid of 536×704 cells, spaced 35 apart with 30 top padding, holding three clones of the
		/// template.
		/// </summary>
		public void BuildPrefab()
		{
			if (isInitialized)
			{
				return;
			}
			charaStatusUnit.gameObject.SetActive(value: false);
			charaDeckUnits = new UICharaDeckCharaDeckUnit[3];
			for (int i = 0; i < charaDeckUnits.Length; i++)
			{
				GameObject deckObject = new GameObject("deck" + (i + 1));
				deckObject.transform.SetParent(characters.transform, false);
				RectTransform rectTransform = deckObject.AddComponent<RectTransform>();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.sizeDelta = Vector2.zero;
				rectTransform.anchoredPosition = Vector2.zero;
				UnityEngine.UI.GridLayoutGroup gridLayoutGroup = deckObject.AddComponent<UnityEngine.UI.GridLayoutGroup>();
				gridLayoutGroup.cellSize = new Vector2(536f, 704f);
				gridLayoutGroup.spacing = new Vector2(35f, 0f);
				gridLayoutGroup.childAlignment = TextAnchor.UpperCenter;
				gridLayoutGroup.constraint = UnityEngine.UI.GridLayoutGroup.Constraint.FixedRowCount;
				gridLayoutGroup.constraintCount = 1;
				RectOffset padding = new RectOffset
				{
					top = 30,
					bottom = 0,
					left = 0,
					right = 0
				};
				gridLayoutGroup.padding = padding;
				UICharaDeckCharaDeckUnit deckUnit = deckObject.AddComponent<UICharaDeckCharaDeckUnit>();
				// The initial x positions match the slot layout: -1920, 0 and 1920.
				deckUnit.rectTransform.anchoredPosition = new Vector2(1920 * (i - 1), deckUnit.rectTransform.anchoredPosition.y);
				deckUnit.charaStatusUnits = new CommonLordStatusWidget[3];
				for (int j = 0; j < 3; j++)
				{
					// The template was deactivated above, so each clone starts inactive and must
					// be activated below.
					GameObject charaObject = UnityEngine.Object.Instantiate(charaStatusUnit.gameObject);
					charaObject.name = "character" + (j + 1);
					charaObject.transform.SetParent(deckObject.transform, worldPositionStays: false);
					charaObject.SetActive(value: true);
					deckUnit.charaStatusUnits[j] = charaObject.GetComponent<CommonLordStatusWidget>();
				}
				deckUnit.gameObject.SetActive(value: true);
				deckUnit.gameObject.transform.SetParent(deckUnit.transform, false);
				charaDeckUnits[i] = deckUnit;
			}
			isInitialized = true;
		}
	}
}
