/*
 * Holds an icon widget, a button and a quantity text for one item entry, with no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class UICharaUpgradeLimiBreakItem : MonoBehaviour
	{
		public CommonIconWidget icon;
		public CommonButtonWidget button;
		public UIText quantity;
	}
}
