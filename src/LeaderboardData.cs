/*
 * Holds one leaderboard row: ids, name, points, avatar, rank Place and whether it is the player.
 */
using UnityEngine;

public struct LeaderboardData
{
    public int UniqueId;
    public string FacebookId;
    public string Name;
    public int Points;
    public int AvatarId;
    public bool IsPlayer;
    public int Place;
};
