/*
 * Event ids for EventData, spelled as the EventManager events they go with.
 */
public static class EventNames
{
    public const string OnTutorialNeededEvent = "OnTutorialNeededEvent";
    public const string OnTutorialCloseNeededEvent = "OnTutorialCloseNeededEvent";
    public const string OnOpenFormNeededEvent = "OnOpenFormNeededEvent";
    public const string OnPowerUpClickedEvent = "OnPowerUpClickedEvent";
    public const string OnPowerUpSelectedEvent = "OnPowerUpSelectedEvent";
    public const string OnPowerUpChangedEvent = "OnPowerUpChangedEvent";
    public const string OnBonusGoalAchieved = "OnBonusGoalAchieved";
}
