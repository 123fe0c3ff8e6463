/*
 * Groups the references a popup dialog uses: its background and message, optional and debug texts,
 * the generic, cancel and OK buttons, and four CommonButtonWidget wrappers. It holds no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Jalsato.Service.Common;


namespace Jalsato.Service.Noraneco
{
    public class PopupWidget : Jalsato.Service.Common.Widget
    {
        public UIImage popup_background;
        public UIText popup_text;

        public UIButton popup_generic;
        public UIButton popup_cancel;
        public UIButton popup_ok;
        public UIText popup_optional_text;
        public UIText popup_debug_text;

        public CommonButtonWidget debugButton;
        public CommonButtonWidget genericButton;
        public CommonButtonWidget cancelButton;
        public CommonButtonWidget okButton;
    }
}
