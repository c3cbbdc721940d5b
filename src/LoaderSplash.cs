/*
 * Drives a full-screen loading overlay whose progress bar is simulated rather than read from the
 * load. A scene-load event supplies the pending AsyncOperation, and Show starts
 * LoadLevelWithFakeProgress, which holds scene activation until the fake bar fills. It then waits
 * until the operation finishes and _inTransition is cleared, either by sceneLoaded or by the
 * hide-loader event. Only after that does it fade the overlay out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderSplash : MonoBehaviour
{
    private void Awake()
    {
    }

    /// <summary>
    /// The static events are subscribed here and removed in OnDisable, so a disabled or destroyed
    /// loader is never called back.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnSceneLoadEvent += this.OnSceneLoad;
        SceneManager.sceneLoaded += this.OnSceneLoaded;
        EventManager.OnShowLoaderEvent += this.OnShowLoader;
        EventManager.OnHideLoaderEvent += this.OnHideLoader;
    }

    private void OnDisable()
    {
        EventManager.OnSceneLoadEvent -= this.OnSceneLoad;
        SceneManager.sceneLoaded -= this.OnSceneLoaded;
        EventManager.OnShowLoaderEvent -= this.OnShowLoader;
        EventManager.OnHideLoaderEvent -= this.OnHideLoader;
    }

    /// <summary>
    /// Starts hidden at once, with no fade.
    /// </summary>
    public void Start()
    {
        this.HideForce();
    }

    /// <summary>
    /// Only ever called with 0 here, which resets the width offset to -0.05; a nonzero value grows
    /// the offset by 0.05 per second.
    /// </summary>
    private void UpdateProgressBarImage(float currentProgress)
    {
        if (currentProgress == 0f)
        {
            this._additionalValue = -0.05f;
        }
        else
        {
            this._additionalValue += Time.deltaTime / 20f;
        }
        // Width is clamped between the two limits; for example, with a maximum of 500, a progress
        // of 0.5 and an offset of -0.05, the width is 500 × 0.45 = 225.
        float num = Mathf.Clamp(this._maxImageWidth * (currentProgress + this._additionalValue), this._minImageWidth, this._maxImageWidth);
        // Moves the centre half a width past _offsetX, so with a centred pivot the left edge stays
        // put as the bar widens.
        float x = num / 2f + this._offsetX;
        this._progressBarImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, num);
        this._progressBarImage.rectTransform.anchoredPosition = new Vector2(x, this._progressBarImage.rectTransform.anchoredPosition.y);
    }

    private void OnShowLoader(EventData eData)
    {
        this.Show();
    }

    private void OnHideLoader(EventData eData)
    {
        // Only clears the flag: the coroutine then does the fade once the load is also done.
        this._inTransition = false;
    }

    private void OnSceneLoad(EventData eData)
    {
        // The timing must be reset before the early return, or a slow value from the previous load
        // would carry over.
        this.fakeTiming = 0.05f;
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            return;
        }
        // Needs an AsyncOperation under the "loadAsync" key; a missing key throws and a different
        // type fails the cast.
        this.loadAsync = (AsyncOperation)eData.Data["loadAsync"];
        this._inTransition = true;

        // Loads started from scene 4 step twice as slowly, roughly 3.4 to 6.7 seconds for a full
        // bar instead of 1.7 to 3.3.
        if(SceneManager.GetActiveScene().buildIndex == 4)
        {
            this.fakeTiming = 0.1f;
        }

        this.Show();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Loading into scene 4 leaves the flag set, so the overlay stays up until the hide-loader
        // event arrives.
        if (scene.buildIndex == 4)
        {
            return;
        }
        this._inTransition = false;
    }

    public void HideForce()
    {
        this.m_CanvasGroup.alpha = 0f;
        this._loadingText.color = Color.clear;
        this._progressBarCanvasGroup.alpha = 0f;
        this.EnableControls(false);
    }

    public void Hide()
    {
        this._prevShowTime = Time.time;

        Helpers.FadeOutCanvasGroup(this.m_CanvasGroup.gameObject, this.m_CanvasGroup, 0.25f, false);

        this._loadingText.color = Color.clear;
        this._progressBarCanvasGroup.alpha = 0f;

        this.EnableControls(false);
    }

    public void Show()
    {
        // Stops any tween still running on the canvas object, so a fade in progress cannot lower
        // the alpha that is set to 1 below.
        LeanTween.cancel(this.m_CanvasGroup.gameObject);

        this.m_CanvasGroup.alpha = 1f;
        this._loadingText.color = Color.white;
        this._progressBarCanvasGroup.alpha = 1f;
        // The bar restarts from empty; a coroutine from an earlier Show is stopped first.
        this.fakeIncrement = 0f;
        if (this._loadRoutine != null)
        {
            base.StopCoroutine(this._loadRoutine);
        }
        this._loadRoutine = base.StartCoroutine(this.LoadLevelWithFakeProgress(loadAsync));
        this.EnableControls(true);
        
    }

    /// <summary>
    /// The blocker image and blocksRaycasts together stop taps from reaching the UI underneath
    /// while loading.
    /// </summary>
    private void EnableControls(bool state)
    {
        this._loadingText.enabled = state;
        this.m_UIBlocker.enabled = state;
        this.m_CanvasGroup.blocksRaycasts = state;
    }

    private IEnumerator LoadLevelWithFakeProgress(AsyncOperation operation)
    {
        this.UpdateProgressBarImage(0f);
        // Holding activation keeps the new scene from replacing this one before the fake bar
        // reaches full.
        if (operation != null)
        {
            operation.allowSceneActivation = false;
        }
        while (this.fakeIncrement < 1f)
        {
            // Width is taken before the step is added, so the last frame drawn is slightly short
            // of full.
            float num = Mathf.Clamp(this._maxImageWidth * (this.fakeIncrement + this._additionalValue), this._minImageWidth, this._maxImageWidth);
            // Steps of 0.015 to 0.03 mean about 34 to 67 waits before the loop ends.
            this.fakeIncrement += UnityEngine.Random.Range(0.015f, 0.03f);
            float x = num / 2f + this._offsetX;
            this._progressBarImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, num);
            this._progressBarImage.rectTransform.anchoredPosition = new Vector2(x, this._progressBarImage.rectTransform.anchoredPosition.y);
            yield return new WaitForSeconds(this.fakeTiming);
        }
        if (operation != null)
        {
            operation.allowSceneActivation = true;
        }
        // Both the load and the external transition flag must finish before hiding.
        while (this._inTransition || (operation != null && !operation.isDone))
        {
            yield return null;
        }
        this.Hide();

        yield break;
    }

    public bool InTransition
    {
        get
        {
            return this._inTransition;
        }
    }

    public CanvasGroup m_CanvasGroup;

    public Image m_Image;

    public TextMeshProUGUI _loadingText;

    [SerializeField]
    private Image _progressBarImage;

    [SerializeField]
    private CanvasGroup _progressBarCanvasGroup;

    public Image m_UIBlocker;

    [SerializeField]
    private float _minImageWidth;

    [SerializeField]
    private float _maxImageWidth;

    [SerializeField]
    private float _offsetX;

    [SerializeField]
    private float fakeIncrement;

    [SerializeField]
    private float fakeTiming = 0.04f;

    private bool _inTransition;

    private RectTransform _imageTransform;

    private float Speed = -100f;

    private Vector3 Axis = new Vector3(0f, 0f, 1f);

    private AsyncOperation loadAsync;

    private Coroutine _loadRoutine;

    private float _prevShowTime;

    private float _additionalValue = -0.05f;
}
