/*
 * The tutorial hints of the game. It answers OnTutorialNeededEvent and OnTutorialCloseNeededEvent:
 * a request names a TutorialsData item by "id" and may give the object to point at ("obj", with
 * "destroyWithObject"), a parent for the hint ("parent"), a place ("x", "y", "offset"), a word
 * for the text ("name") and a "closeCallback" run when the hint closes; a close request may skip
 * that callback ("ignoreCallback"), and an empty id closes every hint. The scene's
 * TutorUIController form shows the hints. Each hint shown is recorded on the profile (the callers
 * ask the profile before they request one); a hint that is showing is not shown a second time,
 * and none is shown while the profile has tutorials turned off: then it counts as seen and its
 * callback runs at once. While Paused, the hints are hidden and new requests wait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Tutorials
{
    private const string DATA_PATH = "Data/TutorialsData";

    /// <summary>
    /// One hint being shown: the request and its TutorialsData item.
    /// </summary>
    public class ShownTutorial
    {
        public string Id;
        public TutorialItem Item;
        public GameObject Target;
        public bool HasTarget;
        public bool DestroyWithObject;
        public Transform Parent;
        public Vector2 Position;
        public Vector2 Offset;
        public string Name;
        public UnityAction CloseCallback;
        public GameObject Hint;
        public TutorUIController Form;
    }

    private static Tutorials _instance;

    public static Tutorials Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Tutorials();
            return _instance;
        }
    }

    public List<ShownTutorial> CurrentTutorials = new List<ShownTutorial>();

    private readonly List<EventData> _waiting = new List<EventData>();
    private TutorialsData _data;
    private bool _paused;

    private Tutorials()
    {
        EventManager.OnTutorialNeededEvent += OnTutorialNeeded;
        EventManager.OnTutorialCloseNeededEvent += OnTutorialCloseNeeded;
    }

    /// <summary>
    /// Starts answering tutorial requests (the game manager calls it when it starts).
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
            _instance = new Tutorials();
    }

    public bool Paused
    {
        get { return _paused; }
        set
        {
            _paused = value;
            foreach (ShownTutorial shown in CurrentTutorials)
                if (shown.Form != null)
                    shown.Form.Refresh();
            if (!_paused)
            {
                List<EventData> waiting = new List<EventData>(_waiting);
                _waiting.Clear();
                foreach (EventData e in waiting)
                    Show(e);
            }
        }
    }

    private TutorialsData Data
    {
        get
        {
            if (_data == null)
            {
                _data = Resources.Load<TutorialsData>(DATA_PATH);
                if (_data == null)
                {
                    _data = ScriptableObject.CreateInstance<TutorialsData>();
                    _data.Tutorials = new List<TutorialItem>();
                }
            }
            return _data;
        }
    }

    private bool IsShown(string id)
    {
        foreach (ShownTutorial shown in CurrentTutorials)
            if (shown.Id == id)
                return true;
        return false;
    }

    private void OnTutorialNeeded(EventData e)
    {
        if (!e.Data.ContainsKey("id"))
            return;
        if (_paused)
        {
            _waiting.Add(e);
            return;
        }
        Show(e);
    }

    private void Show(EventData e)
    {
        string id = (string)e.Data["id"];
        if (IsShown(id))
            return;

        ShownTutorial shown = new ShownTutorial();
        shown.Id = id;
        shown.Item = Data.GetTutorialItem(id);
        shown.CloseCallback = e.Data.ContainsKey("closeCallback") ? (UnityAction)e.Data["closeCallback"] : null;

        UserData player = Singleton<GameManager>.Instance.Player;
        TutorUIController form = FindForm();
        if ((player != null && !player.Tutorials) || form == null)
        {
            if (form == null)
                Debug.LogWarning("Tutorials: no tutor form in this scene for " + id);
            if (player != null)
                player.SetTutorialShowed(id);
            if (shown.CloseCallback != null)
                shown.CloseCallback();
            return;
        }

        object target = e.Data.ContainsKey("obj") ? e.Data["obj"] : null;
        shown.Target = target is Component ? ((Component)target).gameObject : target as GameObject;
        shown.HasTarget = shown.Target != null;
        shown.DestroyWithObject = e.Data.ContainsKey("destroyWithObject") ? (bool)e.Data["destroyWithObject"] : shown.Item.DestroyWithObject;
        shown.Parent = e.Data.ContainsKey("parent") ? (Transform)e.Data["parent"] : null;
        shown.Position = new Vector2(
            e.Data.ContainsKey("x") ? (float)e.Data["x"] : shown.Item.X,
            e.Data.ContainsKey("y") ? (float)e.Data["y"] : shown.Item.Y);
        shown.Offset = e.Data.ContainsKey("offset") ? (Vector2)e.Data["offset"] : Vector2.zero;
        shown.Name = e.Data.ContainsKey("name") ? (string)e.Data["name"] : null;
        shown.Form = form;

        CurrentTutorials.Add(shown);
        if (player != null)
            player.SetTutorialShowed(id);
        MelvedexAnalyticsWrapper.ShowTutorial(id);
        form.ShowTutorial(shown);
    }

    private static TutorUIController FindForm()
    {
        GameFlow flow = Singleton<GameManager>.Instance.GameFlow;
        UICreator creator = flow == null ? null : flow.GetUICreator();
        return creator == null ? null : creator.GetOrCreateForm(UIConsts.FORM_ID.TUTOR) as TutorUIController;
    }

    private void OnTutorialCloseNeeded(EventData e)
    {
        string id = e.Data.ContainsKey("id") ? (string)e.Data["id"] : "";
        bool ignoreCallback = e.Data.ContainsKey("ignoreCallback") && (bool)e.Data["ignoreCallback"];
        Close(id, ignoreCallback);
    }

    /// <summary>
    /// Closes the hint with this id (every hint for an empty id); unless ignoreCallback, runs its
    /// close callback and opens the help page its item names.
    /// </summary>
    public void Close(string id, bool ignoreCallback)
    {
        _waiting.RemoveAll(e => string.IsNullOrEmpty(id) || (string)e.Data["id"] == id);

        foreach (ShownTutorial shown in new List<ShownTutorial>(CurrentTutorials))
        {
            if (!string.IsNullOrEmpty(id) && shown.Id != id)
                continue;

            CurrentTutorials.Remove(shown);
            if (shown.Form != null)
                shown.Form.RemoveHint(shown);
            MelvedexAnalyticsWrapper.CloseTutorial(shown.Id);

            if (ignoreCallback)
                continue;
            if (shown.CloseCallback != null)
                shown.CloseCallback();
            if (shown.Item.ShowHelpWindow)
            {
                EventData help = new EventData("OnOpenFormNeededEvent");
                help.Data["form"] = UIConsts.FORM_ID.HELP;
                help.Data["caller"] = "tutorial";
                help.Data["page"] = shown.Item.HelpPageToOpen;
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(help);
            }
        }
    }

    /// <summary>
    /// Forgets the hints of a form that is gone with its scene, without their callbacks.
    /// </summary>
    public void OnFormDestroyed(TutorUIController form)
    {
        CurrentTutorials.RemoveAll(shown => shown.Form == form);
    }
}
