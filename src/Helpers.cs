/*
 * Fade and move helpers for UI and sprites, tweened with LeanTween as MatchHelperTools does: a
 * canvas group, an image or a sprite fades its alpha to 1 or 0, a RectTransform moves to an
 * anchored position. The tween belongs to the given object, so LeanTween.cancel(object) stops it;
 * ignoreTimeScale keeps it running while the game is paused. The IEnumerator forms fade over
 * frames inside a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class Helpers
{
    public static LTDescr FadeInCanvasGroup(GameObject obj, CanvasGroup group, float time, bool ignoreTimeScale = false)
    {
        return FadeCanvasGroup(obj, group, 1f, time, ignoreTimeScale);
    }

    public static LTDescr FadeOutCanvasGroup(GameObject obj, CanvasGroup group, float time, bool ignoreTimeScale = false)
    {
        return FadeCanvasGroup(obj, group, 0f, time, ignoreTimeScale);
    }

    private static LTDescr FadeCanvasGroup(GameObject obj, CanvasGroup group, float to, float time, bool ignoreTimeScale)
    {
        return LeanTween.value(obj, group.alpha, to, time)
            .setIgnoreTimeScale(ignoreTimeScale)
            .setOnUpdate(delegate (float val)
            {
                if (group != null)
                    group.alpha = val;
            });
    }

    public static IEnumerator FadeInCanvasGroup(CanvasGroup group, float time)
    {
        return FadeCanvasGroup(group, 1f, time);
    }

    public static IEnumerator FadeOutCanvasGroup(CanvasGroup group, float time)
    {
        return FadeCanvasGroup(group, 0f, time);
    }

    private static IEnumerator FadeCanvasGroup(CanvasGroup group, float to, float time)
    {
        float from = group.alpha;
        float passed = 0f;
        while (passed < time && group != null)
        {
            passed += Time.deltaTime;
            group.alpha = Mathf.Lerp(from, to, passed / time);
            yield return null;
        }
        if (group != null)
            group.alpha = to;
    }

    public static LTDescr FadeInImage(GameObject obj, Image image, float time, bool ignoreTimeScale = false)
    {
        return FadeImage(obj, image, 1f, time, ignoreTimeScale);
    }

    public static LTDescr FadeOutImage(GameObject obj, Image image, float time, bool ignoreTimeScale = false)
    {
        return FadeImage(obj, image, 0f, time, ignoreTimeScale);
    }

    private static LTDescr FadeImage(GameObject obj, Image image, float to, float time, bool ignoreTimeScale)
    {
        return LeanTween.value(obj, image.color.a, to, time)
            .setIgnoreTimeScale(ignoreTimeScale)
            .setOnUpdate(delegate (float val)
            {
                if (image != null)
                    SetImageAlpha(image, val);
            });
    }

    /// <summary>
    /// Fades the sprite in from transparent.
    /// </summary>
    public static void FadeInSprite(SpriteRenderer sprite, float time)
    {
        Color color = sprite.color;
        color.a = 0f;
        sprite.color = color;
        LeanTween.value(sprite.gameObject, 0f, 1f, time).setOnUpdate(delegate (float val)
        {
            if (sprite == null)
                return;
            Color c = sprite.color;
            c.a = val;
            sprite.color = c;
        });
    }

    public static void SetImageAlpha(Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    /// <summary>
    /// Sets the alpha of what the object shows: its canvas group, UI graphic or sprite.
    /// </summary>
    public static void SetAlpha(GameObject obj, float alpha)
    {
        CanvasGroup group = obj.GetComponent<CanvasGroup>();
        if (group != null)
            group.alpha = alpha;

        Graphic graphic = obj.GetComponent<Graphic>();
        if (graphic != null)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }

    public static void MoveRectTransform(RectTransform rect, Vector2 position, float time)
    {
        LeanTween.cancel(rect.gameObject);
        LeanTween.move(rect, position, time).setEase(UIConsts.SHOW_EASE);
    }
}
