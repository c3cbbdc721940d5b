/*
 * Lists the side-puzzle kinds; None is -1, so Glyphs is 0 and Castle is 6.
 */
using UnityEngine;

public enum EMinigameType
{
    None = -1,

    Glyphs = 0,
    LockPicking,
    LightCave,
    WirePuzzle,
    MoveWater,
    BridgeBuilder,
    Castle
};
