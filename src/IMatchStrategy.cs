/*
 * Declares the match rules a board consults: selecting and swapping cells, finding current and
 * possible matches, choosing the next chip ids, blowing special chips, and hint and no-more-move
 * checks.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMatchStrategy
{
    //----------------------------------------------------------------
    bool CheckPowerUpChips(MatchBoard board, List<Cell> aCell);
    /// <summary>
    /// Results go into the caller's aCell list instead of a return value; bTestCheck is optional
    /// and is false when left out.
    /// </summary>
    void GetMachedCells(MatchBoard board, List<Cell> aCell, bool bTestCheck = false);
    void CheckBoard(MatchBoard board, List<Cell> aDelCell);
    int GetNextChip(MatchBoard board, int areaIndex);
    bool CanSelect(MatchBoard board, Cell cell);
    bool CanSwap(MatchBoard board, Cell cell1, Cell cell2);
    int GetNextChipId(MatchBoard board, int xPos, int yPos, int areaIndex);
    void Update(MatchBoard board, float dt);
    void BlowSpecialChips(MatchBoard board, List<Cell> aCell);
    void GetCanMatch(MatchBoard board, List<Cell> aCell, Vector4 rect, bool mark = false);
    void SetCheckNoMoreMove(bool value);
    void ResetHintValue();
}
