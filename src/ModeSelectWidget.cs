/*
 * Holds references to the mode selection background, the outer background button and the two mode
 * buttons, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
namespace Jalsato.Service.Noraneco
{
    public class ModeSelectWidget : Jalsato.Service.Common.Widget
	{
        public UIImage selectBg;
        public UIButton outBg;
        public UIButton singleButton;
        public UIButton nonceButton;
    }
}
