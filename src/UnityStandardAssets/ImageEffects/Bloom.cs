/*
 * Declares bloom settings: an HDR choice, how the bloom is blended onto the screen, and lens flare
 * styles.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off
    }

    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }

    public enum LensflareStyle34 
    {
        Ghosting = 0,
		Anamorphic = 1,
		Combined = 2,
    }
}
