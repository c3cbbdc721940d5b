/// <summary>
/// The direction of a line blast across the board.
/// </summary>
public enum BlowLineType
{
    Horizontal,
    Vertical,
};
