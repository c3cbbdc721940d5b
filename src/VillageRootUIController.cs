/*
 * Drives the village screen's popups from global events. An unlocked upgrade starts a coroutine
 * that waits, shows that upgrade's bonus, waits again, and then loads the outro scene additively
 * if the town is fully upgraded and the outro has not been seen. Big-text messages go into a list
 * whose first entry is the one on screen. Each display sets a timer, and Update counts it down and
 * then moves on to the next entry. The slot machine introduction appears only while the player has
 * not seen its tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageRootUIController : MonoBehaviour
{
    [SerializeField] GameObject _NewUpgradeConfirmPrefab;
    [SerializeField] GameObject _BigTextConfirmPrefab;
    [SerializeField] GameObject _lastUpgradePopUpPrefab;
    [SerializeField] GameObject _slotMachineWindowPrefab;

    /// <summary>
    /// Holds every pending message, with the one on screen at index 0, which is removed only when
    /// its time runs out. A non-empty list therefore means a message is showing.
    /// </summary>
    private List<string> queueList = new List<string>();
    /// <summary>
    /// Seconds left for the current message; zero means nothing is counting down.
    /// </summary>
    float delayTimer;

    private void Awake()
    {
        // These events are static, so OnDestroy removes the handlers to keep them from running on
        // a destroyed controller.
        EventManager.OnUpgradeUnlockedEvent += OnUpgradeUnlocked;
        EventManager.OnBigTextConfirmEvent += OnBigTextConfirm;
        EventManager.OnShowFinalMessage += OnShowFinalMessage;
    }

    private void OnDestroy()
    {
        EventManager.OnUpgradeUnlockedEvent -= OnUpgradeUnlocked;
        EventManager.OnBigTextConfirmEvent -= OnBigTextConfirm;
        EventManager.OnShowFinalMessage -= OnShowFinalMessage;
    }

    void OnUpgradeUnlocked(EventData eData)
    {
        if (eData.Data.ContainsKey("upgrade"))
        {
            GameData.UpgradeName upgradeType = (GameData.UpgradeName)eData.Data["upgrade"];
            if (upgradeType != GameData.UpgradeName.None)
            {
                // The popup waits for the fly particles plus 0.2 seconds; with a particle time of
                // 1 second, it appears after 1.2 s.
                StartCoroutine(ShowNewUpgradePopUp(upgradeType, UIConsts.VILLAGE_FLYPARTICLE_TIME + 0.2f));
            }
        }
    }

    IEnumerator ShowNewUpgradePopUp(GameData.UpgradeName upgradeType, float delay)
    {
        yield return new WaitForSeconds(delay);

        var popUp = Instantiate(_NewUpgradeConfirmPrefab, transform, false);
        if (popUp != null)
        {
            var popUpController = popUp.GetComponent<NewUpgradeConfirmUIController>();
            if (popUpController != null)
            {
                UpgradeItem item = Singleton<GameManager>.Instance.GameData.UpgradesData.GetUpgrade(upgradeType);
                GameData.UpgradeBonus name = item.BonusType;
                BonusesSO.BonusItem bonusItem = Singleton<GameManager>.Instance.GameData.BonusesData.GetBonus(name);
                popUpController.ShowPopUp(bonusItem.LocalerTextID, bonusItem.Icon, item.BonusAmount);
            }
        }

        // The same delay is used again, so in that example the outro check runs at 2.4 s.
        yield return new WaitForSeconds(delay);

        if (Singleton<GameManager>.Instance.Settings.IsFullyUpgradeRivermoor() && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("Outro"))
        {
            Singleton<GameManager>.Instance.GameFlow.LoadSceneAdditive(UIConsts.SCENE_ID.OUTRO_SCENE);
        }
        yield return true;
    }

    private void OnShowFinalMessage(EventData e)
    {
        Instantiate(_lastUpgradePopUpPrefab, transform, false);
    }

    void Update()
    {
        if (delayTimer > 0f)
        {
            delayTimer -= Time.deltaTime;
            if (delayTimer <= 0f)
            {
                delayTimer = 0f;
                // The expired message is dropped only now, so the next one starts exactly when the
                // previous one's time ends.
                queueList.RemoveAt(0);
                if (queueList.Count > 0)
                {
                    ShowText(queueList[0]);
                }
            }
        }
    }

    void OnBigTextConfirm(EventData eData)
    {
        if (eData.Data.ContainsKey("message"))
        {
            string text = eData.Data["message"].ToString();
            // Only an empty queue shows the text at once; otherwise Update shows it when the
            // earlier entries expire.
            if (queueList.Count < 1)
            {
                ShowText(text);
            }
            queueList.Add(text);
        }
    }

    void ShowText(string text)
    {
        var popUp = Instantiate(_BigTextConfirmPrefab, transform, false);
        if (popUp != null)
        {
            var popUpController = popUp.GetComponent<BigTextConfirm>();
            if (popUpController != null)
            {
                popUpController.ShowMessage(Localer.GetText(text));
                // Each message stays for three hide-tween lengths before Update removes it.
                delayTimer = UIConsts.HIDE_TWEEN_TIME * 3f;
            }
        }
    }

    public void ShowSlotMachineIntroductionWindow()
    {
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK))
        {
            var slotMachineWindow = Instantiate(_slotMachineWindowPrefab, transform, false);
            slotMachineWindow.GetComponent<SlotMachineIntroduceWindow>().Show();

            // The slotShow flag goes out with the custom-tutorial event after the window is shown.
            EventData eData = new EventData("OnCustomTutorialShown");
            eData.Data["slotShow"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnCustomTutorialShown(eData);
        }
    }
}
