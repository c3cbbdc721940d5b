/*
 * Lists the chest kinds: TCT_ItemKey is 0 and TCT_PuzzleGame is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public enum TreasureChestType
{
    TCT_ItemKey,

    TCT_PuzzleGame
};
