/*
 * Drives the deck screen, where the player cycles through character decks and picks a slot whose
 * character or weapon to change. Arrow buttons and left/right swipes start a slide tween on the
 * team-unit widget. Only when the tween finishes does the deck index wrap, the new current deck
 * get committed, the units get refreshed and the indicator move. Pressing a unit's button stores
 * the slot index and a Result, then calls the callback given to Init. The caller then reads
 * selectedCharacterIndex, selectedCharacter and result. Init must run before any input arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	
	public class CharaDeckController : NoranecoViewController
	{
		public CharaDeckTeamUnitWidget teamUnitWidget;
		public CharaDeckArrowWidget arrowWidget;
		public CharaDeckIndicatorWidget indicatorWidget;
		public UISwipe swipe;

		public int selectedCharacterIndex { get; private set; }
		public CharaDeckController.Result result { get; private set; }

		/// <summary>
		/// This is looked up in the current deck on every read, so after a deck switch it returns
		/// whatever sits at the same slot in the new deck.
		/// </summary>
		public ICharacter selectedCharacter
		{
			get
			{
				return GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck().GetCharacter(selectedCharacterIndex);
			}
		}


		private Action onCharacterChange;
		private Action onWeaponChange;

		public enum Result
		{
			None,

			ChangeCharacter,
			ChangeWeapon,
			CharacterDetail,
			WeaponDetail,
		}

		/// <summary>
		/// A left swipe moves to the next deck and a right swipe to the previous one; any other
		/// direction is ignored.
		/// </summary>
		void OnSwipe(UISwipe.SwipeDirection dir)
		{
			if (dir == UISwipe.SwipeDirection.Left)
			{
				SetNextDeck();
			}
			else if (dir == UISwipe.SwipeDirection.Right)
			{
				SetPreviousDeck();
			}
		}

		/// <summary>
		/// Only the horizontal part of the drag is applied. The drag is skipped while a slide tween
		/// runs, so it cannot fight the animation.
		/// </summary>
		void OnDrag(Vector2 vec)
		{
			if (!teamUnitWidget.IsTweening())
			{
				teamUnitWidget.MoveCharacterUnits(new Vector2(vec.x, 0.0f));
			}
		}

		public void Init(
			Action onCharacterChange,
			Action onWeaponChange,
			Action<ICharacter> onCharaDetail,
			Action<IWeapon> onWeaponDetail
		)
		{
			this.onCharacterChange = onCharacterChange;
			this.onWeaponChange = onWeaponChange;
			// Resetting here keeps a result from an earlier visit from being read after re-entry.
			result = CharaDeckController.Result.None;

			teamUnitWidget.Init(
				OnCharacterChangeButtonUp,
				OnWeaponChangeButtonUp,
				onCharaDetail,
				onWeaponDetail
				);

			arrowWidget.backDeck.buttonIntervalDuration = 0.1f;
			arrowWidget.nextDeck.buttonIntervalDuration = 0.1f;
			indicatorWidget.Init(GameDataManager.Instance.player.characterDeckCollection.index);
			arrowWidget.nextDeck.onUpAction = SetNextDeck;
			arrowWidget.backDeck.onUpAction = SetPreviousDeck;
			swipe.SetOnSwipeAction(OnSwipe);
			swipe.SetOnDragAction(OnDrag);
			// GetComponent returns null if this object has no CanvasGroup, and the next line would
			// then throw.
			CanvasGroup cg = this.GetComponent<CanvasGroup>();
			cg.blocksRaycasts = true;
		}

		private void OnFadeOut()
		{
			Refresh();
		}

		public void Refresh()
		{
			teamUnitWidget.Refresh(
				OnCharacterChangeButtonUp,
				OnWeaponChangeButtonUp
			);
			// Handlers are passed in again because the widget is rebuilt for the current deck.
			swipe.ResetAction();
		}

		private void SetNextDeck()
		{
			// Returning early stops a second tween from starting. The arrows stay disabled until
			// the tween callback re-enables them.
			if (teamUnitWidget.IsTweening()) return;

			arrowWidget.nextDeck.interactable = false;
			arrowWidget.backDeck.interactable = false;
			teamUnitWidget.StartSlideInNextDeckTween(()=>{
				ICharacterDeckCollection deckCol = GameDataManager.Instance.player.characterDeckCollection;
				int index = deckCol.index + 1;
				// The index wraps forward: with 3 decks, index 2 + 1 = 3, which is not below
				// Count, so it becomes 0.
				if (index >= deckCol.Count()) index = 0;
				deckCol.SwitchCurrentDeck(index);
				deckCol.CommitChangeDeck();
				Refresh();
				arrowWidget.nextDeck.interactable = true;
				arrowWidget.backDeck.interactable = true;
				indicatorWidget.SetIndicatorPosition(index);
			});
		}

		private void SetPreviousDeck()
		{
			if (teamUnitWidget.IsTweening()) return;

			arrowWidget.nextDeck.interactable = false;
			arrowWidget.backDeck.interactable = false;
			teamUnitWidget.StartSlideInPrevDeckTween(()=>{
				ICharacterDeckCollection deckCol = GameDataManager.Instance.player.characterDeckCollection;
				int index = deckCol.index - 1;
				// The index wraps backward: from index 0, -1 becomes Count - 1, which is 2 with 3
				// decks.
				if (index < 0) index = deckCol.Count() - 1;
				deckCol.SwitchCurrentDeck(index);
				deckCol.CommitChangeDeck();
				Refresh();
				arrowWidget.nextDeck.interactable = true;
				arrowWidget.backDeck.interactable = true;
				indicatorWidget.SetIndicatorPosition(index);
			});
		}
			
		void OnCharacterChangeButtonUp(int index, ICharacter chara)
		{
			if (swipe.isSwiping) return; // キャラ変更処理がフリック判定と重なるため付け足し

			// The index is set before the callback so the callback can read selectedCharacter.
			selectedCharacterIndex = index;
			result = CharaDeckController.Result.ChangeCharacter;
			if (onCharacterChange != null) onCharacterChange();
		}

		void OnWeaponChangeButtonUp(int index, IWeapon weapon)
		{
			if (swipe.isSwiping) return;

			selectedCharacterIndex = index;
			result = CharaDeckController.Result.ChangeWeapon;
			if (onWeaponChange != null) onWeaponChange();
		}
	}
}
