/*
 * Shows a count on a container that drifts to local Y 110 over 4.5 s and fades in over 0.2 s; a
 * 0.5 s fade-out starts at 3.3 s, before the drift ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCompleteAnimation : MonoBehaviour
{
    //---------- Exposed in inspector -------------
    public GameObject AContainer;
    public Text AText;

    public void PlayAnimation(int count)
    {
        AText.text = count.ToString();
        LeanTween.moveLocalY(AContainer, 110f, 4.5f);
        CanvasGroup canvasGroup = AContainer.GetComponent<CanvasGroup>();
        // Alpha starts at zero so the fade-in always begins from invisible.
        canvasGroup.alpha = 0;
        Helpers.FadeInCanvasGroup(AContainer, canvasGroup, 0.2f);
        Invoke("Hide", 3.3f);
    }

    private void Hide()
    {
        CanvasGroup canvasGroup = AContainer.GetComponent<CanvasGroup>();
        Helpers.FadeOutCanvasGroup(AContainer, canvasGroup, 0.5f, false);
    }
}
