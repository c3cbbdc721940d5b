/*
 * Builds a name-to-sprite lookup from two parallel lists when the component wakes, then answers
 * lookups by name, returning null for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс, хранящий спрайты с доступом по имени
/// </summary>
public class SpritesKeeper : MonoBehaviour
{
    public List<Sprite> Sprites;

    public List<string> Names;

    private Dictionary<string, Sprite> Dict;

    void Awake()
    {
        Dict = new Dictionary<string, Sprite>();
        ReformKeeper();
    }

    public void ReformKeeper()
    {
        Dict.Clear();

        // Pairs entries by index up to the shorter list, so 5 sprites and 3 names give 3 entries;
        // a repeated name makes Add throw.
        int min = Mathf.Min(Sprites.Count, Names.Count);

        if (min == 0) { return; }

        for (int i = 0; i < min; i++)
        {
            Dict.Add(Names[i], Sprites[i]);
        }
    }

    public Sprite GetSprite(string name)
    {
        Sprite SpriteTemp = null;

        Dict.TryGetValue(name, out SpriteTemp);

        return SpriteTemp;
    }
}
