/*
 * Holds a serializable upgrade entry: name, type, icon, an array of prices, a panel offset, and a
 * bonus type with its amount.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public struct UpgradeItem
{
    public string Name;
    public GameData.UpgradeName Type;
    public Sprite Icon;
    public int[] Price;
    public Vector2 PanelOffset;
    public GameData.UpgradeBonus BonusType;
    public int BonusAmount;
};
