// Stand-in for the LeanTween plug-in's LeanTweenType (plain headless engine replacement): the eases
// (Robert Penner's set, plus spring, shake and punch) and the loop types, in the plug-in's order.
public enum LeanTweenType
{
    notUsed, linear,
    easeOutQuad, easeInQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart,
    easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine,
    easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic,
    easeSpring, easeShake, punch,
    once, clamp, pingPong,
    animationCurve
}
