/*
 * Each time the object is enabled, hides the scrollbar handle image, waits for the end of the
 * frame, sets the scrollbar size to zero, waits one more frame end, then shows the handle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixScrollbarSize : MonoBehaviour {
	private Scrollbar _scrollbar;
	private Image _handleImage;

	void Awake ()
	{
		_scrollbar = GetComponent<Scrollbar>();
		_handleImage = _scrollbar.handleRect.GetComponent<Image>();
	}
	
	void OnEnable () {
		StartCoroutine(FixSize());
	}

	IEnumerator FixSize()
	{
		_handleImage.enabled = false;
		yield return new WaitForEndOfFrame();
		_scrollbar.size = 0;
		yield return new WaitForEndOfFrame();
		_handleImage.enabled = true;
	}
}
