/*
 * Holds a reference to the character detail background image.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailBgWidget : Widget
	{
		public UIImage bgImage;
	}
}
