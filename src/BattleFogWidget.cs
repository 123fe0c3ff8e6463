/*
 * Holds a reference to the battle's fog panel image; it has no logic.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleFogWidget : Widget
	{
		public UIImage fogPanel;
		
		public BattleFogWidget()
		{
		}
	}
}
