// Stand-in for FxPro's parameter sets (FxProNS.BloomHelperParams, DOFHelperParams).
using UnityEngine;

namespace FxProNS
{
    public class BloomHelperParams
    {
        public float BloomThreshold;
        public float BloomIntensity;
        public float BloomSoftness;
    }

    public class DOFHelperParams
    {
        public bool AutoFocus;
        public Transform Target;
        public float FocalLengthMultiplier;
        public float DepthCompression;
        public float DOFBlurSize;
    }
}
