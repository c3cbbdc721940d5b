/*
 * Shows a loading label and blocks input between scenes, with no progress bar and no hold on scene
 * activation. The scene-load event shows the overlay, and it hides itself on sceneLoaded for most
 * scenes. For scenes 4 and 13 it waits for the hide-loader event instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderSplashAmazon : MonoBehaviour
{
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

    public void Start()
    {
        this.HideForce();
    }

    private void OnShowLoader(EventData eData)
    {
        this.Show();
    }

    private void OnHideLoader(EventData eData)
    {
        this.Hide();
    }

    private void OnSceneLoad(EventData eData)
    {
        // Loads that start from scene 0 never show this overlay.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            return;
        }

        this._inTransition = true;
        
        this.Show();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scenes 4 and 13 keep the overlay up until OnHideLoader calls Hide.
        if (scene.buildIndex != 4 && scene.buildIndex != 13)
        {
            this._inTransition = false;
            this.Hide();
        }
    }

    public void HideForce()
    {
        this.m_CanvasGroup.alpha = 0f;
        this.m_Text.color = Color.clear;

        this.EnableControls(false);
    }

    public void Hide()
    {
        // Clearing the flag here means both the event path and the sceneLoaded path leave
        // InTransition false.
        this._inTransition = false;
        
        Helpers.FadeOutCanvasGroup(this.m_CanvasGroup.gameObject, this.m_CanvasGroup, 0.25f, false);

        this.m_Text.color = Color.clear;

        this.EnableControls(false);
    }

    public void Show()
    {
        // Stops a fade still running on the canvas object, so it cannot pull the alpha back down
        // after it is set to 1.
        LeanTween.cancel(this.m_CanvasGroup.gameObject);

        this.m_CanvasGroup.alpha = 1f;
        this.m_Text.color = Color.white;
        this.EnableControls(true);
    }

    /// <summary>
    /// Disabling the text and the blocker image, and turning off raycast blocking, lets input reach
    /// the screen behind the overlay again.
    /// </summary>
    private void EnableControls(bool state)
    {
        this.m_Text.enabled = state;
        this.m_UIBlocker.enabled = state;
        this.m_CanvasGroup.blocksRaycasts = state;
    }

    private float Speed = -100f;

    private Vector3 Axis = new Vector3(0f, 0f, 1f);

    public bool InTransition
    {
        get
        {
            return this._inTransition;
        }
    }

    public CanvasGroup m_CanvasGroup;
    [SerializeField] private TextMeshProUGUI m_Text;
    public Image m_UIBlocker;
    private bool _inTransition;
    private RectTransform _imageTransform;
}
