/*
 * Sits on a scene's UICanvas and creates the scene's forms under it: each a GameObject named
 * UIConsts.FORM_NAMES[id] carrying UIConsts.CLASS_NAMES[id], built from the view
 * Resources/Prefabs/UI/<form name> when there is one. SceneData (from Resources/Data/Scenes) lists
 * which forms each scene holds from the start, and the board's pop-ups (UIConsts.POP_UP_NAMES) it
 * holds; any other form is made the first time it is asked for, as a Dynamic form. The back key
 * (Escape) opens the exit window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICreator : MonoBehaviour
{
    private const int POP_UP_TYPE = 1;
    private static Dictionary<string, SceneData> _scenes;
    private readonly Dictionary<UIConsts.FORM_ID, BaseUIController> _forms = new Dictionary<UIConsts.FORM_ID, BaseUIController>();

    public Canvas CurrentCanvas { get; private set; }
    public RectTransform UIRect { get; private set; }
    public bool Ready { get; private set; }

    /// <summary>
    /// A scene's forms are listed in Resources/Data/Scenes/<scene name>, a form name a line.
    /// </summary>
    private static SceneData LoadSceneData(string sceneName)
    {
        if (_scenes == null)
            _scenes = new Dictionary<string, SceneData>();
        SceneData data;
        if (_scenes.TryGetValue(sceneName, out data))
            return data;

        data = new SceneData(sceneName);
        data.DesignResolutionWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
        data.DesignResolutionHeight = (int)UIConsts.DESIGN_RESOLUTION.y;
        TextAsset list = Resources.Load<TextAsset>("Data/Scenes/" + sceneName);
        if (list != null)
        {
            foreach (string line in list.text.Split('\n'))
            {
                string name = line.Trim();
                int id = System.Array.IndexOf(UIConsts.FORM_NAMES, name);
                if (name.Length == 0 || name.StartsWith("#"))
                    continue;
                if (id < 0 && System.Array.IndexOf(UIConsts.POP_UP_NAMES, name) >= 0)
                {
                    data.Forms.Add(new FormData(name, POP_UP_TYPE));
                    continue;
                }
                if (id < 0)
                {
                    Debug.LogError("Data/Scenes/" + sceneName + ": no form " + name);
                    continue;
                }
                FormData form = new FormData(name, 0);
                form.Id = (UIConsts.FORM_ID)id;
                data.Forms.Add(form);
            }
        }
        _scenes[sceneName] = data;
        return data;
    }

    private void Awake()
    {
        CurrentCanvas = GetComponent<Canvas>();
        UIRect = transform as RectTransform;
    }

    private IEnumerator Start()
    {
        foreach (FormData form in LoadSceneData(gameObject.scene.name).Forms)
        {
            if (form.Type == POP_UP_TYPE)
                CreatePopUp(form.Name);
            else
                CreateForm(form.Id, false);
        }
        // The forms run their own Start before the frame's Update: the UI is ready after that.
        yield return null;
        Ready = true;
    }

    /// <summary>
    /// The back key (Escape) asks to leave the game when no window is shown.
    /// </summary>
    private void Update()
    {
        if (Ready && Input.GetKeyDown(KeyCode.Escape) && !IsSomeWindow())
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.EXIT_GAME_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    public BaseUIController GetForm(UIConsts.FORM_ID id)
    {
        BaseUIController form;
        return _forms.TryGetValue(id, out form) && form != null ? form : null;
    }

    public BaseUIController GetOrCreateForm(UIConsts.FORM_ID id)
    {
        return GetForm(id) ?? CreateForm(id, true);
    }

    private BaseUIController CreateForm(UIConsts.FORM_ID id, bool dynamic)
    {
        string formName = UIConsts.FORM_NAMES[(int)id];
        GameObject view = Resources.Load<GameObject>("Prefabs/UI/" + formName);
        GameObject go;
        if (view != null)
        {
            go = Instantiate(view, transform, false);
        }
        else
        {
            go = new GameObject(formName, typeof(RectTransform), typeof(CanvasGroup));
            go.transform.SetParent(transform, false);
        }
        go.name = formName;
        RectTransform rect = (RectTransform)go.transform;
        // A form spans the canvas unless its view gives its root a size of its own.
        if (view == null || rect.anchorMin == new Vector2(0.5f, 0.5f) && rect.anchorMax == new Vector2(0.5f, 0.5f) && rect.sizeDelta == new Vector2(100f, 100f))
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }

        BaseUIController form = (BaseUIController)(go.GetComponent(UIConsts.CLASS_NAMES[(int)id]) ?? go.AddComponent(UIConsts.CLASS_NAMES[(int)id]));
        form.Dynamic = dynamic;
        _forms[id] = form;
        return form;
    }

    /// <summary>
    /// A pop-up (UIConsts.POP_UP_NAMES) named in the scene's list: made with the scene, from its view,
    /// placed by its own Show, and hidden by its own Start until its show event.
    /// </summary>
    private void CreatePopUp(string popUpName)
    {
        int index = System.Array.IndexOf(UIConsts.POP_UP_NAMES, popUpName);
        GameObject view = Resources.Load<GameObject>("Prefabs/UI/" + popUpName);
        GameObject go = view != null ? Instantiate(view, transform, false) : new GameObject(popUpName, typeof(RectTransform));
        go.transform.SetParent(transform, false);
        go.name = popUpName;
        if (go.GetComponent(UIConsts.CLASS_POP_UP_NAMES[index]) == null)
            go.AddComponent(UIConsts.CLASS_POP_UP_NAMES[index]);
    }

    /// <summary>
    /// True while a form other than the scene's menus and the tutor is shown.
    /// </summary>
    public bool IsSomeWindow()
    {
        foreach (KeyValuePair<UIConsts.FORM_ID, BaseUIController> pair in _forms)
        {
            if (pair.Key == UIConsts.FORM_ID.MAIN_MENU || pair.Key == UIConsts.FORM_ID.MATCH3_MAIN_MENU || pair.Key == UIConsts.FORM_ID.TUTOR)
                continue;
            if (pair.Value != null && pair.Value.gameObject.activeInHierarchy && pair.Value.Active)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Where a point of the board (world space, main camera) lies in the canvas, measured from its centre.
    /// </summary>
    public Vector3 ConvertBoardPositionToScreenSpace(Vector3 worldPosition)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UIRect, screen, CurrentCanvas.worldCamera, out local);
        return local;
    }
}
