/*
 * Serializable script for one dialogue, an ordered list of speeches that each carry a speaker, a
 * command, a text parameter and a screen slot.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class Dialogue {

    /// <summary>
    /// Two slots on each side, each with a normal and a conversed variant; None is -1.
    /// </summary>
    public enum SpeakerPlace
    {
        None = -1,
        Left0Normal = 0,
        Left0Conversed,
        Left1Normal,
        Left1Conversed,        
        Right0Normal,
        Right0Conversed,
        Right1Normal,
        Right1Conversed
    }

    public enum CommandType
    {
        None = -1,
        ShowSpeaker = 0,
        HideSpeaker,
        ShowText,    
        Rune,    
        Runescroll,                          
        Scroll,                         
        Sound,
        FallDown
    }

    /// <summary>
    /// An extra command run alongside a speech after its Delay.
    /// </summary>
    [Serializable]
    public struct Subcommand
    {
        public CommandType Command;
        public float Delay;
    }

    [Serializable]
    public struct Speech
    {
        public string Speaker;
        public CommandType Command;
        public string Parameter;
        public SpeakerPlace Place;
        public List<Subcommand> Subcommands;
    }

    public string Name;
    public List<Speech> Speeches;
}
