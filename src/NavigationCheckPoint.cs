/*
 * Marker placed on the navigation mesh that names the arrival animation for each facing and the
 * upgrade that the point requires.
 */
using UnityEngine;

public class NavigationCheckPoint : MonoBehaviour {

    /// <summary>
    /// Zero means villagers walk straight on to another point; any other value is sent to the
    /// animator and used in the clip name.
    /// </summary>
    public int AnimationType;

    public float AnimationLenght;

    public string AnimTop;
    public string AnimTopRight;
    public string AnimRight;
    public string AnimDownRight;
    public string AnimDown;
    public string AnimDownLeft;
    public string AnimLeft;
    public string AnimTopLeft;

    public GameData.UpgradeName RequiredUpgrade;
}
