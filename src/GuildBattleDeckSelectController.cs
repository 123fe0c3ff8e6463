/*
 * Lets the player page through their character decks for a guild battle by swipe, drag or the two
 * arrow buttons. Init wires the swipe component and the arrows to SetNextDeck and SetPreviousDeck,
 * and draws the current deck. A deck change first plays a slide tween on the unit widget. Its
 * completion callback then moves the player's current deck index with wrap-around, moves the
 * indicator and calls Refresh. The running tween acts as the lock: each entry point checks
 * IsTweening, and the arrows stay non-interactable until the callback ends.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドバトル編成画面.
	/// </summary>
	public class GuildBattleDeckSelectController: NoranecoViewController
	{
		/// <summary>
		/// 編成切り替えのインジケータを管理するWidget
		/// </summary>
		public BattleDeckSelectIndicatorWidget indicatorWidget;

		/// <summary>
		/// 4キャラクターを管理するWidget
		/// </summary>
		public GuildBattleDeckSelectTeamUnitWidget teamUnitWidget;

		/// <summary>
		/// スワイプで、チーム変更できるようにする矢印
		/// </summary>
		public BattleDeckSelectArrowWidget arrowWidget;
		
		/// <summary>
		/// バトル画面へ渡す情報
		/// </summary>
		public BattleInfo battleInfo;

		/// <summary>
		/// アタッチしているオブジェクトのスワイプ情報を取得するオブジェクト
		/// </summary>
		public UISwipe swipe;

		void OnSwipe (UISwipe.SwipeDirection dir) {
			if (dir == UISwipe.SwipeDirection.Left) {
				this.SetNextDeck ();
			} else if (dir == UISwipe.SwipeDirection.Right) {
				this.SetPreviousDeck ();
			}
		}

		void OnDrag (Vector2 vec) {
			if (!this.teamUnitWidget.IsTweening()) {
				// Only the horizontal part of the drag is applied, so the units follow the finger
				// sideways but never move vertically.
				this.teamUnitWidget.MoveCharacterUnits(new Vector2(vec.x, 0));
			}
		}

		/// <summary>
		/// バトル画面へ渡す下準備 通常フィールドで利用
		/// </summary>
		public void Init(BattleInfo battleInfo, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail, Action<Helper> onHelperDetail, Action<Weapon> onHelperWeaponDetail)
		{
			if (this.swipe == null) {
				this.swipe = this.gameObject.AddComponent<UISwipe> ();
			}
			this.swipe.SetOnSwipeAction (this.OnSwipe);
			this.swipe.SetOnDragAction (this.OnDrag);

			this.arrowWidget.backDeck.buttonIntervalDuration = 0.1f;
			this.arrowWidget.nextDeck.buttonIntervalDuration = 0.1f;

			this.arrowWidget.backDeck.onUpAction = this.SetPreviousDeck;
			this.arrowWidget.nextDeck.onUpAction =  this.SetNextDeck;

			//キャラクターを表示する
			this.teamUnitWidget.Init(battleInfo, onCharaDetail, onWeaponDetail, onHelperDetail, onHelperWeaponDetail);

			//編成はインデックスから取得
			this.indicatorWidget.Init(GameDataManager.Instance.player.characterDeckCollection.index);
		}

		public void Refresh()
		{
			this.teamUnitWidget.Refresh();
			this.swipe.ResetAction();
		}

		private void SetNextDeck()
		{
			if (this.teamUnitWidget.IsTweening())
				return;

			// Both arrows are locked until the tween callback re-enables them, so a tap mid-slide
			// cannot start a second change.
			this.arrowWidget.nextDeck.interactable = false;
			this.arrowWidget.backDeck.interactable = false;

			this.teamUnitWidget.StartSlideInNectDeckTween(() =>
			{
				//Tween終わった後の処理
				var deckCollection = GameDataManager.Instance.player.characterDeckCollection;
				// Wraps past the last deck to the first: with 3 decks, index 2 becomes 3, which is
				// not below Count, so it returns to 0.
				int index = deckCollection.index + 1;
				if (index >= deckCollection.Count())
					index = 0;
				deckCollection.SwitchCurrentDeck(index);

				//編成を進める
				this.indicatorWidget.SetIndicatorPosition(index);

				//リフレッシュ
				this.Refresh();

				this.arrowWidget.nextDeck.interactable = true;
				this.arrowWidget.backDeck.interactable = true;
			});
		}

		private void SetPreviousDeck()
		{
			if (this.teamUnitWidget.IsTweening())
				return;

			this.arrowWidget.nextDeck.interactable = false;
			this.arrowWidget.backDeck.interactable = false;

			this.teamUnitWidget.StartSlideInPrevDeckTween(() =>
			{
				//Tween終わった後の処理

				var deckCollection = GameDataManager.Instance.player.characterDeckCollection;
				int index = deckCollection.index - 1;
				// Wraps before the first deck to the last: with 3 decks, index 0 becomes -1 and is
				// replaced by Count() - 1, which is 2.
				if (index < 0)
					index = deckCollection.Count() - 1;
				deckCollection.SwitchCurrentDeck(index);

				//編成を戻す
				this.indicatorWidget.SetIndicatorPosition(index);

				//リフレッシュ
				this.Refresh();

				this.arrowWidget.nextDeck.interactable = true;
				this.arrowWidget.backDeck.interactable = true;
			});
		}
	}
}
