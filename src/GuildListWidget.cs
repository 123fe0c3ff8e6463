/*
 * Holds a button reference and a container transform for the guild list; it declares no methods.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドリスト画面パーツ。
	/// </summary>
	public class GuildListWidget : Widget
	{
		public UIButton listScrollViewItem;
		public RectTransform listContainer;
	}
}
