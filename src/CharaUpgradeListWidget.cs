/*
 * Shows the player's characters for upgrade selection, either as a filtered, sorted icon grid or
 * as one unit per deck. Init stores the sort, filter, mode and the two callbacks, and Refresh
 * rebuilds whichever view isDeckList picks; Sort and SetFileter change that state and refresh. In
 * the deck view a release calls onSelect and a press calls onCharaDetail with that slot's
 * character, and the icon grid gets the same two callbacks. Deck units are created on the first
 * deck view and reused afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeListWidget : CommonListBaseWidget
	{
		public GameObject listItem;
		public GameObject deckListItem;

		//キャラ一覧アイコン
		public CommonIconWidget[] icons;


		public UICharaUpgradeIconList charaIconList;
		public UICharaUpgradeDeckUnit[] deckUnits;
		public RectTransform deckListRoot;
		public RectTransform iconListRoot;
		public RectTransform listContainerDeck;
		
		Action<ICharacter> onSelect;
		Action<ICharacter> onCharaDetail;
		
		
		private CharaSortType sortType;
		private SortOrder sortOrder;
		private CharaFilter filter;
		private bool initializeDeckList;
		private bool isDeckList;

		public void Init(CharaSortType sortType, SortOrder sortOrder, CharaFilter filter, bool isDeckList, Action<ICharacter> onSelect, Action<ICharacter> onCharaDetail)
		{
			this.onSelect = onSelect;
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.onCharaDetail = onCharaDetail;
			this.filter = filter;

			this.isDeckList = isDeckList;

			// The templates stay hidden; only their clones are shown.
			listItem.gameObject.SetActive (false);

			deckListItem.gameObject.SetActive (false);

			Refresh();
		}
		
		public void Refresh()
		{			
			//デッキリストか　アイコンリストかの判定
			if(isDeckList)
			{
				CreateDeckList();
			}
			else
			{
				CreateIconList();
			}

			listDescription.text = MasterText.Localize("ui_list_description_chara_upgrade");
			sortLabelText.text = UISortMenuUtility.GetCharaSortTypeName(sortType);
			
			// The total counts every owned character, not only those that pass the filter.
			SetTotalCharacterNum(GameDataManager.Instance.player.characterCollection.Count());
		}
		
		public void Sort(CharaSortType sortType, SortOrder sortOrder, bool isDeckList)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.isDeckList = isDeckList;
			
			Refresh();
		}
		
		public void SetFileter(CharaFilter filter)
		{
			this.filter = filter;
			Refresh();
		}

		void CreateIconList()
		{
			deckListRoot.gameObject.SetActive (false);
			iconListRoot.gameObject.SetActive (true);

			var data = new List<UICharaUpgradeListData>();
			
			var characterCollection = GameDataManager.Instance.player.characterCollection;
			var decks = GameDataManager.Instance.player.characterDeckCollection;
			
			foreach(var chara in characterCollection)
			{
				var listData = new UICharaUpgradeListData();
				listData.chara = chara;
				
				//フィルタ（武器属性）
				if((filter & CharaFilter.LargeSword) == 0 && chara.masterObject.weaponCategory == 1)
				{
					continue;
				}
				if ((filter & CharaFilter.DoubleSword) == 0 && chara.masterObject.weaponCategory == 2)
				{
					continue;
				}
				if ((filter & CharaFilter.Hummer) == 0 && chara.masterObject.weaponCategory == 3)
				{
					continue;
				}
				if ((filter & CharaFilter.Knuckle) == 0 && chara.masterObject.weaponCategory == 4)
				{
					continue;
				}
				
				//フィルタ（属性
				if ((filter & CharaFilter.Fire) == 0 && chara.masterObject.element == 1)
				{
					continue;
				}
				if ((filter & CharaFilter.Water) == 0 && chara.masterObject.element == 2)
				{
					continue;
				}
				if ((filter & CharaFilter.Thunder) == 0 && chara.masterObject.element == 3)
				{
					continue;
				}
				if ((filter & CharaFilter.Plant) == 0 && chara.masterObject.element == 4)
				{
					continue;
				}
				
				//編成図中ならば
				foreach(var deck in decks)
				{
					if(deck.Contains(chara))
					{
						listData.organized = true;
						break;
					}
					
				}
				
				data.Add(listData);
			}


			// OnUpdate sets the organized badge both when icons are created and on later list
			// updates.
			charaIconList.InitializeWithInstantiate(
				data.ToArray(),
				listItem.GetComponent<CommonIconWidget>(),
				sortType,
				sortOrder,
				(listData) =>{//選択
					onSelect(listData.chara);
				},
				(listData, icon) =>{//アイコン初期化
				OnUpdate(listData, icon);
				},
				(listData) => { //詳細
					onCharaDetail(listData.chara);
				},
				true);
			charaIconList.onUpdate = OnUpdate;
			charaIconList.onAnimation = OnAnimation;
		}

		void CreateDeckList()
		{
			deckListRoot.gameObject.SetActive (true);
			iconListRoot.gameObject.SetActive (false);

			var decks = GameDataManager.Instance.player.characterDeckCollection;
			
			// Units are instantiated once, one per deck counted at that time, and later refreshes
			// only re-initialize them.
			if (!initializeDeckList)
			{
				var size = decks.Count();
				deckUnits = new UICharaUpgradeDeckUnit[size];
				
				//アイコン生成
				for (int k = 0; k < size; k++)
				{
					GameObject instance = (GameObject)GameObject.Instantiate(deckListItem);

					var deckUnit = instance.GetComponent<UICharaUpgradeDeckUnit>();

					instance.transform.SetParent(listContainerDeck.transform, false);
					instance.SetActive(true);

					deckUnits[k] = deckUnit;
				}

				initializeDeckList = true;
			}

			int j = 0;
			foreach (var deckInfo in decks)
			{
				var unit = deckUnits [j];
				if (unit == null)
				{
					// A missing unit ends the wiring early, leaving the remaining decks unbound.
					return;
				}

				unit.Initialize(j, deckInfo);

				// Slots 0–2 map to left, center and right; an empty slot is not bound.
				var charaLeft = unit.characters[0];
				var charaCenter = unit.characters[1]; ;
				var charaRight = unit.characters[2];
				
				if (charaLeft != null) 
				{
					// Each lambda captures its own local, so every button keeps the character it
					// was bound to.
					unit.charaIconLeft.button.onUpAction = () =>
					{
						onSelect(charaLeft);
					};

					unit.charaIconLeft.button.onPressAction = () =>
					{
						onCharaDetail(charaLeft);
					};
				}
				if (charaCenter != null) 
				{

					unit.charaIconCenter.button.onUpAction = () =>
					{
						onSelect(charaCenter);
					};

					unit.charaIconCenter.button.onPressAction = () =>
					{
						onCharaDetail(charaCenter);
					};
				}
				if (charaRight != null) 
				{

					unit.charaIconRight.button.onUpAction = () =>
					{
						onSelect(charaRight);
					};

					unit.charaIconRight.button.onPressAction = () =>
					{
						onCharaDetail(charaRight);
					};
				}



				++j;
			}

		}

		void OnUpdate(UICharaUpgradeListData data, CommonIconWidget icon)
		{
			// An organized character shows the badge; otherwise its status display is hidden.
			if (data.organized)
			{
				icon.ShowOrganized();
			}
			else
			{
				icon.HideStatus();
			}
		}
		
		void OnAnimation(UICharaUpgradeListData data, CommonIconWidget icon)
		{
			// Every icon reads the same scene-wide timer, so their alpha animations stay in step.
			icon.SetAlphaAnimation(SingletonMonoBehaviour<GameSceneManager>.Instance.animationTimer);
		}
		

		public void SetTotalCharacterNum(int value)
		{
			listItemNumValue.text = value.ToString();
		}

	}
}
