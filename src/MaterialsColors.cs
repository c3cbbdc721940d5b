/*
 * Shared input values of the board: the mouse buttons, as the board's mouse states number them
 * (0 acts, 1 cancels).
 */
public class MaterialsColors
{
    public enum EMouseButton
    {
        Left = 0,
        Right = 1,
    };
}
