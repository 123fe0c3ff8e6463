/*
 * Fades a rank-up detail panel in and out through a CanvasGroup and fills it with the old and new
 * rank plus at most one status line. Initialize shows the friend-count limit if it differs between
 * the two ranks. Otherwise it shows the current deck's capacity if that differs, and otherwise it
 * hides the status row. Awake sets alpha to zero, so the panel stays invisible until
 * OnEntryAnimation.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultRankUpDetailWidget : Widget
	{
		public UIImage subMenuDeckWeaponBg;

		public UIText statusAfeter;

		public UIImage statusArrow;

		public UIText statusBefore;

		public UIText statusLabel;

		public RectTransform status;

		public UIText rankAfeter;

		public UIImage rankArrow;

		public UIText rankBefore;

		public UIText rankLabel;

		public RectTransform rank;

		private CanvasGroup canvasGroup;

		private void Awake()
		{
			canvasGroup = base.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
		}

		public void OnEntryAnimation()
		{
			// Waits 0.4 s, then fades in over about 0.27 s.
			LeanTween.alphaCanvas(canvasGroup, 1f, 0.266666681f).setDelay(0.4f).setEase(LeanTweenType.easeInOutSine);
		}

		public void OnExitAnimation()
		{
			LeanTween.alphaCanvas(canvasGroup, 0f, 0.133333340f).setEase(LeanTweenType.easeOutSine);
		}

		public void Initialize(int preRank, int newRank)
		{
			rankBefore.text = preRank.ToString();
			rankAfeter.text = newRank.ToString();
			int friendCountMax = MasterExchange.GetFriendCountMax(preRank);
			int friendCountMax2 = MasterExchange.GetFriendCountMax(newRank);
			// Friend count takes priority: when both values change, only the friend count is
			// shown.
			if (friendCountMax != friendCountMax2)
			{
				statusBefore.text = friendCountMax.ToString();
				statusAfeter.text = friendCountMax2.ToString();
				status.gameObject.SetActive(true);
				statusLabel.text = MasterText.Localize("ui_rankup_friend_count");
				return;
			}
			// Capacity at each rank is taken from the player's current deck.
			int deckCapacity = this.GetDeckCapacity(preRank);
			int deckCapacity2 = this.GetDeckCapacity(newRank);
			if (deckCapacity != deckCapacity2)
			{
				statusBefore.text = deckCapacity.ToString();
				statusAfeter.text = deckCapacity2.ToString();
				status.gameObject.SetActive(true);
				statusLabel.text = MasterText.Localize("ui_rankup_deck_cost");
				return;
			}
			status.gameObject.SetActive(false);
		}

		public void Hide()
		{
			// Hide may run before Awake has fetched the CanvasGroup, so it fetches it itself.
			if (canvasGroup == null)
			{
				canvasGroup = base.GetComponent<CanvasGroup>();
			}
			this.OnExitAnimation();
		}

		private int GetDeckCapacity(int rank)
		{
			return GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck().GetCapacityAtPlayerRank(rank);
		}
	}
}
