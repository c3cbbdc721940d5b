/// <summary>
/// Pairs a drag axis, vertical or horizontal, with a forward or back direction along it; both enums
/// use 0 for none.
/// </summary>
public enum DragType
{
    DT_None,
    DT_Vertical,
    DT_Horizontal,
};

public enum DragDirection
{
    DD_None,
    DD_Forward,
    DD_Back,
};
