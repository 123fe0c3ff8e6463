/*
 * Shows an error popup for an error category and a numeric code. Show loads the error table once
 * and maps the pair to a catalog key such as "D00004". If that key is missing from the table, it
 * falls back to the "F00000" entry and passes the entry to ShowPopup. ShowPopup builds the text,
 * hides the modal web view and shows the entry's one or two buttons. Two-button choices go through
 * DoAction, which runs the matching callback and reopens the web view. errorData and errorDataDict
 * are static caches filled on first use.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public static class ErrorPopup
	{
		private static ErrorData			errorData;
		private static Dictionary<string, ErrorDetail>	errorDataDict;

		//================================================
		// Public Methods
		//================================================

		/// <summary>
		/// エラーポップアップ表示リクエスト
		/// </summary>
		/// <param name="type">Type : エラー発生時の処理区分を指定</param>
		/// <param name="errorCode">Error code : エラーコードを指定</param>
		/// <param name="errorMessage">Error message : リトライなしの場合に動的出力するメッセージを指定</param>
		/// <param name="retry">Retry action : リトライ用のアクションを指定 ※指定しなくてもリトライボタンを表示することは可能</param>
		/// <param name="reboot">Reboot action : 再起動動作のみの指定ではなく、パラメータを渡している場合はそれに準拠した動作をさせる必要がある為、明示的にアクション指定を要求</param>
		/// <param name="passthrough">Passthrough action : 何もアクションしない場合、何もせずにポップアップを閉じるための動作を指定</param>
		public static void Show(ErrorType type, int errorCode, string errorMessage, Action retry, Action reboot, Action passthrough)
		{
			LoadErrorData();
			// For example, ErrorType.Data with 2005 or with 2007 both give "D00007". The "F00000"
			// fallback below must exist in the table, or the lookup throws.
			var catalog = GetErrorCode(type, errorCode);

			ErrorDetail errorDetail;
			if( !errorDataDict.ContainsKey(catalog) )
			{
				errorDetail = errorDataDict["F00000"];
			}
			else
			{
				errorDetail = errorDataDict[catalog];
			}

			ShowPopup(errorCode, errorDetail, errorMessage, retry, reboot, passthrough);

		}

		static void ShowPopup(int errorCode, ErrorDetail errorDetail, string errorMessage, Action retry, Action reboot, Action passthrough)
		{
			var count      = errorDetail.errorButtons.Count;
			// errorDetail.errorMessage is a format template whose {0} receives errorMessage.
			// Example: the template "Failed<br>{0}" with errorMessage "x" and code 3001 gives
			// "Failed", "x" and "(3001)" on separate lines, because every split piece is followed
			// by a newline.
			var message    = string.Format(errorDetail.errorMessage, errorMessage);
			var msgSplit   = message.Split(new string[]{ "<br>" }, System.StringSplitOptions.None);

			message = string.Empty;
			foreach(var msg in msgSplit)
			{
				message += msg + System.Environment.NewLine;
			}

			message += string.Format("({0})", errorCode);

			CloseWebView();
			// With one button, reboot is called directly rather than through DoAction, so the
			// entry's button action is not consulted and the web view is not reopened. Any count
			// other than 1 or 2 shows no popup and only reopens the web view closed above.
			if ( count == 1 )
			{
				Popup.ShowMessage(errorDetail.errorTitle, message, errorDetail.errorButtons[0].buttonLabel, reboot, Popup.PopupButtonType.Critical);
			}
			else if ( count == 2 )
			{
				Popup.ShowMessage(errorDetail.errorTitle, message, errorDetail.errorButtons[0].buttonLabel,
					errorDetail.errorButtons[1].buttonLabel,
					() => DoAction(errorDetail.errorButtons[0].buttonAction, retry, reboot, passthrough),
					() => DoAction(errorDetail.errorButtons[1].buttonAction, retry, reboot, passthrough),
					Popup.PopupButtonType.Critical);
			}
			else
			{
				OpenWebView();
			}
		}

		static void DoAction(ButtonAction type, Action retry, Action reboot, Action passthrough)
		{
			if ( type == ButtonAction.Reboot )
			{
				// A Reboot button with no reboot callback restarts through NoranecoMain. A Retry
				// button with a null retry does nothing except reopen the web view.
				if ( reboot != null )
				{
					reboot();
				}
				else
				{
					NoranecoMain.Instance.Restart();
				}
			}
			else if ( type == ButtonAction.Retry )
			{
				if (retry != null)
				{
					retry();
				}
			}
			else
			{
				// Every action other than Reboot and Retry runs passthrough.
				if (passthrough != null)
				{
					passthrough();
				}
			}

			OpenWebView();
		}

		static void LoadErrorData()
		{
			if (errorData == null)
			{
				errorData = UnityEngine.Resources.Load<ErrorData>("Error/ErrorData");
			}

			if ( errorDataDict == null )
			{
				errorDataDict = new Dictionary<string, ErrorDetail>();
				foreach(var error in errorData.errorList)
				{
					// When codes are duplicated, the first entry in errorList is kept.
					if ( !errorDataDict.ContainsKey(error.errorCode))
					{
						errorDataDict.Add(error.errorCode, error);
					}
				}
			}
		}

		static string GetErrorCode(ErrorType type, int errorCode)
		{
			switch( type )
			{
				case ErrorType.System:
					return GetSystemErrorCode(errorCode);
				case ErrorType.Data:
					return GetDataErrorCode(errorCode);
				case ErrorType.Network:
					return GetNetworkErrorCode(errorCode);
				case ErrorType.GLPayment:
					return GetGLPaymentErrorCode(errorCode);
				case ErrorType.GLModeration:
					return GetGLModerationErrorCode(errorCode);
				case ErrorType.SDK:
					return GetSDKErrorCode(errorCode);
				// Unknown categories fall back to "F00000", the same key as unmapped System codes.
				default:
					return "F00000";
			}
		}

		static string GetSystemErrorCode(int errorCode)
		{
			switch( errorCode )
			{
				case 1999:
					return "F00000";
				case 2:
				case 3:
					return "F00001";
				case 1001:
					return "F00002";
				default:
					return "F00000";
			}
		}

		static string GetDataErrorCode(int errorCode)
		{
			switch( errorCode )
			{
				case 2001:
					return "D00001";
				case 2002:
					return "D00002";
				case 4:
				case 5:
					return "D00003";
				case 2004:
					return "D00004";
				case 2100:
					return "D00005";
				case 2003:
					return "D00006";
				case 2005:
				case 2007:
					return "D00007";
				case 2008:
					return "D00008";
				case 2006:
					return "D00009";
				case 2101:
					return "D00010";
				default:
					return "D00000";
			}
		}

		static string GetNetworkErrorCode(int errorCode)
		{
			switch( errorCode )
			{
				case 3001:
					return "N00001";
				case 3005:
					return "N00002";
				case 3006:
					return "N00003";
				case 3004:
					return "N00004";
				case 3003:
					return "N00005";
				case 3002:
					return "N00006";
				case 3999:
					return "N00000";
				default:
					return "N00000";
			}
		}

		static string GetGLPaymentErrorCode(int errorCode)
		{
			switch( errorCode )
			{
				case 4001:
					return "GP00001";
				default:
					return "GP00000";
			}
		}

		static string GetGLModerationErrorCode(int errorCode)
		{
			// Every moderation code maps to one generic key.
			return "GM00000";
		}

		static string GetSDKErrorCode(int errorCode)
		{
			return "SDK00000";
		}

		static void CloseWebView()
		{
			var modal_L_view = (ModalWindowLController)UIManager.instance.GetView("modalWindowL", "webView");
			// Nothing is hidden when GetView gives null.
			if( modal_L_view != null )
			{
				if( modal_L_view.webViewWidget != null )
				{
					modal_L_view.webViewWidget.Show(false);
				}
				modal_L_view.gameObject.SetActive(false);
			}
		}

		static void OpenWebView()
		{
			var modal_L_view = (ModalWindowLController)UIManager.instance.GetView("modalWindowL", "webView");
			if( modal_L_view != null )
			{
				modal_L_view.gameObject.SetActive(true);
				if( modal_L_view.webViewWidget != null )
				{
					modal_L_view.webViewWidget.Show(true);
				}

				modal_L_view.Reopen();

				if( modal_L_view.webViewWidget != null )
				{
					modal_L_view.webViewWidget.Reload();
				}
			}
		}
	}
}
