// Stand-in for the LeanTween plug-in's easing equations (plain headless engine replacement): Robert
// Penner's eases over a 0..1 ratio (0 at the start, 1 at the end), plus spring, shake and punch
// (these two come back to the start).
using System;

internal static class LTEasing
{
    const float BackS = 1.70158f;

    /// <summary>True for the eases that end where they began (the end value is the start value).</summary>
    internal static bool Returns(LeanTweenType e) => e == LeanTweenType.punch || e == LeanTweenType.easeShake;

    internal static float Ease(LeanTweenType e, float t)
    {
        switch (e)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return -t * (t - 2f);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic: { if (t < 0.5f) return 4f * t * t * t; float u = 2f * t - 2f; return 0.5f * u * u * u + 1f; }
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
            case LeanTweenType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
            case LeanTweenType.easeInQuint: return t * t * t * t * t;
            case LeanTweenType.easeOutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
            case LeanTweenType.easeInOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 0.5f * (2f - (float)Math.Pow(2, -20 * t + 10));
            case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
            case LeanTweenType.easeOutCirc: { float u = t - 1f; return (float)Math.Sqrt(Math.Max(0, 1 - u * u)); }
            case LeanTweenType.easeInOutCirc:
                if (t < 0.5f) return 0.5f * (1f - (float)Math.Sqrt(Math.Max(0, 1 - 4 * t * t)));
                { float u = 2f * t - 2f; return 0.5f * ((float)Math.Sqrt(Math.Max(0, 1 - u * u)) + 1f); }
            case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * (1f + BounceOut(2f * t - 1f));
            case LeanTweenType.easeInBack: return t * t * ((BackS + 1f) * t - BackS);
            case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((BackS + 1f) * u + BackS) + 1f; }
            case LeanTweenType.easeInOutBack:
                {
                    const float s = BackS * 1.525f;
                    if (t < 0.5f) { float u = 2f * t; return 0.5f * (u * u * ((s + 1f) * u - s)); }
                    { float u = 2f * t - 2f; return 0.5f * (u * u * ((s + 1f) * u + s) + 2f); }
                }
            case LeanTweenType.easeInElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3)));
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                {
                    const double c5 = 2 * Math.PI / 4.5;
                    return t < 0.5f
                        ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c5) / 2)
                        : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c5) / 2 + 1);
                }
            case LeanTweenType.easeSpring:
                return (float)((Math.Sin(t * Math.PI * (0.2 + 2.5 * t * t * t)) * Math.Pow(1 - t, 2.2) + t) * (1 + 1.2 * (1 - t)));
            // Punch and shake are damped sine waves here (three and eight half-waves fading by 1 -
            // t). LeanTween samples its own built-in keyframe curves for these two, so the values
            // in between differ from the plug-in's.
            case LeanTweenType.punch: return (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
            case LeanTweenType.easeShake: return (float)(Math.Sin(t * Math.PI * 8) * (1 - t));
            default: return t; // linear, notUsed, the loop types, animationCurve without a curve
        }
    }

    static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }
}
