/*
 * Component that tags a blocker object with its tile type.
 */
using UnityEngine;

public class Blocker : MonoBehaviour
{
    public TileType BlockerType;
}
