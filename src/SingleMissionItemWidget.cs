using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{    public class SingleMissionItemWidget : Jalsato.Service.Common.Widget
    {
        /// <summary>
        /// Field holder for a mission's text with its earned and unearned stars.
        /// </summary>
        public UIText missionValue;
        public UIImage starOff;
        public UIImage starOn;
    }
}
