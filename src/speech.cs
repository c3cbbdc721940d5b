/*
 * Holds one dialogue line as strings (text, bubble size, speaker, side, portrait, quest and
 * reward) plus an integer place.
 */
using UnityEngine;

using System;


using Random = System.Random;
using UnityEngine.UI;
using TMPro;


public struct Speech
{
    public string text;
    public string bubbleSize;
    public string add;
    public string speaker;
    public string side;
    public string portrait;
    public int place;
    public string quest;
    public string reward;
};
