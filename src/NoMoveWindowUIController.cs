/*
 * Shows the out-of-moves dialog. Retry closes it and then raises the quick-restart event. Exit
 * clears the saved level, records the level through OnWinLevel with zero values, saves and then
 * moves to the village scene.
 */
using TMPro;
using UnityEngine;

public class NoMoveWindowUIController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        return true;
    }

    void Start()
    {
        // Fills in the localized caption before the form may be deactivated.
        ReInit();

        if (Dynamic == false)
            gameObject.SetActive(false);

    }

    public void NoMoveRetryButtonOnClick()
    {
        Hide();
        // The restart fires 0.2 s before the hide tween time runs out.
        Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME - 0.2f);
    }

    public void NoMoveExitButtonOnClick()
    {
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = true;

        // The level number is passed as text, with zeros and false for the other arguments.
        Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), 0, false, 0);

        // The scene change happens only if the save succeeds.
        Singleton<GameManager>.Instance.Settings.Save((success) =>
        {
            if (success)
            {
                GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
                Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
            }
            else
            {
                Debug.LogError("Success=false");
            }
        }, true);
    }

    public void CallRestartEvent()
    {
        EventData eData = new EventData("OnQuickRestartLevelPressed");
        Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(eData);
    }

    public override void ReInit()
    {
        base.ReInit();
        transform.Find("NoMoveCaptionText").GetComponent<TextMeshProUGUI>().text = Localer.GetText("NoMove");
    }

    void ReinitTabsDescription()
    {
    }
}
