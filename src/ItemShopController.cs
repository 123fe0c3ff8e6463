/*
 * Sets up the shop view and turns each button tap into a string command pushed onto the Shop's
 * eventQueue. Init must run first, because ShowItemShop and ShowHcShop pass the Shop it stored to
 * the tab content and switch the selected tab.
 */
namespace Jalsato.Service.Noraneco {
	using UnityEngine;
	using Jalsato.Ville;
	using Jalsato.Service.Common;

	public class ItemShopController : NoranecoViewController {
		public ShopTitleWidget shopTitle;
		public CommonButtonWidget shopOpenHcUsageHistory;
		public ShopHcWidget shopHc;
		public ShopItemWidget shopItem;
		public ShopTabWidget shopTab;
		public CommonButtonWidget openOwnItem;
		public RectTransform underDescription;
		public UIButton lawButton;
		public UIButton termsButton;
		public UIButton contactButton;

		private CommonFrameController commonFrameController;
		private Canvas canvas;
		private Jalsato.Ville.State state;
		private Shop _shop;

		public enum VisitType{
			Home,
			ItemList,
			HomeMenu,
		}

		public ItemShopController()
		{
		}

		protected override void Awake()
		{
			// Adds a black background at 35% alpha with its button disabled, so taps on it do
			// nothing, and places the canvas at sorting order 1000.
			UIModalBG bg = AddModalBackground(new Color(0f, 0f, 0f, 0.35f), null);
			bg.button.enabled = false;
			GetComponent<Canvas>().sortingOrder = 1000;
			base.Awake();
		}

		public void Init(Shop shop, VisitType visitType)
		{
			_shop = shop;

			// Removing the view queues "home", so the shop learns of the close through the same
			// queue as the buttons.
			onRemove += delegate () {
				_shop.eventQueue.Enqueue ("home");
			};

			contactButton.onUpAction = delegate() {
				_shop.eventQueue.Enqueue ("inquiry");
			};
			
			termsButton.onUpAction = delegate() {
				_shop.eventQueue.Enqueue ("terms");
			};
			
			lawButton.onUpAction = delegate() {
				_shop.eventQueue.Enqueue ("laws");
			};


			commonFrameController = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			commonFrameController.SetShopMode();
			shopOpenHcUsageHistory.button.onUpAction = delegate() 
			{
				_shop.eventQueue.Enqueue ("gem_history");
			};
			openOwnItem.button.onUpAction = delegate() {
				_shop.eventQueue.Enqueue ("owned_items");
			};

			// Item mode opens tab 0 and Gem mode opens tab 1. Any other mode, such as Ticket,
			// keeps the default of 0.
			int initialIndex = 0;
			switch(shop.mode)
			{
			case Shop.Mode.Item:
				initialIndex = 0;
				break;
			case Shop.Mode.Gem:
				initialIndex = 1;
				break;
			}

			this.shopTab.Init(initialIndex, ()=>{
				_shop.eventQueue.Enqueue ("item_tab");
			}, ()=>{
				_shop.eventQueue.Enqueue ("gem_tab");
			});
			// Only Home and ItemList set the owned-items button's visibility; HomeMenu leaves it
			// as it already is.
			switch(visitType){
			case VisitType.Home:
				shopItem.openOwnItem.gameObject.SetActive(true);
				break;
			case VisitType.ItemList:
				shopItem.openOwnItem.gameObject.SetActive(false);
				break;
			default:
				break;
			}
		}

		public void ShowItemShop()
		{
			shopHc.gameObject.SetActive(false);
			shopItem.gameObject.SetActive(true);
			underDescription.gameObject.SetActive(false);
			openOwnItem.gameObject.SetActive(true);
			shopItem.Init(_shop);
			shopTab.Switch(0);
		}

		/// <summary>
		/// Gem tab: shows the description block under the list and hides the owned-items button,
		/// the reverse of ShowItemShop.
		/// </summary>
		public void ShowHcShop()
		{
			shopHc.gameObject.SetActive(true);
			shopItem.gameObject.SetActive(false);
			underDescription.gameObject.SetActive(true);
			openOwnItem.gameObject.SetActive(false);
			shopHc.Init(_shop);
			shopTab.Switch(1);
		}
	}
}
