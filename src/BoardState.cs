/*
 * Board states by their working names: BS_Work is the state in which the player plays the board.
 */
public static class BoardState
{
    public const GameBoardState BS_Work = GameBoardState.GBS_Normal;
}
