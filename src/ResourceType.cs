/*
 * Lists the resource kinds with fixed values, Gold as 0 to Shield as 4.
 */
using UnityEngine;

public enum ResourceType
{
    Gold = 0,
    Wood = 1,
    Stone = 2,
    Powerup = 3,
    Shield = 4
}
