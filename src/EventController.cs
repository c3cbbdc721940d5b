/*
 * Carries a game event as a name-to-value dictionary with its id under a reserved key, and prints
 * it to the Unity log.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventData
{
    public Dictionary<string, object> Data;

    private string EventIdKey = "EventId";

    public EventData(string eventId)
    {
        Data = new Dictionary<string, object>();
        Data[EventIdKey] = eventId;
    }

    public void Log()
    {
        // Needs the id entry set in the constructor to still be in Data; every other entry is
        // printed as key:value.
        string log = "Event: " + Data[EventIdKey] + "(";
        int i = 0;
        foreach (var item in Data)
        {
            i++;
            if (item.Key != EventIdKey)
            {
                log += item.Key + ":" + item.Value;
                if (i < Data.Count)
                    log += " ";
            }
        }
        log += ")";
        Debug.Log(log);
    }
}

public class EventController : MonoBehaviour
{
    public delegate void MethodContainer(EventData ob = null);

    private void Awake()
    {
   
    }
}
