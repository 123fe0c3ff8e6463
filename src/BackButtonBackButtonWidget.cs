using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 戻るボタンGUIです。
	/// </summary>
    public class BackButtonBackButtonWidget : Widget
    {
    }
}
