/*
 * Shows one inventory item row (icon, localized name and an x-count) and drives its use flow. Init
 * stores the item, quantity and consumable flag, and wires the icon and the optional button to
 * open an item detail modal. That modal's callback opens a yes/no confirmation one frame later,
 * and confirming calls UseItem. UseItem acts only on consumable items: boost items go through a
 * server request whose callback updates the count and shows a result modal, while both gacha
 * ticket categories switch to the gacha scene.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System.Collections;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class UIItemData : MonoBehaviour
	{
		public CommonIconWidget commonIcon;
		public UIText itemName;
		public UIText itemNum;
		public UIButton button;
		
		public Master.Item.Element masterItem { get; private set; }
		public int quantity { get; private set; }

		private bool consumable;

		public void Init(Master.Item.Element masterItem, int quantity, bool consumable)
		{
			this.masterItem = masterItem;
			this.consumable = consumable;
			this.quantity = quantity;

			commonIcon.InitializeItemMode(masterItem.id);
			itemName.text = Master.MasterText.Localize(masterItem.name);
			// The count is shown as x followed by the number, for example x3; UseItem rewrites it
			// the same way after a successful use.
			itemNum.text = string.Format("x{0}", quantity);

			// Both handlers capture the arguments passed to this Init call.
			commonIcon.button.onUpAction = () =>
			{
				ShowItemDetail(masterItem, consumable);
			};
			
			if (button != null)
			{
				button.onUpAction = () =>
				{
					ShowItemDetail(masterItem, consumable);
				};
			}
		}

		private void ShowItemDetail(Master.Item.Element masterItem, bool consumable)
		{
			// アイテム詳細画面を表示
			ModalWindowSController modalS = (UIManager.instance.AddView("modalWindowS") as ModalWindowSController);
			// quantity here is the current property, so after a use the detail modal shows the
			// decremented count.
			modalS.SetItemMode(Master.MasterText.Localize("modal_s_title_item_detail"), masterItem, quantity, consumable, () =>
			{
				//ボタンハンドラでダイアログ開くと、ボタンのハンドラから抜けないと下側のレイヤーので操作が有効になっちゃうので
				//コルーチンで開く
				GameSceneManager.Instance.StartCoroutine(CoroutineShowConfirm());
			});
		}
		
		private IEnumerator CoroutineShowConfirm()
		{
			yield return null;
			ShowConfirm();
		}

		private void ShowConfirm()
		{
			string baseText = Master.MasterText.Localize("item_list_desc_0004");
			string descriptionText = string.Format(baseText, Master.MasterText.Localize(masterItem.name));
			ModalWindowSController modalS = (UIManager.instance.AddView("modalWindowS") as ModalWindowSController);
			// The Confirmation-type button calls UseItem; the Sub-type button has no callback.
			modalS.SetMessageYesNoMode(
				MasterText.Localize("modal_s_title_item_use"),
				descriptionText,
				string.Empty,
				Master.MasterText.Localize("item_list_desc_0006"),
				CommonButtonWidget.CommonButtonType.Confirmation,
				UseItem,
				Master.MasterText.Localize("item_list_desc_0005"),
				CommonButtonWidget.CommonButtonType.Sub,
				null);
		}

		public void UseItem()
		{
			// Unity's overloaded == makes a destroyed component compare equal to null, so a call
			// that arrives after the row is destroyed does nothing.
			if (this == null)
			{
				return;
			}

			// Non-consumable items, and consumable items of any other category, do nothing.
			if (consumable)
			{
				if (masterItem.category == Master.Item.Category.BoostItem)
				{
					// The communication indicator started here is stopped at the end of the
					// callback on every result.
					SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
					GameDataManager.Instance.player.UseBoostItem(masterItem.id, (ErrorCode error, int expireAt) =>
					{
						// Remaining time is expireAt minus the server clock. It is computed before
						// the error check, although only the success message uses it.
						var remainingTimeText = UIUtility.GetTimeString(expireAt - ServerTime.now);
						if (error == ErrorCode.Ok)
						{
							// The count and the success modal are updated only if the row still
							// exists; if the row has been destroyed, no modal is shown.
							if (this != null)
							{
								quantity--;
								itemNum.text = string.Format("x{0}", quantity);

								ModalWindowSController modalS = (UIManager.instance.AddView("modalWindowS") as ModalWindowSController);
								string baseText = Master.MasterText.Localize("item_list_desc_0001");
								string descriptionText = string.Format(
									baseText,
									MasterText.Localize(masterItem.name),
									remainingTimeText);
								modalS.SetMessageOKMode(
									MasterText.Localize("modal_s_title_item_used"),
									descriptionText,
									MasterText.Localize("button_label_0001"),
									CommonButtonWidget.CommonButtonType.Normal,
									() =>
									{
										if (this != null)
										{
											// The row hides itself once the count reaches 0. For
											// example, using the last of 1 leaves 0, and
											// dismissing the modal deactivates the row.
											gameObject.SetActive(quantity > 0);
										}
									});
							}
						}
						else if (error == ErrorCode.ItemEffectDuplicated)
						{
							// A duplicated effect gets its own message and leaves quantity
							// unchanged.
							ModalWindowSController modalS = (UIManager.instance.AddView("modalWindowS") as ModalWindowSController);
							modalS.SetMessageOKMode(
								MasterText.Localize("modal_s_title_item_used"),
								MasterText.Localize("item_list_desc_0002"),
								MasterText.Localize("button_label_0001"),
								CommonButtonWidget.CommonButtonType.Normal,
								null);
						}
						else
						{
							// Any other error shows a message with the item name and no title.
							ModalWindowSController modalS = (UIManager.instance.AddView("modalWindowS") as ModalWindowSController);
							string descriptionText = string.Format(
								MasterText.Localize("item_list_desc_0003"),
								MasterText.Localize(masterItem.name));

							modalS.SetMessageOKMode(
								string.Empty,
								descriptionText,
								MasterText.Localize("button_label_0001"),
								CommonButtonWidget.CommonButtonType.Normal,
								null);
						}
						SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
					});
				}
				else if (masterItem.category == Master.Item.Category.CharacterGachaTicket)
				{
					// Both ticket categories open the gacha scene in ticket state for this item
					// id; quantity is not changed here.
					UseGachaTicket(masterItem.id);
				}
				else if (masterItem.category == Master.Item.Category.WeaponGachaTicket)
				{
					UseGachaTicket(masterItem.id);
				}
			}
		}
		
		private void UseGachaTicket(int masterItemId)
		{
			//ガチャシーンに切り替え
			SceneChangeUtility.ChangeGachaScene(GachaScene.State.Ticket, masterItemId, true);
		}

		private IEnumerator BackHomeFromGachaTicket()
		{
			//Ticket画面表示前からこの画面に戻ってくるまでの待ち
			//演出がスキップされて、レイアウトが整っていない
			//前提：Home画面表示前のぞけば、ガチャから戻ってきたときと同じでよい
			if (CameraFade.IsFadeOut() == false)
			{
				CameraFade.FadeToBlack(0f, 0f);
			}

			var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			commonFrame.Show();

			var modalL = UIManager.instance.GetView("modalWindowL") as ModalWindowLController;
			modalL.SetHomeMenuMode();

			var itemList = UIManager.instance.GetView("modalWindowL", "itemList") as ModalWindowLController;
			itemList.SetItemListMode(ModalWindowLItemListWidget.ItemType.Consume, ModalWindowLItemListWidget.VisitType.Gacha);

			Home3DManager.Instance.Show(true);

			var home = UIManager.instance.GetView("home") as HomeController;
			yield return home.ShowWithWait();

			TemporaryBackgroundController temporaryBg = GameSceneManager.Instance.GetTemporaryBackground();
			temporaryBg.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.4f);

			CameraFade.FadeFromBlack(0.2f, 0f);
		}
	}
}
