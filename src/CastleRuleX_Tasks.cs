/// <summary>
/// Holds serializable data for one castle-puzzle rule: a cell shape, up to two rule types, three
/// item ids and a float X, Y position.
/// </summary>
[System.Serializable]
public enum ERuleShape
{
    CRSH_Horizontal_2 = 0,

    CRSH_Vertical_2,
    CRSH_Diagonal_2,
    CRSH_Horizontal_3,
    CRSH_Vertical_3,
    CRSH_Hor_Vert,
    CRSH_Vert_Hor,
}

[System.Serializable]
public enum ERuleType
{
    /// <summary>
    /// CR_None is -1, so it stays apart from the real rule types, which count up from 0.
    /// </summary>
    CR_None = -1,

    CR_Left1 = 0,
    CR_Left2,
    CR_LeftHZ,
    CR_NotSameRow,
    CR_Above1,
    CR_Above2, 
    CR_AboveHZ,
    CR_NotSameColumn,
    CR_Adjacent,
}

[System.Serializable]
public struct CastleRuleData
{
    public ERuleShape RuleShape;
    public ERuleType RuleType_A;
    public ERuleType RuleType_B;
    public int Item_A;
    public int Item_B;
    public int Item_C;
    public float X;
    public float Y;
}
