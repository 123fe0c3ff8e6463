/*
 * Holds a frame RectTransform reference for a guild tab and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GuildTabWidget : Widget
    {
		public RectTransform frame;

		public GuildTabWidget ()
		{}
    }
}
