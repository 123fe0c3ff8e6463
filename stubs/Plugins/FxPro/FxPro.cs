// Stand-in for the FxPro bloom/depth-of-field camera effect: keeps its settings; nothing is drawn.
using UnityEngine;

public class FxPro : MonoBehaviour
{
    public bool BloomEnabled;
    public FxProNS.BloomHelperParams BloomParams = new FxProNS.BloomHelperParams();
    public float LensDirtIntensity;
    public bool ChromaticAberration;
    public bool ChromaticAberrationPrecise;
    public float ChromaticAberrationOffset;
    public float SCurveIntensity;
    public bool LensCurvatureEnabled;
    public float FilmGrainIntensity;
    public float FilmGrainTiling;
    public float VignettingIntensity;
    public bool DOFEnabled;
    public bool BlurCOCTexture;
    public FxProNS.DOFHelperParams DOFParams = new FxProNS.DOFHelperParams();
    public bool ColorEffectsEnabled;
    public Color CloseTint;
    public Color FarTint;
    public float CloseTintStrength;
    public float FarTintStrength;
    public float DesaturateDarksStrength;
    public float DesaturateFarObjsStrength;
    public Color FogTint;
    public float FogStrength;
    public bool HalfResolution;

    public void Init(bool searchForNonDepthmapAlphaObjects) { }
}
