/*
 * Runs the header frame drawn as a screen-space overlay canvas above the game's screens. Awake
 * routes the child buttons to event-name dispatch and wires the menu and back buttons. Init fills
 * rank, name, experience range, counters and guild coin once. SetViewMode, usually reached through
 * the Set...Mode wrappers, shows or hides header parts for each screen and calls the Init*
 * helpers, which subscribe to player change events. Each change handler restarts that counter's
 * coroutine, which eases the shown number toward the new value, or writes the value directly when
 * the object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonFrameController : NoranecoViewController
	{
		public enum ViewMode
		{
			Inventory,
			Transition,
			Story,
			SelectDeck,
			Home,
			Conquest,
			/// <summary>
			/// DebugGacha uses the same layout as Gacha; SetViewMode sends both to ShowGachaMode.
			/// </summary>
			DebugGacha,
			BattleDeckSelect,
			BattleDeckEdit,
			CharacterDeck,
			CharaDetail,
			EventQuest,
			Gacha,
			BattleResultWeaponDetail,
			Shop,
			Title,
			Guild,
		}

		/// <summary>
		/// Awake overwrites this with the first CommonFrameHeaderWidget found among the children,
		/// so any value assigned in the inspector is replaced.
		/// </summary>
		public CommonFrameHeaderWidget header;
		/// <summary>
		/// Init sets it from the player's gc amount. Guild mode is the only mode that shows it;
		/// every other Show...Mode hides it.
		/// </summary>
		public GuildCoinWidget guildCoin = default(GuildCoinWidget);
		public Action goToBattleDeckAction;
		public Action goToGeneralDeckAction;
		public Action goToCharacterUpgradeAction;
		public Action goToWeaponUpgradeAction;
		public Action goToWeaponSellAction;

		/// <summary>
		/// Holds a single back callback. Registering replaces the previous one, and while it is
		/// null the back button does nothing.
		/// </summary>
		Action onBackAction;

		/// <summary>
		/// The "hcNum" child of header.hc is found in Awake. ChangeHc parses its current text as
		/// the starting value of each animation.
		/// </summary>
		private Transform hcNum;

		/// <summary>
		/// There is one handle per counter, so a new change can stop that counter's running
		/// animation before starting another.
		/// </summary>
		private Coroutine hcCoroutine;
		private Coroutine scCoroutine;
		private Coroutine gcCoroutine;
		private Coroutine rankCoroutine;
		private Coroutine expCoroutine;

		/// <summary>
		/// Each flag makes its Init* helper subscribe to the player event only once, however many
		/// times the view mode changes.
		/// </summary>
		private bool registeredOnChangeHc;
		private bool registeredOnChangeSc;
		private bool registeredOnChangeRank;
		private bool registeredOnChangeExp;
		private bool registeredOnChangeName;
		private bool registeredOnChangeGc;

		/// <summary>
		/// "N0" gives group separators and no decimals. It is also used for the sc and rank text.
		/// </summary>
		private const string HC_FORMAT = "N0";
		/// <summary>
		/// Caps the shown hc. ChangeHc clamps larger targets to this value.
		/// </summary>
		private const int HC_MAX_DISPLAY = 999999;

		/// <summary>
		/// Set to the summed notification count by InitBatch, or directly by SetBadgeHomeMenu.
		/// </summary>
		public int badgeNum { get; private set; }

		/// <summary>
		/// Makes Init run its body only on the first call.
		/// </summary>
		private bool ready;

		ViewMode viewMode;

		/// <summary>
		/// Starts empty here. SetTabLocation only toggles entries that are present.
		/// </summary>
		Dictionary<CharacterDeckSceneLocation, UIImage> locationTab = new Dictionary<CharacterDeckSceneLocation, UIImage> { };

		protected override void Awake()
		{
			base.Awake();

			header = GetComponentInChildren<CommonFrameHeaderWidget>();

			// Passing true includes inactive children, so buttons in currently hidden parts also
			// get the handler.
			var buttons = GetComponentsInChildren<UIButton>(true);

			foreach (var button in buttons)
			{
				// This is plain assignment, so any handler already on the button is replaced. The
				// openMenu and goBack handlers set below override it for those two buttons.
				button.onUpAction = OnUpAction;
			}			

			Canvas canvas = GetComponent<Canvas>();
			// An overlay canvas with a higher sorting order draws on top, so 9000 keeps the header
			// above overlay canvases with lower orders.
			canvas.sortingOrder = 9000;
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;

			// リソース画像のトランスフォームを取得
			hcNum = header.hc.gameObject.transform.FindChild("hcNum");

			// メインメニューボタンイベント登録
			header.openMenu.onUpAction = () => {
				SceneChangeUtility.ChangeHomeScene(true);
			};

			// 戻るボタンイベント登録
			header.goBack.onUpAction = () => {
				// The callback is read when the button is pressed, so a later RegisterOnBackAction
				// takes effect without rewiring the button.
				if(null != onBackAction)
				{
					onBackAction();
				}
			};
		}

		public void Init()
		{
			if(ready)
			{
				return;
			}

			Jalsato.Service.Noraneco.GameData.Player player = GameDataManager.Instance.player;

			// The rank text starts at "0", so the first ChangeRank animation counts up from 0.
			header.playerRankNum.text = "0";
			header.playerRankNum.color = Color.white;

			InitPlayerName();

			int currentRank = player.rank;

			// The gauge spans from the experience needed for the current rank to that needed for
			// the next. For example, if those were 1000 and 1500, the gauge would run from 1000 to
			// 1500.
			int currentRequiredExp = player.GetRequiredExpToRank(currentRank);
			int nextRequiredExp = player.GetRequiredExpToRank(currentRank+1);

			header.expGauge.interactable = false;
			header.expGauge.minValue = currentRequiredExp;
			header.expGauge.maxValue = nextRequiredExp;

			// Zeroing the counter texts makes the first ChangeHc and ChangeSc runs parse 0 and
			// count up from there.
			hcNum.GetComponent<UIText>().text = 0.ToString();
			header.scNum.GetComponent<UIText>().text = 0.ToString(); 

			UpdateGauge(0);

			guildCoin.Set(player.gc.amount);

			ready = true;
		}

		private void UpdateGauge(int value)
		{
			header.expGauge.value = value;
		}

		/// <summary>
		/// Exactly the tab whose key equals currentLocation is active afterwards. If no key
		/// matches, all tabs are hidden.
		/// </summary>
		public void SetTabLocation(CharacterDeckSceneLocation currentLocation)
		{
			foreach(KeyValuePair<CharacterDeckSceneLocation, UIImage> pair in locationTab)
			{
				if(pair.Key == currentLocation)
				{
					pair.Value.gameObject.SetActive(true);
				}
				else
				{
					pair.Value.gameObject.SetActive(false);
				}
			}
		}

		public void SetLocationText(string locationText)
		{
		}

		public void SetIndicatorPosition(int index)
		{
		}

		public ViewMode GetViewMode()
		{
			return viewMode;
		}

		public void SetViewMode(ViewMode mode)
		{
			viewMode = mode;
			// Sets the rank position for every mode first, and only Home switches it back to false
			// below.
			header.SetPlayerRankPos(true);

			// Each Show...Mode sets only the parts it names. Parts it leaves out, such as
			// menuButton in SelectDeck, keep whatever state the previous mode left.
			switch(mode)
			{
				case ViewMode.Inventory:
					ShowInventoryMode();
					break;
				case ViewMode.Transition:
					ShowTransitionMode();
					break;
				case ViewMode.Story:
					ShowStoryMode();
					break;
				case ViewMode.SelectDeck:
					ShowSelectDeckMode();
					break;
				case ViewMode.Home:
					header.SetPlayerRankPos(false);
					ShowHomeMode();
					break;
				case ViewMode.Conquest:
					ShowConquestMode();
					break;
				case ViewMode.DebugGacha:
					ShowGachaMode();
					break;
				case ViewMode.BattleDeckSelect:
					ShowBattleDeckSelectMode();
					break;
				case ViewMode.BattleDeckEdit:
					ShowBattleDeckEditMode();
					break;
				case ViewMode.CharacterDeck:
					ShowCharacterDeckMode();
					break;
				case ViewMode.CharaDetail:
					ShowCharaDetailMode();
					break;
				case ViewMode.EventQuest:
					ShowEventQuestMode();
					break;
				case ViewMode.Gacha:
					ShowGachaMode();
					break;
				case ViewMode.BattleResultWeaponDetail:
					ShowBattleResultWeaponDetailMode();
					break;
				case ViewMode.Shop:
					ShowShopMode();
					break;
				case ViewMode.Title:
					ShowTitleMode();
					break;
				case ViewMode.Guild:
					ShowGuildMode();
					break;
			}
		}

		/// <summary>
		/// Every Init* call in the Show...Mode methods subscribes its counter once, so a mode that
		/// skips a counter still shows it updated if an earlier mode subscribed it.
		/// </summary>
		private void ShowInventoryMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
			InitExp();
			InitBatch();
		}

		private void ShowTransitionMode()
		{
			header.hc.gameObject.SetActive(false);
			header.sc.gameObject.SetActive(false);
			header.scHc.gameObject.SetActive(false);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(false);
			header.menuButton.gameObject.SetActive(false);
			header.batchRect.gameObject.SetActive(false);

			header.ShowMessage(false);
			guildCoin.gameObject.SetActive(false);
		}

		private void ShowStoryMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitRank();
			InitExp();
			InitBatch();
		}

		/// <summary>
		/// SelectDeck calls no Init* helper and leaves the menu and badge parts as they were.
		/// </summary>
		private void ShowSelectDeckMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);
		}

		private void ShowHomeMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(false);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
			InitRank();
			InitExp();
			InitBatch();
		}

		private void ShowConquestMode()
		{
			// Conquest hides hc, sc and rank but still calls their Init* helpers, so the counters
			// are subscribed and current when a later mode shows them.
			header.hc.gameObject.SetActive(false);
			header.sc.gameObject.SetActive(false);
			header.scHc.gameObject.SetActive(false);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
			InitRank();
			InitExp();
		}

		private void ShowGachaMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitBatch();
		}

		private void ShowBattleDeckSelectMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
			InitBatch();
		}

		private void ShowBattleDeckEditMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
			InitBatch();
		}

		private void ShowCharaDetailMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(false);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(false);
			header.batchRect.gameObject.SetActive(false);

			header.ShowMessage(false);
			guildCoin.gameObject.SetActive(false);

			InitHc();
			InitSc();
		}

		private void ShowEventQuestMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitRank();
			InitExp();
			InitHc();
			InitSc();
			InitBatch();
		}

		private void ShowCharacterDeckMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitBatch();
		}

		private void ShowShopMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.scHc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);

			InitBatch();
		}

		private void ShowTitleMode()
		{
			header.hc.gameObject.SetActive(false);
			header.sc.gameObject.SetActive(false);
			header.scHc.gameObject.SetActive(false);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(false);
			header.menuButton.gameObject.SetActive(false);
			header.batchRect.gameObject.SetActive(false);

			header.ShowMessage(false);
			guildCoin.gameObject.SetActive(false);
		}

		/// <summary>
		/// Guild is the only mode that shows guildCoin and subscribes it. It leaves scHc in its
		/// previous state.
		/// </summary>
		private void ShowGuildMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(true);
			header.backButton.gameObject.SetActive(true);
			header.menuButton.gameObject.SetActive(true);
			header.batchRect.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(true);

			InitGuildCoin();
			InitHc();
			InitSc();
			InitBatch();
		}

		private void ShowConquestCharacterDeckMode()
		{
			header.hc.gameObject.SetActive(true);
			header.sc.gameObject.SetActive(true);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(true);
			guildCoin.gameObject.SetActive(false);
		}

		private void ShowBattleResultWeaponDetailMode()
		{
			header.hc.gameObject.SetActive(false);
			header.sc.gameObject.SetActive(false);
			header.playerRank.gameObject.SetActive(false);
			header.backButton.gameObject.SetActive(true);

			header.ShowMessage(false);
			guildCoin.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each Set...Mode wrapper only forwards its enum value to SetViewMode.
		/// </summary>
		public void SetInventoryMode()
		{
			SetViewMode(ViewMode.Inventory);
		}

		public void SetTransitionMode()
		{
			SetViewMode(ViewMode.Transition);
		}

		public void SetStoryMode()
		{
			SetViewMode(ViewMode.Story);
		}

		public void SetSelectDeckMode()
		{
			SetViewMode(ViewMode.SelectDeck);
		}

		public void SetHomeMode()
		{
			SetViewMode(ViewMode.Home);
		}

		public void SetConquestMode()
		{
			SetViewMode(ViewMode.Conquest);
		}

		public void SetGachaMode()
		{
			SetViewMode(ViewMode.Gacha);
		}

		public void SetBattleResultWeaponDetailMode()
		{
			SetViewMode(ViewMode.BattleResultWeaponDetail);
		}

		public void SetBattleDeckSelectMode()
		{
			SetViewMode(ViewMode.BattleDeckSelect);
		}

		public void SetBattleDeckEditMode()
		{
			SetViewMode(ViewMode.BattleDeckEdit);
		}

		public void SetCharaDetailMode()
		{
			SetViewMode(ViewMode.CharaDetail);
		}

		public void SetEvntQuestMode()
		{
			SetViewMode(ViewMode.EventQuest);
		}

		public void SetCharacterDeckMode()
		{
			SetViewMode(ViewMode.CharacterDeck);
		}

		public void SetShopMode()
		{
			SetViewMode(ViewMode.Shop);
		}

		public void SetTitleMode()
		{
			SetViewMode(ViewMode.Title);
		}

		public void SetGuildMode()
		{
			SetViewMode(ViewMode.Guild);
		}

		private void OnUpAction()
		{
			// The name comes from GetCurrentEventName. Known names run their action only if one is
			// assigned; any other name is logged.
			string eventName = GetCurrentEventName();
			switch (eventName)
			{
				case "goGeneralDeck":
					if (null != goToGeneralDeckAction)
					{
						goToGeneralDeckAction();
					}
					break;
				case "goBattleDeck":
					if (null != goToBattleDeckAction)
					{
						goToBattleDeckAction();
					}
					break;
				case "goCharaUpgrade":
					if (null != goToCharacterUpgradeAction)
					{
						goToCharacterUpgradeAction();
					}
					break;
				case "goWeaponUpgrade":
					if (null != goToWeaponUpgradeAction)
					{
						goToWeaponUpgradeAction();
					}
					break;
				case "goWeaponSale":
					if (null != goToWeaponSellAction)
					{
						goToWeaponSellAction();
					}
					break;
				default:
					Debug.Log(eventName);
					break;
			}
		}

		public void RegisterOnBackAction(Action back)
		{
			onBackAction = back;
		}

		public void UnregisterOnBack()
		{
			onBackAction = null;
		}

		private void InitBatch()
		{
			// The badge is the sum of three counts. For example, 2 friend approvals + 3 missions +
			// 1 present gives 6.
			badgeNum = FriendManager.Instance.approvalBadgeNum + MissionManager.Instance.totalNum + PresentManager.Instance.presentNum;
			header.SetBatchNum(badgeNum);
		}

		public void SetBadgeHomeMenu(int value)
		{
			// This value lasts until the next mode that calls InitBatch recomputes the sum.
			badgeNum = value;
			header.SetBatchNum(value);
		}

		private void InitHc()
		{
			if(!registeredOnChangeHc)
			{
				// Pushes the current amount before subscribing so the display is up to date at
				// once. Later calls do nothing because of the flag.
				OnChangeHc(GameDataManager.Instance.player.hc.amount);
				GameDataManager.Instance.player.hc.onChange += OnChangeHc;
				registeredOnChangeHc = true;
			}
		}

		private void InitSc()
		{
			if(!registeredOnChangeSc)
			{
				OnChangeSc(GameDataManager.Instance.player.sc.amount);
				GameDataManager.Instance.player.sc.onChange += OnChangeSc;
				registeredOnChangeSc = true;
			}
		}

		private void InitRank()
		{
			if(!registeredOnChangeRank)
			{
				// Seeds the rank display through OnChangeRank. When the object is active, that
				// animates up from the "0" written by Init.
				OnChangeRank(GameDataManager.Instance.player.rank);
				GameDataManager.Instance.player.onRankChange += OnChangeRank;
				registeredOnChangeRank = true;
			}
		}

		private void InitPlayerName()
		{
			Jalsato.Service.Noraneco.GameData.Player player = GameDataManager.Instance.player;

			string name = player.name;
			header.playerName.text = name;

			// The name is written on every call. Only the event subscription is guarded by the
			// flag.
			OnChangeName(name);

			if(!registeredOnChangeName)
			{
				GameDataManager.Instance.player.onNameChange += OnChangeName;
				registeredOnChangeName = true;
			}
		}

		private void InitExp()
		{
			Jalsato.Service.Noraneco.GameData.Player player = GameDataManager.Instance.player;

			int currentRank = player.rank;

			int currentRequiredExp = player.GetRequiredExpToRank(currentRank);
			int nextRequiredExp = player.GetRequiredExpToRank(currentRank+1);

			// The range is recomputed on every call, because the rank may have changed since Init.
			// Only the onExpChange subscription is guarded.
			header.expGauge.minValue = currentRequiredExp;
			header.expGauge.maxValue = nextRequiredExp;

			OnChangeExp(GameDataManager.Instance.player.exp);

			if(!registeredOnChangeExp)
			{
				GameDataManager.Instance.player.onExpChange += OnChangeExp;
				registeredOnChangeExp = true;
			}
		}
			
		private void InitGuildCoin()
		{
			if (!registeredOnChangeGc)
			{
				// Same seed-then-subscribe pattern as InitHc, applied to the guild coin amount.
				OnChangeGc(GameDataManager.Instance.player.gc.amount);
				GameDataManager.Instance.player.gc.onChange += OnChangeGc;
				registeredOnChangeGc = true;
			}
		}


		private void OnChangeGc(int gc)
		{
			// Unity can only start a coroutine on an active, enabled behaviour. Otherwise the
			// value is written directly, with no animation.
			if (isActiveAndEnabled)
			{
				gcCoroutine = RestartCoroutine(gcCoroutine, ChangeGc(gc));
			}
			else if (null != guildCoin)
			{
				guildCoin.Set(gc);
			}
		}

		private void OnChangeHc(int hc)
		{
			// Same choice as the other handlers: animate when active, or write the formatted value
			// straight to the hcNum text when inactive.
			if (isActiveAndEnabled)
			{
				hcCoroutine = RestartCoroutine(hcCoroutine, ChangeHc(hc));
			}
			else if(null != hcNum)
			{
				hcNum.GetComponent<UIText>().text = hc.ToString(HC_FORMAT);
			}
		}

		private void OnChangeSc(int sc)
		{
			if (isActiveAndEnabled)
			{
				scCoroutine = RestartCoroutine(scCoroutine, ChangeSc(sc));
			}
			else
			{
				// The fallback writes sc with the same "N0" format that ChangeSc uses.
				header.scNum.text = sc.ToString(HC_FORMAT);
			}
		}

		private void OnChangeRank(int rank)
		{
			if (isActiveAndEnabled)
			{
				rankCoroutine = RestartCoroutine(rankCoroutine, ChangeRank(rank));
			}
			else if(null != header.playerRankNum)
			{
				// Rank also uses "N0". For example, rank 12 shows as "12".
				header.playerRankNum.text = rank.ToString(HC_FORMAT);
			}
		}

		private void OnChangeExp(int exp)
		{
			if (isActiveAndEnabled)
			{
				expCoroutine = RestartCoroutine(expCoroutine, ChangeExpGauge(exp));
			}
			else if(null != header.expGauge)
			{
				// Sets the gauge value directly. The min and max come from the last InitExp or
				// Init.
				UpdateGauge(exp);
			}
		}

		private void OnChangeName(string name)
		{
			header.playerName.text = name;
		}

		IEnumerator ChangeHc(int hcAfter)
		{
			UIText hcText = hcNum.GetComponent<UIText>();
			float hcBefore;
			// If parsing fails, hcBefore stays 0, so the animation starts from 0.
			float.TryParse(hcText.text, out hcBefore);
			float hc = hcBefore;

			// If the shown value already parses as the 999999 cap, the routine ends without
			// touching the text.
			if(hcBefore == 999999) yield break;

			// For example, a target of 1,500,000 is shown as 999,999.
			if(hcAfter > HC_MAX_DISPLAY) hcAfter = HC_MAX_DISPLAY;
			
			// Each frame moves halfway to the target until within 10. Going from 0 to 100 shows
			// 50, 75, 87.5 and 93.75, then stops because the gap is 6.25.
			while(Math.Abs(hcAfter-hc) > 10)
			{
				hc = (float)(hc + (hcAfter-hc) * 0.5);
				hcText.text = hc.ToString(HC_FORMAT);
				yield return null;
			}
			// Writes the exact target after the loop, so the rounded steps never stay on screen.
			hcText.text = hcAfter.ToString(HC_FORMAT);
		}

		/// <summary>
		/// Stops the counter's running animation, if any, and starts the new one, so an older
		/// target cannot finish last.
		/// </summary>
		private Coroutine RestartCoroutine(Coroutine running, IEnumerator routine)
		{
			if (null != running)
			{
				StopCoroutine(running);
			}
			return StartCoroutine(routine);
		}

		IEnumerator ChangeGc(int gcAfter)
		{
			// Starts from whatever the widget currently holds, so an interrupted animation resumes
			// from its last shown step.
			float gcBefore = guildCoin.Get();
			float gc = gcBefore;

			while (Math.Abs(gcAfter - gc) > 10)
			{
				gc = (float)(gc + (gcAfter - gc) * 0.5);
				// The cast truncates each intermediate step, and the exact target is set after the
				// loop.
				guildCoin.Set((int)gc);
				yield return null;
			}
			guildCoin.Set(gcAfter);
		}

		IEnumerator ChangeSc(int scAfter)
		{
			float scBefore;
			// As in ChangeHc, unparseable text gives a start value of 0.
			float.TryParse(header.scNum.text, out scBefore);
			float sc = scBefore;
			
			while(Math.Abs(scAfter-sc) > 10)
			{
				sc = (float)(sc + (scAfter-sc) * 0.5);
				header.scNum.text = sc.ToString(HC_FORMAT);
				yield return null;
			}
			header.scNum.text = scAfter.ToString(HC_FORMAT);
		}

		IEnumerator ChangeRank(int rankAfter)
		{
			UIText rankText = header.playerRankNum;

			float rankBefore;
			float.TryParse(rankText.text, out rankBefore);
			float rank = rankBefore;

			// Rank uses a threshold of 1 instead of 10. Going from 1 to 10 shows 5.5, 7.75, 8.875
			// and 9.4375, then stops at a gap of 0.5625 and writes "10".
			while(Math.Abs(rankAfter-rank) > 1)
			{
				rank = (float)(rank + (rankAfter-rank) * 0.5);
				rankText.text = rank.ToString(HC_FORMAT);
				yield return null;
			}
			rankText.text = rankAfter.ToString(HC_FORMAT);
		}

		IEnumerator ChangeExp(int expAfter)
		{
			float expBefore = header.expGauge.value;
			float exp = expBefore;
			
			while(Math.Abs(expAfter-exp) > 10)
			{
				exp = (float)(exp + (expAfter-exp) * 0.5);
				yield return null;
			}
		}

		IEnumerator ChangeExpGauge(int expAfter)
		{
			UIGauge expGauge = header.expGauge;

			// Starts from the gauge's current value, which the previous run or the direct write
			// left behind.
			float expBefore = expGauge.value;
			float exp = expBefore;

			while(Math.Abs(expAfter-exp) > 10)
			{
				// The halving and the threshold of 10 match the counters. For example, going from
				// 1000 to 1400 steps through 1200, 1300, 1350 and 1375.
				exp = (float)(exp + (expAfter-exp) * 0.5);

				// Each step is truncated to int before it reaches the gauge. UpdateGauge after the
				// loop sets the exact value.
				UpdateGauge((int)exp);

				yield return null;
			}

			UpdateGauge(expAfter);
		}

		public void Enable()
		{
			// A CanvasGroup's interactable and blocksRaycasts together control whether the
			// header's controls accept input. Disable turns both off.
			header.GetComponent<CanvasGroup>().interactable = true;
			header.GetComponent<CanvasGroup>().blocksRaycasts = true;
		}

		public void Disable()
		{
			header.GetComponent<CanvasGroup>().interactable = false;
			header.GetComponent<CanvasGroup>().blocksRaycasts = false;
		}

		public void SetInteractiveButton(bool flag)
		{
			// Only the back and menu buttons are affected, not the other child buttons.
			header.goBack.interactable = flag;
			header.openMenu.interactable = flag;
		}

		public void SetInteractiveHomeButton(bool flag)
		{
			header.openMenu.interactable = flag;
		}

		public void FadeIn()
		{
			Animator animator = GetComponent<Animator>();
			// Animator.Play jumps to the named state on the base layer. The Immediate variants
			// play the Idle states instead of the Start states.
			animator.Play("ShowStart");
		}

		public void FadeInImmediate()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("ShowIdle");
		}

		public void FadeOut()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("HideStart");
		}

		public void FadeOutImmediate()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("HideIdle");
		}
	}
}
