/*
 * Displays an upper-limit alert whose limit text is filled from a fixed localized key, and whose
 * ok button runs the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

//****************************************************************
// 上限到達時のアラートウィンドウ/マイナー
//****************************************************************
namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMUpperLimitAlertMinorWidget : Widget
	{
		// inspector variables
		public CommonButtonWidget ok;
		public UIImage footerLine;
		public UIText description2;
		public UIImage frame;
		public UIText upperLimit;
		public UIText upperLimitLabel;
		/// <summary>
		/// 説明文のテキスト。
		/// </summary>
		public UIText description;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}
		
		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(System.Action onOk)
		{
			this.upperLimit.text = MasterText.Localize("gem_purchase_description_0007");
			// Closing or any follow-up is handled by the caller's action.
			this.ok.button.onUpAction = onOk;
		}
	}
}
