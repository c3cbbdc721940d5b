/*
 * Confirms quitting the game. Yes allows the quit, raises a level-save event and quits 0.1 seconds
 * later, while Close and No only hide the window. ReInit fills the button labels and the prompt
 * with localized text.
 */
using UnityEngine;

public class ExitGameWindowUIController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        return true;
    }

    void Start()
    {
        ReInit();

        // Instances that are not Dynamic deactivate themselves right after ReInit, so their labels
        // are already localized before they are first shown.
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    public void ButtonCloseOnClick()
    {
        Hide();
    }

    public void ButtonYesOnClick()
    {
        Singleton<GameManager>.Instance.allowQuit = true;
        if (Singleton<GameManager>.Instance.isNeedReminder) 
        {
            Hide();
        }

        EventData eventData = new EventData("OnNeedSaveLevelEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(eventData);

        // Invoke finds Quit by its name string, so renaming that method stops the delayed quit.
        // The quit runs 0.1 seconds after the save event has been raised.
        Invoke("Quit", 0.1f);
    }
    
    private void Quit()
    {
        Singleton<GameManager>.Instance.TryApplicationQuit();
    }

    public void ButtonNoOnClick()
    {
        Hide();
    }

    public override void ReInit()
    {
        base.ReInit();

        HelperFunctions.GetChildGameObject(this.gameObject, "ButtonYes").GetComponent<UIButton>().Label = Localer.GetText("yes");
        HelperFunctions.GetChildGameObject(this.gameObject, "ButtonNo").GetComponent<UIButton>().Label = Localer.GetText("no");
        HelperFunctions.GetChildGameObject(HelperFunctions.GetChildGameObject(this.gameObject, "ExitWindowFon"), "Text").GetComponent<TMPro.TextMeshProUGUI>().text = Localer.GetText("exit_game");


    }
}
