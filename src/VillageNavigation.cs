/*
 * The village's walking routes: the NavigationCheckPoints under this object. A villager
 * (PersLocomotion) asks for its next point with the one it has just reached (null at first) and
 * gets another point picked at random among those it may use: a point that names an upgrade is
 * used only once that upgrade is built (progress 99). When no other point may be used, the
 * villager stays at the one it has.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillageNavigation : MonoBehaviour
{
    public NavigationCheckPoint GetRandomCheckPoint(NavigationCheckPoint previous)
    {
        List<NavigationCheckPoint> points = new List<NavigationCheckPoint>();
        foreach (NavigationCheckPoint point in GetComponentsInChildren<NavigationCheckPoint>())
        {
            if (point != previous && IsOpen(point))
            {
                points.Add(point);
            }
        }

        if (points.Count == 0)
        {
            return previous;
        }
        return points[Random.Range(0, points.Count)];
    }

    private bool IsOpen(NavigationCheckPoint point)
    {
        return point.RequiredUpgrade == GameData.UpgradeName.None
            || Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(point.RequiredUpgrade.ToString()) == 99;
    }
}
