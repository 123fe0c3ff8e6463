/*
 * Shows an integer with digit grouping and keeps the raw value, so Get returns it without parsing
 * the text.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class GuildCoinWidget : Widget
	{
		public UIImage bg;

		public UIText value;

		public UIImage icon;

		private int currentGc;

		public void Set(int gc)
		{
			currentGc = gc;
			value.text = gc.ToString("N0");
		}

		public int Get()
		{
			return currentGc;
		}
	}
}
