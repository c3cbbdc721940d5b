/// <summary>
/// What a board's pause holds back: nothing, the player's input, the running actions, or the
/// refresh, match rules and strategies.
/// </summary>
public enum BoardPauseType
{
    BPT_None,
    BPT_Input,
    BPT_Actions,
    BPT_Strategys,
};
