/*
 * Asset table that gives the name, localisation text id and icon for each upgrade bonus type,
 * looked up by the bonus type enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable object for Unit Bonuses
/// </summary>
public class BonusesSO : ScriptableObject
{
    [Serializable]
    public struct BonusItem
    {
        public string Name;
        public GameData.UpgradeBonus Type;
        public string LocalerTextID;
        public Sprite Icon;
    }

    public List<BonusItem> BonusItems;

    /// <summary>
    /// Linear search that returns the first entry whose Type matches; repeated types after the
    /// first are never reached.
    /// </summary>
    public BonusItem GetBonus(GameData.UpgradeBonus bonusType)
    {
        for (int i = 0; i < BonusItems.Count; i++)
        {
            if (BonusItems[i].Type == bonusType)
            {
                return BonusItems[i];
            }
        }

        // When nothing matches, it logs a warning and falls back to the first entry instead of
        // failing.
        Debug.LogWarning("BonusData not found; " + bonusType.ToString());

        return BonusItems[0];
    }
}
