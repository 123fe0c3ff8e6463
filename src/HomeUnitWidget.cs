/*
 * Holds a single button reference for a home-screen unit.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class HomeUnitWidget : Widget
	{
		public UIButton unitBase;
	}
}
