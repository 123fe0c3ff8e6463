/*
 * Drives one row of an in-game shop, set up in one of three modes: a boost item bought with hc, a
 * guild shop entry bought with gc, or an hc pack. Each Init method fills the icon, name,
 * description and price from master data and binds the buttons to a purchase handler. The purchase
 * handlers open a confirmation modal, show the communication indicator and call the player data
 * layer. The result callback then swaps the confirmation modal for a result modal. The master
 * element saved by Init is read again later by those handlers, so Init must run before any button
 * press.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;
using Object = Jalsato.Service.Noraneco.Master.Object;

namespace Jalsato.Service.Noraneco
{
	public class UIShopItem : MonoBehaviour
	{
		public UIButton allButton;

		public UIImage itemIcon;

		public UIButton itemButton;

		public UIButton buyHcButton;

		public UIText itemName;

		public UIText itemDescription;

		public UIText itemEffective;

		public UIText price;

		public UIText deco;

		public UIImage priceBG;

		public UIImage priceIcon;

		/// <summary>
		/// Master row saved by InitForItem and read again by BuyItem and OnFinishBuyItem to look up
		/// the item and quantity.
		/// </summary>
		private ItemShop.Element masterShopItem;

		private HcShop.Element masterShopHc;

		private GuildShopItem.Element masterGuildShopItem;

		/// <summary>
		/// Position of this entry in the guild shop list, sent to the server by
		/// BuyGuildShopItemByIndex instead of a master id.
		/// </summary>
		public int masterGuildShopItemIndex
		{
			get;
			private set;
		}

		/// <summary>
		/// Set to false when InitForGuildItem starts and to true by OnFinishLoadIcon once the icon
		/// bundle image has loaded.
		/// </summary>
		public bool ready
		{
			get;
			private set;
		}

		/// <summary>
		/// The item's price comes from the BoostItem row with the same id as the Item row, not from
		/// the ItemShop row. The whole row and the item button both open the purchase confirmation.
		/// </summary>
		public void InitForItem(ItemShop.Element shopItem)
		{
			this.masterShopItem = shopItem;
			Item.Element element = MasterWrapperBase<Item, Item.Element, int>.Get(shopItem.masterItemId);
			string icon = element.icon;
			// Bundle paths use the lower-cased icon name, while the image name inside the bundle
			// keeps its original case.
			this.itemIcon.LoadAssetBundleImage(icon, UIUtility.GetUIItemAssetBundlePath(icon.ToLower()), null);
			this.itemName.text = MasterText.Localize(element.name);
			this.itemDescription.text = MasterText.Localize(element.description);
			BoostItem.Element element2 = MasterWrapperBase<BoostItem, BoostItem.Element, int>.Get(element.id);
			this.price.text = string.Format("×{0}", element2.buyHc);
			this.allButton.onUpAction = new Action(this.BuyItem);
			this.itemButton.onUpAction = new Action(this.BuyItem);
		}

		private void OnFinishLoadIcon()
		{
			this.ready = true;
		}

		/// <summary>
		/// Chooses the master table and icon bundle from the entry's category, then sets the gc
		/// price and button state through ValidateGc. A category matching no case leaves the icon
		/// and texts as they were.
		/// </summary>
		public void InitForGuildItem(int index, GuildShopItem.Element guildItem, bool canBuy, Action onRefresh)
		{
			this.masterGuildShopItemIndex = index;
			this.masterGuildShopItem = guildItem;
			this.ready = false;
			switch ((GuildShopItem.Category)guildItem.category)
			{
			case GuildShopItem.Category.Item:
			{
				Item.Element element = MasterWrapperBase<Item, Item.Element, int>.Get(guildItem.itemId);
				string icon = element.icon;
				this.itemIcon.LoadAssetBundleImage(icon, UIUtility.GetUIItemAssetBundlePath(icon.ToLower()), new Action(this.OnFinishLoadIcon));
				// Item and Material rows add the quantity to the name, so a name "Potion" with
				// quantity 3 reads "Potion x3". This same text is later shown in the confirmation
				// and result messages.
				this.itemName.text = string.Format("{0} x{1}", MasterText.Localize(element.name), guildItem.quantity);
				this.itemDescription.text = MasterText.Localize(element.description);
				break;
			}
			case GuildShopItem.Category.Weapon:
			{
				Master.Weapon.Element element2 = MasterWrapperBase<Master.Weapon, Master.Weapon.Element, int>.Get(guildItem.itemId);
				string assetName = element2.assetName;
				this.itemIcon.LoadAssetBundleImage(string.Format("weaponIcon_{0}", assetName), UIUtility.GetUIWeaponAssetBundlePath(assetName.ToLower()), new Action(this.OnFinishLoadIcon));
				this.itemName.text = MasterText.Localize(element2.name);
				this.itemDescription.text = MasterText.Localize(element2.description);
				break;
			}
			case GuildShopItem.Category.Character:
			{
				// Character entries look up the Object row first, then its Asset row, because the
				// icon is named after the asset and not after the object.
				Object.Element element3 = MasterWrapperBase<Object, Object.Element, int>.Get(guildItem.itemId);
				Asset.Element element4 = MasterWrapperBase<Asset, Asset.Element, int>.Get(element3.masterAssetId);
				string assetName = element4.assetName;
				this.itemIcon.LoadAssetBundleImage(string.Format("charaIcon_{0}", assetName), UIUtility.GetUICharacterIconAssetBundlePath(assetName.ToLower()), new Action(this.OnFinishLoadIcon));
				this.itemName.text = MasterText.Localize(element3.name);
				this.itemDescription.text = MasterText.Localize(element3.description);
				break;
			}
			case GuildShopItem.Category.Material:
			{
				Item.Element element5 = MasterWrapperBase<Item, Item.Element, int>.Get(guildItem.itemId);
				string icon = element5.icon;
				this.itemIcon.LoadAssetBundleImage(icon, UIUtility.GetUIItemAssetBundlePath(icon.ToLower()), new Action(this.OnFinishLoadIcon));
				this.itemName.text = string.Format("{0} x{1}", MasterText.Localize(element5.name), guildItem.quantity);
				this.itemDescription.text = MasterText.Localize(element5.description);
				break;
			}
			}
			this.price.text = string.Format("×{0}", guildItem.buyGc);
			this.ValidateGc(canBuy, onRefresh);
		}

		/// <summary>
		/// Can be called again on its own, for example after the player's gc changes, to update the
		/// row without reloading the icon. It reads masterGuildShopItem, so InitForGuildItem must
		/// have run first.
		/// </summary>
		public void ValidateGc(bool canBuy, Action onRefresh)
		{
			if (canBuy)
			{
				this.itemButton.onUpAction = delegate
				{
					this.BuyGuildItem(onRefresh);
				};
			}
			else
			{
				// When the entry can't be bought, the button gets a no-op action rather than being
				// cleared, and the deco replaces the price display.
				this.itemButton.onUpAction = delegate
				{
				};
			}
			this.price.gameObject.SetActive(canBuy);
			this.priceIcon.gameObject.SetActive(canBuy);
			this.deco.gameObject.SetActive(!canBuy);
			// The button is usable only when the entry is buyable and the player's gc covers the
			// price. For example, 50 gc against a buyGc of 80 leaves the button disabled and the
			// price and icon grey.
			bool hasEnoughGc = GameDataManager.Instance.player.gc.amount >= this.masterGuildShopItem.buyGc;
			this.itemButton.interactable = (hasEnoughGc && canBuy);
			this.price.color = ((!hasEnoughGc) ? Color.gray : Color.white);
			this.priceIcon.color = ((!hasEnoughGc) ? Color.gray : Color.white);
		}

		/// <summary>
		/// The name is the localized hc name followed by a quantity phrase, and the description is
		/// left blank.
		/// </summary>
		public void InitForHc(HcShop.Element hcItem)
		{
			this.masterShopHc = hcItem;
			string text = string.Format(MasterText.Localize("item_shop_desc_0002"), hcItem.quantity);
			this.itemName.text = string.Format("{0}{1}", MasterText.Localize("hc_name"), text);
			this.itemDescription.text = string.Empty;
			this.allButton.onUpAction = new Action(this.BuyHc);
			// The "C" format specifier renders the price as currency in the current culture.
			this.price.text = hcItem.price.ToString("C");
			this.buyHcButton.onUpAction = new Action(this.BuyHc);
		}

		/// <summary>
		/// The confirm callback sends the ItemShop quantity with the item id. The result arrives in
		/// OnFinishBuyItem, which also stops the communication indicator.
		/// </summary>
		private void BuyItem()
		{
			Item.Element masterItem = MasterWrapperBase<Item, Item.Element, int>.Get(this.masterShopItem.masterItemId);
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
			modalWindowSController.SetBuyItemConfirmMode(masterItem, delegate
			{
				GameSceneManager.Instance.PlayUnderCommunication(true);
				GameDataManager.Instance.player.BuyBoostItem(masterItem.id, this.masterShopItem.quantity, new Action<ErrorCode, int>(this.OnFinishBuyItem));
			}, delegate
			{
			});
		}

		private void BuyGuildItem(Action onRefresh)
		{
			// The confirmation modal is added with no second key, and OnFinishBuyGuildItem removes
			// it by that same pair before opening its own result modal.
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
			modalWindowSController.SetBuyGuildItemConfirmMode(this.itemName.text, this.masterGuildShopItem.buyGc, delegate
			{
				GameSceneManager.Instance.PlayUnderCommunication(true);
				GameDataManager.Instance.player.BuyGuildShopItemByIndex(this.masterGuildShopItemIndex, delegate(ErrorCode code)
				{
					// The result modal is shown first. The caller's refresh runs only after a
					// successful purchase and only when a refresh action was given.
					this.OnFinishBuyGuildItem(code);
					if (code == ErrorCode.Ok && onRefresh != null)
					{
						onRefresh();
					}
				});
			}, delegate
			{
			});
		}

		/// <summary>
		/// Builds the result message from the generic text, desc_0004. On success the price is
		/// hidden and the deco shown, so the row looks sold without waiting for a refresh. On
		/// GcShortage the generic text is wrapped with the gc currency name.
		/// </summary>
		private void OnFinishBuyGuildItem(ErrorCode errorCode)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			UIManager.instance.RemoveView("modalWindowS", null);
			// The second key "modalWindowS_1" keeps the result modal apart from the confirmation
			// modal just removed, and the OK button removes it by that key.
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "modalWindowS_1");
			string text = string.Format(MasterText.Localize("item_shop_desc_0004"), this.itemName.text);
			if (errorCode == ErrorCode.Ok)
			{
				this.price.gameObject.SetActive(false);
				this.deco.gameObject.SetActive(true);
				text = string.Format(MasterText.Localize("item_shop_desc_0005"), this.itemName.text);
			}
			else if (errorCode == ErrorCode.GcShortage)
			{
				text = string.Format(MasterText.Localize("item_shop_desc_0006"), MasterText.Localize("gc_name"), text);
			}
			modalWindowSController.SetMessageOKMode(string.Empty, text, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
			{
				UIManager.instance.RemoveView("modalWindowS", "modalWindowS_1");
			}, null, null);
		}

		/// <summary>
		/// A nonzero presentId selects desc_0008 instead of desc_0005, giving a different success
		/// message when the result came with a present. Success plays the get sound, and every
		/// failure plays the deny sound at half volume.
		/// </summary>
		private void OnFinishBuyItem(ErrorCode errorCode, int presentId)
		{
			Item.Element element = MasterWrapperBase<Item, Item.Element, int>.Get(this.masterShopItem.masterItemId);
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			UIManager.instance.RemoveView("modalWindowS", null);
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "modalWindowS_1");
			string text = string.Format(MasterText.Localize("item_shop_desc_0004"), MasterText.Localize(element.name));
			if (errorCode == ErrorCode.Ok)
			{
				if (presentId == 0)
				{
					text = string.Format(MasterText.Localize("item_shop_desc_0005"), MasterText.Localize(element.name));
				}
				else
				{
					text = string.Format(MasterText.Localize("item_shop_desc_0008"), MasterText.Localize(element.name));
				}
				NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);
			}
			else if (errorCode == ErrorCode.ResourceInsufficient)
			{
				// Only ResourceInsufficient wraps the generic text with the hc name; other errors
				// keep the generic desc_0004 message.
				text = string.Format(MasterText.Localize("item_shop_desc_0006"), MasterText.Localize("hc_name"), text);
				NoranecoSoundEngine.GetInstance().Play("se_common_ui_deny", false, 0.5f);
			}
			else
			{
				NoranecoSoundEngine.GetInstance().Play("se_common_ui_deny", false, 0.5f);
			}
			modalWindowSController.SetMessageOKMode(string.Empty, text, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
			{
				UIManager.instance.RemoveView("modalWindowS", "modalWindowS_1");
			}, null, null);
		}

		private void BuyHc()
		{
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
			string text = string.Format(MasterText.Localize("item_shop_desc_0007"), MasterText.Localize("hc_name"), this.masterShopHc.quantity);
			modalWindowSController.SetMessageYesNoMode(MasterText.Localize("modal_title_item_buy"), text, string.Empty, delegate
			{
			}, delegate
			{
			});
		}

		/// <summary>
		/// Follows the same close-then-report pattern as the other result handlers, with success or
		/// generic text only.
		/// </summary>
		private void OnFinishBuyHc(ErrorCode errorCode)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			UIManager.instance.RemoveView("modalWindowS", null);
			ModalWindowSController modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "modalWindowS_1");
			string text = string.Format(MasterText.Localize("item_shop_desc_0004"), MasterText.Localize("hc_name"));
			if (errorCode == ErrorCode.Ok)
			{
				text = string.Format(MasterText.Localize("item_shop_desc_0005"), MasterText.Localize("hc_name"));
			}
			modalWindowSController.SetMessageOKMode(string.Empty, text, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
			{
				UIManager.instance.RemoveView("modalWindowS", "modalWindowS_1");
			}, null, null);
		}
	}
}
