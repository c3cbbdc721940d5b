/*
 * ZPlayerSettings holds every profile, the per-level map statistics and the selected profile in
 * memory. Load and LoadLocal read one gzip-compressed JSON string from PlayerPrefs and raise its
 * structure version one step at a time through UpgradeSavedData. They then select the saved
 * profile, and selecting a profile also applies its volume settings. Save and SaveLocal copy the
 * same fields into a StandaloneSavedData snapshot and write it back under the same key. Most other
 * members read or change the current User, so one profile must be selected before they are called.
 */
using SimpleJSON;

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

using Random = UnityEngine.Random;

public sealed class ZPlayerSettings
{
    /// <summary>
    /// Static and read once from Consts.APP_VERSION, so every instance shares the same value.
    /// </summary>
    public static int SettingsVersion = Consts.APP_VERSION;

    /// <summary>
    /// Non-generic subclasses of SerializableDictionary give JsonUtility a concrete type for each
    /// dictionary that gets saved.
    /// </summary>
    [Serializable]
    public class DictUsers : SerializableDictionary<string, UserData> { }
    [Serializable]
    public class DictLevelsInfo : SerializableDictionary<int, MatchLevelInfo> { }
    [Serializable]
    public class DictAvailableCursors : SerializableDictionary<string, CursorData> { }
    /// <summary>
    /// The selected profile, taken from Users by ChangeUser. It stays null from construction until
    /// a profile is chosen, so Save or SaveLocal called before then fails on User.Name.
    /// </summary>
    public UserData User;
    /// <summary>
    /// Keyed by profile name. AddUser stores each new profile under the same string it puts in
    /// UserData.Name.
    /// </summary>
    public DictUsers Users;
    /// <summary>
    /// Keyed by level number, and filled from loaded map data by OnMapLoadComplete.
    /// </summary>
    public DictLevelsInfo LevelsInfo;

    /// <summary>
    /// Serialized custom crusors variations data dictionary
    /// </summary>
    public DictAvailableCursors AvailableCursors;

    /// <summary>
    /// Position of user custom cursor
    /// </summary>
    public Vector2 UserSelectionNorm;

    /// <summary>
    /// Starts with empty dictionaries and no selected user. A Load or ResetSettings call must come
    /// next before anything touches User.
    /// </summary>
    public ZPlayerSettings()
    {
        User = null;
        Users = new DictUsers();
        LevelsInfo = new DictLevelsInfo();
        UserSelectionNorm = new Vector2(0f, 0f);
        AvailableCursors = new DictAvailableCursors();
    }

    /// <summary>
    /// Behaves like Load, but also sets GameManager.LocalSettingsLoaded once a stored save has been
    /// processed.
    /// </summary>
    public void LoadLocal()
    {
        if (PlayerPrefs.HasKey(Consts.APP_NAME))
        {
            string strSettings = PlayerPrefs.GetString(Consts.APP_NAME);
            StandaloneSavedData sData = null;
            string decompressedJSON = string.Empty;
            // A corrupt or non-gzip string throws here and is only logged. sData stays null, so
            // LoadSettingsFromSavedData falls back to fresh settings.
            try
            {
                decompressedJSON = GZipHelper.Decompress(strSettings);
                sData = JsonUtility.FromJson<StandaloneSavedData>(decompressedJSON);
            }
            catch (Exception e)
            {
                Debug.Log("SETTING: Error parsing local saved settings object.\n" + e.Message);
            }
            LoadSettingsFromSavedData(sData, ref decompressedJSON);
            // On a first run this flag is set by the nested LoadLocal call that the save callback
            // makes, not by the outer call.
            Singleton<GameManager>.Instance.LocalSettingsLoaded = true;
        }
        else
        {
            Debug.Log("SETTINGS: No saved settings found. Creating new settings.");
            // First run: a fresh default profile is written, and then the method calls itself
            // through the callback. Save invokes the callback synchronously with true, so the
            // second pass finds the key and takes the branch above.
            ResetSettings();
            UnityAction<bool> callback = (bool success) =>
            {
                if (success)
                {
                    LoadLocal();
                }
                else
                {
                    Debug.LogError("Success=false");
                }
            };
            Save(callback);
        }
    }

    /// <summary>
    /// Same flow as LoadLocal without setting GameManager.LocalSettingsLoaded. A missing key
    /// creates and saves defaults, then reloads through the save callback.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey(Consts.APP_NAME))
        {
            string strSettings = PlayerPrefs.GetString(Consts.APP_NAME);
            StandaloneSavedData sData = null;
            string decompressedJSON = string.Empty;
            try
            {
                decompressedJSON = GZipHelper.Decompress(strSettings);
                sData = JsonUtility.FromJson<StandaloneSavedData>(decompressedJSON);
            }
            catch (Exception e)
            {
                Debug.Log("SETTING: Error parsing local saved settings object.\n" + e.Message);
            }
            LoadSettingsFromSavedData(sData, ref decompressedJSON);
        }
        else
        {
            Debug.Log("SETTINGS: No saved settings found. Creating new settings.");
            ResetSettings();
            UnityAction<bool> callback = (bool success) =>
            {
                if (success)
                {
                    Load();
                }
                else
                {
                    Debug.LogError("Success=false");
                }
            };
            Save(callback);
        }
    }

    /// <summary>
    /// Applies a parsed snapshot to this object. A null snapshot means there was no usable save and
    /// produces fresh default settings. The JSON text is passed by reference because some upgrade
    /// steps read the raw text alongside the typed object.
    /// </summary>
    public void LoadSettingsFromSavedData(StandaloneSavedData sData, ref string decompressedJSON)
    {
        if (sData != null)
        {
            // "Major" version number loaded from the saved data is bigger than Consts.APP_VERSION
            if (sData.ApplicationVersion > Consts.APP_VERSION)
            {
                Debug.LogError("New version avialable. Please update the application.");
            }

            // Each UpgradeSavedData call advances StructureVersion by one step. For example, a
            // save at 50 goes to 84, then 85, 86 and 87 until it reaches
            // Consts.SETTINGS_STRUCTURE_VERSION.
            while (sData.StructureVersion < Consts.SETTINGS_STRUCTURE_VERSION)
            {
                UpgradeSavedData(ref sData, ref decompressedJSON);
            }

            Users = sData.Users;
            LevelsInfo = sData.LevelsInfo;
            // Must run after Users is replaced, because ChangeUser looks the name up in Users. It
            // also reapplies that profile's volumes.
            ChangeUser(sData.CurrentUser);
            UserSelectionNorm = new Vector2(sData.UserSelectionNormX, sData.UserSelectionNormY);
            // A Casino progress of 0 or more means the upgrade is unlocked. In that case the
            // profile's ShowReminderOnExit flag is inverted on every load and copied into
            // GameManager.isNeedReminder. With no progress, both are forced to false.
            if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") >= 0)
            {
                Singleton<GameManager>.Instance.Settings.User.ShowReminderOnExit = !Singleton<GameManager>.Instance.Settings.User.ShowReminderOnExit;
                Singleton<GameManager>.Instance.isNeedReminder = Singleton<GameManager>.Instance.Settings.User.ShowReminderOnExit;
            }
            else
            {
                Singleton<GameManager>.Instance.Settings.User.ShowReminderOnExit = false;
                Singleton<GameManager>.Instance.isNeedReminder = false;
            }
        }
        else
        {
            ResetSettings();
            Debug.Log("SETTINGS: Error loading StandaloneSavedData, creating new settings.");
        }

        sData = null;
    }

    private void PatchJsonSavedData(ref StandaloneSavedData sData, ref string strData)
    {
        var settings = JSON.Parse(strData);

        int structVersion = settings["StructureVersion"].AsInt;
    }

    /// <summary>
    /// Performs exactly one migration step per call, chosen by the current StructureVersion, and
    /// writes the new version into the data so the caller's loop moves forward.
    /// </summary>
    private void UpgradeSavedData(ref StandaloneSavedData data, ref string strData)
    {
        // Any version below 84 jumps straight to 84 with no data changes.
        if (data.StructureVersion < 84)
        {
            data.StructureVersion = 84;
        }
        else if (data.StructureVersion ==84)
        {
            DictUsers newUsers = new DictUsers();
            foreach (KeyValuePair<string, UserData> user in data.Users)
            {
                UserData value = user.Value;
                // Profiles below level 7 that hold a mid-level save other than level 1 have that
                // saved session discarded. The map flag, saved data and minigame progress are
                // reset, so the level restarts.
                if (value.CurrentLevelNumber < 7)
                {
                    if ((value.IsLevelSaved) && (value.CurrentLevelNumber != 1))
                    {
                        value.EyeBallMapOpened = false;
                        value.IsLevelSaved = false;
                        value.IsLevelFinished = false;
                        value.SavedLevel = -1;
                        value.SavedActiveLevelData = null;
                        value.SavedActiveLevelData = new SavedLevelData();
                        value.InGameMinigamesProgress.Clear();
                    }
                }
                else
                {
                    // Profiles at level 7 or higher have their level counters, and a saved level if
                    // any, shifted up by two. For example, CurrentLevelNumber 10 becomes 12 and
                    // LevelsCompleted 9 becomes 11.
                    value.CurrentLevelNumber += 2;
                    value.LevelsCompleted += 2;
                    if (value.SavedLevel != -1)
                        value.SavedLevel += 2;
                }

                // Profiles whose random level list has fewer than 42 entries get levels 41 and 42
                // appended, and randomIndex moves forward by the two added entries.
                if (value.randomlevels.Count < 42)
                {
                    value.randomlevels.Add(41);
                    value.randomlevels.Add(42);
                    value.randomIndex += 2;
                }

                newUsers.Add(user.Key, value);
            }

            data.Users = newUsers;
            data.StructureVersion = 85;

        }
        else if (data.StructureVersion == 85)
        {
            DictUsers newUsers = new DictUsers();
            foreach (KeyValuePair<string, UserData> user in data.Users)
            {
                UserData value = user.Value;
                // Version 85 to 86 turns AlwaysMode off for every profile.
                value.AlwaysMode = false;
                newUsers.Add(user.Key, value);
            }

            data.Users = newUsers;
            data.StructureVersion = 86;
        }
        else if (data.StructureVersion == 86)
        {
            // Property names of the seven per-cell booleans as they appear in the raw saved JSON.
            // They are read by name here rather than through the typed CellSaveData.
            string fieldVisible = "Visible",
            fieldUnderBlocker = "ContainsUnderBlockerTile",
            fieldLocked = "Locked",
            fieldEnabled = "Enabled",
            fieldObstacle = "ContainsObstacleArt",
            fieldMiniMap = "VisibleOnMiniMap",
            fieldGlowEffct = "GlowEffect";

            // The serialized dictionaries are stored as parallel _keys and _values arrays, so a
            // profile's data sits at the same index in _values as its name does in _keys.
            string keysField = "_keys", valuesField = "_values",
                fieldSavedData = "SavedActiveLevelData",
                fieldCells = "Cells", users = "Users";

            DictUsers newUsers = new DictUsers();
            var jsonSavedData = JSON.Parse(strData)[users];

            foreach (KeyValuePair<string, UserData> user in data.Users)
            {
                UserData value = user.Value;
                if (value.SavedActiveLevelData != null && value.SavedActiveLevelData != null && value.SavedActiveLevelData.Cells != null)
                {
                    //Find username id keys array
                    int usernamePos = -1;
                    // Looks up the profile by its Name field within the serialized Users._keys
                    // array. The matching index then addresses that profile's entry in _values.
                    for (int n = 0; n < jsonSavedData[keysField].Count; n++)
                    {
                        if (jsonSavedData[keysField][n].Value == value.Name)
                        {
                            usernamePos = n;
                            break;
                        }
                    }
                    
                    if (usernamePos != -1)
                    {
                        SavedLevelData.DictCells cellConverted = new SavedLevelData.DictCells();

                        int cellDataPos = 0;
                        // Cells are paired with the JSON purely by position. The n-th enumerated
                        // cell takes the n-th entry of the serialized Cells._values array, so both
                        // must share the same order.
                        foreach (KeyValuePair<int, CellSaveData> c in value.SavedActiveLevelData.Cells)
                        {
                            CellSaveData cellData = new CellSaveData();
                            cellData = c.Value;
                            var cellFrom = jsonSavedData[valuesField][usernamePos][fieldSavedData][fieldCells][valuesField][cellDataPos];

                            // Builds a seven-character flag string, one Consts.TRUE or
                            // Consts.FALSE per boolean, in the fixed order Visible, UnderBlocker,
                            // Locked, Enabled, Obstacle, MiniMap, Glow. CellSaveData.SetSV
                            // receives it.
                            StringBuilder sb = new StringBuilder();
                            sb.Append(cellFrom[fieldVisible].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldUnderBlocker].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldLocked].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldEnabled].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldObstacle].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldMiniMap].AsBool ? Consts.TRUE : Consts.FALSE);
                            sb.Append(cellFrom[fieldGlowEffct].AsBool ? Consts.TRUE : Consts.FALSE);
                            cellData.SetSV(sb.ToString());

                            cellConverted.Add(c.Key, cellData);
                            cellDataPos++;
                        }
                        value.SavedActiveLevelData.Cells = cellConverted;
                    }
                    else
                    {
                        Debug.LogError("Structure convertation error: username undefined ot not found!");
                    }
                }
                newUsers.Add(user.Key, value);
                data.Users = newUsers;
            }

            data.StructureVersion = 87;
        }
    }

    /// <summary>
    /// Snapshots the profiles, level info, selected user name and cursor position, stamps the
    /// current app and structure versions, then gzip-compresses the JSON into PlayerPrefs. The
    /// callback always runs synchronously with true before the method returns.
    /// </summary>
    public void Save(UnityAction<bool> callback, bool isExitSave = false, bool force = false)
    {
        StandaloneSavedData sData = new StandaloneSavedData();
        sData.Users = Users;
        sData.LevelsInfo = LevelsInfo;
        sData.CurrentUser = User.Name;
        sData.UserSelectionNormX = UserSelectionNorm.x;
        sData.UserSelectionNormY = UserSelectionNorm.y;
        sData.ApplicationVersion = Consts.APP_VERSION;
        sData.StructureVersion = Consts.SETTINGS_STRUCTURE_VERSION;

        string strJSON = JsonUtility.ToJson(sData);
        string compressedJSON = GZipHelper.Compress(strJSON);
        PlayerPrefs.SetString(Consts.APP_NAME, compressedJSON);
        PlayerPrefs.SetString(Consts.APP_NAME, compressedJSON);
        // Stored separately from the compressed blob, under the key "SettingsVersion".
        PlayerPrefs.SetInt("SettingsVersion", Consts.APP_VERSION);
        // Flushes PlayerPrefs to disk right away instead of waiting for the application to quit.
        PlayerPrefs.Save();
        callback(true);
    }

    /// <summary>
    /// Writes the same compressed snapshot as Save, with no callback.
    /// </summary>
    public void SaveLocal()
    {
        StandaloneSavedData sData = new StandaloneSavedData();
        sData.Users = Users;
        sData.LevelsInfo = LevelsInfo;
        sData.CurrentUser = User.Name;
        sData.UserSelectionNormX = UserSelectionNorm.x;
        sData.UserSelectionNormY = UserSelectionNorm.y;
        sData.ApplicationVersion = Consts.APP_VERSION;
        sData.StructureVersion = Consts.SETTINGS_STRUCTURE_VERSION;

        string strJSON = JsonUtility.ToJson(sData);
        string compressedJSON = GZipHelper.Compress(strJSON);
        PlayerPrefs.SetString(Consts.APP_NAME, compressedJSON);
        PlayerPrefs.SetInt("SettingsVersion", Consts.APP_VERSION);
        PlayerPrefs.Save();
    }

    public void ResetSettings()
    {
        // Wiping all PlayerPrefs happens only when cheats are enabled. Otherwise only the
        // in-memory data is cleared, and the old stored string stays until the next save
        // overwrites it.
        if (MatchCheats.IsCheatEnabled)
        {
            PlayerPrefs.DeleteAll();
        }

        Users.Clear();
        LevelsInfo.Clear();

        // AddUser must run before ChangeUser, because ChangeUser reads Users["default"]. Selecting
        // "default" also skips the IAP initialisation in ChangeUser.
        AddUser("default");
        ChangeUser("default");
    }

    /// <summary>
    /// Records the counts, scores and fewest-moves data from a loaded map under its level number,
    /// replacing any earlier entry for that level.
    /// </summary>
    private void OnMapLoadComplete(MatchMapDataLoader mapData)
    {
        MatchLevelInfo matchLevelInfo = new MatchLevelInfo();
        matchLevelInfo.ResourseVeinsCount = mapData.ResourseVeinsCount;
        matchLevelInfo.RocksCount = mapData.RocksCount;
        matchLevelInfo.GroundTilesCount = mapData.GroundTilesCount;
        matchLevelInfo.TreasureChestsCount = mapData.TreasureChestsCount;
        matchLevelInfo.CratesAndDirts = mapData.CratesAndDirts;
        matchLevelInfo.LevelType = mapData.LevelType;
        matchLevelInfo.Scores = mapData.Scores;
        matchLevelInfo.LevelNumber = mapData.LevelNumber;
        matchLevelInfo.FewestMoves = mapData.FewestMoves;
        matchLevelInfo.IsGoldChest = mapData.IsGoldChest;

        LevelsInfo[mapData.LevelNumber] = matchLevelInfo;
    }

    /// <summary>
    /// A name already held by any profile returns at once, without creating a profile or sending an
    /// analytics event.
    /// </summary>
    public void AddUser(string name)
    {
        foreach (KeyValuePair<string, UserData> keyValuePair in Users)
        {
            if (keyValuePair.Value.Name == name)
            {
                return;
            }
        }

        UserData userData = new UserData();
        userData.Name = name;
        userData.SetDefaults();
        Users[name] = userData;

        // The name decides which progression event the analytics wrapper receives: "default" marks
        // the first open, and any other name marks a chosen avatar.
        if (name == "default")
        {
            MelvedexAnalyticsWrapper.SimpleProgression("tutorial_first_open");
        }
        else
        {
            MelvedexAnalyticsWrapper.SimpleProgression("tutorial_avatar_chosen");
        }
    }

    public void RemoveUser(string name)
    {
        // Removing a name that is not present has no effect. The User reference is not cleared
        // even if it pointed to the removed profile.
        Users.Remove(name);
    }

    public void ChangeUser(string name)
    {
        // The name must be a key of Users, otherwise the dictionary indexer throws. The previous
        // selection stays in place when it throws.
        User = Users[name];

        if (name != "default")
        {
            Singleton<MelvedexIAPManager>.Instance.Init();
        }
        SetMusicVolume(User.MusicVolume);
        SetSoundVolume(User.SoundVolume);
        SetVoiceVolume(User.VoiceVolume);
        // A stored login time later than the current clock, for example after the device clock was
        // moved back, is clamped to now.
        if (User.lastLoginDateTicks > DateTime.Now.Ticks)
        {
            Debug.LogWarning("Last login time > current time");
            User.lastLoginDateTicks = DateTime.Now.Ticks;
        }
    }
    /// <summary>
    /// Case-sensitive linear search over the enum names. A string that matches none of them returns
    /// UpgradeName.None.
    /// </summary>
    public GameData.UpgradeName GetUpgradeTypeByName(string strName)
    {
        foreach (GameData.UpgradeName item in Enum.GetValues(typeof(GameData.UpgradeName)))
        {
            if (item.ToString() == strName)
            {
                return item;
            }
        }

        return GameData.UpgradeName.None;
    }

    /// <summary>
    /// Progress values: -1 means not unlocked, 0 means unlocked, and 99 means fully upgraded.
    /// "BuyAllUpgrades" is not stored, so it is derived: 99 when every upgrade is at 99, otherwise
    /// -1.
    /// </summary>
    public int GetUpgradeProgress(string id)
    {
        if (id == "BuyAllUpgrades")
        {
            if (IsFullyUpgradeRivermoor())
            {
                return 99;
            }
        }
        else if (User.UpgradesProgress.ContainsKey(id))
        {
            return User.UpgradesProgress[id];
        }

        return -1;
    }

    /// <summary>
    /// Counts the stored upgrades at the full value 99, reading the GameManager's settings user
    /// rather than this instance's field.
    /// </summary>
    public int GetUpgradeProgressCount()
    {
        int num = 0;
        foreach (var item in Singleton<GameManager>.Instance.Settings.User.UpgradesProgress)
        {
            if (item.Value == 99)
                num++;
        }

        return num;
    }

    public void SetUpgradeProgress(string id, int state)
    {
        User.UpgradesProgress[id] = state;
    }

    /// <summary>
    /// True once every real upgrade has any entry at all, including 0. It does not check how far
    /// each upgrade has progressed.
    /// </summary>
    public bool IsAllUpgradesUnlocked()
    {
        foreach (GameData.UpgradeName item in Enum.GetValues(typeof(GameData.UpgradeName)))
        {
            if (item != GameData.UpgradeName.None && !User.UpgradesProgress.ContainsKey(item.ToString()))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stricter than IsAllUpgradesUnlocked: every upgrade except None must be at 99. It logs and
    /// stops at the first one that is not.
    /// </summary>
    public bool IsFullyUpgradeRivermoor()
    {
        foreach (GameData.UpgradeName item in Enum.GetValues(typeof(GameData.UpgradeName)))
        {
            if (item != GameData.UpgradeName.None && GetUpgradeProgress(item.ToString()) != 99)
            {
                Debug.Log(item.ToString());
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Passing a null texture restores the system default cursor.
    /// </summary>
    public void SetCustomCursor()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
    /// <summary>
    /// The name must be a key of AvailableCursors, otherwise the lookup throws.
    /// </summary>
    public void SetCustomCursorForce(string cursorName)
    {
        CursorData data = AvailableCursors[cursorName];
        Cursor.SetCursor(data.Texture, data.HotSpot, data.CursorMode);
    }
    public void RefreshCursor()
    {
        SetCustomCursor();
    }

    /// <summary>
    /// Each volume setter stores the value on the current profile, so it is saved with it. Music
    /// and sound are also pushed to MusicManager, while voice is only stored.
    /// </summary>
    public void SetMusicVolume(float fVolume)
    {
        User.MusicVolume = fVolume;
        MusicManager.setMusicVolume(fVolume, 0f);
    }

    public void SetSoundVolume(float fVolume)
    {
        User.SoundVolume = fVolume;
        MusicManager.setSoundVolume(fVolume);
    }

    public void SetVoiceVolume(float fVolume)
    {
        User.VoiceVolume = fVolume;
    }

    public void SetAutoDialogs(bool isAutoDialogs)
    {
        User.AutoDialogs = isAutoDialogs;
    }

    public void SetTutorials(bool isTutorials)
    {
        User.Tutorials = isTutorials;
    }

    /// <summary>
    /// The flag is stored inverted: passing true sets AlwaysMode to false.
    /// </summary>
    public void SetMode(bool mode)
    {
        User.AlwaysMode = !mode;
    }
    public void SetTimedMode(bool mode)
    {
        User.TimedMode = mode;
    }

    /// <summary>
    /// Chooses the tribute in progress. If the player's current tribute is named "empty", the entry
    /// at the player's tribute count in the tribute table is used instead. Any item held below its
    /// required amount gives false, and an empty requirement list gives true.
    /// </summary>
    public bool IsAllItemsCollected()
    {
        bool result = true;
        TributeElement currentTribute = new TributeElement();

        if (Singleton<GameManager>.Instance.Player.currentTribute.UpgradeName == "empty")
        {
            currentTribute = Singleton<GameManager>.Instance.GameData.TributesData.TributeItems[Singleton<GameManager>.Instance.Player.TributesCount];
        }
        else
        {
            currentTribute = Singleton<GameManager>.Instance.Player.currentTribute;
        }

        foreach (var item in currentTribute.RequiredItems)
        {
            if (User.GetItemsCount(item.Name) < item.Amount)
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// While the player's tribute count is within Consts.MAX_UPGRADES, tries to unlock an upgrade
    /// tied to a paid tribute. Past that limit, it pays out any pending gem reward instead.
    /// </summary>
    public void CheckNewUpgrade()
    {
        if (Singleton<GameManager>.Instance.Player.TributesCount <= Consts.MAX_UPGRADES)
        {
            // Index of the user's latest paid tribute. For example, a TributesCount of 7 gives
            // index 6, and lvlsPassed counts the levels finished since that tribute was reached.
            int tributes = User.TributesCount - 1;
            int lvlsPassed = User.CurrentLevelNumber - User.TributeAchivedlevel;
            // Runs only from the fifth tribute onward and after at least one more level. If the
            // latest tribute's upgrade was already unlocked, earlier tributes are tried from
            // newest to oldest down to index 4, and the loop stops at the first one that gets
            // unlocked.
            if (tributes > 3 && lvlsPassed > 0 && !CheckLockedUpgradeForTribute(tributes))
            {
                for (int i = (tributes - 1); i > 3; i--)
                {
                    if (CheckLockedUpgradeForTribute(i)) break;
                }
            }
        }
        else
        {
            GiveGemsForTribute();
        }
    }

    /// <summary>
    /// Pays the stored random reward once and zeroes it, so repeated calls add no further gems.
    /// </summary>
    public void GiveGemsForTribute()
    {
        if (User.RandomTributeGemsReward > 0)
        {
            User.AddGems(User.RandomTributeGemsReward);
            User.RandomTributeGemsReward = 0;
        }
    }
    /// <summary>
    /// Unlocks the tribute's upgrade at progress 0 and raises OnNewUpgradeEvent only when it had no
    /// progress yet. Progress is not read again after the change, so exactly one of the two
    /// branches runs.
    /// </summary>
    private bool CheckLockedUpgradeForTribute(int tributes)
    {
        bool isLockedUpgrade = false;
        string upgradeName = Singleton<GameManager>.Instance.GameData.TributesData.TributeItems[tributes].UpgradeName;
        int progress = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(upgradeName);
        if (progress < 0)
        {
            SetUpgradeProgress(upgradeName, 0);
            EventData eventData = new EventData("OnNewUpgradeEvent");
            eventData.Data.Add("upgrade", upgradeName);
            Singleton<GameManager>.Instance.EventManager.CallOnNewUpgradeEvent(eventData);
            isLockedUpgrade = true;
        }
        if (progress >= 0)
        {
            Debug.Log("Upgrade " + upgradeName + "already unlocked");
        }

        return isLockedUpgrade;
    }

    /// <summary>
    /// Maps each item type to how many more are needed across active quests and the current
    /// tribute. Shortfalls from separate requirements are added together, and only types with a
    /// positive total remain.
    /// </summary>
    public Dictionary<GameData.ItemType, int> GetItemsNeeded()
    {
        Dictionary<GameData.ItemType, int> itemsNeeded = new Dictionary<GameData.ItemType, int>();
        List<GameData.ItemType> taken = new List<GameData.ItemType>();

        // The map is a fixed single entry. It is not added to the taken list, so the final
        // clean-up never removes it.
        if (User.ItemMap)
        {
            itemsNeeded.Add(GameData.ItemType.map, 1);
        }

        foreach (string str in User.CurrentQuests)
        {
            foreach (var item in Singleton<GameManager>.Instance.GameData.QuestsData.GetGuest(str).RequiredItems)
            {
                QuestsSO.QuestRequiredItem questItem = item;

                // A requirement with no item type names a group. One random member of that group
                // stands in for it, so repeated calls can report different types for the same
                // requirement.
                if (questItem.ItemType == GameData.ItemType.None)
                {
                    GameData.ItemGroup group = GameData.GetInventoryGroupFromString(questItem.ItemName);

                    if (group != GameData.ItemGroup.None)
                    {
                        List<GameData.ItemType> list = Singleton<GameManager>.Instance.GameData.GetItemsByGroup(group);

                        GameData.ItemType random = list[UnityEngine.Random.Range(0, list.Count)];

                        if (!taken.Contains(random))
                        {
                            itemsNeeded.Add(random, 0);
                            taken.Add(random);
                        }

                        itemsNeeded[random] += questItem.Amount - User.GetItemsCount(questItem.ItemName);
                    }
                }
                else
                {
                    // Chronicle runes, gold, wood and stone are never reported as needed items,
                    // whether they come from quests or from tributes.
                    if ((questItem.ItemType.ToString().ToLower() != "chroniclerune" && questItem.ItemType.ToString().ToLower() != "gold" &&
                        questItem.ItemType.ToString().ToLower() != "wood" && questItem.ItemType.ToString().ToLower() != "stone"))
                    {
                        if (!taken.Contains(questItem.ItemType))
                        {
                            itemsNeeded.Add(questItem.ItemType, 0);
                            taken.Add(questItem.ItemType);
                        }
                        // The shortfall can be negative and cancels out against others. For
                        // example, a quest needing 1 when 4 are held adds -3, and a tribute
                        // needing 5 adds +1, giving -2, which is removed below.
                        itemsNeeded[questItem.ItemType] += questItem.Amount - User.GetItemsCount(questItem.ItemType);
                    }
                }
            }
        }
        // Same choice of current tribute as in IsAllItemsCollected.
        TributeElement currentTribute = new TributeElement();

        if (Singleton<GameManager>.Instance.Player.currentTribute.UpgradeName == "empty")
        {
            currentTribute = Singleton<GameManager>.Instance.GameData.TributesData.TributeItems[Singleton<GameManager>.Instance.Player.TributesCount];
        }
        else
        {
            currentTribute = Singleton<GameManager>.Instance.Player.currentTribute;
        }
        
        foreach (var item in currentTribute.RequiredItems)
        {
            if ((item.Name.ToLower() != "chroniclerune" && item.Name.ToLower() != "gold"
                && item.Name.ToLower() != "wood" && item.Name.ToLower() != "stone"))
            {
                
                GameData.ItemGroup group = GameData.GetInventoryGroupFromString(item.Name);

                if (group != GameData.ItemGroup.None)
                {
                    List<GameData.ItemType> list = Singleton<GameManager>.Instance.GameData.GetItemsByGroup(group);
                    GameData.ItemType random = list[UnityEngine.Random.Range(0, list.Count)];

                    if (!taken.Contains(random))
                    {
                        itemsNeeded.Add(random, 0);
                        taken.Add(random);
                    }
                    itemsNeeded[random] += item.Amount - User.GetItemsCount(item.Name);
                }
                else
                {
                    // A tribute item whose name matches neither a group nor an item type is
                    // skipped.
                    GameData.ItemType itemType = GameData.GetInventoryItemFromString(item.Name);

                    if (itemType != GameData.ItemType.None)
                    {
                        if (!taken.Contains(itemType))
                        {
                            itemsNeeded.Add(itemType, 0);
                            taken.Add(itemType);
                        }
                        itemsNeeded[itemType] += item.Amount - User.GetItemsCount(item.Name);
                    }
                }
            }
        }

        // Walks backwards so removals do not disturb the remaining indices, dropping every tracked
        // type whose summed shortfall is zero or less.
        for (int i = taken.Count - 1; i >= 0; i--)
        {
            if (itemsNeeded[taken[i]] <= 0)
            {
                itemsNeeded.Remove(taken[i]);
            }
        }

        return itemsNeeded;
    }

    /// <summary>
    /// Returns how many more of the type are needed. For example, needing 5 while holding 2 gives
    /// 3, and zero or less means there are enough. Wood, stone and gold always return 0.
    /// </summary>
    public int IsEnoughItems(GameData.ItemType itemType, int itemsNeeded)
    {
        if (itemType == GameData.ItemType.Wood)
        {
            return 0;
        }
        else if (itemType == GameData.ItemType.Stone)
        {
            return 0;
        }
        else if (itemType == GameData.ItemType.Gold)
        {
            return 0;
        }
        return itemsNeeded - Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType);
    }

}
