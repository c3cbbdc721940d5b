/*
 * Slides a notification popup in and out. At Start it records the resting anchored position as the
 * shown position and parks the popup 100 units higher as the hidden position. ShowSequence first
 * swaps content behind a hide animation if the type changed. It then slides down, holds, and
 * slides back up. The hide handler stops that sequence by name and slides the popup out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClearedTilesNotification : MonoBehaviour
{
	//---------- Exposed in inspector -------------
	public GameObject LevelTileIcon;
	public Text NotifyText;

	// ---------------- Private -------------------
	const float MOVE_OFFSET = 100f;
    const float HIDE_SHOW_TIME = 0.5f;
	Vector3 _startPosition;
	Vector3 _endPosition;
	NotifyType _currentNotifyType;
	NotifyType _nextNotifyType;
	RectTransform _rectTransform;

    void Start()
    {
		_rectTransform = gameObject.GetComponent<RectTransform>();
		_startPosition = _rectTransform.anchoredPosition3D;
		_endPosition = _startPosition + new Vector3(0f, MOVE_OFFSET, 0f);
		_rectTransform.anchoredPosition3D = _endPosition;

		_currentNotifyType = NotifyType.LevelTilesCleared;
    }

	void OnDestroy()
	{
	}

	void OnShowLevelTilesClearedNotify(EventData e)
	{

		// The "Type" entry must hold a boxed NotifyType, or the cast throws.
		_nextNotifyType = (NotifyType)e.Data["Type"];
		// Started by name so that StopCoroutine("ShowSequence") in the hide handler can stop it.
		StartCoroutine("ShowSequence");
	}

	void OnHideLevelTilesClearedNotify(EventData e)
	{
		StopCoroutine("ShowSequence");
		HidePopup();
	}

    private void HidePopup()
    {
        LeanTween.cancel(gameObject);
        // Tweens from the current position, so hiding mid-slide starts from wherever the popup is.
        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate(val =>
        {
            _rectTransform.anchoredPosition3D = val;
        }).setEase(LeanTweenType.easeInBack);
    }

    IEnumerator ShowSequence()
	{

        // Cancels any slide already running on this object before starting the sequence.
        LeanTween.cancel(gameObject);
        if (_currentNotifyType != _nextNotifyType)
		{
            HidePopup();
			yield return new WaitForSeconds(HIDE_SHOW_TIME);

			// Show new notify
			if (_nextNotifyType == NotifyType.BoardCleared)
			{
				LevelTileIcon.SetActive(false);
				NotifyText.text = Localer.GetText("BoardClearedNotify");
			}

			_currentNotifyType = _nextNotifyType;
		}

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _startPosition, HIDE_SHOW_TIME).setOnUpdate(val =>
        {
            _rectTransform.anchoredPosition3D = val;
        }).setEase(LeanTweenType.easeOutBack);

        // Covers the 0.5 s slide-in plus 4 s on screen before sliding out, 4.5 s in all.
        yield return new WaitForSeconds(HIDE_SHOW_TIME + 4f);

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate(val =>
        {
            _rectTransform.anchoredPosition3D = val;
        }).setEase(LeanTweenType.easeInBack);
    }

	public enum NotifyType
	{
		LevelTilesCleared = 0,
		BoardCleared = 1,
	}
}
