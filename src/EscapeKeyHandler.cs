/*
 * Handles a released Escape key when called each frame. If escape handling is enabled, the current
 * scene's next back action runs. When there is no back action, a quit confirmation appears whose
 * OK quits the application and whose cancel does nothing.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public static class EscapeKeyHandler
	{
		public static void Update()
		{
			if(UIManager.isActive && Input.GetKeyUp(KeyCode.Escape))
			{
				bool handled = false;

				if (GameSceneManager.Instance.isEnableEscapeKey)
				{
					if (GameSceneManager.Instance.currentScene != null)
					{
						//各SceneやUIから戻る挙動
						Action backAction = GameSceneManager.Instance.currentScene.PopBackAction();
						if (backAction != null)
						{
							handled = true;
							backAction();
						}
					}

					//アプリ終了確認ダイアログ表示
					if (!handled )
					{
						Popup.ShowMessage(
							MasterText.Localize("sys_confirm_quit_title"),
							MasterText.Localize("sys_confirm_quit"),
							() =>
							{ 
								Application.Quit();
							},
							() =>
							{ 
								// 処理なし
							},
							Popup.PopupButtonType.None,
							Popup.PopupButtonType.None);
	                }
				}
			}
		}
	}
}
