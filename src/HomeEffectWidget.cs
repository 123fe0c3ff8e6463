/*
 * Holds an effect camera and a raw image; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class HomeEffectWidget : Jalsato.Service.Common.Widget
    {
        public Camera effectCamera;
        public RawImage renderTexture;
    }
}
