/// <summary>
/// Lists three refresh kinds, RT_None, RT_Normal and RT_Humman, which IBoardStrategy.OnMatch
/// receives.
/// </summary>
public enum RefreshType
{
    RT_None,
    RT_Normal,
    RT_Humman,
};
