/*
 * Names of achievement kinds. An obstacle whose map gives no unlock action asks for an item.
 */
public class AchievementConsts
{
    public enum BadgeType
    {
        Item,
    };
}
