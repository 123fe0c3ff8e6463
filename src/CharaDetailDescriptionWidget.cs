/*
 * Holds references to the description background and text.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailDescriptionWidget : Widget
	{
		public UIImage descriptionBg;
		public UIText descriptionValue;
	}
}
