/*
 * Fades a speech bubble's background and canvas group in and out over 0.3 s using LeanTween, and
 * tracks whether it is showing. ShowText is a coroutine: it hides any current text, waits for that
 * fade, swaps in the new text and then fades the bubble back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DialogBubble : MonoBehaviour {

	public CanvasGroup m_canvasGroup;
	public GameObject m_Back;
	public Text m_Text;

	public const float CHANGE_BUBBLE_SPEED = 0.30f;

	protected bool m_isShowing = false;

	public void InitBubble()
	{
		Helpers.SetAlpha(m_Back, 0f);
		m_canvasGroup.alpha =0f;
		m_isShowing = false;
	}

	public void HideBubbleForce()
	{
		// Cancelling first stops a running tween from overwriting the forced alpha.
		LeanTween.cancel(m_Back);

		Helpers.SetAlpha(m_Back, 0f);
		m_canvasGroup.alpha = 0f;
		m_isShowing = false;
	}

	public void HideBubble()
	{
		LeanTween.cancel(m_Back);

		LeanTween.alpha(m_Back, 0f, CHANGE_BUBBLE_SPEED);
		Helpers.FadeOutCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = false;
	}

	public void ShowBubble()
	{
		// Deactivating and then reactivating ensures the object is active before the fade-in
		// starts.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		LeanTween.cancel(m_Back);

		LeanTween.alpha(m_Back, 1f, CHANGE_BUBBLE_SPEED);
		Helpers.FadeInCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = true;
	}

	public IEnumerator ShowText(string text)
	{
		/// if the bubble is now showing something - hide it
		if(m_isShowing)
		{
			HideBubble();
			yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
		}

		// The end-of-frame waits put the text change and the fade-in on separate frames.
		yield return new WaitForEndOfFrame();

		m_Text.text = text;

		yield return new WaitForEndOfFrame();

		/// show the bubble
		ShowBubble();

		/// wait until the bubble appers
		yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
	}

	public bool IsShowing()
	{
		return m_isShowing;
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1f);
		// The text is flipped a second time so it still reads normally inside the mirrored bubble.
		m_Text.transform.localScale = new Vector3(-m_Text.transform.localScale.x, m_Text.transform.localScale.y, 1f);
	}
}
