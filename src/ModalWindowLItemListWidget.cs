/*
 * Shows the item list in a large modal with four category tabs and a shop button that leaves for
 * the item shop. Init sets the shop button's visibility from where the list was opened, wires each
 * tab to its switch method and opens the tab for the requested item type. Each switch method
 * highlights its tab and then loads the matching list.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLItemListWidget : Widget
	{
		public UIImage line;
		public UIText onUsableItemLabel;
		public UIImage onUsableItem;
		public UIText switchUsableItemLabel;
		public UIButton switchUsableItem;
		public UIText onEvolveItemLabel;
		public UIImage onEvolveItem;
		public UIText switchEvolveItemLabel;
		public UIButton switchEvolveItem;
		public UIText onUpgradeItemLabel;
		public UIImage onUpgradeItem;
		public UIText switchUpgradeItemLabel;
		public UIButton switchUpgradeItem;

		public RectTransform switchButton;

		public UIButton item;
		public RectTransform listContainer;
		public UIScrollView list;

		public UIText itemNum;
		public UIText itemName;
		public CommonIconWidget itemIcon;
		public RectTransform listItem;

		public CommonButtonWidget openShop;

		public UIItemListTabMenu tabMenu;
		public UIItemListMenu listMenu;

		public CommonButtonWidget shopButton;

		public enum ItemType
		{
			Upgrade,
			Evolve,
			Consume,
			Event,
		}

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public enum VisitType
		{
			Menu,
			ItemShop,
			Gacha
		}

		void SetVisitType(VisitType visitType)
		{
			// The shop button is hidden only when the list was opened from the item shop.
			switch (visitType) {
			case VisitType.Menu:
				shopButton.gameObject.SetActive(true);
				break;
			case VisitType.ItemShop:
				shopButton.gameObject.SetActive(false);
				break;
			case VisitType.Gacha:
				shopButton.gameObject.SetActive(true);
				break;
			}
		}

		public void Init(ItemType type, VisitType visitType)
		{
			SetVisitType(visitType);

			shopButton.button.onUpAction = () => {

				var modalController = (ModalWindowLController)UIManager.instance.GetView("modalWindowL");
				// The scene change runs in the close callback, after the large modal has closed.
				modalController.Close(() => {
					SceneChangeUtility.ChangeShopScene(Shop.Mode.Item, true);
				});
			};

			// Each tab gets 0 and its switch method as the tap handler, the same method used below
			// to open the initial tab.
			tabMenu.upgradeTab.Init(0, SwitchUpgrade);
			tabMenu.evolveTab.Init(0, SwitchEvolve);
			tabMenu.consumeTab.Init(0, SwitchConsume);
			tabMenu.eventTab.Init(0, SwitchEvent);

			switch (type) {
			case ItemType.Consume:
				SwitchConsume();
				break;
			case ItemType.Evolve:
				SwitchEvolve();
				break;
			case ItemType.Upgrade:
				SwitchUpgrade();
				break;
			case ItemType.Event:
				SwitchEvent();
				break;
			}
		}

		void SwitchUpgrade()
		{
			// Tab state is set before the list is rebuilt, and the other switch methods keep the
			// same order.
			tabMenu.SetUpgradeTab();
			listMenu.InitForUpgrade();
		}

		void SwitchEvolve()
		{
			tabMenu.SetEvolveTab();
			listMenu.InitForEvolve();
		}

		void SwitchConsume()
		{
			tabMenu.SetConsumeTab();
			listMenu.InitForConsume();
		}

		void SwitchEvent()
		{
			tabMenu.SetEventTab();
			listMenu.InitForEvent();
		}
	}
}
