/*
 * Holds references to a large common window and its yes and no buttons for confirming a formation
 * change.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// コストオーバー時に編成を変更しますか？ウィンドに
	/// ついて
	/// </summary>
    public class ChangeEquipmentConfirmWindowWidget: Widget
    {
		public CommonWindowLWidget window;

		public CommonButtonWidget yesButton;
		public CommonButtonWidget noButton;
    }
}
