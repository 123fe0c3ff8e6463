/*
 * Holds the icon, quantity text and item name text for one battle result row.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleResultItem : MonoBehaviour
	{
		public CommonIconWidget icon;

		public UIText quantity;

		public UIText itemNameValue;
	}
}
