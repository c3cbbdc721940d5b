/*
 * Declares the hooks a board strategy implements: init and uninit, a per-frame Update given
 * elapsed time, match handling, value events keyed by BoardValueType, and level completion.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using Firebase;
using Firebase.Analytics;


using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ionic.Zlib;

public interface IBoardStrategy
{
    void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell);
    void Update(MatchBoard board, float dt);

    void OnInit(MatchBoard board);
    void OnUnInit();
    void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos);
    void OnLevelComplete(MatchBoard board);
};
