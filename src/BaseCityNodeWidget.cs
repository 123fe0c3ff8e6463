/*
 * Holds the background image, icon image and name text for one base node.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BaseCityNodeWidget : Widget
	{
		public UIImage cityBase;	// 拠点背景
		public UIImage cityIcon;	// 拠点アイコン
		public UIText cityName;		//拠点名前
	}
}
