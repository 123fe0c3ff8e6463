/*
 * Exposes the pause window background and its retire and continue buttons as inspector-assigned
 * fields.
 */
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattlePauseWindowWidget : Widget
    {
        public UIImage pauseWindowBg;

        public UIButton retireButton;
        public UIButton continueButton;
    }
}
