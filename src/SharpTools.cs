/*
 * Small list helpers: Shuffle puts a list in a random order in place.
 */
using System.Collections.Generic;

public static class SharpTools
{
    /// <summary>
    /// Fisher-Yates shuffle with Unity's random numbers.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
