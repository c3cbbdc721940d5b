/*
 * Game-wide named values. MAP_LEVEL_STATE is a level point's state as MapPointData.State keeps it
 * (an int): the first level starts CURRENT (UserData.SetDefMapData sets 1), and a State below
 * COMPLETED is a level not yet completed (UserData reads State < 2).
 */
public class GameConsts
{
    public enum MAP_LEVEL_STATE
    {
        LOCKED,
        CURRENT,
        COMPLETED
    }
}
