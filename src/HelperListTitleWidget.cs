/*
 * Holds title background, text and icon references for the helper list, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class HelperListTitleWidget : Widget
    {
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;

		public HelperListTitleWidget ()
		{}
    }
}
