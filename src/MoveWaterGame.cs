/*
 * Lists the board states (normal, failed, won, start animation, blowing all before finish, level
 * start animation, unloading) and the level kinds Normal, Challenge and Cave.
 */
using UnityEngine;
using System;

using Random = System.Random;

using UnityEngine.UI;
using minigames;

public enum GameBoardState
{
    GBS_Normal,
    GBS_Failed,
    GBS_Win,
    GBS_PlayStartAnim,
    GBS_BlowingAllBeforeFinish,
    GBS_StartLevelAnimation,
    GBS_Unloading,
};

public enum LevelType
{
    Normal,
    Challenge,
    Cave,
}
