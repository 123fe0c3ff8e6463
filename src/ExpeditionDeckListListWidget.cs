/*
 * Builds the picker for one deck slot from the expedition team and hands the entries to deckList.
 * deckList creates the nodes and calls back on selection, on node updates and on image taps. An
 * optional leading entry with no character lets the slot be cleared. Entry flags decide how
 * OnUpdateListItem styles each node, and OnAnimation drives every node from one shared timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 遠征一覧Widget
	/// </summary>
	public class ExpeditionDeckListListWidget : Widget
	{
		public UIImage listBg;
		public UIImage listLine;
		public UIText listDescription;
		public UIButton charaListScrollViewItem;
		public RectTransform listContainerGrid;
		public UIScrollView charaListGrid;
		public CommonIconWidget charaIcon;
		public UIImage hpGaugeBar;
		public UIGauge hpGauge;
		public RectTransform charaListGridItem;
		public UIText sortLabelText;
		public RectTransform sortLabel;
		public CommonButtonWidget sort;
		public UIText listDescription2;
		public UIExpeditionDeckList deckList;
		public UIScrollView scrollView;
		public UIExpeditionDeckListNode listItem;
		
		public void Init (Character deckChara, Action<Character> onCharaChange, Action<Character> onCharaDetail, bool removable, CharaSortType sortType, SortOrder sortOrder)
		{
			// The template node stays hidden; deckList clones it for each entry.
			listItem.gameObject.SetActive (false);
			
			// キャラクターの説明文のテキスト
			listDescription.text = MasterText.Localize ("ui_list_description_chara_select");
			listDescription2.text = MasterText.Localize ("ui_expedition_common_attention");
			
			sortLabelText.text =  UISortMenuUtility.GetCharaSortTypeName (sortType);
			
			List<UIExpeditionListData> dataList	= new List<UIExpeditionListData> ();
			
			// 除外データ
			if (removable) {
				// An entry without a character stands for "remove from slot"; OnUpdateListItem
				// skips styling it, and selecting it passes null to onCharaChange.
				dataList.Add (new UIExpeditionListData (null));
			}
			
			// デッキ
			List<Character> deckUseCharacters = GameDataManager.Instance.player.expedition.deckCharacters;
			
			// リストにセットするデータ
			List<Character> partyCharacters = GameDataManager.Instance.player.expedition.teamCharacters;
			foreach (Character chara in partyCharacters) {
				UIExpeditionListData data	= new UIExpeditionListData (chara);
				data.enabled				= true;
				
				// The character already in this slot stays listed but cannot be picked again.
				if (chara == deckChara) {
					// 選択中は選択不可（未選択ならtrueのまま）
					data.enabled			= false;
				}
				
				// With deck A and B, editing A's slot shows A disabled and organized, B organized
				// and C plain. When editing an empty slot, A and B are left out entirely and only
				// C is listed.
				if (deckUseCharacters.Contains (chara)) {
					// 選択中はisOrganizedをtrue（未選択ならfalseのまま）
					if (deckChara == null) {
						continue;
					}
					data.orgnaized		= true;
				}
				
				dataList.Add (data);
			}
			
			deckList.InitializeWithInstantiate (dataList.ToArray (), listItem, sortType, sortOrder, (UIExpeditionListData data) => {
				onCharaChange (data.character);
			}, OnUpdateListItem, (UIExpeditionListData data) => {
				// キャラの画像のタップでキャラの画面へ
				onCharaDetail (data.character);
			});

			deckList.onAnimation	= OnAnimation;
		}
		
		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="node">Node.</param>
		void OnUpdateListItem (UIExpeditionListData data, UIExpeditionDeckListNode node)
		{
			Character chara	= data.character;
			
			if (chara == null) {
				return;
			}
			
			CommonIconWidget icon = node.icon;
			
			// タップ無効状態
			if (data.enabled == false) {
				// Disabled entries are dimmed and refuse taps.
				icon.Disable ();
				icon.DisableTap ();
			}
			
			// 編成中(organized)アイコン表示
			if (data.orgnaized == true) {
				// Entries already in the deck get the organized marker; all others have their
				// status cleared.
				icon.ShowOrganized ();
			} else {
				icon.HideStatus ();
			}
		}
		
		void OnAnimation (UIExpeditionListData data, UIExpeditionDeckListNode node)
		{
			// Every node reads the same GameSceneManager timer, so their alpha animations stay in
			// step.
			node.icon.SetAlphaAnimation (GameSceneManager.Instance.animationTimer);
		}
	}
}
