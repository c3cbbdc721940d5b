/*
 * Asset holding named dialogues that are looked up by exact name.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialoguesSO : ScriptableObject
{
  
    public List<Dialogue> Dialogues;

    /// <summary>
    /// The name comparison is case-sensitive; it returns null when no dialogue has that name.
    /// </summary>
    public Dialogue GetDialogue(string dialogueName)
    {
        Dialogue item = null;

        for (int i = 0; i < Dialogues.Count; i++)
        {
            if (Dialogues[i].Name == dialogueName)
            {
                item = Dialogues[i];
                break;
            }
        }

        return item;
    }
}
