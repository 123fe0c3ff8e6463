/*
 * Holds one list node's character icon and its remove button with label.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UICharaIconListNode : MonoBehaviour
	{
		public CommonIconWidget icon;

		public UIButton removeButton;

		public UIText removeButtonLabel;
	}
}
