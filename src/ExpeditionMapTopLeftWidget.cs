/*
 * Pull-down for switching between expedition parts. InitLevelSelector stores the change callback,
 * shows the current part's title, wires the open and close buttons and builds the list.
 * CreateLevelList destroys earlier items, then clones listItem for each part whose state is not
 * NONE, that is not the current part, and that is open at the current server time. Picking an item
 * updates both title texts, closes the list and reports the part id through onLevelChange.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionMapTopLeftWidget : Widget
	{
		public UIImage listBg;
		public UIText anotherLvValue;
		public UIButton closeList;
		public UIText listCurrentLv;
		public RectTransform lvSelectList;
		public UIText currentLv;
		public UIButton openPullDown;
		public UnityEngine.CanvasGroup lvSelect;
		public UIText titleVaule;
		public RectTransform title;

		public UIExpeditionLevelListItem listItem;
		public UIButton currentButton;

		Action<int> onLevelChange;
		
		private List<UIExpeditionLevelListItem> levelList = new List<UIExpeditionLevelListItem>();
		
		/// <summary>
		/// レベル一覧を作成
		/// </summary>
		public void CreateLevelList (int masterStoryPartId)
		{
			// Earlier clones are destroyed before the list is cleared, so rebuilding does not pile
			// up items under lvSelectList.
			for (int i=0; i<levelList.Count; i++) {
				Destroy (levelList [i].gameObject);
			}
			
			levelList.Clear ();

			Dictionary<int, Player.Part> expeditionParts	= GameDataManager.Instance.player.expedition.parts;
			
			foreach (Player.Part part in expeditionParts.Values) {

				if (part.currentState == ExpeditionModel.STATUS.NONE) {
					continue;
				}

				if (part.masterStoryPart.id == masterStoryPartId) {
					// 現在選択しているMap本体は現在選択中のものなのでList化しない
					continue;
				}
			
			// Openness is checked once, at build time; a part that opens later appears only after
			// the next CreateLevelList.
			if (!Player.Part.IsOpen (part.masterStoryPart, ServerTime.now)) {
				continue;
			}

				UIExpeditionLevelListItem newItem	= UnityEngine.Object.Instantiate<UIExpeditionLevelListItem> (listItem);
				// Passing false keeps the item's local layout relative to the list container.
				newItem.transform.SetParent (lvSelectList.transform, false);
				
				newItem.Init (part.masterStoryPart.id);
				newItem.button.onUpAction	= () => {
					// newItem is declared inside the loop, so each handler reads its own item's
					// part id.
					StoryPart.Element masterStoryPart	= MasterWrapperBase<StoryPart,StoryPart.Element,int>.Get (newItem.masterStoryPartId);
					currentLv.text  = listCurrentLv.text = MasterText.Localize (masterStoryPart.partTitle);
					lvSelectList.gameObject.SetActive (false);
					openPullDown.gameObject.SetActive (true);
					// onLevelChange is stored by InitLevelSelector, which calls CreateLevelList
					// only afterwards.
					onLevelChange (newItem.masterStoryPartId);
				};
				newItem.gameObject.SetActive (true);
				
				levelList.Add (newItem);
			}
		}
		
		/// <summary>
		/// レベル切り替えボタンの初期表示
		/// </summary>
		public void InitLevelSelector (int masterStoryPartId, Action<int> onLevelChange)
		{
			this.onLevelChange		= onLevelChange;
			
			StoryPart.Element masterStoryPart	= MasterWrapperBase<StoryPart,StoryPart.Element,int>.Get (masterStoryPartId);
			listCurrentLv.text  = currentLv.text = MasterText.Localize (masterStoryPart.partTitle);
			
			// The template item and the list start hidden, with only the pull-down button showing.
			listItem.gameObject.SetActive (false);
			lvSelectList.gameObject.SetActive (false);
			
			openPullDown.gameObject.SetActive (true);
			openPullDown.onUpAction	= () => {
				ShowLevelList ();
			};
			
			// Tapping the current-level button closes the list without changing the level.
			currentButton.onUpAction	= () => {
				lvSelectList.gameObject.SetActive (false);
				openPullDown.gameObject.SetActive (true);
			};
			
			CreateLevelList (masterStoryPartId);
		}
		
		/// <summary>
		/// レベルリストを表示
		/// </summary>
		public void ShowLevelList ()
		{
			lvSelectList.gameObject.SetActive (true);
			openPullDown.gameObject.SetActive (false);
		}
	}
}
