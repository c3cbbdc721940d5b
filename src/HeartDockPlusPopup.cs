/*
 * Floating text showing a signed change in lives: it rises for two seconds, fades its CanvasGroup
 * out over half a second, and destroys itself one second after the fade starts.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class HeartDockPlusPopup : MonoBehaviour
{
    public TextMeshProUGUI CounterText;

    void Start()
    {
    }

    public void StartAnimation()
    {
        StartCoroutine(StartPopupAnimationCoroutine());
    }

    public void SetAmount(int amount)
    {
        // Positive amounts get an explicit plus; negative amounts already carry their minus sign.
        if (amount > 0)
        {
            CounterText.text = $"+{amount}";
        }
        else
        {
            CounterText.text = amount.ToString();
        }
    }

    private IEnumerator StartPopupAnimationCoroutine()
    {
        float offset = 20;

        LeanTween.moveLocalY(CounterText.gameObject, offset, 2f);

        yield return new WaitForSeconds(2f);

        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate((float val) => { canvasGroup.alpha = val; });

        Destroy(gameObject, 1);
    }

}
