/*
 * Acts as a central publish-and-subscribe hub: each public static event is paired with an instance
 * Call method that raises it with an optional EventData payload. Listeners attach and detach with
 * += and -= on the static events, and senders raise them through any EventManager instance;
 * because the events are static, every instance reaches the same handler lists. Each Call method
 * checks its event for null first, so raising an event that nobody listens to does nothing.
 * Handlers run synchronously on the calling thread, in the order they were added, before the Call
 * method returns. No Call method raises any other event, so any order between related events, such
 * as show before hide, is left to the callers.
 */
using UnityEngine;

/// <summary>
/// Has no instance fields and no base class; all state lives in the static events, so it is created
/// with new rather than added to a GameObject, and any number of instances behave identically.
/// </summary>
public class EventManager
{
    /// <summary>
    /// The event keyword limits outside code to adding and removing handlers; only code inside this
    /// class may invoke the event, which is why each event has a public Call method beside it. The
    /// field is null until the first handler is added and becomes null again once the last one is
    /// removed.
    /// </summary>
    public static event EventController.MethodContainer OnSceneLoadEvent;
    /// <summary>
    /// Passing no argument sends null to every handler, so a handler of any event here must cope
    /// with a null payload unless all of its senders are known to pass one.
    /// </summary>
    public void CallOnSceneLoadEvent(EventData ob = null) {
        // Invoking a field-like event that has no handlers throws NullReferenceException, so this
        // guard turns a raise with no listeners into a no-op. With handlers A and B added in that
        // order, CallOnSceneLoadEvent(d) runs A(d), then B(d), then returns.
        if (OnSceneLoadEvent != null)
        {
            // An exception thrown by a handler leaves this method at once; handlers later in the
            // list are not run for this raise, and the exception reaches the caller of the Call
            // method.
            OnSceneLoadEvent(ob);
        }
    }

    /// <summary>
    /// Static fields are not reset when Unity loads a new scene, so a handler added here stays
    /// attached across scene changes and keeps its target object referenced until it is removed
    /// with -=.
    /// </summary>
    public static event EventController.MethodContainer OnLeaderboardEvent;
    /// <summary>
    /// EventData must be a reference type for the null default to compile, so every handler
    /// receives the same object; a field one handler changes on it is seen by the handlers that run
    /// after it and by the sender once this returns.
    /// </summary>
    public void CallOnLeaderboardEvent(EventData ob = null)
    {
        if (OnLeaderboardEvent != null)
        {
            OnLeaderboardEvent(ob);
        }
    }

    /// <summary>
    /// Adding the same handler twice makes it run twice per raise, and one -= removes only one
    /// copy, so every += needs exactly one matching -=.
    /// </summary>
    public static event EventController.MethodContainer OnLocalizationLoadedEvent;
    /// <summary>
    /// Nothing here queues or replays a raise: a listener that subscribes after this method has run
    /// never learns of that earlier call.
    /// </summary>
    public void CallOnLocalizationLoadedEvent(EventData ob = null)
    {
        if (OnLocalizationLoadedEvent != null)
        {
            OnLocalizationLoadedEvent(ob);
        }
    }

    /// <summary>
    /// OnShowLoaderEvent and OnHideLoaderEvent have separate handler lists and no shared counter,
    /// so two shows followed by one hide reach listeners as three plain calls in that order;
    /// balancing them is up to the listeners.
    /// </summary>
    public static event EventController.MethodContainer OnShowLoaderEvent;
    public void CallOnShowLoaderEvent(EventData ob = null)
    {
        if (OnShowLoaderEvent != null)
        {
            OnShowLoaderEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideLoaderEvent;
    public void CallOnHideLoaderEvent(EventData ob = null)
    {
        // Removing a handler that was never added leaves the event unchanged, so a listener may
        // detach from OnHideLoaderEvent without tracking whether it attached.
        if (OnHideLoaderEvent != null)
        {
            OnHideLoaderEvent(ob);
        }
    }

    /// <summary>
    /// A lambda or anonymous method must be kept in a variable to be removed later; -= with a
    /// second, identical-looking lambda is a different delegate and removes nothing.
    /// </summary>
    public static event EventController.MethodContainer OnLeaderboardRefilledEvent;
    public void CallOnLeaderboardRefilledEvent(EventData ob = null)
    {
        // A handler that removes itself or another handler while this event is being raised does
        // not shorten the current raise, because the invocation list is fixed when the call
        // starts; the removal applies from the next raise.
        if (OnLeaderboardRefilledEvent != null)
        {
            OnLeaderboardRefilledEvent(ob);
        }
    }

    /// <summary>
    /// Raisers are named Call plus the event name, with or without an Event suffix as the event has
    /// it; the main-menu teleport raiser below is the one that adds a suffix its event lacks.
    /// </summary>
    public static event EventController.MethodContainer OnChangeCursorSystemCustom;
    public void CallOnChangeCursorSystemCustom(EventData ob = null)
    {
        // A handler added by another handler during this raise is not called until the next raise,
        // since the list being invoked was taken before the addition.
        if (OnChangeCursorSystemCustom != null)
        {
            OnChangeCursorSystemCustom(ob);
        }
    }

    public static event EventController.MethodContainer OnStartLevelAnimationFinishedEvent;
    /// <summary>
    /// Handlers finish before this method returns, so sender code placed after the call can rely on
    /// every listener having already reacted.
    /// </summary>
    public void CallOnStartLevelAnimationFinishedEvent(EventData ob = null) {
        if (OnStartLevelAnimationFinishedEvent != null)
        {
            OnStartLevelAnimationFinishedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnEventToAmadeusDialog;
    public void CallOnEventToAmadeusDialog(EventData ob = null) {
        // A handler may itself call another Call method; that raise runs nested and to completion
        // before control returns to the rest of this event's handlers. A handler that raises the
        // same event it handles recurses, with nothing here to stop it.
        if (OnEventToAmadeusDialog != null) {
            OnEventToAmadeusDialog(ob);
        }
    }

    public static event EventController.MethodContainer OnTeleportToMainMenu;
    /// <summary>
    /// The raiser's name ends in Event while the event's does not: senders call
    /// CallOnTeleportToMainMenuEvent and listeners subscribe to OnTeleportToMainMenu.
    /// </summary>
    public void CallOnTeleportToMainMenuEvent(EventData ob = null)
    {
        if (OnTeleportToMainMenu != null)
        {
            OnTeleportToMainMenu(ob);
        }
    }

    public static event EventController.MethodContainer OnShowWindowEvent;
    /// <summary>
    /// The window show and hide events keep no record of which windows are open; each call only
    /// forwards its payload, so telling windows apart rests on the payload or on the listeners.
    /// </summary>
    public void CallOnShowWindowEvent(EventData ob = null) {
        if (OnShowWindowEvent != null)
        {
            OnShowWindowEvent(ob);
        }
    }
    public static event EventController.MethodContainer OnHideWindowEvent;
    public void CallOnHideWindowEvent(EventData ob = null) {
        // A hide raised with no show before it still reaches every hide listener, since nothing
        // here checks pairing.
        if (OnHideWindowEvent != null) {
            OnHideWindowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowPopUpEvent;
    /// <summary>
    /// Pop-up events have their own lists, apart from the window events above, so a listener of
    /// OnShowWindowEvent is not told when a pop-up is shown.
    /// </summary>
    public void CallOnShowPopUpEvent(EventData ob = null) {
        if (OnShowPopUpEvent != null) {
            OnShowPopUpEvent(ob);
        }
    }
    public static event EventController.MethodContainer OnHidePopUpEvent;
    public void CallOnHidePopUpEvent(EventData ob = null) {
        if (OnHidePopUpEvent != null) {
            OnHidePopUpEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowUpgradePopUpEvent;
    /// <summary>
    /// The upgrade pop-up has its own pair of events; raising OnShowUpgradePopUpEvent does not
    /// raise OnShowPopUpEvent, so generic pop-up listeners see nothing.
    /// </summary>
    public void CallOnShowUpgradePopUpEvent(EventData ob = null) {
        if (OnShowUpgradePopUpEvent != null) {
            OnShowUpgradePopUpEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideUpgradePopUpEvent;
    public void CallOnHideUpgradePopUpEvent(EventData ob = null) {
        if (OnHideUpgradePopUpEvent != null) {
            OnHideUpgradePopUpEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnItemCollectedShowAnimaion;
    /// <summary>
    /// Collecting an item and showing its animation are separate events; a sender that wants both
    /// must call both raisers, and the order of those calls is the order listeners see them.
    /// </summary>
    public void CallOnItemCollectedShowAnimaion(EventData ob = null) {
        if (OnItemCollectedShowAnimaion != null) {
            OnItemCollectedShowAnimaion(ob);
        }
    }

    public static event EventController.MethodContainer OnInvenoryItemCollectedEvent;
    public void CallOnInvenoryItemCollectedEvent(EventData ob = null) {
        if (OnInvenoryItemCollectedEvent != null) {
            OnInvenoryItemCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnRefreshInvenoryItemCounterEvent;
    /// <summary>
    /// Refresh, collect and close requests for the inventory are independent events; raising the
    /// collect event does not by itself trigger this refresh.
    /// </summary>
    public void CallOnRefreshInvenoryItemCounterEvent(EventData ob = null) {
        if (OnRefreshInvenoryItemCounterEvent != null) {
            OnRefreshInvenoryItemCounterEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnTryToCloseInventory;
    /// <summary>
    /// Returns void and reads nothing back from listeners, so any answer to this request has to
    /// travel another way, such as through the payload object they all share.
    /// </summary>
    public void CallOnTryToCloseInventory(EventData ob = null) {
        if (OnTryToCloseInventory != null) {
            OnTryToCloseInventory(ob);
        }
    }
      
    // Gems logic...

    public static event EventController.MethodContainer OnGemsCollectedEvent;
    /// <summary>
    /// Collecting gems and a change in the gem count, further down, are distinct events; raising
    /// this one does not raise OnGemsCountChangedEvent.
    /// </summary>
    public void CallOnGemsCollectedEvent(EventData ob = null) {
        if (OnGemsCollectedEvent != null) {
            OnGemsCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnInstaChargeCollectedEvent;
    /// <summary>
    /// Each pickup kind has its own event here, so a listener interested in every pickup must
    /// subscribe to each one separately.
    /// </summary>
    public void CallOnInstaChargeCollectedEvent(EventData ob = null) {
        if (OnInstaChargeCollectedEvent != null) {
            OnInstaChargeCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnResourcePotCollectedEvent;
    public void CallOnResourcePotCollectedEvent(EventData ob = null) {
        if (OnResourcePotCollectedEvent != null) {
            OnResourcePotCollectedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnMatchSwapEvent;
    /// <summary>
    /// Handlers run inside this call on the sender's thread; when raised from Unity's main loop,
    /// slow handlers delay the rest of that frame.
    /// </summary>
    public void CallOnMatchSwapEvent(EventData ob = null) {
        if (OnMatchSwapEvent != null) {
            OnMatchSwapEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPointsCountChangedEvent;
    /// <summary>
    /// Points count, added score and score text have three separate events; none is raised by
    /// another here, so callers must chain them in the order listeners expect.
    /// </summary>
    public void CallOnPointsCountChangedEvent(EventData ob = null) {
        if (OnPointsCountChangedEvent != null) {
            OnPointsCountChangedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnAddScorePoints;
    public void CallOnAddScorePoints(EventData ob = null) {
        if (OnAddScorePoints != null) {
            OnAddScorePoints(ob);
        }
    }

    public static event EventController.MethodContainer OnScoreTextUpdatedEvent;
    public void CallOnScoreTextUpdatedEvent(EventData ob = null) {
        if (OnScoreTextUpdatedEvent != null) {
            OnScoreTextUpdatedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnShowLevelTilesClearedNotify;
    public void CallOnShowLevelTilesClearedNotify(EventData ob = null) {
        if (OnShowLevelTilesClearedNotify != null) {
            OnShowLevelTilesClearedNotify(ob);
        }
    }

    public static event EventController.MethodContainer OnHideLevelTilesClearedNotify;
    public void CallOnHideLevelTilesClearedNotify(EventData ob = null) {
        if (OnHideLevelTilesClearedNotify != null) {
            OnHideLevelTilesClearedNotify(ob);
        }
    }

    public static event EventController.MethodContainer OnShowGoalAchievedPopup;
    public void CallOnShowGoalAchievedPopup(EventData ob = null) {
        if (OnShowGoalAchievedPopup != null) {
            OnShowGoalAchievedPopup(ob);
        }
    }


    public static event EventController.MethodContainer OnObstacleItemSaveLoadEvent;
    /// <summary>
    /// Whatever work each listener does inside its handler is done when this returns; work a
    /// handler schedules for later is not.
    /// </summary>
    public void CallOnObstacleItemSaveLoadEvent(EventData ob = null) {
        if (OnObstacleItemSaveLoadEvent != null) {
            OnObstacleItemSaveLoadEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnObstacleItemCollectedEvent;
    /// <summary>
    /// The collected, unlock-animation, used and was-unlocked obstacle events are all independent;
    /// nothing here makes one follow another, so their sequence is set by the senders.
    /// </summary>
    public void CallOnObstacleItemCollectedEvent(EventData ob = null) {
        if (OnObstacleItemCollectedEvent != null) {
            OnObstacleItemCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPlayObstacleUnlockAnimEvent;
    public void CallOnPlayObstacleUnlockAnimEvent(EventData ob = null) {
        if (OnPlayObstacleUnlockAnimEvent != null) {
            OnPlayObstacleUnlockAnimEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnObstacleItemUsedEvent;
    public void CallOnObstacleItemUsedEvent(EventData ob = null) {
        if (OnObstacleItemUsedEvent != null) {
            OnObstacleItemUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowObstaclePopupEvent;
    /// <summary>
    /// Obstacle pop-up show and hide are separate from the generic pop-up pair above, with their
    /// own handler lists.
    /// </summary>
    public void CallOnShowObstaclePopupEvent(EventData ob = null) {
        if (OnShowObstaclePopupEvent != null) {
            OnShowObstaclePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideObstaclePopupEvent;
    public void CallOnHideObstaclePopupEvent(EventData ob = null) {
        if (OnHideObstaclePopupEvent != null) {
            OnHideObstaclePopupEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnShowObstacleMoveButtonEvent;
    /// <summary>
    /// The move button has show, hide and click events; a click raised while the button is hidden
    /// still reaches click listeners, since no visibility state is kept here.
    /// </summary>
    public void CallOnShowObstacleMoveButtonEvent(EventData ob = null) {
        if (OnShowObstacleMoveButtonEvent != null) {
            OnShowObstacleMoveButtonEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideObstacleMoveButtonEvent;
    public void CallOnHideObstacleMoveButtonEvent(EventData ob = null) {
        if (OnHideObstacleMoveButtonEvent != null) {
            OnHideObstacleMoveButtonEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnObstacleMoveButtonClickedEvent;
    public void CallOnObstacleMoveButtonClickedEvent(EventData ob = null) {
        if (OnObstacleMoveButtonClickedEvent != null) {
            OnObstacleMoveButtonClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnChronicleRuneCollectEvent;
    /// <summary>
    /// Rune collection and rune init are separate events; a listener of one receives nothing from
    /// the other.
    /// </summary>
    public void CallOnChronicleRuneCollectEvent(EventData ob = null) {
        if (OnChronicleRuneCollectEvent != null) {
            OnChronicleRuneCollectEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMapCollectEvent;
    /// <summary>
    /// Each raiser is an instance method even though it touches only static state, so a sender
    /// needs some EventManager reference, and any one will do.
    /// </summary>
    public void CallOnMapCollectEvent(EventData ob = null) {
        if (OnMapCollectEvent != null) {
            OnMapCollectEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnChronicleRuneInit;
    public void CallOnChronicleRuneInit(EventData ob = null) {
        if (OnChronicleRuneInit != null) {
            OnChronicleRuneInit(ob);
        }
    }

    public static event EventController.MethodContainer OnShowTreasureChestPopupEvent;
    /// <summary>
    /// Treasure chest show, hide and key-used events are independent; raising the key-used event
    /// does not hide the pop-up by itself.
    /// </summary>
    public void CallOnShowTreasureChestPopupEvent(EventData ob = null) {
        if (OnShowTreasureChestPopupEvent != null) {
            OnShowTreasureChestPopupEvent(ob);
        }
    }
    public static event EventController.MethodContainer OnHideTreasureChestPopupEvent;
    public void CallOnHideTreasureChestPopupEvent(EventData ob = null) {
        if (OnHideTreasureChestPopupEvent != null) {
            OnHideTreasureChestPopupEvent(ob);
        }
    }
    public static event EventController.MethodContainer OnChestKeyUsedEvent;
    public void CallOnChestKeyUsedEvent(EventData ob = null) {
        if (OnChestKeyUsedEvent != null) {
            OnChestKeyUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnResourceVeinGiveResource;
    /// <summary>
    /// The vein's give-resource and depleted events are separate; whether a final give is raised
    /// before depleted is up to the sender.
    /// </summary>
    public void CallOnResourceVeinGiveResource(EventData ob = null) {
        if (OnResourceVeinGiveResource != null) {
            OnResourceVeinGiveResource(ob);
        }
    }
    public static event EventController.MethodContainer OnResourceVeinDepleted;
    public void CallOnResourceVeinDepleted(EventData ob = null) {
        if (OnResourceVeinDepleted != null) {
            OnResourceVeinDepleted(ob);
        }
    }




    public static event EventController.MethodContainer OnStatisticSendOk;
    /// <summary>
    /// Ok and Fail for statistic sending are separate events, and this class keeps no state about a
    /// send in progress, so the sender decides which one, if any, is raised for each send.
    /// </summary>
    public void CallOnStatisticSendOk(EventData ob = null) {
        if (OnStatisticSendOk != null) {
            OnStatisticSendOk(ob);
        }
    }
    public static event EventController.MethodContainer OnStatisticSendFail;
    /// <summary>
    /// If the sender raises these from a thread other than Unity's main thread, listeners run on
    /// that thread too; this method does no thread switching.
    /// </summary>
    public void CallOnStatisticSendFail(EventData ob = null) {
        if (OnStatisticSendFail != null) {
            OnStatisticSendFail(ob);
        }
    }

    public static event EventController.MethodContainer OnSettingsSendOk;
    /// <summary>
    /// Settings sending has its own Ok and Fail pair, distinct from the statistic pair above;
    /// listeners of one pair hear nothing of the other.
    /// </summary>
    public void CallOnSettingsSendOk(EventData ob = null) {
        if (OnSettingsSendOk != null) {
            OnSettingsSendOk(ob);
        }
    }
    public static event EventController.MethodContainer OnSettingsSendFail;
    public void CallOnSettingsSendFail(EventData ob = null) {
        if (OnSettingsSendFail != null) {
            OnSettingsSendFail(ob);
        }
    }

    public static event EventController.MethodContainer OnBonusGoalAchieved;
    /// <summary>
    /// Achieving a bonus goal, showing its animation and sending it are three separate raises; none
    /// triggers the next.
    /// </summary>
    public void CallOnBonusGoalAchieved(EventData ob = null) {
        if (OnBonusGoalAchieved != null) {
            OnBonusGoalAchieved(ob);
        }
    }
    public static event EventController.MethodContainer OnBonusGoalShowAnim;
    public void CallOnBonusGoalShowAnim(EventData ob = null) {
        if (OnBonusGoalShowAnim != null) {
            OnBonusGoalShowAnim(ob);
        }
    }

    public static event EventController.MethodContainer OnSendBonusGoal;
    public void CallOnSendBonusGoal(EventData ob = null) {
        if (OnSendBonusGoal != null) {
            OnSendBonusGoal(ob);
        }
    }

    public static event EventController.MethodContainer OnFreePowerUpClickedEvent;
    /// <summary>
    /// Free power-up clicks have their own event, apart from OnPowerUpClickedEvent below, so a
    /// listener of the general click does not see free ones.
    /// </summary>
    public void CallOnFreePowerUpClickedEvent(EventData ob = null) {
        if (OnFreePowerUpClickedEvent != null) {
            OnFreePowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnEventFromResurrectWindowEvent;
    public void CallOnEventFromResurrectWindowEvent(EventData ob = null) {
        if (OnEventFromResurrectWindowEvent != null) {
            OnEventFromResurrectWindowEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnAddPowerUpFromMeterEvent;
    /// <summary>
    /// Adding a power-up from the meter is a separate event from OnPowerUpChangedEvent further
    /// down; raising one does not raise the other.
    /// </summary>
    public void CallOnAddPowerUpFromMeterEvent(EventData ob = null) {
        if (OnAddPowerUpFromMeterEvent != null) {
            OnAddPowerUpFromMeterEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpClickedEvent;
    /// <summary>
    /// Clicked, selected, used and dropped-on-field power-up events are independent; nothing here
    /// enforces that a use follows a selection.
    /// </summary>
    public void CallOnPowerUpClickedEvent(EventData ob = null) {
        if (OnPowerUpClickedEvent != null) {
            OnPowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpSelectedEvent;
    public void CallOnPowerUpSelectedEvent(EventData ob = null) {
        if (OnPowerUpSelectedEvent != null) {
            OnPowerUpSelectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpUsedEvent;
    public void CallOnPowerUpUsedEvent(EventData ob = null) {
        if (OnPowerUpUsedEvent != null) {
            OnPowerUpUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpDropedOnFieldEvent;
    public void CallOnPowerUpDropedOnFieldEvent(EventData ob = null) {
        if (OnPowerUpDropedOnFieldEvent != null) {
            OnPowerUpDropedOnFieldEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterShowEvent;
    /// <summary>
    /// Show, hide and update for the counter are plain forwards; an update raised while the counter
    /// is hidden still reaches update listeners.
    /// </summary>
    public void CallOnMorningstarCounterShowEvent(EventData ob = null) {
        if (OnMorningstarCounterShowEvent != null) {
            OnMorningstarCounterShowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterHideEvent;
    public void CallOnMorningstarCounterHideEvent(EventData ob = null) {
        if (OnMorningstarCounterHideEvent != null) {
            OnMorningstarCounterHideEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterUpdateEvent;
    public void CallOnMorningstarCounterUpdateEvent(EventData ob = null) {
        if (OnMorningstarCounterUpdateEvent != null) {
            OnMorningstarCounterUpdateEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnDoubleResourceEvent;
    public void CallOnDoubleResourceEvent(EventData ob = null)
    {
        if (OnDoubleResourceEvent != null)
        {
            OnDoubleResourceEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMapMoveEvent;
    /// <summary>
    /// Map movement raises only this event; camera moves on the board use OnBoardCameraMove, a
    /// separate list.
    /// </summary>
    public void CallOnMapMoveEvent(EventData ob = null) {
        if (OnMapMoveEvent != null) {
            OnMapMoveEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPlaySmashAnim;
    public void CallOnPlaySmashAnim(EventData ob = null)
    {
        if (OnPlaySmashAnim != null)
        {
            OnPlaySmashAnim(ob);
        }
    }

    public static event EventController.MethodContainer OnDownsonRodEvent;
    public void CallOnDownsonRodEvent(EventData ob = null)
    {
        if (OnDownsonRodEvent != null)
        {
            OnDownsonRodEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnUpdateMatch3Cursor;
    /// <summary>
    /// Set, update and remove for the match-3 cursor share no state here; an update raised after a
    /// remove still reaches update listeners.
    /// </summary>
    public void CallOnUpdateMatch3Cursor(EventData ob = null) {
        if (OnUpdateMatch3Cursor != null) {
            OnUpdateMatch3Cursor(ob);
        }
    }

    public static event EventController.MethodContainer OnSetMatch3Cursor;
    public void CallOnSetMatch3Cursor(EventData ob = null) {
        if (OnSetMatch3Cursor != null) {
            OnSetMatch3Cursor(ob);
        }
    }

    public static event EventController.MethodContainer OnRemoveMatch3Cursor;
    public void CallOnRemoveMatch3Cursor(EventData ob = null) {
        if (OnRemoveMatch3Cursor != null) {
            OnRemoveMatch3Cursor(ob);
        }
    }


    public static event EventController.MethodContainer OnFinishLevelButtonPressed;
    /// <summary>
    /// Finishing the level, stopping board updates and quick restart are separate events; raising
    /// finish does not itself stop board updates.
    /// </summary>
    public void CallOnFinishLevelButtonPressed(EventData ob = null)
    {
        if (OnFinishLevelButtonPressed != null)
        {
            OnFinishLevelButtonPressed(ob);
        }
    }
    
    public static event EventController.MethodContainer OnStopUpdateBoard;
    public void CallOnStopUpdateBoard(EventData ob = null)
    {
        if (OnStopUpdateBoard != null)
        {
            OnStopUpdateBoard(ob);
        }
    }

    public static event EventController.MethodContainer OnQuickRestartLevelPressed;
    public void CallOnQuickRestartLevelPressed(EventData ob = null) {
        if (OnQuickRestartLevelPressed != null) {
            OnQuickRestartLevelPressed(ob);
        }
    }

    public static event EventController.MethodContainer OnPlayFinalCaveAnimation;
    public void CallOnPlayFinalCaveAnimation(EventData ob = null)
    {
        if (OnPlayFinalCaveAnimation != null)
        {
            OnPlayFinalCaveAnimation(ob);
        }
    }

    public static event EventController.MethodContainer OnShowOutOfMovesWindow;
    /// <summary>
    /// This class keeps no move count, so reaching zero moves triggers nothing here; the sender
    /// must call this raiser itself.
    /// </summary>
    public void CallOnShowOutOfMovesWindow(EventData ob = null)
    {
        if (OnShowOutOfMovesWindow != null)
        {
            OnShowOutOfMovesWindow(ob);
        }
    }

    public static event EventController.MethodContainer OnChangeMovesEvent;
    /// <summary>
    /// Distinct from OnMoveUsedEvent near the end; a sender that spends a move and changes the
    /// count raises each event separately.
    /// </summary>
    public void CallOnChangeMovesEvent(EventData ob = null)
    {
        if (OnChangeMovesEvent != null)
        {
            OnChangeMovesEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnZoomPowerupUseEvent;
    /// <summary>
    /// Zoom and wind power-up uses each have their own event in addition to OnPowerUpUsedEvent
    /// above; listeners of the general use event are not told of these unless the sender also
    /// raises it.
    /// </summary>
    public void CallOnZoomPowerupUseEvent(EventData ob = null) {
        if (OnZoomPowerupUseEvent != null) {
            OnZoomPowerupUseEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnWindPowerupUseEvent;
    public void CallOnWindPowerupUseEvent(EventData ob = null) {
        if (OnWindPowerupUseEvent != null) {
            OnWindPowerupUseEvent(ob);
        }
    }



    public static event EventController.MethodContainer OnResourceCollectedEvent;
    /// <summary>
    /// Collecting a resource and showing the add-resource effect are separate; the effect event is
    /// not raised from this one.
    /// </summary>
    public void CallOnResourceCollectedEvent(EventData ob = null) {
        if (OnResourceCollectedEvent != null) {
            OnResourceCollectedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnShowAddResourceEffect;
    public void CallOnShowAddResourceEffect(EventData ob = null) {
        if (OnShowAddResourceEffect != null) {
            OnShowAddResourceEffect(ob);
        }
    }


    public static event EventController.MethodContainer OnLivesCountChangedEvent;
    /// <summary>
    /// The lives, gems and power-up change events hold no values of their own; a new count reaches
    /// listeners only if the sender puts it in the payload.
    /// </summary>
    public void CallOnLivesCountChangedEvent(EventData ob = null) {
        if (OnLivesCountChangedEvent != null) {
            OnLivesCountChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnGemsCountChangedEvent;
    public void CallOnGemsCountChangedEvent(EventData ob = null) {
        if (OnGemsCountChangedEvent != null) {
            OnGemsCountChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpChangedEvent;
    public void CallOnPowerUpChangedEvent(EventData ob = null) {
        if (OnPowerUpChangedEvent != null) {
            OnPowerUpChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNewUpgradeEvent;
    /// <summary>
    /// New, unlocked, particle-spawn and highlighted upgrade events are independent raises;
    /// unlocking does not spawn particles unless the sender raises that event too.
    /// </summary>
    public void CallOnNewUpgradeEvent(EventData ob = null) {
        if (OnNewUpgradeEvent != null) {
            OnNewUpgradeEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnUpgradeUnlockedEvent;
    public void CallOnUpgradeUnlockedEvent(EventData ob = null) {
        if (OnUpgradeUnlockedEvent != null) {
            OnUpgradeUnlockedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnSpawnUpgradeUnlockParticlesEvent;
    public void CallOnSpawnUpgradeUnlockParticlesEvent(EventData ob = null) {
        if (OnSpawnUpgradeUnlockParticlesEvent != null) {
            OnSpawnUpgradeUnlockParticlesEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnUpgradeHighlightedEvent;
    public void CallOnUpgradeHighlightedEvent(EventData ob = null) {
        if (OnUpgradeHighlightedEvent != null) {
            OnUpgradeHighlightedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnBigTextConfirmEvent;
    public void CallOnBigTextConfirmEvent(EventData ob = null) {
        if (OnBigTextConfirmEvent != null) {
            OnBigTextConfirmEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowGatePopupEvent;
    /// <summary>
    /// Gate pop-up show and hide are their own pair, apart from the other pop-up pairs.
    /// </summary>
    public void CallOnShowGatePopupEvent(EventData ob = null) {
        if (OnShowGatePopupEvent != null) {
            OnShowGatePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideGatePopupEvent;
    public void CallOnHideGatePopupEvent(EventData ob = null) {
        if (OnHideGatePopupEvent != null) {
            OnHideGatePopupEvent(ob);
        }
    }

#region  Quest

    /// <summary>
    /// The Quest region only groups these declarations in the editor; it changes nothing about how
    /// they compile or run.
    /// </summary>
    public static event EventController.MethodContainer OnQuestRewardNeededEvent;
    public void CallOnQuestRewardNeededEvent(EventData ob = null) {
        if (OnQuestRewardNeededEvent != null) {
            OnQuestRewardNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnQuestCompletedEvent;
    /// <summary>
    /// Completing a quest and needing its reward are separate raises; completion does not trigger
    /// the reward event here.
    /// </summary>
    public void CallOnQuestCompletedEvent(EventData ob = null) {
        if (OnQuestCompletedEvent != null) {
            OnQuestCompletedEvent(ob);
        }
    }

#endregion

    public static event EventController.MethodContainer OnUserChangedEvent;
    /// <summary>
    /// Listeners subscribed before a user change keep their subscriptions; nothing here clears any
    /// handler list when this is raised.
    /// </summary>
    public void CallOnUserChangedEvent(EventData ob = null) {
        if (OnUserChangedEvent != null) {
            OnUserChangedEvent(ob);
        }
    }

#region Tutorial

    public static event EventController.MethodContainer OnTutorialNeededEvent;
    /// <summary>
    /// Tutorial-needed and tutorial-close-needed keep no state here; a close raised with no
    /// tutorial open still reaches its listeners.
    /// </summary>
    public void CallOnTutorialNeededEvent(EventData ob = null) {
        if (OnTutorialNeededEvent != null) {
            OnTutorialNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnTutorialCloseNeededEvent;
    public void CallOnTutorialCloseNeededEvent(EventData ob = null) {
        if (OnTutorialCloseNeededEvent != null) {
            OnTutorialCloseNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnOpenFormNeededEvent;
    public void CallOnOpenFormNeededEvent(EventData ob = null) {
        if (OnOpenFormNeededEvent != null) {
            OnOpenFormNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnSlideInPanelsEvent;
    /// <summary>
    /// Slide-in and slide-out panel events are independent; two slide-ins in a row reach listeners
    /// twice.
    /// </summary>
    public void CallOnSlideInPanelsEvent(EventData ob = null) {
        if (OnSlideInPanelsEvent != null) {
            OnSlideInPanelsEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnEyeBallClickEvent;
    public void CallOnEyeBallClickEvent(EventData ob = null) {
        if (OnEyeBallClickEvent != null) {
            OnEyeBallClickEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnSlideOutPanelsEvent;
    public void CallOnSlideOutPanelsEvent(EventData ob = null) {
        if (OnSlideOutPanelsEvent != null) {
            OnSlideOutPanelsEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnIntroCompleteEvent;
    public void CallOnIntroCompleteEvent(EventData ob = null) {
        if (OnIntroCompleteEvent != null) {
            OnIntroCompleteEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPersSetActiveEvent;
    public void CallOnPersSetActiveEvent(EventData ob = null) {
        if (OnPersSetActiveEvent != null) {
            OnPersSetActiveEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnSetPauseAmbientSoundsEvent;
    public void CallOnSetPauseAmbientSoundsEvent(EventData ob = null) {
        if (OnSetPauseAmbientSoundsEvent != null) {
            OnSetPauseAmbientSoundsEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowUINeededEvent;
    public void CallOnShowUINeededEvent(EventData ob = null) {
        if (OnShowUINeededEvent != null) {
            OnShowUINeededEvent(ob);
        }
    }

#endregion

#region Caution popup

    public static event EventController.MethodContainer OnShowCautionPopupEvent;
    public void CallOnShowCautionPopupEvent(EventData ob = null) {
        if (OnShowCautionPopupEvent != null) {
            OnShowCautionPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideCautionPopupEvent;
    public void CallOnHideCautionPopupEvent(EventData ob = null) {
        if (OnHideCautionPopupEvent != null) {
            OnHideCautionPopupEvent(ob);
        }
    }

#endregion

    public static event EventController.MethodContainer OnToggleMapUINeededEvent;
    public void CallOnToggleMapUINeededEvent(EventData ob = null) {
        if (OnToggleMapUINeededEvent != null) {
            OnToggleMapUINeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedPlusCommedationAnimEvent;
    public void CallOnNeedPlusCommedationAnimEvent(EventData ob = null) {
        if (OnNeedPlusCommedationAnimEvent != null) {
            OnNeedPlusCommedationAnimEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnCommitResourcesEvent;
    /// <summary>
    /// Committing resources and needing a level save are separate; committing does not by itself
    /// raise a save here.
    /// </summary>
    public void CallOnCommitResourcesEvent(EventData ob = null) {
        if (OnCommitResourcesEvent != null) {
            OnCommitResourcesEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedSaveLevelEvent;
    /// <summary>
    /// Distinct from OnSaveProgress near the end; listeners of one save event are not called for
    /// the other.
    /// </summary>
    public void CallOnNeedSaveLevelEvent(EventData ob = null) {
        if (OnNeedSaveLevelEvent != null) {
            OnNeedSaveLevelEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnCaveMarkerPositionChangedEvent;
    public void CallOnCaveMarkerPositionChangedEvent(EventData ob = null) {
        if (OnCaveMarkerPositionChangedEvent != null) {
            OnCaveMarkerPositionChangedEvent(ob);
        }
    }


    public static event EventController.MethodContainer OnScreenResolutionChangedEvent;
    /// <summary>
    /// Nothing here detects resolution changes; this event fires only when some sender calls its
    /// raiser.
    /// </summary>
    public void CallOnScreenResolutionChangedEvent(EventData ob = null) {
        if (OnScreenResolutionChangedEvent != null) {
            OnScreenResolutionChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedAddItemToBagEvent;
    public void CallOnNeedAddItemToBagEvent(EventData ob = null) {
        if (OnNeedAddItemToBagEvent != null) {
            OnNeedAddItemToBagEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedTutor17Event;
    /// <summary>
    /// Each numbered tutorial event has its own list, and no general event fans out to them, so a
    /// listener must subscribe to each number it handles.
    /// </summary>
    public void CallOnNeedTutor17Event(EventData ob = null)
    {
        if (OnNeedTutor17Event != null)
        {
            OnNeedTutor17Event(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedTutor28Event;
    public void CallOnNeedTutor28Event(EventData ob = null)
    {
        if (OnNeedTutor28Event != null)
        {
            OnNeedTutor28Event(ob);
        }
    }


    public static event EventController.MethodContainer OnNeedTutor22Event;
    public void CallOnNeedTutor22Event(EventData ob = null)
    {
        if (OnNeedTutor22Event != null)
        {
            OnNeedTutor22Event(ob);
        }
    }

    public static event EventController.MethodContainer OnTutor33Event;
    public void CallOnTutor33Event(EventData ob = null)
    {
        if (OnTutor33Event != null)
        {
            OnTutor33Event(ob);
        }
    }

    public static event EventController.MethodContainer OnFacebookLoginClosed;
    /// <summary>
    /// The Facebook login and main login-type window closed events are separate; a listener of one
    /// is not told when the other closes.
    /// </summary>
    public void CallOnFacebookLoginClosed(EventData ob = null)
    {
        if (OnFacebookLoginClosed != null)
        {
            OnFacebookLoginClosed(ob);
        }
    }

    public static event EventController.MethodContainer OnMainLoginTypeWindowClosed;
    public void CallOnMainLoginTypeWindowClosed(EventData ob = null)
    {
        if (OnMainLoginTypeWindowClosed != null)
        {
            OnMainLoginTypeWindowClosed(ob);
        }
    }


    public static event EventController.MethodContainer OnHidePurchaseFaderEvent;
    public void CallOnHidePurchaseFaderEvent(EventData ob = null) {
        if (OnHidePurchaseFaderEvent != null) {
            OnHidePurchaseFaderEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnRepaintPowerUpsMeter;
    /// <summary>
    /// Repainting the power-ups meter is requested through this event alone; adding a power-up from
    /// the meter above does not raise it.
    /// </summary>
    public void CallOnRepaintPowerUpsMeter(EventData ob = null) {
        if (OnRepaintPowerUpsMeter != null) {
            OnRepaintPowerUpsMeter(ob);
        }
    }

    public static event EventController.MethodContainer OnSetTributeWagonStateEvent;
    public void CallOnSetTributeWagonStateEvent(EventData ob = null) {
        if (OnSetTributeWagonStateEvent != null) {
            OnSetTributeWagonStateEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMatchMinigameLockpickingEvent;
    /// <summary>
    /// Matching and right matching in the lockpicking minigame are two events; a right match raises
    /// only its own event unless the sender also raises the plain one.
    /// </summary>
    public void CallOnMatchMinigameLockpickingEvent(EventData ob = null) {
        if (OnMatchMinigameLockpickingEvent != null) {
            OnMatchMinigameLockpickingEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnRightMatchMinigameLockpickingEvent;
    public void CallOnRightMatchMinigameLockpickingEvent(EventData ob = null) {
        if (OnRightMatchMinigameLockpickingEvent != null) {
            OnRightMatchMinigameLockpickingEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnAreaUnlockedEvent;
    public void CallOnAreaUnlockedEvent(EventData ob = null) {
        if (OnAreaUnlockedEvent != null) {
            OnAreaUnlockedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnObstacleWasUnlockedEvent;
    public void CallOnObstacleWasUnlockedEvent(EventData ob = null) {
        if (OnObstacleWasUnlockedEvent != null) {
            OnObstacleWasUnlockedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnAreaClickedEvent;
    public void CallOnAreaClickedEvent(EventData ob = null) {
        if (OnAreaClickedEvent != null) {
            OnAreaClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnCompasArrowEvent;
    /// <summary>
    /// The compass arrow event and the arrow spin event have separate lists; spinning does not
    /// raise the plain arrow event.
    /// </summary>
    public void CallOnCompasArrowEvent(EventData ob = null) {
        if (OnCompasArrowEvent != null) {
            OnCompasArrowEvent(ob); 
        }
    }

    public static event EventController.MethodContainer OnCompasArrowSpin;
    public void CallOnCompasArrowSpin(EventData ob = null) {
        if (OnCompasArrowSpin != null) {
            OnCompasArrowSpin(ob);
        }
    }

    public static event EventController.MethodContainer OnCalculateMap;
    public void CallOnCalculateMap(EventData ob = null) {
        if (OnCalculateMap != null) {
            OnCalculateMap(ob);
        }
    }

    public static event EventController.MethodContainer OnModeSelect;
    public void CallOnModeSelect(EventData ob = null) {
        if (OnModeSelect != null) {
            OnModeSelect(ob);
        }
    }

    public static event EventController.MethodContainer OnSaveProgress;
    public void CallOnSaveProgress(EventData ob = null) {
        if (OnSaveProgress != null) {
            OnSaveProgress(ob);
        }
    }

    public static event EventController.MethodContainer OnShowFinalMessage;
    public void CallOnShowFinalMessage(EventData ob = null) {
        if (OnShowFinalMessage != null) {
            OnShowFinalMessage(ob);
        }
    }

    public static event EventController.MethodContainer OnFillEmptyCellsBeforeExit;
    public void CallOnFillEmptyCellsBeforeExit(EventData ob = null) {
        if (OnFillEmptyCellsBeforeExit != null) {
            OnFillEmptyCellsBeforeExit(ob);
        }
    }

    public static event EventController.MethodContainer OnBoardCameraMove;
    /// <summary>
    /// Board camera moves and the zoom camera event further down are separate; a zoom raise does
    /// not reach move listeners.
    /// </summary>
    public void CallOnBoardCameraMove(EventData ob = null) {
        if (OnBoardCameraMove != null) {
            OnBoardCameraMove(ob);
        }
    }

    public static event EventController.MethodContainer OnUpdateTribute;
    public void CallOnUpdateTribute(EventData ob = null) {
        if (OnUpdateTribute != null) {
            OnUpdateTribute(ob);
        }
    }

    public static event EventController.MethodContainer OnShowFlashSale;
    public void CallOnShowFlashSale(EventData ob = null) {
        if (OnShowFlashSale != null) {
            OnShowFlashSale(ob);
        }
    }

    public static event EventController.MethodContainer OnDestroyItemRock;
    public void CallOnDestroyItemRock(EventData ob = null) {
        if (OnDestroyItemRock != null) {
            OnDestroyItemRock(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedTutor42Event;
    public void CallOnNeedTutor42Event(EventData ob = null) {
        if (OnNeedTutor42Event != null) {
            OnNeedTutor42Event(ob);
        }
    }

    public static event EventController.MethodContainer OnMoveUsedEvent;
    /// <summary>
    /// With no handlers this is a null check and nothing more; with three handlers, one call makes
    /// three handler calls, each getting the same ob.
    /// </summary>
    public void CallOnMoveUsedEvent(EventData ob = null) {
        if (OnMoveUsedEvent != null) {
            OnMoveUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnZoomCamera;
    public void CallOnZoomCamera(EventData ob = null) {
        if (OnZoomCamera != null) {
            OnZoomCamera(ob);
        }
    }

    public static event EventController.MethodContainer OnHideGoldenArrow;
    public void CallOnHideGoldenArrow(EventData ob = null) {
        if (OnHideGoldenArrow != null) {
            OnHideGoldenArrow(ob);
        }
    }

    public static event EventController.MethodContainer OnCantActivateMapJump;
    /// <summary>
    /// There is no paired event for a successful map jump here; listeners learn only of the failure
    /// case from this class.
    /// </summary>
    public void CallOnCantActivateMapJump(EventData ob = null) {
        if (OnCantActivateMapJump != null) {
            OnCantActivateMapJump(ob);
        }
    }

    public static event EventController.MethodContainer OnCustomTutorialShown;
    /// <summary>
    /// Adding a new event means declaring another static event with a matching Call method in the
    /// same shape, null check included, since outside code cannot raise an event directly.
    /// </summary>
    public void CallOnCustomTutorialShown(EventData ob = null) {
        if (OnCustomTutorialShown != null) {
            OnCustomTutorialShown(ob);
        }
    }

}
