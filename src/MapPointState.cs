/*
 * The states a level point on the map holds in MapPointData.State: 1 is the current level (the
 * first one starts so) and 2 a completed one.
 */
public static class MapPointState
{
    public const int COMPLETED = 2;
}
