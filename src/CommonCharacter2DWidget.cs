/*
 * Holds the image used to display a 2D character.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonCharacter2DWidget : Widget
	{
		public UIImage character;
	}
}
