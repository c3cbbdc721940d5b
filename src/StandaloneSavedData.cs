/*
 * The snapshot of the settings that is saved: every profile, the per-level map statistics, the
 * selected profile's name, the profile list's scroll position and the versions it was written
 * with. ZPlayerSettings stores it as gzip-compressed JSON in PlayerPrefs.
 */
using System;

[Serializable]
public class StandaloneSavedData
{
    public ZPlayerSettings.DictUsers Users;
    public ZPlayerSettings.DictLevelsInfo LevelsInfo;
    public string CurrentUser;
    public float UserSelectionNormX;
    public float UserSelectionNormY;
    public int ApplicationVersion;
    public int StructureVersion;
}
