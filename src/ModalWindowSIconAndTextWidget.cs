/*
 * Sets up a text modal with an icon and either one centered button or a right and left pair. Awake
 * builds three dictionaries, one per position, mapping each button type to its widget. Each
 * Initialize method shows the matching button groups and sets the description. EnableButton then
 * hides every button in a group, shows the one of the requested type and returns it so its label
 * and tap action can be set. Awake must run before either Initialize method because the
 * dictionaries are built there.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSIconAndTextWidget : Widget
	{
		//右ボタン
		public CommonButtonWidget rightButtonDeny;
		public CommonButtonWidget rightButtonConfirm;
		public CommonButtonWidget rightButtonNormal;
		public RectTransform rightButtons;
		//左ボタン
		public CommonButtonWidget leftButtonDeny;
		public CommonButtonWidget leftButtonConfirm;
		public CommonButtonWidget leftButtonNormal;
		public RectTransform leftButtons;
		//中ボタン
		public CommonButtonWidget centerButtonDeny;
		public CommonButtonWidget centerButtonConfirm;
		public CommonButtonWidget centerButtonNormal;
		public RectTransform centerButtons;

		// フッター
		public RectTransform footer;
		public UIText description;

		//サイド
		public UIImage sideLine;

		//アイテム
		public UIText itemNameAndNum;
		public CommonIconWidget commonIcon;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		//各ボタンを初期化
		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> centerButtonDict;
		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> rightButtonDict;
		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> leftButtonDict;

		private void Awake()
		{
			centerButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{CommonButtonWidget.CommonButtonType.Normal, centerButtonNormal},
				{CommonButtonWidget.CommonButtonType.Confirmation, centerButtonConfirm},
				{CommonButtonWidget.CommonButtonType.Sub, centerButtonDeny}
			};

			rightButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{CommonButtonWidget.CommonButtonType.Normal, rightButtonNormal},
				{CommonButtonWidget.CommonButtonType.Confirmation, rightButtonConfirm},
				{CommonButtonWidget.CommonButtonType.Sub, rightButtonDeny}
			};

			leftButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{CommonButtonWidget.CommonButtonType.Normal, leftButtonNormal},
				{CommonButtonWidget.CommonButtonType.Confirmation, leftButtonConfirm},
				{CommonButtonWidget.CommonButtonType.Sub, leftButtonDeny}
			};
		}

		//単一ボタンモード
		public void InitializeOKMode(string text, string btnText,CommonButtonWidget.CommonButtonType type,Action onDecide)
		{
			// Icon taps are turned off so only the buttons respond.
			commonIcon.DisableTap();
			rightButtons.gameObject.SetActive(false);
			leftButtons.gameObject.SetActive(false);
			// Single-button mode shows only the center group and hides both side groups.
			centerButtons.gameObject.SetActive(true);
			description.text = text;

			//ボタン有効化
			var btn = EnableButton(centerButtonDict,type);

			btn.buttonLabel.text = btnText;
			btn.button.onUpAction = onDecide;
		}

		public void InitializeYesNoMode(string text, string subText, string rightBtnText,CommonButtonWidget.CommonButtonType rightBtnType,Action onRightBtn, string leftBtnText,CommonButtonWidget.CommonButtonType leftBtnType, Action onLeftBtn)
		{
			commonIcon.DisableTap();
			rightButtons.gameObject.SetActive(true);
			leftButtons.gameObject.SetActive(true);
			centerButtons.gameObject.SetActive(false);
			description.text = text;

			//ボタン有効化
			var btn = EnableButton(rightButtonDict, rightBtnType);

			btn.buttonLabel.text = rightBtnText;
			btn.button.onUpAction = onRightBtn;

			// The right and left lookups use separate dictionaries, so the two buttons may be of
			// different types.
			btn = EnableButton(leftButtonDict, leftBtnType);

			btn.buttonLabel.text = leftBtnText;
			btn.button.onUpAction = onLeftBtn;
		}

		private CommonButtonWidget EnableButton(Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> dict,CommonButtonWidget.CommonButtonType type)
		{
			//非表示にする＆入力無効化
			foreach(var widget in dict.Values) {
				widget.gameObject.SetActive(false);
			}

			//ウィジェットを有効化
			var btn = dict[type];
			btn.gameObject.SetActive(true);

			return btn;
		}
	}
}
