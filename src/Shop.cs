/*
 * Runs a shop screen as a state machine that moves forward only when the owner calls Update each
 * frame. Each call runs the current state, which either polls for a result or switches to another
 * state. Startup loads the purchase alert setting, then the product list, then refreshes gems
 * before it opens the item, gem or ticket view for the current mode. GGLP requests are
 * asynchronous: each request state resets gglSuccess, gglCode and gglError, the callbacks fill
 * them in, and the matching Wait state returns early while gglSuccess is still null. Views report
 * user actions as strings on eventQueue, with any payload such as the chosen product on
 * eventAttributeQueue, and input states consume one event per frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class Shop
	{
		/// <summary>
		/// Chooses which view opens after loading and which product type must exist: Ticket counts
		/// type 1 products, Item and Gem count type 0.
		/// </summary>
		public enum Mode
		{
			Item,
			Gem,
			Ticket
		}
		/// <summary>
		/// Changed by the "item_tab" and "gem_tab" events, so later states branch on the current
		/// tab rather than on the constructor argument.
		/// </summary>
		public Mode mode {get; private set;}

		/// <summary>
		/// Filled by view callbacks and drained by the input states; cleared whenever a new view or
		/// modal is set up, so a stale tap from an earlier dialog is not read by the next state.
		/// </summary>
		public Queue<string> eventQueue;
		/// <summary>
		/// Payload queue beside eventQueue; StateGemShopPurchase dequeues a Product from it, so a
		/// "purchase" event must arrive together with its product.
		/// </summary>
		public Queue<object> eventAttributeQueue;

		private GemUpdate gemUpdate;
		private GemHistory gemHistory;
		/// <summary>
		/// Result of the pending GGLP call: null while waiting, true or false once a callback has
		/// run.
		/// </summary>
		private bool? gglSuccess = null;
		/// <summary>
		/// Set by queryOrder's third callback, which also counts as success, to send the order down
		/// the alert path.
		/// </summary>
		private bool gglNeedAlert;
		private JalsatoGameLib.PurchaseAlertSetting gglPurchaseAlertSetting;
		private JalsatoGameLib.PurchaseAlert gglPurchaseAlert;
		public JalsatoGameLib.ProductList gglProductList {get; private set;}
		private JalsatoGameLib.Product gglProduct;
		private JalsatoGameLib.Order gglOrder;
		private JalsatoGameLib.AgeVerification gglAgeVerification;
		/// <summary>
		/// Kept across tab switches; created once by the Prepare view methods and removed after a
		/// ticket purchase.
		/// </summary>
		private ViewController controller;

		private int birthYear;
		private int birthMonth;
		private int birthDay;
		/// <summary>
		/// Filled by the birthday confirm dialog together with birthDate, then sent by
		/// StateGGLPRegisterAge.
		/// </summary>
		private bool isMinor;
		private string birthDate;

		/// <summary>
		/// True from StateGemShopPurchase until StateGemShopStart; makes the age registration and
		/// verification states resume the purchase instead of returning to the listing.
		/// </summary>
		private bool inPurchase;

		/// <summary>
		/// Last error code from a GGLP callback; reset to 0 before each request.
		/// </summary>
		public int gglCode {get; private set;} = 0;
		public string gglError {get; private set;} = null;

		/// <summary>
		/// The queues are created before initState because states enqueue into them; the machine
		/// starts at StateStart, but nothing runs until the first Update.
		/// </summary>
		public Shop (Mode mode)
		{
			eventQueue = new Queue<string>();
			eventAttributeQueue = new Queue<object>();
			this.mode = mode;

			initState();
		}

		public void Update()
		{
			execState();
		}

		/// <summary>
		/// Must run before each GGLP request, otherwise the Wait state would read the previous
		/// call's result at once.
		/// </summary>
		private void PrepareGGLPCall()
		{
			gglSuccess = null;
			gglCode = 0;
			gglError = null;
		}

		/// <summary>
		/// Creates the ItemShopController only on first use; later calls only switch it between the
		/// gem and item listings.
		/// </summary>
		private void PrepareGemAndItemShopView(Mode mode)
		{
			ClearEvents();
			if(controller == null)
			{
				controller = UIManager.instance.AddView("itemShop");
				(controller as ItemShopController).Init(this, ItemShopController.VisitType.Home);
			}
			if(mode == Mode.Gem)
			{
				(controller as ItemShopController).ShowHcShop();
			}
			else
			{
				(controller as ItemShopController).ShowItemShop();
			}
		}

		/// <summary>
		/// Reuses an existing controller if there is one and puts it into box sale mode each time.
		/// </summary>
		private void PrepareTicketShopView()
		{
			ClearEvents();
			if(controller == null)
			{
				controller = UIManager.instance.AddView("modalWindowL", "0");
			}
			(controller as ModalWindowLController).SetHcBoxSaleMode(this);
		}

		/// <summary>
		/// Returns 0 when the list is not loaded. Example: products of types 0, 0, 1 give 2 for
		/// type 0 and 1 for type 1.
		/// </summary>
		private int CountProducts(int type)
		{
			var count = 0;
			var list = gglProductList;
			if(list != null)
			{
				for(var i = 0;i < list.getProductCount();i++)
				{
					var product = list.getProduct(i);
					if(product != null && product.getProductType() == type) ++count;
				}
			}
			return count;
		}

		private void ClearEvents()
		{
			eventQueue.Clear();
			eventAttributeQueue.Clear();
		}

		#region  state machine
		/// <summary>
		/// Becomes true once StateDone has called Exit; the owner can stop calling Update then.
		/// </summary>
		public bool exited {
			get {
				return mStateMachine.Exited;
			}
		}

		private void initState()
		{
			mStateMachine = new Jalsato.Ville.StateMachine("Shop");
			mStateMachine.Spawn(StateStart);
		}

		private void execState()
		{
			mStateMachine.Exec();
		}

		void StateDone()
		{
			mStateMachine.Exit();
		}

		/// <summary>
		/// Shows the GGLP error for gglCode, then ends the whole shop.
		/// </summary>
		void StateError()
		{
			UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(gglCode));
			mStateMachine.SwitchTo(StateDone);
		}

		/// <summary>
		/// queryOrder has three callbacks: success, failure, and success that needs an alert; all
		/// three set gglSuccess so the Wait state can branch.
		/// </summary>
		void StateGGLPQueryOrder()
		{
			PrepareGGLPCall();

			GGLP.queryOrder(
				gglProduct,
				delegate (JalsatoGameLib.Order order) {
					gglOrder = order;
					gglNeedAlert = false;
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				},
				delegate (JalsatoGameLib.Order order){
					gglOrder = order;
					gglNeedAlert = true;
					gglSuccess = true;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPQueryOrder);
		}

		/// <summary>
		/// Starts the communication indicator, which StateWaitGGLPQueryProductList stops once a
		/// result arrives.
		/// </summary>
		void StateGGLPQueryProductList()
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);

			PrepareGGLPCall();

			GGLP.queryProductList(
				delegate(JalsatoGameLib.ProductList productList) {
					gglProductList = productList;
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPQueryProductList);
		}

		void StateGGLPQueryPurchaseAlert()
		{
			PrepareGGLPCall();

			Debug.LogError(gglProduct);
			GGLP.queryPurchaseAlert(
				gglProduct,
				delegate (JalsatoGameLib.PurchaseAlert alert) {
					gglPurchaseAlert = alert;
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPQueryPurchaseAlert);
		}

		void StateGGLPQueryPurchaseAlertSetting()
		{
			PrepareGGLPCall();

			GGLP.queryPurchaseAlertSetting(
				delegate(JalsatoGameLib.PurchaseAlertSetting setting) {
					gglPurchaseAlertSetting = setting;
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPQueryPurchaseAlertSetting);
		}

		/// <summary>
		/// Sends the minor flag and date chosen in the confirm dialog.
		/// </summary>
		void StateGGLPRegisterAge()
		{
			PrepareGGLPCall();

			GGLP.registerAge(
				isMinor,
				birthDate,
				delegate() {
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPRegisterAge);
		}

		/// <summary>
		/// Submits the order returned by queryOrder.
		/// </summary>
		void StateGGLPSubmit()
		{
			PrepareGGLPCall();

			GGLP.submit(
				gglOrder,
				delegate () {
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPSubmit);
		}

		/// <summary>
		/// The verification result is read through getGroup by the listing, purchase and order
		/// states; group 0 is treated as unverified.
		/// </summary>
		void StateGGLPVerifyAge()
		{
			PrepareGGLPCall();

			GGLP.verifyAge(
				delegate(JalsatoGameLib.AgeVerification ageVerification) {
					gglAgeVerification = ageVerification;
					gglSuccess = true;
				},
				delegate(int code, string error) {
					gglCode = code;
					gglError = error;
					gglSuccess = false;
				}
			);

			mStateMachine.SwitchTo(StateWaitGGLPVerifyAge);
		}

		/// <summary>
		/// GemHistory runs its own flow, which StateWaitGemHistory polls until it exits.
		/// </summary>
		void StateGemHistory()
		{
			gemHistory = new GemHistory();
			mStateMachine.SwitchTo(StateWaitGemHistory);
		}

		/// <summary>
		/// Handles one event per frame. "age" opens birthday input only while the group is 0;
		/// "item_tab" switches mode and reloads gems before the item view is shown.
		/// </summary>
		void StateGemShop()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "home" || evt == "back") mStateMachine.SwitchTo(StateDone);
			else if(evt == "gem_history") mStateMachine.SwitchTo(StateGemHistory);
			else if(evt == "age") {
				if(gglAgeVerification.getGroup() != 0) UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_confirm_age"), Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_age_already_verified"));
				else mStateMachine.SwitchTo(StateGemShopInputAge);
			}
			else if(evt == "purchase") mStateMachine.SwitchTo(StateGemShopPurchase);
			else if(evt == "item_tab") {mode = Mode.Item;mStateMachine.SwitchTo(StateItemShopStart);}
			else if(evt == "inquiry") UIUtility.OpenInquiry();
			else if(evt == "terms") UIUtility.OpenTerms("modal_title_app_coin_terms","https://shop-terms.example/gem/fta.html");
			else if(evt == "laws") UIUtility.OpenTerms("modal_title_currency","https://shop-terms.example/aos/fta.html");
		}

		/// <summary>
		/// Unlike StateError, this shows the message and returns to the gem shop instead of
		/// exiting.
		/// </summary>
		void StateGemShopError()
		{
			UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(gglCode));
			mStateMachine.SwitchTo(StateGemShopStart);
		}

		/// <summary>
		/// The dialog's ok callback stores the chosen date and enqueues "ok"; cancel enqueues
		/// "cancel".
		/// </summary>
		void StateGemShopInputAge()
		{
			ClearEvents();

			ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			controller.SetBirthdayInputMode(inPurchase, delegate(int year, int month, int day) {
				eventQueue.Enqueue("ok");
				birthYear = year;
				birthMonth = month;
				birthDay = day;
			}, delegate() {
				eventQueue.Enqueue("cancel");
			});

			mStateMachine.SwitchTo(StateWaitGemShopInputAge);
		}

		/// <summary>
		/// The confirm dialog works out the minor flag and date string that registration sends.
		/// </summary>
		void StateGemShopInputAgeConfirm()
		{
			ClearEvents();

			ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			controller.SetBirthdayConfirmMode(birthYear, birthMonth, birthDay, delegate(bool minor, string date) {
				isMinor = minor;
				birthDate = date;
				eventQueue.Enqueue("ok");
			}, delegate() {
				eventQueue.Enqueue("cancel");
			});

			mStateMachine.SwitchTo(StateWaitGemShopInputAgeConfirm);
		}

		/// <summary>
		/// Expects a product on eventAttributeQueue. Group 3 together with the AlertPurchase
		/// setting queries the purchase alert first; every other case queries the order directly.
		/// </summary>
		void StateGemShopPurchase()
		{
			inPurchase = true;

			gglProduct = (JalsatoGameLib.Product)eventAttributeQueue.Dequeue();

			if(gglAgeVerification.getGroup() == 3 && gglPurchaseAlertSetting.AlertPurchase)
			{
				mStateMachine.SwitchTo(StateGGLPQueryPurchaseAlert);
			}
			else
			{
				mStateMachine.SwitchTo(StateGGLPQueryOrder);
			}
		}

		void StateGemShopPurchaseAlert()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "ok") mStateMachine.SwitchTo(StateGGLPQueryOrder);
			else if(evt == "cancel") mStateMachine.SwitchTo(StateGemShopStart);
		}

		void StateGemShopPurchaseCaution()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "ok") mStateMachine.SwitchTo(StateGemShopPurchaseConfirm);
		}

		/// <summary>
		/// Type 0 products show paid and free amounts with the price; other types use the box
		/// layout with name and price only.
		/// </summary>
		void StateGemShopPurchaseConfirm()
		{
			double price = 0;

			price = gglProduct.getPrice();
			ClearEvents();

			ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			if(gglProduct.getProductType() == 0)
			{
				controller.SetPurchaseGemsMode(gglProduct.getName(), gglProduct.getCharge(), gglProduct.getFree(), price, delegate() {
					eventQueue.Enqueue("ok");
				}, delegate() {
					eventQueue.Enqueue("cancel");
				});
			}
			else
			{
				controller.SetPurchaseGemsBoxMode(gglProduct.getName(), price, delegate() {
					eventQueue.Enqueue("ok");
				}, delegate() {
					eventQueue.Enqueue("cancel");
				});
			}

			mStateMachine.SwitchTo(StateWaitGemShopPurchaseConfirm);
		}

		/// <summary>
		/// Waits for "ok" on the limit dialog, then restarts the gem shop.
		/// </summary>
		void StateGemShopPurchaseExceed()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "ok") mStateMachine.SwitchTo(StateGemShopStart);
		}

		/// <summary>
		/// inPurchase stays true, so after registration the flow verifies again and re-enters the
		/// purchase.
		/// </summary>
		void StateGemShopPurchaseQueryOrderExceedAgeUnverified()
		{
			mStateMachine.SwitchTo(StateGemShopInputAge);
		}

		void StateGemShopPurchaseQueryOrderExceedAgeVerified()
		{
			ClearEvents();

			ModalWindowMController controller = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
			controller.SetUpperLimitAlertMinor(delegate() {
				eventQueue.Enqueue("ok");
			});

			mStateMachine.SwitchTo(StateGemShopPurchaseExceed);
		}

		/// <summary>
		/// Shows the minor alert; its "ok" leads through StateGemShopPurchaseCaution to the
		/// purchase confirm.
		/// </summary>
		void StateGemShopPurchaseQueryOrderSuccessAgeUnverified()
		{
			ClearEvents();

			ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			controller.SetMinorAlertMode(delegate() {
				eventQueue.Enqueue("ok");
			});

			mStateMachine.SwitchTo(StateGemShopPurchaseCaution);
		}

		void StateGemShopPurchaseQueryOrderSuccessAgeVerifiedWithAlert()
		{
			ClearEvents();

			ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			controller.SetMinorAlertMode(delegate() {
				eventQueue.Enqueue("ok");
			});

			mStateMachine.SwitchTo(StateGemShopPurchaseCaution);
		}

		/// <summary>
		/// Every return to the listing passes through a gem refresh and resets the purchase flag.
		/// </summary>
		void StateGemShopStart()
		{
			inPurchase = false;
			ClearEvents();
			mStateMachine.SwitchTo(StateGemUpdate);
		}

		void StateGemUpdate()
		{
			gemUpdate = new GemUpdate();
			mStateMachine.SwitchTo(StateWaitGemUpdate);
		}

		void StateItemShop()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "home" || evt == "back") mStateMachine.SwitchTo(StateDone);
			else if(evt == "gem_history") mStateMachine.SwitchTo(StateGemHistory);
			else if(evt == "gem_tab") {mode = Mode.Gem;mStateMachine.SwitchTo(StateGemShopStart);}
			else if(evt == "owned_items") mStateMachine.SwitchTo(StateItemShopDisplayOwnedItems);
			else if(evt == "inquiry") UIUtility.OpenInquiry();
			else if(evt == "terms") UIUtility.OpenTerms("modal_title_app_coin_terms","https://shop-terms.example/gem/fta.html");
			else if(evt == "laws") UIUtility.OpenTerms("modal_title_currency","https://shop-terms.example/aos/fta.html");
		}

		void StateItemShopDisplayOwnedItems()
		{
			ClearEvents();

			ModalWindowLController controller = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
			controller.SetItemListMode(ModalWindowLItemListWidget.ItemType.Consume, ModalWindowLItemListWidget.VisitType.ItemShop, delegate() {
				eventQueue.Enqueue("close");
			},
			null);

			mStateMachine.SwitchTo(StateWaitItemShopDisplayOwnedItems);
		}

		/// <summary>
		/// Shares the gem refresh; StateWaitGemUpdate picks the item view from mode.
		/// </summary>
		void StateItemShopStart()
		{
			mStateMachine.SwitchTo(StateGemUpdate);
		}

		void StateStart()
		{
			mStateMachine.SwitchTo(StateGGLPQueryPurchaseAlertSetting);
		}

		/// <summary>
		/// Example: group 2, success, no alert goes to confirm. A nonzero group with an alert goes
		/// to the caution path, and a nonzero group with code 16002 goes to the verified exceed
		/// state. Group 0 goes to the minor alert on success and to age input on code 16002.
		/// Anything else shows the error.
		/// </summary>
		void StateWaitGGLPQueryOrder()
		{
			if(gglSuccess == null) return;

			if(gglAgeVerification.getGroup() != 0 && gglSuccess == true && !gglNeedAlert)
			{
				mStateMachine.SwitchTo(StateGemShopPurchaseConfirm);
			}
			else if(gglAgeVerification.getGroup() != 0 && gglSuccess == true && gglNeedAlert)
			{
				mStateMachine.SwitchTo(StateGemShopPurchaseQueryOrderSuccessAgeVerifiedWithAlert);
			}
			else if(gglAgeVerification.getGroup() != 0 && gglSuccess == false && gglCode == 16002)
			{
				mStateMachine.SwitchTo(StateGemShopPurchaseQueryOrderExceedAgeVerified);
			}
			else if(gglAgeVerification.getGroup() == 0 && gglSuccess == true)
			{
				mStateMachine.SwitchTo(StateGemShopPurchaseQueryOrderSuccessAgeUnverified);
			}
			else if(gglAgeVerification.getGroup() == 0 && gglSuccess == false && gglCode == 16002)
			{
				mStateMachine.SwitchTo(StateGemShopPurchaseQueryOrderExceedAgeUnverified);
			}
			else
			{
				mStateMachine.SwitchTo(StateGemShopError);
			}
		}

		/// <summary>
		/// A failure or a missing product of the required type ends the shop. Example: Ticket mode
		/// with only type 0 products counts 0 and exits.
		/// </summary>
		void StateWaitGGLPQueryProductList()
		{
			if(gglSuccess == null) return;
			GameSceneManager.Instance.StopUnderCommunication();
			if(gglSuccess == false) {
				UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(gglCode));
				mStateMachine.SwitchTo(StateError);
				return;
			}
			else if(CountProducts((mode == Mode.Ticket)?1:0) == 0)
			{
				UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_found_no_product"));
				mStateMachine.SwitchTo(StateError);
				return;
			}
			if(gglSuccess == true && (mode == Mode.Gem || mode == Mode.Ticket))
			{
				mStateMachine.SwitchTo(StateGemShopStart);
			}
			if(gglSuccess == true && mode == Mode.Item)
			{
				mStateMachine.SwitchTo(StateItemShopStart);
			}
		}

		/// <summary>
		/// If DisplayAlert is set, the adult limit dialog's "ok" continues to the order query and
		/// "cancel" returns to the listing.
		/// </summary>
		void StateWaitGGLPQueryPurchaseAlert()
		{
			if(gglSuccess == null) return;

			if(gglSuccess == false)
			{
				mStateMachine.SwitchTo(StateGemShopError);
			}
			else if(gglPurchaseAlert.DisplayAlert)
			{
				ClearEvents();

				ModalWindowSController controller = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				controller.SetUpperLimitAlertAdultMode(delegate() {
					eventQueue.Enqueue("ok");
				}, delegate() {
					eventQueue.Enqueue("cancel");
				});

				mStateMachine.SwitchTo(StateGemShopPurchaseAlert);
			}
			else
			{
				mStateMachine.SwitchTo(StateGGLPQueryOrder);
			}
		}

		/// <summary>
		/// A failure here ends the shop before any view is shown.
		/// </summary>
		void StateWaitGGLPQueryPurchaseAlertSetting()
		{
			if(gglSuccess == null) return;

			if(gglSuccess == false) {
				mStateMachine.SwitchTo(StateError);
				return;
			}
			else if(gglSuccess == true) {
				mStateMachine.SwitchTo(StateGGLPQueryProductList);
			}
		}

		/// <summary>
		/// During a purchase, age is verified again so the new group is used; otherwise the shop
		/// restarts.
		/// </summary>
		void StateWaitGGLPRegisterAge()
		{
			if(gglSuccess == null) return;

			if(gglSuccess == true && inPurchase)
			{
				mStateMachine.SwitchTo(StateGGLPVerifyAge);
			}
			else if(gglSuccess == true)
			{
				mStateMachine.SwitchTo(StateGemShopStart);
			}
			else if(gglSuccess == false)
			{
				mStateMachine.SwitchTo(StateGemShopError);
			}
		}

		/// <summary>
		/// While gglSuccess is null neither branch matches, so the state keeps waiting.
		/// </summary>
		void StateWaitGGLPSubmit()
		{
			if(gglSuccess == false) {
				mStateMachine.SwitchTo(StateGemShopError);
				return;
			}
			else if(gglSuccess == true) {
				Ads.SendSale(gglProduct.getProductId(), gglProduct.getName(), gglProduct.getPrice(), gglProduct.getCurrencyCode ());
				if(mode == Mode.Ticket)
				{
					// The key starts at "ticket" in the product id, e.g. "pack_ticket01" gives
					// "ticket01", which stores "ticket01Purchased" = 1. The gem refresh then ends
					// the shop, because inPurchase is still true.
					var key = gglProduct.getProductId();
					key = key.Substring(key.IndexOf("ticket"));
					PlayerPrefs.SetInt(key + "Purchased", 1);
					PlayerPrefs.Save();
					UIManager.instance.RemoveView(controller);
					UIUtility.DoAfterPurchaseTicket(key);
					mStateMachine.SwitchTo(StateGemUpdate);
				}
				else
				{
					mStateMachine.SwitchTo(StateGemShopStart);
				}
			}
		}

		/// <summary>
		/// During a purchase, success puts the product back on the attribute queue and re-enters
		/// StateGemShopPurchase. Outside a purchase, success opens the listing and failure exits.
		/// </summary>
		void StateWaitGGLPVerifyAge()
		{
			if(gglSuccess == null) return;

			if(gglSuccess == false && inPurchase)
			{
				mStateMachine.SwitchTo(StateGemShopError);
			}
			else if(gglSuccess == true && inPurchase)
			{
				eventAttributeQueue.Enqueue(gglProduct);
				mStateMachine.SwitchTo(StateGemShopPurchase);
			}
			else if(gglSuccess == false)
			{
				mStateMachine.SwitchTo(StateError);
			}
			else if(gglSuccess == true)
			{
				mStateMachine.SwitchTo(StateGemShop);
			}
		}

		/// <summary>
		/// Returns to the listing for the current mode after the history flow exits.
		/// </summary>
		void StateWaitGemHistory()
		{
			gemHistory.Update();
			if(!gemHistory.exited) return;

			if(mode == Mode.Gem || mode == Mode.Ticket) mStateMachine.SwitchTo(StateGemShop);
			else if(mode == Mode.Item) mStateMachine.SwitchTo(StateItemShop);
		}

		void StateWaitGemShopInputAge()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "cancel") mStateMachine.SwitchTo(StateGemShopStart);
			else if(evt == "ok") mStateMachine.SwitchTo (StateGemShopInputAgeConfirm);
		}

		void StateWaitGemShopInputAgeConfirm()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "cancel") mStateMachine.SwitchTo(StateGemShopStart);
			else if(evt == "ok") mStateMachine.SwitchTo (StateGGLPRegisterAge);
		}

		void StateWaitGemShopPurchaseConfirm()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "ok") mStateMachine.SwitchTo(StateGGLPSubmit);
			else if(evt == "cancel") mStateMachine.SwitchTo(StateGemShopStart);
		}

		/// <summary>
		/// A failed refresh ends the shop, and so does Ticket mode after a purchase. Gem and Ticket
		/// prepare their view and then verify age, while Item shows its view directly.
		/// </summary>
		void StateWaitGemUpdate()
		{
			gemUpdate.Update();
			if(!gemUpdate.exited) return;

			if(!gemUpdate.success) {
				UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), gemUpdate.gglError);
				mStateMachine.SwitchTo(StateError);
				return;
			}
			if(mode == Mode.Ticket && inPurchase)
			{
				mStateMachine.SwitchTo(StateDone);
			}
			else if(mode == Mode.Gem || mode == Mode.Ticket)
			{
				if(mode == Mode.Gem)
				{
					PrepareGemAndItemShopView(mode);
				}
				else PrepareTicketShopView();
				mStateMachine.SwitchTo(StateGGLPVerifyAge);
			}
			else if(mode == Mode.Item)
			{
				PrepareGemAndItemShopView(mode);
				mStateMachine.SwitchTo(StateItemShop);
			}
		}

		void StateWaitItemShopDisplayOwnedItems()
		{
			if(eventQueue.Count == 0) return;
			string evt = eventQueue.Dequeue();

			if(evt == "close") mStateMachine.SwitchTo(StateItemShop);
		}

		#endregion

		#region STATE_MACHINE
		private Jalsato.Ville.StateMachine mStateMachine;
		#endregion
	}
}
