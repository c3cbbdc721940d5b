/*
 * Keeps a list of village buildings in step with saved upgrade progress and with upgrade events.
 * Start sets each building from the saved progress for its Type. The highlight event applies a
 * state at once, using 0 when the event gives none, while the unlock event switches the building
 * to state 99 after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageUpgrades : MonoBehaviour
{
    [SerializeField]
    List<VillageUpgradeObject> _upgrades;
    [SerializeField]
    List<VillageUpgradeObject> _unknownUpgrades;
    void Awake()
    {
        // Handlers are removed in OnDestroy so the static events never call a destroyed object.
        EventManager.OnUpgradeUnlockedEvent += OnUpgradeUnlocked;
        EventManager.OnUpgradeHighlightedEvent += OnUpgradeHighlighted;
    }
    void OnDestroy()
    {
        EventManager.OnUpgradeUnlockedEvent -= OnUpgradeUnlocked;
        EventManager.OnUpgradeHighlightedEvent -= OnUpgradeHighlighted;
    }
    void Start()
    {
        foreach(var up in _upgrades)
        {
            int state = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(up.Type.ToString());
            up.Init(state);
        }
    }
    void OnUpgradeUnlocked(EventData eData)
    {
        if (eData.Data.ContainsKey("upgrade"))
        {
            var upgname = (GameData.UpgradeName)eData.Data["upgrade"];
            // The upgraded state is applied only after a two-second wait.
            StartCoroutine(WaitAndSetState(upgname, 99, 2));
        }
    }
    IEnumerator WaitAndSetState(GameData.UpgradeName upgrade, int state, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetUpgradeState(upgrade, state);
    }
    void OnUpgradeHighlighted(EventData eData)
    {
        if (eData.Data.ContainsKey("upgrade"))
        {
            var upgname = (GameData.UpgradeName)eData.Data["upgrade"];
            int state = 0;
            if (eData.Data.ContainsKey("state"))
            {
                state = (int)eData.Data["state"];
            }
            SetUpgradeState(upgname, state);
        }
    }

    /// <summary>
    /// Applies the state to every listed building of that type; None is ignored.
    /// </summary>
    void SetUpgradeState(GameData.UpgradeName upgrade, int state)
    {
        if (upgrade != GameData.UpgradeName.None)
        {
            for (int i = 0; i < _upgrades.Count; i++)
            {
                if (_upgrades[i].Type == upgrade)
                {
                    _upgrades[i].SetState(state);
                }
            }
        }
    }

    public void ReScanUpgrades()
    {

    }
}
