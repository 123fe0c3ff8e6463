/*
 * Holds the text label that shows the expedition's time limit.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionTopMenuWidget : Widget
	{
		public UIText timeLimit;
	}
}
