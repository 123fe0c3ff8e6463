/*
 * Holds the expedition screen's deck, reset, help and team buttons and the text that shows the
 * reset count.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionButtonsWidget : Widget
	{
		public CommonButtonWidget deckButton;
		public CommonButtonWidget resetButton;
		public CommonButtonWidget helpButton;
		public CommonButtonWidget teamButton;
        public UIText resetNumValue;
	}
}
