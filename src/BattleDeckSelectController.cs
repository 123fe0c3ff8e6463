/*
 * Lets the player choose the battle deck by swiping, dragging or tapping arrows. Each change first
 * plays a slide tween on the unit widget, and only its completion callback moves the current index
 * in the player's deck collection, commits it, moves the indicator and refreshes the view. The
 * cost check after each change disables the battle button while the deck is over capacity. The
 * IsTweening guard and the disabled arrows keep a second change from starting mid-slide.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class BattleDeckSelectController : NoranecoViewController
    {
        public BattleDeckSelectIndicatorWidget indicatorWidget;
        public BattleDeckSelectTeamUnitWidget teamUnitWidget;
        public BattleDeckSelectArrowWidget arrowWidget;
        public BattleInfo battleInfo;
        public UISwipe swipe;
        public CommonButtonWidget goBattle;

        /// <summary>
        /// A left swipe moves to the next deck and a right swipe to the previous one; other
        /// directions are ignored.
        /// </summary>
        void OnSwipe(UISwipe.SwipeDirection dir)
        {
            if(dir == UISwipe.SwipeDirection.Left)
            {
                SetNextDeck();
            }
            else if(dir == UISwipe.SwipeDirection.Right)
            {
                SetPreviousDeck();
            }
        }

        /// <summary>
        /// Only the horizontal part of the drag moves the units, and not while a slide tween is
        /// running.
        /// </summary>
        void OnDrag(Vector2 vec)
        {
            if (teamUnitWidget.IsTweening()) return;

            teamUnitWidget.MoveCharacterUnits(new Vector2 (vec.x, 0));
        }

        public void Init
        (
            BattleInfo battleInfo,
            System.Action<ICharacter> onCharaDetail,
            System.Action<IWeapon> onWeaponDetail,
            System.Action<Helper> onHelperDetail,
            System.Action<Weapon> onHelperWeaponDetail
        )
        {
            // A UISwipe is added when none was assigned, so swipe and drag input always have a
            // source.
            if(swipe == null)
            {
                swipe = gameObject.AddComponent<UISwipe>();
            }
            swipe.SetOnSwipeAction(OnSwipe);
            swipe.SetOnDragAction(OnDrag);

            arrowWidget.backDeck.buttonIntervalDuration = 0.1f;
            arrowWidget.nextDeck.buttonIntervalDuration = 0.1f;

            arrowWidget.backDeck.onUpAction = ()=> SetPreviousDeck();
            arrowWidget.nextDeck.onUpAction = ()=> SetNextDeck();

            teamUnitWidget.Init(battleInfo, onCharaDetail, onWeaponDetail, onHelperDetail, onHelperWeaponDetail);
            // The indicator starts at the collection's current index.
            indicatorWidget.Init(GameDataManager.Instance.player.characterDeckCollection.index);
            ShowDeckCostOver();
        }

        /// <summary>
        /// A cost equal to the capacity is allowed. For example, a cost of 12 with a capacity of 10
        /// shows the warning and disables the battle button.
        /// </summary>
        private void ShowDeckCostOver()
        {
            ICharacterDeckCollection deckCollection = GameDataManager.Instance.player.characterDeckCollection;
            ICharacterDeck currentDeck = deckCollection.GetCurrentDeck();
            if(currentDeck.GetCost() > currentDeck.GetCapacity())
            {
                teamUnitWidget.costoverWarning.gameObject.SetActive(true);
                goBattle.Disable(false);
            }
            else
            {
                teamUnitWidget.costoverWarning.gameObject.SetActive(false);
                goBattle.Enable(false);
            }
        }

        public void Refresh()
        {
            ShowDeckCostOver();
            teamUnitWidget.Refresh();
            swipe.ResetAction();
        }

        void SetNextDeck()
        {
            if(teamUnitWidget.IsTweening()) return;

            // Both arrows stay off until the tween's completion callback has switched the deck.
            arrowWidget.nextDeck.interactable = false;
            arrowWidget.backDeck.interactable = false;
            teamUnitWidget.StartSlideInNectDeckTween(
                () =>
                {
                    ICharacterDeckCollection deckCollection = GameDataManager.Instance.player.characterDeckCollection;
                    // Wraps past the end: with 3 decks, index 2 goes to 0.
                    int index = deckCollection.index + 1;
                    if(index >= deckCollection.Count())
                    {
                        index = 0;
                    }
                    deckCollection.SwitchCurrentDeck(index);
                    deckCollection.CommitChangeDeck();

                    indicatorWidget.SetIndicatorPosition(index);
                    this.Refresh();
                    this.arrowWidget.nextDeck.interactable = true;
                    this.arrowWidget.backDeck.interactable = true;
                }
            );
        }

        void SetPreviousDeck()
        {
            if(teamUnitWidget.IsTweening()) return;

            arrowWidget.nextDeck.interactable = false;
            arrowWidget.backDeck.interactable = false;
            teamUnitWidget.StartSlideInPrevDeckTween(
                () => 
                {
                    ICharacterDeckCollection deckCollection = GameDataManager.Instance.player.characterDeckCollection;
                    // Wraps below zero: index 0 goes to the last deck, which is 2 of 3.
                    int index = deckCollection.index - 1;
                    if(index < 0)
                    {
                        index = deckCollection.Count() - 1;
                    }
                    deckCollection.SwitchCurrentDeck(index);
                    deckCollection.CommitChangeDeck();

                    indicatorWidget.SetIndicatorPosition(index);
                    this.Refresh();
                    this.arrowWidget.nextDeck.interactable = true;
                    this.arrowWidget.backDeck.interactable = true;
                }
            );
        }
    }
}
