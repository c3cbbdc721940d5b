/*
 * Holds the tutorial hint list as a project asset and looks up one hint by its Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable object for Tutorials
/// </summary>
[CreateAssetMenu(fileName = "TutorialsData", menuName = "CreateTutorialsData", order = 3)]
public class TutorialsData : ScriptableObject
{
    public List<TutorialItem> Tutorials;

    /// <summary>
    /// Matches Id ignoring letter case, for example "Intro" finds "INTRO"; when nothing matches it
    /// returns a fresh item with default fields rather than null.
    /// </summary>
    public TutorialItem GetTutorialItem(string tutorialName)
    {
        foreach (TutorialItem item in Tutorials)
        {
            if (item.Id.ToLower().Equals(tutorialName.ToLower()))
            {
                return item;
            }
        }

        return new TutorialItem();
    }
}
