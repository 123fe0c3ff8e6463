// Stand-in for LeanTween's LeanTweenType: the easing curves src uses and the loop kinds.
public enum LeanTweenType
{
    notUsed, linear,
    easeOutQuad, easeInQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart,
    easeInSine, easeOutSine, easeInOutSine,
    easeInExpo, easeOutExpo, easeInOutExpo,
    easeOutCirc, easeInOutCirc,
    easeOutBack, easeOutElastic,
    once, clamp, pingPong
}
