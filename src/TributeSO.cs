/*
 * Serializable asset data listing, for each upgrade, the items and amounts demanded as tribute and
 * the reward given for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TributeItem
{
    public string Name;
    public int Amount;
}

[Serializable]
public class TributeElement
{
    public string UpgradeName;
    public GameData.UpgradeName Name;
    public List<TributeItem> RequiredItems;
    public int Reward;
}


public class TributeSO : ScriptableObject
{
    public List<TributeElement> TributeItems;
}
