/*
 * Holds a reference to the no-helper button for the helper list and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class HelperListNoHelperButtonWidget : Widget
    {
		public CommonButtonWidget noHelper;

		public HelperListNoHelperButtonWidget ()
		{}
    }
}
