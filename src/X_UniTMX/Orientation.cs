/*
 * Declares a byte-sized map orientation, which has only Orthogonal, and the four tile render
 * orders.
 */
namespace X_UniTMX
{
    public enum Orientation : byte
    {
        Orthogonal = 0,
    };

    public enum RenderOrder : byte
    {
        Right_Down = 0,
        Right_Up = 1,
        Left_Down = 2,
        Left_Up = 3,
    };
}
