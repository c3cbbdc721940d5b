/*
 * A map button that opens the eyeball map window and drives tutorial 33. It subscribes to the
 * static OnTutor33Event in Awake and unsubscribes in OnDestroy. That event shows the tutorial on
 * this object only on level 8, and only if the tutorial has not been shown yet. A click raises, in
 * order: slide out panels, an eyeball-click event with clicked set to false, an open-form request
 * for the map window and, on level 8, a tutorial-close request.
 */
using UnityEngine;

public class EyeBallButton : MonoBehaviour
{
    private void Awake()
    {
        EventManager.OnTutor33Event += OnTutor33Event;
    }


    void OnTutor33Event(EventData e)
    {
        if ((Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 8) && (Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_33) == false))
        {
            ShowTutor33();
        }
    }

    void Start()
    {
    }

    public void EyeBallOnClick()
    {
        // Clicks are ignored while the player's TimeStop is set and the current scene is
        // match-three.
        if (Singleton<GameManager>.Instance.Player.TimeStop && Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
        {
            return;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnSlideOutPanelsEvent(null);

        EventData openEyeBallClick = new EventData("OnEyeBallClickEvent");
        openEyeBallClick.Data["clicked"] = false;
        Singleton<GameManager>.Instance.EventManager.CallOnEyeBallClickEvent(openEyeBallClick);

        EventData openEyeBall = new EventData("OnOpenFormNeededEvent");
        openEyeBall.Data["form"] = UIConsts.FORM_ID.EYEBALL_MAP_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openEyeBall);



        // The close request for tutorial 33 is sent on level 8 whether or not that tutorial is
        // showing.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 8)
        {
            EventData data = new EventData("OnTutorialCloseNeededEvent");
            data.Data["id"] = TutorialConsts.TUTORIAL_33;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data);


        }
    }


    void ShowTutor33()
    {
        EventData data = new EventData("OnTutorialNeededEvent");
        data.Data["id"] = TutorialConsts.TUTORIAL_33;
        data.Data["obj"] = gameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
    }

    /// <summary>
    /// The event is static, so without this the destroyed button would still be invoked.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.OnTutor33Event -= OnTutor33Event;
    }
}
