/*
 * Shows the player's character decks as three side-by-side pages (previous, current and next) and
 * slides between them. Init stores the detail callbacks, builds the pages once and then calls
 * Refresh. Refresh fills each page from the deck collection, returns every page to rest and
 * updates the cost and team-number labels. The status and skill toggle buttons switch the cards on
 * all three pages at once. A slide blocks input and any second slide until its completion handler
 * resets the pages to rest and hands control back through the caller's callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class BattleDeckSelectTeamUnitWidget : Widget
	{
		public RectTransform frame;
		public UIText onSkillLabel;
		public UIImage onSkill;
		public UIText switchSkillLabel;
		public UIButton switchSkill;
		public UIText onStatusLabel;
		public UIImage onStatus;
		public UIText switchStatusLabel;
		public UIButton switchStatus;
		public RectTransform switchButton;
		public UIText teamNumberValue;
		public RectTransform deckNum;
		public RectTransform characterFriend;
		public RectTransform character3;
		public RectTransform character2;
		public UIImage bg;
		public UIText emptyLabel;
		public RectTransform empty;
		public UIImage illustration;
		public CommonIconWidget weaponIcon;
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
		public UIText helperLvLimitLabel;
		public UIImage helperLvLimit;
		public UIImage helperIcon;
		public RectTransform status;
		public UIText weaponSkillName;
		public UIText weaponSkillLabel;
		public CommonButtonWidget weaponSkillInfo;
		public UIText charaPassiveSkillName;
		public UIText charaPassiveSkillLabel;
		public UIText charaActiveSkillName;
		public UIText charaActiveSkillLabel;
		public CommonButtonWidget charaSkillInfo;
		public RectTransform skill;
		public RectTransform character1;
		public RectTransform characters;
		public UIText deckTotalCostValue;
		public RectTransform costoverWarning;

		private const int CREATE_DECK_UNIT_NUM = 3;
		/// <summary>
		/// Number of status cards cloned into each deck page.
		/// </summary>
		private const int DECK_CHARACTER_MAX = 4;
		private const float SLIDE_ANIMATION_TIME_IN_SEC = 0.45f;
		private const LeanTweenType SLIDE_ANIMATION_TYPE = LeanTweenType.easeOutQuad;
    	/// <summary>
    	/// Non-null while a slide runs. Only the incoming page's tween is held here; IsTweening
    	/// reads it and the completion handler clears it.
    	/// </summary>
    	private LTDescr slideTween;

		public UIBattleDeckSelectCharaStatusUnit charaStatusUnit;
		/// <summary>
		/// Three pages in fixed order: 0 is previous, 1 is current, 2 is next. At rest they sit at
		/// x -1920, 0 and 1920.
		/// </summary>
		private UIBattleDeckSelectDeckUnit[] charaDeckUnits;
		private BattleInfo battleInfo;
		private Action<ICharacter> onCharaDetail;
		private Action<IWeapon> onWeaponDetail;
		private Action<GameData.Helper> onHelperDetail;
		private Action<GameData.Weapon> onHelperWeaponDetail;

		/// <summary>
		/// Guards BuildPrefab, so later Init calls reuse the pages built the first time.
		/// </summary>
		private bool isInitialized = false;

		public void Init(BattleInfo battleInfo, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail, Action<GameData.Helper> onHelperDetail, Action<GameData.Weapon> onHelperWeaponDetail)
		{
			// Input is released on (re)initialisation, matching the release done when a slide
			// completes.
			GameSceneManager.Instance.GuardInput(false);

			this.battleInfo = battleInfo;
			this.onWeaponDetail = onWeaponDetail;
			this.onCharaDetail = onCharaDetail;
			this.onHelperDetail = onHelperDetail;
			this.onHelperWeaponDetail = onHelperWeaponDetail;
			switchSkill.onUpAction = ShowCharacterSkill;
			switchSkill.EnableDoubleClicks();
			switchStatus.onUpAction = ShowCharacterStatus;
			switchStatus.EnableDoubleClicks();

			// BuildPrefab reads the callback fields, so they must be stored first. The cloned
			// cards take the callbacks only on the first build; later Init calls do not rebind
			// them.
			BuildPrefab();
			Refresh();
		}

		public void BuildPrefab()
		{
			if(isInitialized)
				return;
			
			// The template card is hidden and serves only as the source for Instantiate. Its
			// clones are activated below.
			charaStatusUnit.gameObject.SetActive(false);
			charaDeckUnits = new UIBattleDeckSelectDeckUnit[3];
			for(var i = 0; i < charaDeckUnits.Length; i++){
				var cloneObject = new GameObject("deck"+(i+1));
				cloneObject.transform.SetParent(characters.transform, false);
				var rectTransform = cloneObject.AddComponent<RectTransform>();
				rectTransform.sizeDelta = new Vector2(1863.0f, 805.0f);
				rectTransform.anchoredPosition = new Vector2(0.0f, -25.0f);
				// One fixed row lays the four cards out left to right: 4 × 446 plus 3 × 15 spacing
				// is 1829, inside the 1863 page width.
				var gridLayoutGroup = cloneObject.AddComponent<GridLayoutGroup>();
				gridLayoutGroup.cellSize = new Vector2(446.0f, 564.0f);
				gridLayoutGroup.spacing = new Vector2(15.0f, 0.0f);
				gridLayoutGroup.childAlignment = TextAnchor.UpperCenter;
				gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
				gridLayoutGroup.constraintCount = 1;

				var deckUnit = cloneObject.AddComponent<UIBattleDeckSelectDeckUnit>();
				// Offset 1920 × (i − 1) gives -1920, 0 and 1920 for i = 0, 1, 2. This is the same
				// rest layout that MoveCharacterUnits restores.
				deckUnit.root.anchoredPosition = new Vector2(1920.0f*(i-1.0f), deckUnit.root.anchoredPosition.y);
				charaDeckUnits[i] = deckUnit;

				for(var j = 0; j < DECK_CHARACTER_MAX; j++){
					// Each clone gets both detail callback pairs and is registered at slot j of
					// its page.
					var clone = UnityEngine.Object.Instantiate(charaStatusUnit.gameObject) as GameObject;
					clone.transform.SetParent(cloneObject.transform, false);
					clone.SetActive(true);
					var cloneCharaStatusUnit = clone.GetComponent<UIBattleDeckSelectCharaStatusUnit>();
					cloneCharaStatusUnit.SetOnCharaDetail(onCharaDetail, onHelperDetail);
					cloneCharaStatusUnit.SetOnWeaponDetail(onWeaponDetail, onHelperWeaponDetail);
					deckUnit.SetCharacterStatusUnit(j, cloneCharaStatusUnit);
				}
			}
			isInitialized = true;
		}

		public void Refresh()
		{
			var currentDeckCollection = GameDataManager.Instance.player.characterDeckCollection;
			var currentDeck = currentDeckCollection.GetCurrentDeck();
			var i = 0;
			// The index wraps around both ends. With 5 decks and index 0, prev is 4 and next is 1.
			// With a single deck, prev, current and next are all 0. In that case every slot is
			// filled with that deck, because each check is tested on its own.
			var prevInx = currentDeckCollection.index-1 >= 0 ? currentDeckCollection.index-1 : currentDeckCollection.Count()-1;
			var nextInx = currentDeckCollection.index+1 < currentDeckCollection.Count() ? currentDeckCollection.index+1 : 0;
			// Decks are matched by position, so a running index i is kept alongside the
			// enumeration.
			foreach(var deck in currentDeckCollection){
				if(i == prevInx){
					// The page gets the deck's position and the battle's helper; every page
					// receives the same helper.
					charaDeckUnits[0].Init(i, deck, battleInfo.helper);

				}
				if(i == currentDeckCollection.index){
					charaDeckUnits[1].Init(i, deck, battleInfo.helper);
				
				}
				if(i == nextInx){
					charaDeckUnits[2].Init(i, deck, battleInfo.helper);
				}
				i+=1;
			}

			// All cards go back to the status view and all pages back to rest. A Refresh after a
			// slide therefore shows the new current deck centred.
			ShowCharacterStatus();
			MoveCharacterUnits(Vector2.zero);
			// The cost shown is the current deck's cost against its own capacity.
			SetTotalCost(currentDeck.GetCost(), currentDeck.GetCapacity());

			//	チーム[n]/[m]
			var localizedText = MasterText.Localize("ui_chara_deck_team_number_format");
			// The team number is 1-based: index 0 in a collection of 5 passes 1 and 5 to the
			// format.
			teamNumberValue.text = string.Format(localizedText, currentDeckCollection.index+1, currentDeckCollection.Count());
		}

		/// <summary>
		/// Writes "current/max" and colours only current, and only when strictly above max. So
		/// 12/12 stays plain, while 13/12 gets the negative colour.
		/// </summary>
		public void SetTotalCost(int current, int max)
		{	
			string currentStr = current.ToString();
			if(current > max)
				currentStr = UIUtility.GetStringApendTagColorRGB(currentStr, UIUtility.NegativeColor);
			deckTotalCostValue.text = string.Format("{0}/{1}", currentStr, max.ToString());
		}

		/// <summary>
		/// Switches every card on all three pages to the status view. The status indicator is shown
		/// and the skill switch button is offered.
		/// </summary>
		void ShowCharacterStatus()
		{
			foreach(var each in charaDeckUnits){
				foreach(var unit in each.GetCharacterUnits()){
					unit.ShowCharacterStatus();
				}
			}
			onSkill.gameObject.SetActive(false);
			switchSkill.gameObject.SetActive(true);
			onStatus.gameObject.SetActive(true);
			switchStatus.gameObject.SetActive(false);
		}

		/// <summary>
		/// Mirror of ShowCharacterStatus: every card shows skills, the skill indicator is shown and
		/// the status switch button is offered.
		/// </summary>
		void ShowCharacterSkill()
		{
			foreach(var each in charaDeckUnits){
				foreach(var unit in each.GetCharacterUnits()){
					unit.ShowCharacterSkill();
				}
			}
			onSkill.gameObject.SetActive(true);
			switchSkill.gameObject.SetActive(false);
			onStatus.gameObject.SetActive(false);
			switchStatus.gameObject.SetActive(true);
		}


		/// <summary>
		/// True from the start of a slide until its completion handler runs.
		/// </summary>
		public bool IsTweening()
		{
			return slideTween != null;
		}
		/// <summary>
		/// Puts each page at 1920 × (i − 1) plus vec, keeping its y. Vector2.zero restores -1920,
		/// 0, 1920.
		/// </summary>
		public void MoveCharacterUnits(Vector2 vec)
		{
			for(var i = 0; i < charaDeckUnits.Length; i++){
				charaDeckUnits[i].root.anchoredPosition = new Vector2(1920.0f*(i-1.0f), charaDeckUnits[i].root.anchoredPosition.y) + vec;
			}
		}

		/// <summary>
		/// Slides the next page (index 2) from 1920 to 0 and the current page from 0 to -1920 over
		/// 0.45 s. The call is ignored while another slide runs.
		/// </summary>
		public void StartSlideInNectDeckTween(Action onComplete)
		{
			if(IsTweening())
				return;

			// Input stays blocked until the completion handler releases it.
			GameSceneManager.Instance.GuardInput(true);

			// The toggles are set to the status view, but only the incoming page's cards are
			// switched below.
			onSkill.gameObject.SetActive(false);
			switchSkill.gameObject.SetActive(true);
			onStatus.gameObject.SetActive(true);
			switchStatus.gameObject.SetActive(false);

			var currInx = 1;
			var nextInx = 2;
			charaDeckUnits[nextInx].ShowCharacterStatus();
			// Both tweens start together with the same time and ease, so only this one's
			// completion is tracked.
			slideTween = LeanTween.moveLocalX(charaDeckUnits[nextInx].root.gameObject, 0.0f, SLIDE_ANIMATION_TIME_IN_SEC)
				.setEase(SLIDE_ANIMATION_TYPE)
				.setOnComplete(() => {
					// Pages snap back to rest before the callback, so a following Refresh starts
					// from the rest layout. slideTween is cleared before onComplete, so the
					// callback may start another slide.
					MoveCharacterUnits(Vector2.zero);
					GameSceneManager.Instance.GuardInput(false);
					slideTween = null;
					onComplete();
				});
			LeanTween.moveLocalX(charaDeckUnits[currInx].root.gameObject, -1920.0f, SLIDE_ANIMATION_TIME_IN_SEC)
				.setEase(SLIDE_ANIMATION_TYPE);
		}
		/// <summary>
		/// Mirror of the next-deck slide: the previous page (index 0) comes in from -1920 and the
		/// current page leaves toward 1920.
		/// </summary>
		public void StartSlideInPrevDeckTween(Action onComplete)
		{
			if(IsTweening())
				return;

			GameSceneManager.Instance.GuardInput(true);

			onSkill.gameObject.SetActive(false);
			switchSkill.gameObject.SetActive(true);
			onStatus.gameObject.SetActive(true);
			switchStatus.gameObject.SetActive(false);

			var currInx = 1;
			var prevInx = 0;
			charaDeckUnits[prevInx].ShowCharacterStatus();
			slideTween = LeanTween.moveLocalX(charaDeckUnits[prevInx].root.gameObject, 0.0f, SLIDE_ANIMATION_TIME_IN_SEC)
				.setEase(SLIDE_ANIMATION_TYPE)
				.setOnComplete(() => {
					MoveCharacterUnits(Vector2.zero);
					GameSceneManager.Instance.GuardInput(false);
					slideTween = null;
					onComplete();
				});
			LeanTween.moveLocalX(charaDeckUnits[currInx].root.gameObject, 1920.0f, SLIDE_ANIMATION_TIME_IN_SEC)
				.setEase(SLIDE_ANIMATION_TYPE);
		}
	}
}
