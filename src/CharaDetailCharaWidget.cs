/*
 * Holds a reference to the character pose image.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailCharaWidget : Widget
	{
		public UIImage charaPose;
	}
}
