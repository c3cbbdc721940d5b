/*
 * Local push notifications. SetFreeSpinNotification would schedule the "free spin ready"
 * notification for the time the slot machine's next free spin is due (the player's
 * NextFreeSpinTimeTicks). There is no device here to schedule it on, so it logs what it would
 * schedule.
 */
using System;
using UnityEngine;

public class MelvedexPushNotificationsManager : Singleton<MelvedexPushNotificationsManager>
{
    public void SetFreeSpinNotification()
    {
        DateTime fireTime = new DateTime(Singleton<GameManager>.Instance.Player.NextFreeSpinTimeTicks);
        Debug.Log("[Notifications] would schedule \"" + Localer.GetText("SM_FreeSpinNotification") + "\" at " + fireTime.ToString("yyyy-MM-dd HH:mm:ss"));
    }
}
