/*
 * Fills a currency confirmation modal with a pair of values, their icons, a description and one or
 * two buttons. Each Init variant first calls SetButtonPos to choose a one-button or two-button
 * layout. It then writes the values, binds the callbacks, sets the localized button labels, wires
 * the legal-notice button and loads the icons. The variants differ in which numbers go into which
 * field, how they are formatted, and which elements are visible. ShowLegislation closes the small
 * modal and opens the terms page from the close callback.
 */
using UnityEngine;
using Jalsato.Service.Common;
using System;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSHcUseConfirmWidget : Widget
	{
		// ボタン
		public UIText				lawLabel;
		public UIButton				law;
		public CommonButtonWidget	rightButtonConfirm;
		public CommonButtonWidget	leftButtonDeny;
		/// <summary>
		/// Fixed anchored positions: the two-button layout uses the left and right slots, and the
		/// single-button layout uses the center slot.
		/// </summary>
		private Vector2				rightButtonPos	= new Vector2(217, -191);
		private Vector2				leftButtonPos	= new Vector2(-225, -191);
		private Vector2				centerButtonPos = new Vector2(0, -191);

		// フッター
		public RectTransform	footer;
		public UIText			afterHcValue;
		public UIText			afterHcLabel;
		public RectTransform	afterHc;

		public UIText			beforeHcValue;
		public UIText			beforeHcLabel;
		public RectTransform	beforeHc;

		public UIText			description;
		public UIImage			beforeIcon;
		public UIImage			afterIcon;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		/// <summary>
		/// With okOnly, only the confirm button shows, centered; otherwise both show at the side
		/// slots. The deny button stays hidden after an okOnly call until a later call passes
		/// false.
		/// </summary>
		void SetButtonPos(bool okOnly)
		{
			if (okOnly)
			{
				rightButtonConfirm.gameObject.SetActive(true);
				leftButtonDeny.gameObject.SetActive(false);
				rightButtonConfirm.GetComponent<RectTransform>().anchoredPosition	= centerButtonPos;
			}
			else
			{
				rightButtonConfirm.gameObject.SetActive(true);
				leftButtonDeny.gameObject.SetActive(true);
				rightButtonConfirm.GetComponent<RectTransform>().anchoredPosition	= rightButtonPos;
				leftButtonDeny.GetComponent<RectTransform>().anchoredPosition		= leftButtonPos;
			}
		}

		// 初期化 
		public void Init(int beforeHc, int costHc, string text, Action onDecide, Action onCancel)
		{
			SetButtonPos(false);

			description.text					= text;
			// The cost goes in beforeHcValue and the balance argument in afterHcValue, e.g. 12345
			// becomes "12,345" using the current culture's group separator.
			beforeHcValue.text					= costHc.ToString("#,0");
			afterHcValue.text					= beforeHc.ToString("#,0");

			rightButtonConfirm.button.onUpAction	= onDecide;
			rightButtonConfirm.buttonLabel.text		= MasterText.Localize("button_label_0001");
			leftButtonDeny.button.onUpAction		= onCancel;
			leftButtonDeny.buttonLabel.text			= MasterText.Localize("button_label_0005");

			law.onUpAction							= ShowLegislation;
			law.gameObject.SetActive(true);
			// Unlike the other variants, Init does not touch the icons' active state and relies on
			// how they were left before.
			beforeIcon.imageName					= "iconHcL";
			beforeIcon.LoadImageFromAssetBundle("common", "iconHcL");
			afterIcon.imageName						= "iconHcL";
			afterIcon.LoadImageFromAssetBundle("common", "iconHcL");
		}

		// ハードコイン使用用の初期化
		public void InitHcUsageMode(int beforeHc, int afterHc, string text, Action onDecide, Action onCancel)
		{
			SetButtonPos(true);

			description.text						= text;
			// Signed format shows a positive value with a plus sign, e.g. 50 as "+50", and a
			// negative one as "-50".
			beforeHcValue.text						= beforeHc.ToString("+#;-#;");
			afterHcValue.text						= afterHc.ToString("+#;-#;");

			rightButtonConfirm.button.onUpAction	= onDecide;
			rightButtonConfirm.buttonLabel.text		= MasterText.Localize("button_label_0001");
			// The deny callback is bound although SetButtonPos(true) has hidden that button, and
			// its label is not set here.
			leftButtonDeny.button.onUpAction		= onCancel;

			law.onUpAction							= ShowLegislation;
			law.gameObject.SetActive(true);
			beforeIcon.gameObject.SetActive(true);
			afterIcon.gameObject.SetActive(true);
			beforeIcon.imageName					= "iconHcL";
			beforeIcon.LoadImageFromAssetBundle("common", "iconHcL");
			afterIcon.imageName						= "iconHcL";
			afterIcon.LoadImageFromAssetBundle("common", "iconHcL");
		}

		// ハードコインの所持数が足りていないときの初期化
		public void InitHcShortageMode(int beforeHc, int costHc, string text, Action goShop, Action onCancel)
		{
			SetButtonPos(false);

			description.text						= text;
			beforeHcValue.text						= costHc.ToString("#,0");
			// The balance is wrapped in a colour tag using NegativeColor to mark the shortfall.
			afterHcValue.text						= UIUtility.AddColorTag(beforeHc.ToString("#,0"), UIUtility.NegativeColor);

			rightButtonConfirm.buttonLabel.text		= MasterText.Localize("button_label_0006");
			// In this mode the confirm button is relabelled and calls goShop instead of confirming
			// a spend.
			rightButtonConfirm.button.onUpAction	= goShop;
			leftButtonDeny.buttonLabel.text			= MasterText.Localize("button_label_0005");
			leftButtonDeny.button.onUpAction		= onCancel;

			law.onUpAction							= ShowLegislation;
			law.gameObject.SetActive(true);
			beforeIcon.gameObject.SetActive(true);
			afterIcon.gameObject.SetActive(true);
			beforeIcon.imageName					= "iconHcL";
			beforeIcon.LoadImageFromAssetBundle("common", "iconHcL");
			afterIcon.imageName						= "iconHcL";
			afterIcon.LoadImageFromAssetBundle("common", "iconHcL");
		}

		public void InitForGc(int beforeGc, int costGc, string text, Action onDecide, Action onCancel)
		{
			SetButtonPos(false);

			description.text							= text;
			beforeHcValue.text							= costGc.ToString("#,0");
			costGc										= Mathf.Max(costGc, 0);
			afterHcValue.text							= beforeGc.ToString("#,0");

			rightButtonConfirm.button.onUpAction		= onDecide;
			rightButtonConfirm.buttonLabel.text			= MasterText.Localize("button_label_0001");
			leftButtonDeny.button.onUpAction			= onCancel;
			leftButtonDeny.buttonLabel.text				= MasterText.Localize("button_label_0005");

			law.onUpAction								= ShowLegislation;
			// The guild-coin variant hides the legal-notice button, though its handler is still
			// assigned.
			law.gameObject.SetActive(false);
			beforeIcon.gameObject.SetActive(true);
			afterIcon.gameObject.SetActive(true);
			beforeIcon.imageName						= "guildCoinIcon";
			beforeIcon.LoadImageFromAssetBundle("common", "guildCoinIcon");
			afterIcon.imageName							= "guildCoinIcon";
			afterIcon.LoadImageFromAssetBundle("common", "guildCoinIcon");
		}

		public void InitForBuyGems(int price, int num, string text, Action onOk, Action onNo)
		{
			SetButtonPos(false);

			description.text							= text;
			// Here the quantity goes in beforeHcValue and the price in afterHcValue; the icons are
			// hidden below but still loaded.
			beforeHcValue.text							= num.ToString("#,0");
			afterHcValue.text							= price.ToString("#,0");

			rightButtonConfirm.button.onUpAction		= onOk;
			rightButtonConfirm.buttonLabel.text			= MasterText.Localize("gem_purchase_button_0001");
			leftButtonDeny.button.onUpAction			= onNo;
			leftButtonDeny.buttonLabel.text				= MasterText.Localize("button_label_0005");

			law.onUpAction								= ShowLegislation;
			law.gameObject.SetActive(true);
			beforeIcon.gameObject.SetActive(false);
			afterIcon.gameObject.SetActive(false);
			beforeIcon.imageName						= "guildCoinIcon";
			beforeIcon.LoadImageFromAssetBundle("common", "guildCoinIcon");
			afterIcon.imageName							= "guildCoinIcon";
			afterIcon.LoadImageFromAssetBundle("common", "guildCoinIcon");
		}

		void ShowLegislation()
		{
			// Closes the "modalWindowS" view from UIManager; the terms page opens only once the
			// close completes, through the callback.
			var modalWindowS	= UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			modalWindowS.Close(() =>
				{
					UIUtility.OpenTerms("modal_title_currency", "https://legal.example/aos/fta.html");
				});
		}
	}
}
