/*
 * Serializable record of one tutorial hint, held in a list by TutorialsData and found there by Id;
 * Rotation defaults to -1 unless the asset sets another value.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialItem
{
    public string Id;
    public float X;
    public float Y;
    public bool IsArrow;
    public string Align;
    public string Type;
    public int Rotation = -1;
    public float Delay;
    public string Comment;
    public bool DestroyWithObject;
    public bool CloseOnAnyClick;
    public Vector2 Offset;
    public int HelpPageToOpen;
    public bool ShowHelpWindow;
    public string Name;
    public bool IgnoreClamp;
}
