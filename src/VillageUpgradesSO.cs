/*
 * Asset that holds the village upgrade definitions, with lookup by type and a price update by
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillageUpgradesSO : ScriptableObject
{
    public List<UpgradeItem> UpgradeItems;

    /// <summary>
    /// Returns the first item whose Type matches; when none does, it logs a warning and returns the
    /// first item, so the list must not be empty.
    /// </summary>
    public UpgradeItem GetUpgrade(GameData.UpgradeName upgradeName)
    {
        for (int i = 0; i < UpgradeItems.Count; i++)
        {
            if (UpgradeItems[i].Type == upgradeName)
            {
                return (UpgradeItems[i]);
            }
        }
        Debug.LogWarning("UpgradeData not found; " + upgradeName.ToString());
        return UpgradeItems[0];
    }

    /// <summary>
    /// Matches the name without regard to case and updates only the first match. The item is
    /// written back to the list, so the list holds the new price whether UpgradeItem is a struct or
    /// a class.
    /// </summary>
    public void UpdatePrice(string upgradeName, int gold, int wood, int stone)
    {
        for (int i = 0; i < UpgradeItems.Count; i++)
        {
            if (UpgradeItems[i].Name.ToLower() == upgradeName.ToLower())
            {
                var item = UpgradeItems[i];
                item.Price = new int[3] { gold, wood, stone };
                UpgradeItems[i] = item;
                break;
            }
        }
    }
}
