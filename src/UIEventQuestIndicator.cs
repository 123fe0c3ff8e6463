/*
 * Holds the on and off indicator images; it has no behavior of its own.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using UnityEngine;

    public class UIEventQuestIndicator : MonoBehaviour
    {
        public UIImage indicatorOn;
        public UIImage indicatorOff;
    }
}
