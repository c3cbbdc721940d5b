/*
 * Static helpers that return the calling method's name, find a descendant by name and roll a
 * percentage chance.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Runtime.CompilerServices;

public class HelperFunctions : MonoBehaviour
{
    /// <summary>
    /// NoInlining keeps this method as its own stack frame, so frame 1 is its caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetCurrentMethod()
    {
        StackTrace st = new StackTrace();
        StackFrame sf = st.GetFrame(1);

        return sf.GetMethod().Name;
    }

    public static GameObject GetChildGameObject(GameObject fromGameObject, string withName)
    {
        // Includes fromGameObject itself and skips inactive objects; the first match wins, and
        // null means no match.
        Transform[] ts = fromGameObject.GetComponentsInChildren<Transform>();
        foreach (var t in ts)
        {
            if (t.gameObject.name == withName)
            {
                return t.gameObject;
            }
        }

        return null;
    }

    public static bool GetEventWithChance(int percent)
    {
        // The int overload of Range excludes Consts.HUNDRED, so a percent at or below Consts.ONE
        // never succeeds.
        if (UnityEngine.Random.Range(Consts.ONE, Consts.HUNDRED) < percent)
        {
            return true;
        }
        return false;
    }
}
