/*
 * Holds a background image and a description text reference, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class HelperListNoHelperWidget : Widget
    {
		public UIImage noHelperBg;
		public UIText noHelperDescription;

		public HelperListNoHelperWidget ()
		{}
    }
}
