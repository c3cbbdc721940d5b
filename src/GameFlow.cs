/*
 * The game's scene and window flow. TransitToScene loads a scene asynchronously and raises
 * OnSceneLoadEvent with the load operation, which the loader overlay holds until its bar fills.
 * Windows (forms) are opened by OnOpenFormNeededEvent: the scene's UICreator finds or creates the
 * form, OpenForm(e) prepares it, and Show() runs when it answers true. While a tutorial blocks the
 * UI, only the named objects may be clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameFlow
{
    public static UIConsts.SCENE_ID SceneToTransit = UIConsts.SCENE_ID.NONE;
    public static UIConsts.FORM_ID CurrentActiveWindowId = UIConsts.FORM_ID.NONE;

    private static bool _subscribed;
    private UIConsts.SCENE_ID _currentScene = UIConsts.SCENE_ID.NONE;
    private List<string> _allowedNames;

    public GameFlow()
    {
        if (!_subscribed)
        {
            _subscribed = true;
            EventManager.OnOpenFormNeededEvent += OnOpenFormNeeded;
            EventManager.OnHideWindowEvent += OnHideWindow;
        }
    }

    private static GameFlow Current
    {
        get { return Singleton<GameManager>.Instance.GameFlow; }
    }

    public void SetCurrentScene(UIConsts.SCENE_ID scene)
    {
        _currentScene = scene;
    }

    public UIConsts.SCENE_ID GetCurrentScene()
    {
        return _currentScene;
    }

    public void TransitToScene(UIConsts.SCENE_ID scene)
    {
        SceneToTransit = scene;
        CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
        UnlockUI();
        AsyncOperation loadAsync = SceneManager.LoadSceneAsync(UIConsts.SCENE_NAMES[(int)scene]);
        SetCurrentScene(scene);

        EventData e = new EventData("OnSceneLoadEvent");
        e.Data["loadAsync"] = loadAsync;
        Singleton<GameManager>.Instance.EventManager.CallOnSceneLoadEvent(e);
    }

    public void LoadSceneAdditive(UIConsts.SCENE_ID scene)
    {
        SceneManager.LoadSceneAsync(UIConsts.SCENE_NAMES[(int)scene], LoadSceneMode.Additive);
    }

    public void UnloadLoadedScene(UIConsts.SCENE_ID scene)
    {
        SceneManager.UnloadSceneAsync(UIConsts.SCENE_NAMES[(int)scene]);
    }

    public UICreator GetUICreator()
    {
        return Object.FindObjectOfType<UICreator>();
    }

    public bool IsUICreatorReady()
    {
        UICreator creator = GetUICreator();
        return creator != null && creator.Ready;
    }

    /// <summary>
    /// The camera the scene's UI canvas is drawn with (null when there is none).
    /// </summary>
    public Camera GetUICamera()
    {
        UICreator creator = GetUICreator();
        return creator == null || creator.CurrentCanvas == null ? null : creator.CurrentCanvas.worldCamera;
    }

    /// <summary>
    /// True while a window is shown over the scene's main menu.
    /// </summary>
    public bool IsSomeWindow()
    {
        UICreator creator = GetUICreator();
        return creator != null && creator.IsSomeWindow();
    }

    public bool IsWindowOpened(UIConsts.FORM_ID form)
    {
        UICreator creator = GetUICreator();
        BaseUIController controller = creator == null ? null : creator.GetForm(form);
        return controller != null && controller.gameObject.activeInHierarchy && controller.Active;
    }

    public void SetBlockUI(List<string> allowedNames)
    {
        _allowedNames = allowedNames;
    }

    public void UnlockUI()
    {
        _allowedNames = null;
    }

    public bool IsClickAllowed(string objectName)
    {
        return _allowedNames == null || _allowedNames.Contains(objectName);
    }

    private static void OnOpenFormNeeded(EventData e)
    {
        UIConsts.FORM_ID id = (UIConsts.FORM_ID)e.Data["form"];
        UICreator creator = Current == null ? null : Current.GetUICreator();
        if (creator == null)
        {
            Debug.LogWarning("No UICreator in the scene for form " + id);
            return;
        }
        BaseUIController form = creator.GetOrCreateForm(id);
        if (form == null)
            return;

        bool wasActive = form.gameObject.activeSelf;
        form.gameObject.SetActive(true);
        if (form.OpenForm(e))
        {
            CurrentActiveWindowId = id;
            form.Show();
        }
        else if (!wasActive && !form.Active)
        {
            form.gameObject.SetActive(false);
        }
    }

    private static void OnHideWindow(EventData e)
    {
        if (e != null && e.Data.ContainsKey("form") && (UIConsts.FORM_ID)e.Data["form"] == CurrentActiveWindowId)
            CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
    }
}
