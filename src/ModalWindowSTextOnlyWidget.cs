/*
 * Generic text modal that shows either one centered button (OK mode) or a right and left pair
 * (yes/no mode). Each position has three prebuilt buttons, one per CommonButtonType. Awake maps
 * types to those buttons, and EnableButton shows only the requested one. Because the maps are
 * built in Awake, they exist only once Unity has run Awake, and the Initialize methods depend on
 * them. The description is raised when a sub text is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSTextOnlyWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget rightButtonDeny;

		public CommonButtonWidget rightButtonConfirm;

		public CommonButtonWidget rightButtonNormal;

		public RectTransform rightButtons;

		public CommonButtonWidget leftButtonDeny;

		public CommonButtonWidget leftButtonConfirm;

		public CommonButtonWidget leftButtonNormal;

		public RectTransform leftButtons;

		public CommonButtonWidget centerButtonDeny;

		public CommonButtonWidget centerButtonConfirm;

		public CommonButtonWidget centerButtonNormal;

		public RectTransform centerButtons;

		public RectTransform footer;

		public Jalsato.Service.Common.UIText description;

		public Jalsato.Service.Common.UIText comment;

		/// <summary>
		/// Type-to-button tables for each position. Sub maps to the Deny buttons.
		/// </summary>
		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> centerButtonDict;

		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> rightButtonDict;

		private Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> leftButtonDict;

		/// <summary>
		/// Anchored position for the description when no sub text is shown (y 20).
		/// </summary>
		private Vector2 middleCenter = new Vector2(0f, 20f);

		/// <summary>
		/// Anchored position for the description when a sub text is shown (y 70).
		/// </summary>
		private Vector2 upCenter = new Vector2(0f, 70f);

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		private void Awake()
		{
			// Each table holds exactly three keys: Normal, Confirmation and Sub.
			this.centerButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{
					CommonButtonWidget.CommonButtonType.Normal,
					this.centerButtonNormal
				},
				{
					CommonButtonWidget.CommonButtonType.Confirmation,
					this.centerButtonConfirm
				},
				{
					CommonButtonWidget.CommonButtonType.Sub,
					this.centerButtonDeny
				}
			};
			this.rightButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{
					CommonButtonWidget.CommonButtonType.Normal,
					this.rightButtonNormal
				},
				{
					CommonButtonWidget.CommonButtonType.Confirmation,
					this.rightButtonConfirm
				},
				{
					CommonButtonWidget.CommonButtonType.Sub,
					this.rightButtonDeny
				}
			};
			this.leftButtonDict = new Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget>
			{
				{
					CommonButtonWidget.CommonButtonType.Normal,
					this.leftButtonNormal
				},
				{
					CommonButtonWidget.CommonButtonType.Confirmation,
					this.leftButtonConfirm
				},
				{
					CommonButtonWidget.CommonButtonType.Sub,
					this.leftButtonDeny
				}
			};
		}

		public void InitializeOKMode(string text, string btnText, CommonButtonWidget.CommonButtonType type, System.Action onDecide)
		{
			// OK mode hides both side groups, always centers the description and clears the
			// comment.
			this.rightButtons.gameObject.SetActive(false);
			this.leftButtons.gameObject.SetActive(false);
			this.centerButtons.gameObject.SetActive(true);
			this.description.rectTransform.anchoredPosition = this.middleCenter;
			this.description.text = text;
			this.comment.text = string.Empty;
			// The label and handler are set on the chosen button. Assignment replaces any earlier
			// handler.
			CommonButtonWidget commonButtonWidget = this.EnableButton(this.centerButtonDict, type);
			commonButtonWidget.buttonLabel.text = btnText;
			commonButtonWidget.button.onUpAction = onDecide;
		}

		public void InitializeYesNoMode(string text, string subText, string rightBtnText, CommonButtonWidget.CommonButtonType rightBtnType, System.Action onRightBtn, string leftBtnText, CommonButtonWidget.CommonButtonType leftBtnType, System.Action onLeftBtn)
		{
			this.rightButtons.gameObject.SetActive(true);
			this.leftButtons.gameObject.SetActive(true);
			this.centerButtons.gameObject.SetActive(false);
			// A null or empty subText keeps the description at y 20; any other value moves it to y
			// 70.
			if (string.IsNullOrEmpty(subText))
			{
				this.description.rectTransform.anchoredPosition = this.middleCenter;
			}
			else
			{
				this.description.rectTransform.anchoredPosition = this.upCenter;
			}
			this.description.text = text;
			this.comment.text = subText;
			// Right and left are looked up in separate tables, so the two sides may use different
			// button types.
			CommonButtonWidget commonButtonWidget = this.EnableButton(this.rightButtonDict, rightBtnType);
			commonButtonWidget.buttonLabel.text = rightBtnText;
			commonButtonWidget.button.onUpAction = onRightBtn;
			CommonButtonWidget commonButtonWidget2 = this.EnableButton(this.leftButtonDict, leftBtnType);
			commonButtonWidget2.buttonLabel.text = leftBtnText;
			commonButtonWidget2.button.onUpAction = onLeftBtn;
		}

		private CommonButtonWidget EnableButton(Dictionary<CommonButtonWidget.CommonButtonType, CommonButtonWidget> dict, CommonButtonWidget.CommonButtonType type)
		{
			// Hides all three buttons in the position first, so a type shown by an earlier call
			// does not stay visible.
			foreach (CommonButtonWidget current in dict.Values)
			{
				current.gameObject.SetActive(false);
			}
			// A type missing from the table throws KeyNotFoundException. Only the three listed
			// types are present.
			CommonButtonWidget commonButtonWidget = dict[type];
			commonButtonWidget.gameObject.SetActive(true);
			return commonButtonWidget;
		}
	}
}
