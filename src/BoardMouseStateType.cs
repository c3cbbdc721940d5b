/// <summary>
/// Names the board's mouse states: none, matching chips, and placing a power-up.
/// </summary>
public enum BoardMouseStateType
{
    BMST_None,
    BMST_Matching,
    BMST_PowerUp,
};
