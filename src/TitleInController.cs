/*
 * Holds references to the opening background, its canvas group, the awakening and title-in
 * widgets, and an effect camera object.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using UnityEngine;

    public class TitleInController : NoranecoViewController
    {
        public UIImage background;
        public CanvasGroup backgroundCG;
        public TalkOpeningAwakeWidget awakening;
        public TalkOpeningTitleInWidget titleIn;
        public GameObject effectCameraAwakeing;
    }
}
