/*
 * Holds an icon widget and a quantity text for one material entry.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class UICharaUpgradeMaterialIcon : MonoBehaviour
	{
		public CommonIconWidget icon;
		public UIText quantity;
	}
}
