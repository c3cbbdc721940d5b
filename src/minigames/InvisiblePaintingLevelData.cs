/*
 * Invisible painting level asset: a FieldSize x FieldSize picture, room for DigitsSize clues a
 * line, the field's offset (Dx, Dy) and the cells with whether each is painted in the picture.
 * DigitsSize must hold the most runs of any line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace minigames
{
    [CreateAssetMenu(fileName = "InvisiblePaintingLevel_", menuName = "Minigames/InvisiblePaintingLevel", order = 1)]
    public class InvisiblePaintingLevelData : ScriptableObject
    {
        public int FieldSize;
        public int DigitsSize;
        public int Dx;
        public int Dy;
        public List<InvisiblePaintingSlotData> Slots = new List<InvisiblePaintingSlotData>();
    }
}
