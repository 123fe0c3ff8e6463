/*
 * Holds references to a large common window with yes, no, status and skill buttons, with no
 * behaviour of its own.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class CharaDeckListConfirmWindowWidget : Widget
    {
		public CommonWindowLWidget window;

		public CommonButtonWidget yesButton;
		public CommonButtonWidget noButton;

		public CommonButtonWidget statusButton;
		public CommonButtonWidget skillButton;
    }
}
