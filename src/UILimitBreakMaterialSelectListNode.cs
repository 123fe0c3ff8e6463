/*
 * Holds one limit-break material row's references: icon, owned and required count texts, and
 * decide button.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UILimitBreakMaterialSelectListNode : MonoBehaviour
	{
		public CommonIconWidget icon;
		public UIText possesionNum;
		public UIText requireNum;

		public CommonButtonWidget decide;
	}
}
