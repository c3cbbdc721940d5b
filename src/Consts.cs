/*
 * Game-wide settings kept as public static fields: app identity, external links, render layers,
 * starting rewards, limits, object names and single-character flags. They are neither const nor
 * readonly, so code anywhere can reassign them at runtime and every reader sees the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Consts
{
    public static string APP_NAME = "Runefall Mobile";
    public static int APP_VERSION = 87; // версия Resourches коректировать здесь после коректировки в Gradle
    public static int SETTINGS_STRUCTURE_VERSION = 87; // версия не коректировать при смене версии в Gradle/коректировать при добавлении параметтров и препятсвии работы со старыми версиями

    #region social
    public static string FACEBOOK_URL = "https://www.facebook.com/meldazogames/";
    public static string INSTAGRAM_URL = "https://www.instagram.com/meldazogames/";

    public static string MELDAZO_FEEDBACK_URL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME";
    public static string MELDAZO_SUPPROT_EMAIL = "mailto:support@meldazo.example";
    #endregion

    #region layers
    /// <summary>
    /// Unity layer indexes run from 0 to 31. Indexes 0 and 5 are the built-in Default and UI
    /// layers, and the others must match the project's layer list. A LayerMask needs 1 &lt;&lt;
    /// index, not the index itself.
    /// </summary>
    public static int DEFAULT_LAYER = 0;
    public static int UI_LAYER = 5;
    public static int SUPER_MAP_ONLY_LAYER = 9;
    public static int SUPER_MAP_LAYER = 8;
    public static int MINI_MAP_LAYER = 12;
    public static int MAP_TILE_LAYER = 13;

    /// <summary>
    /// Sorting layer names are matched by exact string against the sorting layers defined in the
    /// project.
    /// </summary>
    public static string SORTING_LAYER_TOPEFFECTS = "TopEffects";
    public static string SORTING_LAYER_UNDERUIEFFECTS = "UnderUIEffects";
    public static string SORTING_LAYER_UI = "UI";
    public static string SORTING_LAYER_UIEFFECTS = "UIEffects";
    public static string SORTING_LAYER_CHESTS = "Chests";
    public static string SORTING_LAYER_NEWFALLINGCHIPS = "NewFallingCells";
    #endregion

    public static int FAKE_ACCAUNTS_COUNT = 5;

    public static float SPLASH_SCREEN_AUTO_TIME = 3.0f; // автоматическое включение через n сек. после активации
    public static int LEVELS_COUNT = 200; // количество уровней

    #region rewards
    public static int START_GEMS_COUNT = 10; 
    public static int START_POWERUP_COUNT = 1;
    public static int START_FEATHERS_COUNT = 1;
    public static int START_TICKETS_COUNT = 1;
    public static int START_TOKENS_COUNT = 0;
    public static int UNLOCK_TOKENS_COUNT = 1; // сколько токенов дарит открытие нового региона

    /// <summary>
    /// Bounds of the sequence reward; MIN must stay at or below MAX.
    /// </summary>
    public static int SEQUENCE_REWARD_MIN = 15;
    public static int SEQUENCE_REWARD_MAX = 25;
    #endregion

    public static bool SWITCH_MUSIC_IN_START = true; // проигрывать сцену с переходом на сцену ... в Start()

    public static int MAX_LIVES_COUNT = 5; // количество сердец

    public static int ConvertResourcesRate = 200; // конвертирование рун в здания

    #region bases tags

    public static string OBSTACLE = "Obstacle";
    public static string RESOURCE = "Resource";
    public static string RUNE_DIRT = "RuneDirt";
    /// <summary>
    /// This is an object name, not a tag: Instantiate appends (Clone) to a copy's name, so it
    /// matches the GameObject.name of an instantiated copy of an object named MapRune.
    /// </summary>
    public static string MAP_RUNE = "MapRune(Clone)";

    #endregion

    /// <summary>
    /// Named numbers; as static fields rather than const, they cannot appear in case labels,
    /// attribute arguments or other constant expressions.
    /// </summary>
    public static int ONE = 1;
    public static int TWO = 2;
    public static int THREE = 3;
    public static int FOUR = 4;
    public static int FIVE = 5;
    public static int SIX = 6;
    public static int SEVEN = 7;
    public static int EIGHT = 8;
    public static int NINE = 9;
    public static int TEN = 10;
    public static int HUNDRED = 100;

    public static int CHANCE_OF_GLOWINGPIECE = 20; // шанс появления неинтересной фишки с радужным глоу
    public static int MAX_UPGRADES = 30; // максимальное количество суперов на игровом поле    

    public static int ADD_FOR_EYEMAP_TIME = 12; // 12 hours
    public static int ADD_FOR_OUT_OF_TIME_TIME = 3; // 3 hours
    public static int GEMS_FOR_ADD_REWARD = 2; // x2 Gems
    public static int MAP_REVEAL_PRICE = 20;

    public static int PUSH_NOTIFICATIONS_COUNT = 9;

    public static int FLASH_SALE_AMOUNT = 100;
    /// <summary>
    /// A float cannot hold 0.99 exactly, so format it for display instead of comparing sums of it
    /// for equality.
    /// </summary>
    public static float FLASH_SALE_COST = 0.99f;

    /// <summary>
    /// Characters that encode booleans in strings or char storage; compare against these fields
    /// rather than literal letters.
    /// </summary>
    public static char TRUE = 'T';
    public static char FALSE = 'F';
}
