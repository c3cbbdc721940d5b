/*
 * Shows a slot reward map and grants it. ShowPopUp stores the rewards and a close callback, fills
 * up to three name and icon rows, then shows the window. Claiming adds every reward to the player
 * before the window hides, and the callback runs from OnHided, so the caller hears of the close
 * only once the window has hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlotsRewardWindowUIController : BaseUIController {
    /// <summary>
    /// These lists are parallel and indexed by row; _bonusIcons must be at least as long as
    /// _rewardNames.
    /// </summary>
    [SerializeField] List<TextMeshProUGUI> _rewardNames;
    [SerializeField] List<Image> _bonusIcons;
    /// <summary>
    /// Indexed by the numeric SM_RewardType value.
    /// </summary>
    [SerializeField] List<Sprite> _sprites;

    System.Action _callback;
    Dictionary<SlotMachineController.SM_RewardType, int> _rewards;

    public void ShowPopUp( Dictionary<SlotMachineController.SM_RewardType, int> reward, System.Action callback  ) {
        _rewards = reward;
        _callback = callback;
        UpdateInfo();
        gameObject.SetActive( true );
        Show();
    }

    /// <summary>
    /// Claims before Hide, so the reward is granted before OnHided runs the callback.
    /// </summary>
    public void ButtonClaimOnClick() {
        ClaimReward();
        Hide();
    }

    /// <summary>
    /// The callback is optional; when it is null, only the base behaviour runs.
    /// </summary>
    protected override void OnHided() {
        base.OnHided();
        if ( _callback != null ) {
            _callback();
        }
    }

    /// <summary>
    /// Hides every row first, so rows from an earlier round do not stay visible.
    /// </summary>
    void UpdateInfo() {
        for ( int i = 0; i < _rewardNames.Count; i++ ) {
            _rewardNames[i].enabled = false;
            _bonusIcons[i].enabled = false;
        }
        
        if ( _rewards.Count > 3 ) {
            Debug.LogWarning( "Rewards count > 3" );
        }
        // Two rewards start at row 1 and use rows 1 and 2; one or three rewards start at row 0.
        int si = _rewards.Count == 2 ? 1 : 0;

        foreach ( var reward in _rewards ) {
            
            switch ( reward.Key ) {
                case SlotMachineController.SM_RewardType.Gold:
                case SlotMachineController.SM_RewardType.Wood:
                case SlotMachineController.SM_RewardType.Stone:
                case SlotMachineController.SM_RewardType.Gem:
                case SlotMachineController.SM_RewardType.refill_powerup:
                case SlotMachineController.SM_RewardType.refill_timer:
                case SlotMachineController.SM_RewardType.SlotToken:
                    // Shows the amount and the localized enum name, adding "_plural" to the key
                    // when the amount is above 1: 500 Gold uses the "Gold_plural" text.
                    _rewardNames[si].text = reward.Value + " " +
                        Localer.GetText( reward.Value <= 1 ? reward.Key.ToString() : reward.Key.ToString() + "_plural" );
                    break;
            }

            // A reward value beyond the sprite list gets an empty icon and a warning rather than
            // an index error.
            if ( ( int )reward.Key < _sprites.Count ) {
                _bonusIcons[si].sprite = _sprites[( int )reward.Key];
            } else {
                _bonusIcons[si].sprite = null;
                Debug.LogWarning( "Icon not found" );
            }

            _rewardNames[si].enabled = true;
            _bonusIcons[si].enabled = true;

            si++;
        }
    }

    /// <summary>
    /// Gold, Wood and Stone are added as items and also raise a resource event; gems go through
    /// AddGems, and tokens are added straight to SlotTokens.
    /// </summary>
    void ClaimReward() {
        foreach ( var reward in _rewards ) {
            switch ( reward.Key ) {
                case SlotMachineController.SM_RewardType.Gold:
                    Singleton<GameManager>.Instance.Player.AddItem( GameData.ItemType.Gold, reward.Value );
                    Singleton<GameManager>.Instance.Player.AddResourceEvent( ResourceType.Gold );
                    break;
                case SlotMachineController.SM_RewardType.Wood:
                    Singleton<GameManager>.Instance.Player.AddItem( GameData.ItemType.Wood, reward.Value );
                    Singleton<GameManager>.Instance.Player.AddResourceEvent( ResourceType.Wood );
                    break;
                case SlotMachineController.SM_RewardType.Stone:
                    Singleton<GameManager>.Instance.Player.AddItem( GameData.ItemType.Stone, reward.Value );
                    Singleton<GameManager>.Instance.Player.AddResourceEvent( ResourceType.Stone );
                    break;
                case SlotMachineController.SM_RewardType.Gem:
                    Singleton<GameManager>.Instance.Player.AddGems( reward.Value );
                    break;
                case SlotMachineController.SM_RewardType.refill_powerup:
                    Singleton<GameManager>.Instance.Player.AddItem( GameData.ItemType.refill_powerup, reward.Value );
                    break;
                case SlotMachineController.SM_RewardType.refill_timer:
                    Singleton<GameManager>.Instance.Player.AddItem( GameData.ItemType.refill_timer, reward.Value );
                    break;
                case SlotMachineController.SM_RewardType.SlotToken:
                    Singleton<GameManager>.Instance.Player.SlotTokens += reward.Value;
                    break;
        }
        }
    }
}
