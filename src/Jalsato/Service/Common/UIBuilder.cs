/*
 * A component that holds a widget name and a UIData asset, and also runs in edit mode.
 */
using UnityEngine;

namespace Jalsato.Service.Common
{
	[ExecuteInEditMode]
	public class UIBuilder : MonoBehaviour
	{
		[SerializeField]
		public string WidgetName;

		[SerializeField]
		public Jalsato.Service.Common.UIData uiData;
	}
}
