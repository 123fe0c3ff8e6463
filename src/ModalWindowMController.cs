using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// モーダルウィンドウ制御
	/// </summary>
	public class ModalWindowMController : ModalWindowBase<ModalWindowMType>
	{
		public ModalWindowMWindowBaseWidget windowBaseWidget;
		public ModalWindowMHeaderWidget headerWidget;
		public ModalWindowMWeaponUpgradeConfirmWidget weaponUpgradeConfirmWidget;
		public ModalWindowMSkillDetailWidget skillDetailWidget;
		public ModalWindowMWeaponEvolutionConfirmWidget weaponEvolutionConfirmWidget;
		public ModalWindowMCharaEvolutionConfirmWidget charaEvolutionConfirmWidget;
		public ModalWindowMProfileWidget profileWidget;
		public ModalWindowMHcUsageHistoryWidget hcUsageHistoryWidget;
		public ModalWindowMSkillAddedWidget skillAddedWidget;
		public ModalWindowMSkillUpgradeResultWidget skillUpgradeResultWidget;
		public ModalWindowMUpperLimitAlertMinorWidget upperLimitAlertMinorWidget;
		public ModalWindowMTipsWidget tipsWidget;
		public ModalWindowMHcBoxReceiveWidget hcBoxReceiveWidget;
		public ModalWindowMDataInheritingSettingConfirmWidget dataInheritingSettingConfirmWidget;
		public ModalWindowMTermsWidget termsWidget;

		public SortOrder sortOrder { private set; get; }

		/// <summary>
		/// Awake
		/// </summary>
		protected override void Awake ()
		{
			// This is the default sorting order. Modes that change it (9101 for tips, 9012 for the
			// box) never restore it, so a later mode keeps the raised value unless it sets its
			// own.
			GetComponent<Canvas> ().sortingOrder = 9011;
			base.Awake ();
		}

		/// <summary>
		/// Initialize the specified type.
		/// </summary>
		/// <param name="type">Type.</param>
		protected override void Initialize (ModalWindowMType type)
		{
			base.Initialize (type);


			// Every child starts hidden so a panel left active by an earlier mode never shows
			// through. The frame and the header are then the only children switched back on.
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild (i).gameObject.SetActive (false);
			}

			windowBaseWidget.gameObject.SetActive (true);
			headerWidget.gameObject.SetActive (true);
			headerWidget.close.gameObject.SetActive (modalType != ModalWindowMType.Tips && modalType != ModalWindowMType.Terms);

			switch (modalType) {
			case ModalWindowMType.WeaponUpgradeConfirm:
				ActivatePartsPrefab<ModalWindowMWeaponUpgradeConfirmWidget> (ref weaponUpgradeConfirmWidget, "modalWindowMWeaponUpgradeConfirm");
				break;
			case ModalWindowMType.SkillDetail:
				ActivatePartsPrefab<ModalWindowMSkillDetailWidget> (ref skillDetailWidget, "modalWindowMSkillDetail");
				// Index 1 puts this panel directly after the first child in draw order. The header
				// is moved to last below, so the header still draws on top of it.
				skillDetailWidget.transform.SetSiblingIndex (1);
				break;
			case ModalWindowMType.WeaponElolveConfirm:
				ActivatePartsPrefab<ModalWindowMWeaponEvolutionConfirmWidget> (ref weaponEvolutionConfirmWidget, "modalWindowMWeaponEvolutionConfirm");
				break;
			case ModalWindowMType.CharaEvolutionConfirm:
				ActivatePartsPrefab<ModalWindowMCharaEvolutionConfirmWidget> (ref charaEvolutionConfirmWidget, "modalWindowMCharaEvolutionConfirm");
				charaEvolutionConfirmWidget.transform.SetSiblingIndex (1);
				break;
			case ModalWindowMType.Profile:
				ActivatePartsPrefab<ModalWindowMProfileWidget> (ref profileWidget, "modalWindowMProfile");
				break;
			case ModalWindowMType.HcUsageHistory:
				ActivatePartsPrefab<ModalWindowMHcUsageHistoryWidget> (ref hcUsageHistoryWidget, "modalWindowMHcUsageHistory");
				break;
			case ModalWindowMType.SkillAdded:
				ActivatePartsPrefab<ModalWindowMSkillAddedWidget> (ref skillAddedWidget, "modalWindowMSkillAdded");
				break;			
			case ModalWindowMType.SkillUpgradeResult:
				ActivatePartsPrefab<ModalWindowMSkillUpgradeResultWidget> (ref skillUpgradeResultWidget, "modalWindowMSkillUpgradeResult");
				break;
			case ModalWindowMType.UpperLimitAlertMinor:
				ActivatePartsPrefab<ModalWindowMUpperLimitAlertMinorWidget> (ref upperLimitAlertMinorWidget, "modalWindowMUpperLimitAlertMinor");
				break;
			case ModalWindowMType.Tips:
				ActivatePartsPrefab<ModalWindowMTipsWidget> (ref tipsWidget, "modalWindowMTips");
				break;
			case ModalWindowMType.HcBoxReceive:
				ActivatePartsPrefab<ModalWindowMHcBoxReceiveWidget>(ref hcBoxReceiveWidget, "modalWindowMHcBoxReceive");
				break;
			case ModalWindowMType.DataInheritingSettingConfirm:
				ActivatePartsPrefab<ModalWindowMDataInheritingSettingConfirmWidget>(ref dataInheritingSettingConfirmWidget, "modalWindowMDataInheritingSettingConfirm");
				break;
			case ModalWindowMType.Terms:
				ActivatePartsPrefab<ModalWindowMTermsWidget> (ref termsWidget, "modalWindowMTerms");
				break;
			default:
				Debug.LogError ("invalid modalWindowType:" + modalType);
				break;
			}
			// Done after the switch because ActivatePartsPrefab may add a new child. Keeping the
			// header last makes it render above whichever panel was activated.
			headerWidget.transform.SetAsLastSibling ();

		}

		/// <summary>
		/// Sets the weapon confirm mode.
		/// </summary>
		/// <param name="upgradeWeapon">Upgrade weapon.</param>
		/// <param name="composeMaterials">Compose materials.</param>
		/// <param name="onDecide">On decide.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetWeaponConfirmMode (GameData.IWeapon upgradeWeapon, GameData.IWeapon[] composeMaterials, System.Action onDecide, System.Action onCancel)
		{
			// Handlers are assigned inside the Open callback, after the panel is activated. This
			// way the widget fields refer to the active instance, which ActivatePartsPrefab may
			// create and hand back through ref.
			Open (ModalWindowMType.WeaponUpgradeConfirm, () => {
				headerWidget.close.button.onUpAction = () => {
					Close (onCancel);
				};

				// This title is a fixed string, while the other modes use localized master text.
				headerWidget.title.text = "合成素材確認";
				weaponUpgradeConfirmWidget.Init (upgradeWeapon, composeMaterials);
				weaponUpgradeConfirmWidget.yes.button.onUpAction = () => {
					Close (onDecide);
				};

				weaponUpgradeConfirmWidget.no.button.onUpAction = () => {
					Close (onCancel);
				};
			});
		}

		/// <summary>
		/// Sets the chara skill detail mode.
		/// </summary>
		/// <param name="chara">Chara.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetCharaSkillDetailMode (GameData.Character chara, System.Action onCancel)
		{
			Open (ModalWindowMType.SkillDetail, () => {
				headerWidget.title.text = Master.MasterText.Localize ("ui_chara_skill_detail_title");
				skillDetailWidget.InitializeCharacterSkillMode (chara.masterObject, chara.level, chara.activeSkillLevel, chara.passiveSkillLevel);
				headerWidget.close.button.onUpAction = () => {
					Close (onCancel);
				};
			});

		}

		/// <summary>
		/// Sets the chara skill detail mode.
		/// </summary>
		/// <param name="masterObject">Master object.</param>
		/// <param name="level">Level.</param>
		/// <param name="activeSkillLevel">Active skill level.</param>
		/// <param name="passiveSkillLevel">Passive skill level.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetCharaSkillDetailMode (Master.Object.Element masterObject, int level, int activeSkillLevel, int passiveSkillLevel, System.Action onCancel)
		{
			Open (ModalWindowMType.SkillDetail, () => {
				headerWidget.title.text = Master.MasterText.Localize ("ui_chara_skill_detail_title");
				skillDetailWidget.InitializeCharacterSkillMode (masterObject, level, activeSkillLevel, passiveSkillLevel);
				headerWidget.close.button.onUpAction = () => {
					Close (onCancel);
				};
			});
		}

		/// <summary>
		/// Sets the chara skill detail mode.
		/// </summary>
		/// <param name="chara">Chara.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetCharaSkillDetailMode (GameData.ICharacter chara, System.Action onCancel)
		{
			// This forwards the interface's fields to the master-object overload, so both follow
			// one path.
			SetCharaSkillDetailMode (chara.masterObject, chara.level, chara.activeSkillLevel, chara.passiveSkillLevel, onCancel);
		}

		/// <summary>
		/// Sets the helper skill detail mode.
		/// </summary>
		/// <param name="helper">Helper.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetHelperSkillDetailMode (GameData.Helper helper, System.Action onCancel)
		{
			Open (ModalWindowMType.SkillDetail, () => {
				headerWidget.title.text = Master.MasterText.Localize ("ui_chara_skill_detail_title");
				skillDetailWidget.InitializeHelperSkillMode (helper);
				headerWidget.close.button.onUpAction = () => {
					Close (onCancel);
				};
			});
		}

		/// <summary>
		/// Sets the weapon skill detail mode.
		/// </summary>
		/// <param name="masterWeaponId">Master weapon identifier.</param>
		/// <param name="passiveSkillLevel">Passive skill level.</param>
		public void SetWeaponSkillDetailMode (int masterWeaponId, int passiveSkillLevel)
		{
			Open (ModalWindowMType.SkillDetail, () => {
				headerWidget.title.text = Master.MasterText.Localize ("ui_weapon_skill_detail_title");
				skillDetailWidget.InitializeWeaponMode (masterWeaponId, passiveSkillLevel);
				headerWidget.close.button.onUpAction = () => {
					// Close is called with no callback, since this overload takes no cancel
					// action.
					Close ();
				};
			});
		}

		/// <summary>
		/// Sets the evolve weapon confirm mode.
		/// </summary>
		/// <param name="evolveWeapon">Evolve weapon.</param>
		/// <param name="onDecide">On decide.</param>
		/// <param name="onCancel">On cancel.</param>
		public void SetEvolveWeaponConfirmMode (GameData.IWeapon evolveWeapon, System.Action onDecide, System.Action onCancel)
		{
			Open (ModalWindowMType.WeaponElolveConfirm, () => {
				headerWidget.title.text = Master.MasterText.Localize ("modal_m_title_weapon_upgrade_confirm");
				headerWidget.close.button.onUpAction = () => {
					Close (onCancel);
				};

				weaponEvolutionConfirmWidget.Init (evolveWeapon);
				weaponEvolutionConfirmWidget.evolve.button.onUpAction = () => {
					Close (onDecide);
				};

				weaponEvolutionConfirmWidget.cancel.button.onUpAction = () => {
					Close (onCancel);
				};
			});
		}
		/// <summary>
		/// Sets the chara evolve confirm mode.
		/// </summary>
		/// <param name="character">Character.</param>
		/// <param name="onExecute">On execute.</param>
		public void SetCharaEvolutionConfirmMode (GameData.ICharacter character, System.Action onExecute)
		{
			// The close handler and title are set before Open here, not inside its callback. This
			// only holds if Open's setup does not replace them before the callback runs.
			headerWidget.close.button.onUpAction = () => {
				Close ();
			};
			headerWidget.title.text = Master.MasterText.Localize ("modal_m_title_chara_evolve_confirm");
			Open (ModalWindowMType.CharaEvolutionConfirm, () => {
				charaEvolutionConfirmWidget.Init (character);
				charaEvolutionConfirmWidget.evolve.button.onUpAction = () => {
					Close (onExecute);
				};

				charaEvolutionConfirmWidget.cancel.button.onUpAction = () => {
					Close ();
				};
			});
		}

		/// <summary>
		/// Sets the profile mode.
		/// </summary>
		/// <param name="playerId">Player identifier.</param>
		/// <param name="userName">User name.</param>
		/// <param name="guildName">Guild name.</param>
		/// <param name="friendStatus">Friend status.</param>
		/// <param name="introduction">Introduction.</param>
		/// <param name="rank">Rank.</param>
		/// <param name="lastaccessAt">Lastaccess at.</param>
		/// <param name="charaLevel">Chara level.</param>
		/// <param name="masterObject">Master object.</param>
		/// <param name="weaponLevel">Weapon level.</param>
		/// <param name="masterWeapon">Master weapon.</param>
		/// <param name="onReqFriend">On request friend.</param>
		/// <param name="onClose">On close.</param>
		/// <param name="friendMenu">Friend menu.</param>
		public void SetProfileMode (int playerId,
			string userName,
			string guildName,
			int friendStatus,
			string introduction,
			int rank,
			int lastaccessAt,
			int charaLevel,
			Master.Object.Element masterObject,
			int weaponLevel,
			Master.Weapon.Element masterWeapon,
			System.Action onReqFriend,
			System.Action<bool> onClose,
			bool friendMenu)
		{
			Open (ModalWindowMType.Profile, () => {
				headerWidget.title.text = Master.MasterText.Localize ("modal_title_profile");
				headerWidget.close.button.onUpAction = () => {
					Close (() => {
						if (onClose != null) {
							// profileWidget.changed is read after the close finishes, so it
							// reports any edit made while the profile was open.
							onClose(profileWidget.changed);
						}
					});
				};

				profileWidget.Init (
					playerId,
					userName,
					guildName,
					friendStatus,
					introduction,
					rank,
					lastaccessAt,
					charaLevel,
					masterObject,
					weaponLevel,
					masterWeapon,
					onReqFriend,
					friendMenu);
		
				
			});
		}

		/// <summary>
		/// Sets the hc usage history mode.
		/// </summary>
		/// <param name="gemHistory">Gem history.</param>
		public void SetHcUsageHistoryMode(GemHistory gemHistory)
		{
			Open (ModalWindowMType.HcUsageHistory, () => {
				headerWidget.title.text = Master.MasterText.Localize ("modal_title_hc_history");
				headerWidget.close.button.onUpAction = () => {
					// Closing is not done here. A "close" event is queued for the history object
					// to act on, so the window stays open until that queue is processed.
					gemHistory.eventQueue.Enqueue("close");
				};
				hcUsageHistoryWidget.Init (gemHistory);
			});
		}

		/// <summary>
		/// Sets the weapon skill added mode.
		/// </summary>
		/// <param name="masterPassiveSkillIds">Master passive skill identifier.</param>
		public void SetWeaponSkillAddedMode(int[] masterPassiveSkillIds, int level, System.Action onClose)
		{
			Open (ModalWindowMType.SkillAdded, () => {
				skillAddedWidget.InitPassiveSkill(masterPassiveSkillIds, level);
				skillAddedWidget.ok.button.onUpAction = () =>
				{
					Close(onClose);
				};
				headerWidget.title.text = Master.MasterText.Localize ("ui_weapon_passive_skill_unlock_title");
				headerWidget.close.button.onUpAction = () =>
				{
					Close(onClose);
				};
			});
		}

		/// <summary>
		/// Sets the chara skill added mode.
		/// </summary>
		/// <param name="masterPassiveSkillIds">Master passive skill identifier.</param>
		public void SetCharaSkillAddedMode(int[] masterPassiveSkillIds, int level, System.Action onClose)
		{
			Open (ModalWindowMType.SkillAdded, () => {
				skillAddedWidget.InitPassiveSkill(masterPassiveSkillIds, level);
				headerWidget.title.text = Master.MasterText.Localize ("ui_chara_passive_skill_unlock_title");
				skillAddedWidget.ok.button.onUpAction = () =>
				{
					Close(onClose);
				};
				headerWidget.close.button.onUpAction = () =>
				{
					Close(onClose);
				};
			});
		}

		/// <summary>
		/// Sets the character skill upgrade result mode.
		/// </summary>
		/// <param name="character">Character.</param>
		/// <param name="onDecide">On decide.</param>
		public void SetCharaActiveSkillUpgradeResultMode(GameData.ICharacter character, System.Action onDecide)
		{
			// The header close is bound before Open and closes with no callback, so onDecide runs
			// only through the OK button.
			headerWidget.close.button.onUpAction = () => {
				Close ();
			};
			Open (ModalWindowMType.SkillUpgradeResult, () => {
				headerWidget.title.text = Master.MasterText.Localize("modal_title_chara_activeskill_upgrade_result");
				skillUpgradeResultWidget.ok.button.onUpAction = () => {
					Close(onDecide);
				};
				skillUpgradeResultWidget.InitForActiveSkill(character);
			});
		}

		/// <summary>
		/// Sets the character skill upgrade result mode.
		/// </summary>
		/// <param name="character">Character.</param>
		/// <param name="onDecide">On decide.</param>
		public void SetCharaPassiveSkillUpgradeResultMode(GameData.ICharacter character, System.Action onDecide)
		{
			headerWidget.close.button.onUpAction = () => {
				Close ();
			};
			Open (ModalWindowMType.SkillUpgradeResult, () => {
				headerWidget.title.text = Master.MasterText.Localize("modal_title_chara_passiveskill_upgrade_result");
				skillUpgradeResultWidget.ok.button.onUpAction = () => {
					Close(onDecide);
				};
				skillUpgradeResultWidget.InitForPassiveSkill(character);
			});
		}

		/// <summary>
		/// Sets the upper limit alert minor.
		/// </summary>
		/// <param name="onOk">On ok.</param>
		public void SetUpperLimitAlertMinor(System.Action onOk)
		{
			Open (ModalWindowMType.UpperLimitAlertMinor, () => {
				upperLimitAlertMinorWidget.Init(() => {
					Close (onOk);
				} );
				headerWidget.title.text = Master.MasterText.Localize("modal_title_purchase_error");
				headerWidget.close.button.onUpAction = () => {
					Close (onOk);
				};
			});
		}

		/// <summary>
		/// Sets the tips mode.
		/// </summary>
		/// <param name="tipsList">Tips list.</param>
		/// <param name="spriteDict">Sprite dictionary.</param>
		/// <param name="onClose">On close.</param>
		public void SetTipsMode(List<Master.Tips.Element> tipsList, Dictionary<int, Sprite> spriteDict,  System.Action onClose)
		{
			// The header close button is hidden before Open runs; Initialize shows it again for
			// the next mode other than tips or terms.
			headerWidget.close.gameObject.SetActive (false);
			Open (ModalWindowMType.Tips, () => {
				// 9101 raises the tips window above the default 9011. It stays at 9101 for later
				// modes that do not set their own order.
				GetComponent<Canvas> ().sortingOrder = 9101;
				headerWidget.title.text = string.Empty;
				// The tips widget gets the header title label and may write its own text into it.
				// The title is cleared first so no text from an earlier mode remains.
				tipsWidget.Init(tipsList, spriteDict, headerWidget.title, ()=> {
					Close (onClose);
				});
				headerWidget.close.button.onUpAction = () => {
					Close (onClose);
				};
			});
		}

		/// <summary>
		/// Plaies the sound delay.
		/// </summary>
		/// <returns>The sound delay.</returns>
		/// <param name="soundName">Sound name.</param>
		/// <param name="delay">Delay.</param>
		private IEnumerator PlaySoundDelay(string soundName, float delay){
			yield return new WaitForSeconds (delay);
			NoranecoSoundEngine.GetInstance().Play(soundName, false, 0.5f);
		}


		/// <summary>
		/// Sets the hc box receive mode.
		/// </summary>
		/// <param name="ticketData">Ticket data.</param>
		/// <param name="onClose">On close.</param>
		public void SetHcBoxReceiveMode(GameData.LoginBonus.TicketBonusData ticketData, System.Action onClose)
		{
			// The close button is made interactable again because an earlier mode may have left it
			// disabled.
			headerWidget.close.button.interactable = true;
			Open (ModalWindowMType.HcBoxReceive, () => {
				// The 0.2 second delay lets the sound start after the window begins to open
				// instead of on the same frame. The coroutine runs on this component, so disabling
				// the object before then drops the sound.
				StartCoroutine(PlaySoundDelay("se_common_get_present", 0.2f));
				// 9012 is one above the default 9011, so the box window draws over another modal
				// at the default order.
				this.GetComponent<Canvas> ().sortingOrder = 9012;
				headerWidget.title.text = Master.MasterText.Localize ("modal_title_gem_box");
				hcBoxReceiveWidget.Init(ticketData, () => {
					Close (onClose);
				});
				headerWidget.close.button.onUpAction = () =>
				{
					Close (onClose);
				};
			});
		}

		/// <summary>
		/// Sets the hc box receive mode for confirm.
		/// </summary>
		/// <param name="ticketData">Ticket data.</param>
		/// <param name="onClose">On close.</param>
		public void SetHcBoxReceivedConfirmMode(GameData.LoginBonus.TicketBonusData ticketData, System.Action onClose = null)
		{
			headerWidget.close.button.interactable = true;
			Open (ModalWindowMType.HcBoxReceive, () => {
				this.GetComponent<Canvas> ().sortingOrder = 9012;
				headerWidget.title.text = Master.MasterText.Localize ("modal_title_gem_box");
				hcBoxReceiveWidget.InitForConfirm(ticketData, () => {
					Close (onClose);
				});
				headerWidget.close.button.onUpAction = () =>
				{
					Close (onClose);
				};
			});
		}


		/// <summary>
		/// データ引継ぎ設定確認
		/// </summary>
		/// <param name="inheritingIdStr"></param>
		/// <param name="onClose"></param>
		public void SetDataInheritingSettingConfirmMode(string inheritingIdStr, System.Action onClose)
		{
			headerWidget.close.button.interactable = true;
			Open (ModalWindowMType.DataInheritingSettingConfirm, () => {
				// The order is put back to the default 9011 in case an earlier tips or box mode
				// raised it.
				this.GetComponent<Canvas> ().sortingOrder = 9011;
				// This uses the same title key as the gem-box modes, not a key of its own.
				headerWidget.title.text = Master.MasterText.Localize ("modal_title_gem_box");
				dataInheritingSettingConfirmWidget.ok.button.onUpAction = () => {
					Close (onClose);
				};
				dataInheritingSettingConfirmWidget.inheritingIdValue.text = inheritingIdStr;
				headerWidget.close.button.onUpAction = () =>
				{
					Close (onClose);
				};
			});
		}

		/// <summary>
		/// Sets the terms mode.
		/// </summary>
		/// <param name="onOk">On ok.</param>
		public void SetTermsMode(System.Action onOk)
		{
			// The header close button is hidden, but OnBack still calls its handler. On back, the
			// user is asked whether to quit the application instead of dismissing the terms.
			headerWidget.close.gameObject.SetActive (false);
			Open (ModalWindowMType.Terms, () => {
				headerWidget.title.text = Master.MasterText.Localize ("modal_m_title_terms");
				headerWidget.close.button.onUpAction = () => {
					Popup.ShowMessage(Master.MasterText.Localize ("sys_confirm_quit_title"),
						Master.MasterText.Localize ("sys_confirm_quit"),
						() => {
							// Quitting is the only way out of this mode other than accepting the
							// terms through the widget.
							Application.Quit ();
						},
						() => {
						},
						Popup.PopupButtonType.None, Popup.PopupButtonType.None);

				};
				// onOk is checked for null because it runs only after the close animation, from
				// inside Close's callback.
				termsWidget.Init(() => {
					Close (() => {
						if (onOk != null) {
							onOk();	
						}
					});

				});
			});
		}


		/// <summary>
		/// Raises the back event.
		/// </summary>
		protected override void OnBack ()
		{
			// The back action goes through the header's close handler, so each mode's close
			// binding also defines what back does. This needs every mode to have assigned
			// onUpAction first, otherwise the call fails on null.
			base.OnBack ();
			if (headerWidget != null) {
				headerWidget.close.button.onUpAction ();
			}
		}

		/// <summary>
		/// アニメーション終了待機
		/// </summary>
		protected override IEnumerator WaitAnimation ()
		{
			// Waits frame by frame until the frame widget reports that its transition has
			// finished. The header's animation is not awaited.
			while (windowBaseWidget.isDurationTraisition) {
				yield return null;
			}
		}

		/// <summary>
		/// 開始アニメーション
		/// </summary>
		protected override void OnEntryAnimation ()
		{
			base.OnEntryAnimation ();

			windowBaseWidget.OnEntryAnimation ();
			headerWidget.OnEntryAnimation ();
		}

		/// <summary>
		/// 終了アニメーション
		/// </summary>
		protected override void OnExitAnimation ()
		{
			base.OnExitAnimation ();

			windowBaseWidget.OnExitAnimation ();
			headerWidget.OnExitAnimation ();
		}

	}
}
