/*
 * Drives the home screen. Init wires the header, footer and deck and gacha sub-menu buttons to
 * their actions. UpdateButtonLock puts lock and "new" overlays on buttons according to
 * TutorialManager's unlock state. Footer taps for deck and gacha open a sub-menu together with
 * modalBgButton, and ShowSubMenu swaps that button's tap action so it closes the same sub-menu. A
 * ticket shop opened from the header is held in _shop and stepped from OnUpdate each frame until
 * it reports exited. Badge, interactivity and show/hide methods are called from outside to keep
 * header counts and animator state current.
 */
namespace Jalsato.Service.Noraneco
{
	using UnityEngine;
	using UnityEngine.UI;
	using Jalsato.Service.Common;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using GameData;
	using static GameData.Player;

	public class HomeController : NoranecoViewController
	{
		public HomeButtonsRightTopWidget header;
		public HomeButtonsCenterBottomWidget footer;
		public HomeSubMenuDeckWidget subMenuDeck;
		public HomeSubMenuGachaWidget subMenuGacha;
		public HomeEventBannerWidget eventBanner;
		public UIButton modalBgButton;
		public Canvas canvas;
		public Canvas overrideCanvas;

		// for button lock
		public GameObject newIcon;
		public GameObject lockIcon;
		public GameObject lockIconSub;

		/// <summary>
		/// Overlay instances created lazily by the Setup helpers. Each stays null until its
		/// function is first found locked or new. After that it is reused by later calls and only
		/// hidden once the state clears.
		/// </summary>
		private GameObject lockEvent;
		private GameObject lockGuild;
		private GameObject lockExpedition;
		private GameObject lockCharaUpgrade;
		private GameObject lockWeaponUpgrade;
		private GameObject lockWeaponEvolve;
		private GameObject lockWeaponSale;

		private GameObject newIconCharaUpgrade;
		private GameObject newIconWeaponUpgrade;
		private GameObject newIconGacha;
		private GameObject newIconEvent;
		private GameObject newIconGuild;
		private GameObject newIconExpedition;

		private CommonFrameController commonFrame;
		/// <summary>
		/// Ticket shop opened from the header's openHcBox button. While it is non-null it is
		/// stepped from OnUpdate, and another tap does nothing until it exits.
		/// </summary>
		private Shop _shop = null;

		public HomeController()
		{
		}
		
		/// <summary>
		/// Pumps the open shop once per frame and drops the reference once it has exited, which is
		/// what lets openHcBox create a new one.
		/// </summary>
		protected override void OnUpdate()
		{
			base.OnUpdate();
			if(_shop != null)
			{
				_shop.Update();
				if(_shop.exited)
				{
					_shop = null;
				}
			}
		}

		public void Init()
		{
			// Applies lock and "new" overlays and button enabled states to the footer and deck
			// sub-menu buttons from the current tutorial state.
			UpdateButtonLock();
			header.openMission.onUpAction = delegate() {
				ModalWindowLController modalWindowController = UIManager.instance.AddView("modalWindowL", null) as ModalWindowLController;
				// The mission tips event is queued from the window's open callback rather than at
				// once.
				if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_MISSION)) {
					modalWindowController.SetOnOpen(()=>{
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(2, TutorialManager.TIPS_ID_MISSION), -1);
						
					});
				}
				// The window reports mission and present counts back through this callback, which
				// writes both to the header badges.
				modalWindowController.SetMissionMode(UpdateMissionAndPresentBadge);
			};

			header.openPresentBox.onUpAction = delegate() {
				ModalWindowLController modalWindowController = UIManager.instance.AddView("modalWindowL", "present") as ModalWindowLController;

				modalWindowController.SetPresentBoxMode(UpdatePresentBadge);
			};

			header.openFriend.onUpAction = delegate() {
				ModalWindowLController modalWindowController = UIManager.instance.AddView("modalWindowL", "friend") as ModalWindowLController;

				modalWindowController.SetFriendMode(UpdateFriendBadge);
			};

			// This creates a ticket-mode Shop in place, while the footer shop button changes scene
			// instead. The null check keeps repeated taps from replacing a shop that is still
			// running.
			header.openHcBox.onUpAction = delegate() {
				if(_shop == null)
				{
					_shop = new Shop(Shop.Mode.Ticket);
				}
			};

			header.attention.onUpAction = delegate() {
				OpenWarning();
			};

			footer.openGuild.onUpAction = delegate() {
				if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_GUILD)) {
					SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(4096, TutorialManager.TIPS_ID_GUILD), -1);
				}
				SceneChangeUtility.ChangeGuildScene();
			};

			footer.openGacha.onUpAction = delegate() {
				// The first gacha visit advances the advanced tutorial and re-runs
				// UpdateButtonLock, so the overlays reflect the new tutorial state right away.
				if(Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_WEAPON_GACHA)) {
					Singleton<TutorialManager>.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_WEAPON_GACHA);
					UpdateButtonLock();
				}
				subMenuGacha.ShowGachaList();
				modalBgButton.gameObject.SetActive(true);
				// The background button's tap action becomes the close routine. It clears its own
				// action through ShowSubMenu(false, null), hides the background and plays the
				// sub-menu's hide animation.
				ShowSubMenu(true, delegate() {
					ShowSubMenu(false, null);
					modalBgButton.gameObject.SetActive(false);
					subMenuGacha.OnHideAnimation();
				});
			};

			footer.openShop.onUpAction = this.OpenHcShop;

			footer.openDeck.onUpAction = delegate() {
				subMenuDeck.OnShowAnimation();
				modalBgButton.gameObject.SetActive(true);
				ShowSubMenu(true, delegate() {
					subMenuDeck.OnHideAnimation();
					modalBgButton.gameObject.SetActive(false);
					ShowSubMenu(false, null);

				});
			};

			footer.openEvent.onUpAction = delegate() {
				SceneChangeUtility.ChangeEventQuestScene(false);
			};
			
			footer.openStory.onUpAction = delegate() {
				SceneChangeUtility.ChangeQuestMapScene();
			};

			footer.openExpedition.onUpAction = delegate() {
				SceneChangeUtility.ChangeExpeditionScene();
			};

			subMenuDeck.Init();
			// SetAsLastSibling makes each sub-menu draw after its earlier siblings, so it renders
			// on top of them.
			subMenuDeck.transform.SetAsLastSibling();

			subMenuGacha.Init();
			subMenuGacha.transform.SetAsLastSibling();

			subMenuDeck.goCharaDeck.onUpAction = delegate() {
				SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().animator.Play("ShowStart");
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterDeck, false);
				};
			subMenuDeck.goCharaUpgrade.onUpAction = delegate() {
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgradeList);
				};
			subMenuDeck.goWeaponUpgrade.onUpAction = delegate() {
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponUpgradeList);
			};
			subMenuDeck.goWeaponEvolve.onUpAction = delegate() {
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponEvolveList);
			};
			subMenuDeck.goWeaponSale.onUpAction = delegate() {
				SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground().animator.Play("ShowStart");
				SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponSellList, false);
			};

			header.SetPresentBadgeValue(0);
			header.SetMisisonBadgeValue(0);

			// Fixed sorting orders: the main canvas at 104 and the override canvas at 9001, so the
			// override canvas draws above the main one.
			canvas.sortingOrder = 104;
			overrideCanvas.sortingOrder = 9001;

			eventBanner.Init();
		}
		
		/// <summary>
		/// Callback for the mission window. It does nothing when header is null; otherwise it
		/// updates both badges.
		/// </summary>
		public void UpdateMissionAndPresentBadge(int missionNum, int presentNum)
		{
			if(header != null)
			{
				UpdateMissisonBadge(missionNum);
				UpdatePresentBadge(presentNum);
			}
		}



		public void UpdateWarning(int value)
		{
			header.SetWarningValue(value);
		}

		public void UpdateMissisonBadge(int value)
		{
			header.SetMisisonBadgeValue(value);
		}

		public void UpdatePresentBadge(int value)
		{
			if (header == null)
				return;

			header.SetPresentBadgeValue(value);
		}
		
		/// <summary>
		/// Reads the pending approval count from FriendManager rather than taking a parameter, so
		/// the friend window's callback carries no value.
		/// </summary>
		public void UpdateFriendBadge()
		{
			if (header == null)
					return;

		    header.SetFriendBadgeValue(Singleton<FriendManager>.Instance.approvalBadgeNum);
		}
		
		void OnActive()
		{
			// Clears the base view's shouldBlockEvent flag when this view becomes active.
			this.shouldBlockEvent = false;
		}

		/// <summary>
		/// Shows the view, starts the ShowStart animation and yields 0.2 seconds, so a coroutine
		/// caller can wait for the transition.
		/// </summary>
		public IEnumerator ShowWithWait()
		{	
			Show();
			GetComponent<Animator>().Play("ShowStart");
			yield return new WaitForSeconds(0.2f);
		}
		public void ShowImmidiate()
		{
			GetComponent<Animator>().Play("ShowIdle");
		}
		/// <summary>
		/// Plays HideStart and calls Hide only after the 0.2-second wait, so the animation plays
		/// before the view is hidden.
		/// </summary>
		public IEnumerator HideWithWait()
		{
			GetComponent<Animator>().Play("HideStart");
			yield return new WaitForSeconds(0.2f);
			Hide();
		}
		public void HideImmidiate()
		{
			GetComponent<Animator>().Play("HideIdle");
		}

		

		/// <summary>
		/// Sets the modal background's tap action. Passing null leaves the background with no tap
		/// action.
		/// </summary>
		public void ShowSubMenu(bool flag, Action onUpAction)
		{
			modalBgButton.onUpAction = onUpAction;
		}

		/// <summary>
		/// Tints every UIImage under each footer button white when flag is true, or mid grey (0.5,
		/// 0.5, 0.5) when it is false. Any button whose name matches enableButton is skipped. Only
		/// colour changes; interactable is left alone.
		/// </summary>
		public void EnableFooterButtons(bool flag, UIButton enableButton = null)
		{
			var color = flag ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1.0f);

			var buttons = footer.GetComponentsInChildren<UIButton>();

			foreach (var button in buttons)
			{
				if(enableButton != null && enableButton.name == button.name)
					continue;

				var images = button.GetComponentsInChildren<UIImage>();
				foreach (UIImage image in images)
				{
					image.color = color;
				}
			}
		}

		/// <summary>
		/// Sets interactable on the UIButtons under the header, the footer, the child named
		/// homeEventBanner and both sub-menus.
		/// </summary>
		public void SetInteractiveButtonAll(bool flag)
		{
			var buttonH = header.GetComponentsInChildren<UIButton>();
			foreach (var button in buttonH)			
				button.interactable = flag;

			var buttonF = footer.GetComponentsInChildren<UIButton>();
			foreach (var button in buttonF)
				button.interactable = flag;

			Transform t = this.transform.FindChild("homeEventBanner");
			var buttonE = t.GetComponentsInChildren<UIButton>();
			foreach (var button in buttonE)			
				button.interactable = flag;

			var buttonSD = subMenuDeck.GetComponentsInChildren<UIButton>();
			foreach (var button in buttonSD)
				button.interactable = flag;

			var buttonSG = subMenuGacha.GetComponentsInChildren<UIButton>();
			foreach (var button in buttonSG)
				button.interactable = flag;
		}

		public void SetInteractiveGachaButton(bool flag)
		{
			footer.openGacha.interactable = flag;
			subMenuGacha.openLordGacha.button.interactable = flag;
		}

		public void SetInteractiveStoryButton(bool flag)
		{			
			footer.openStory.interactable = flag;		
		}

		public void OpenItemShop()
		{
			SceneChangeUtility.ChangeShopScene(Shop.Mode.Item);
		}

		public void OpenHcShop()
		{
			SceneChangeUtility.ChangeShopScene(Shop.Mode.Gem);
		}

		public void OpenTicketShop()
		{
			SceneChangeUtility.ChangeShopScene(Shop.Mode.Ticket);
		}

		/// <summary>
		/// Shows the communicating indicator and fetches provider messages. When the reply arrives,
		/// it stops the indicator and queues one WarningEvent per message.
		/// </summary>
		public void OpenWarning()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication();
			GameDataManager.Instance.player.ReadProviderMessage((ErrorCode error, IList<ProviderMessage> list) => 
			{
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				foreach(ProviderMessage item in list)
				{
					SingletonMonoBehaviour<UIEventManager>.Instance.Add(new WarningEvent(2, item), -1);
				}			
			});
		}

		/// <summary>
		/// While the function is locked, a copy of lockIcon is created once, centred on the button
		/// and drawn last among its children, and the button component is disabled. Once the
		/// function is unlocked, the copy is hidden and the button re-enabled. obj is passed by ref
		/// so the new overlay is stored back in the caller's field and reused on the next call.
		/// </summary>
		private void SetupFooterButtonLock(ref GameObject obj, UIButton button, TutorialManager.FunctionType type)
		{
			if(Singleton<TutorialManager>.Instance.IsUnlockedFunction(type) == false)
			{
				if(obj == null)
				{
					GameObject lockObj = (GameObject)GameObject.Instantiate(lockIcon);
					lockObj.transform.SetParent(button.transform, false);
					(lockObj.transform as RectTransform).anchoredPosition = Vector2.zero;
					lockObj.transform.SetAsLastSibling();
					lockObj.SetActive(true);
					obj = lockObj;
				}
				button.enabled = false;
			}
			else
			{
				if(obj != null)
					obj.gameObject.SetActive(false);
				button.enabled = true;
			}
		}
		
		/// <summary>
		/// Works like SetupFooterButtonLock but clones lockIconSub, for the deck sub-menu buttons.
		/// </summary>
		private void SetupSubMenuButtonLock(ref GameObject obj, UIButton button, TutorialManager.FunctionType type)
		{
			if(Singleton<TutorialManager>.Instance.IsUnlockedFunction(type) == false)
			{
				if(obj == null)
				{
					GameObject lockObj = (GameObject)GameObject.Instantiate(lockIconSub);
					lockObj.transform.SetParent(button.transform, false);
					(lockObj.transform as RectTransform).anchoredPosition = Vector2.zero;
					lockObj.transform.SetAsLastSibling();
					lockObj.SetActive(true);
					obj = lockObj;
				}
				button.enabled = false;
			}
			else
			{
				if(obj != null)
					obj.gameObject.SetActive(false);
				button.enabled = true;
			}
		}

		/// <summary>
		/// Shows a cloned newIcon while TutorialManager reports the function as new. Unlike the
		/// lock helpers, it never changes button.enabled.
		/// </summary>
		private void SetupNewIcon(ref GameObject obj, UIButton button, TutorialManager.FunctionType type)
		{
			if(Singleton<TutorialManager>.Instance.IsNewFunction(type))
			{
				if(obj == null)
				{
					GameObject newObj = (GameObject)GameObject.Instantiate(newIcon);
					newObj.transform.SetParent(button.transform, false);
					(newObj.transform as RectTransform).anchoredPosition = Vector2.zero;
					newObj.transform.SetAsLastSibling();
					newObj.SetActive(true);
					obj = newObj;
				}
			}
			else
			{
				if(obj != null)
					obj.gameObject.SetActive(false);
			}
		}

		public void UpdateButtonLock()
		{
			// The templates are hidden so only the clones show. Each clone is activated after
			// Instantiate because it copies the template's inactive state.
			lockIcon.gameObject.SetActive(false);
			newIcon.gameObject.SetActive(false);
			lockIconSub.gameObject.SetActive(false);

			// Footer
			SetupFooterButtonLock(ref lockEvent,	footer.openEvent,	 TutorialManager.FunctionType.Event);
			SetupFooterButtonLock(ref lockGuild,	footer.openGuild,	 TutorialManager.FunctionType.Guild);
			SetupFooterButtonLock(ref lockExpedition,footer.openExpedition,TutorialManager.FunctionType.Expedition);

			// New icons
			SetupNewIcon(ref newIconCharaUpgrade,	footer.openDeck,	 TutorialManager.FunctionType.CharaUpgrade);
			SetupNewIcon(ref newIconWeaponUpgrade,	footer.openDeck,	 TutorialManager.FunctionType.WeaponUpgrade);
			SetupNewIcon(ref newIconGacha,			footer.openGacha,	 TutorialManager.FunctionType.WeaponGacha);
			SetupNewIcon(ref newIconEvent,			footer.openEvent,	 TutorialManager.FunctionType.Event);
			SetupNewIcon(ref newIconGuild,			footer.openGuild,	 TutorialManager.FunctionType.Guild);
			SetupNewIcon(ref newIconExpedition,		footer.openExpedition, TutorialManager.FunctionType.Expedition);

			// Sub Menu
			SetupSubMenuButtonLock(ref lockCharaUpgrade,	subMenuDeck.goCharaUpgrade,		TutorialManager.FunctionType.CharaUpgrade);
			SetupSubMenuButtonLock(ref lockWeaponUpgrade,	subMenuDeck.goWeaponUpgrade,	TutorialManager.FunctionType.WeaponUpgrade);
			SetupSubMenuButtonLock(ref lockWeaponEvolve,	subMenuDeck.goWeaponEvolve,		TutorialManager.FunctionType.WeaponEvolve);
			SetupSubMenuButtonLock(ref lockWeaponSale,		subMenuDeck.goWeaponSale,		TutorialManager.FunctionType.WeaponEvolve);
		}
	}
}
