/*
 * Plays a one-shot confirmation text. ShowMessage resets the text to full opacity at _startPos,
 * slides it to _stopPos with a sine ease-out over SHOW_TWEEN_TIME, then waits twice
 * HIDE_TWEEN_TIME and fades the canvas group to 0 over the same span.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigTextConfirm : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text1 = null;

    [SerializeField]
    private CanvasGroup _canvasGroup = null;

    [SerializeField]
    private RectTransform _myRectTransorm = null;

    [SerializeField]
    private Vector2 _startPos = Vector2.zero;

    [SerializeField]
    private Vector2 _stopPos = Vector2.zero;

    public void ShowMessage(string message)
    {
        // Resetting position and alpha on every call lets a repeated message start visible again.
        _myRectTransorm.anchoredPosition = _startPos;
        _canvasGroup.alpha = 1;
        _text1.text = message;

        LeanTween.move(_myRectTransorm, _stopPos, UIConsts.SHOW_TWEEN_TIME)
            .setEase(LeanTweenType.easeOutSine)
                .setOnComplete(() =>
                {
                    LeanTween.value(gameObject, 1.0f, 0.0f, UIConsts.HIDE_TWEEN_TIME * 2)
                     .setDelay(UIConsts.HIDE_TWEEN_TIME * 2)
                     .setOnUpdate((float val) => { _canvasGroup.alpha = val; })
                     .setDestroyOnComplete(true);
                });
    }
}
