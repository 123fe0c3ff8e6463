/*
 * Holds references to an animator and to the base, face, mask and light images of a hologram
 * character.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class HologramCharacterWidget : Jalsato.Service.Common.Widget
    {
        public Animator animator;
        public Jalsato.Service.Common.UIImage baseCharacter;
        public Jalsato.Service.Common.UIImage face;
        public Jalsato.Service.Common.UIImage mask;
        public Jalsato.Service.Common.UIImage light;
    }
}
