/*
 * Holds UI settings and lookup tables: tween timings and eases for showing, hiding and scrolling
 * windows, and the fly-obstacle values used when a key flies to a chest. It also defines ID enums
 * for forms, pop-ups and scenes, and names event ids and event data keys (EVENTS, DATA). Each
 * enum has parallel arrays indexed by its value: form names
 * and controller types, pop-up names and controller types, and scene names. The enums start at
 * NONE = -1, so the first real entry is 0 and maps to index 0 of each array. The fields are static
 * and not readonly, so a change made at runtime applies to every reader.
 */
using System;
using UnityEngine;

public class UIConsts
{

    public static Color MATCH_POPUP_TEXT_COLOR = new Color32(233, 178, 44, 255);
    // 界面分辨率
    public static Vector3 DESIGN_RESOLUTION = new Vector2(1920, 1080);


    // 界面出场起始位置
    public static Vector3 START_POSITION = new Vector3(0, 1080, 0);
    // 界面出场结束位置
    public static Vector3 STOP_POSITION = new Vector3(0, 0, 0);
    // 界面出场动画类型
    public static LeanTweenType SHOW_EASE = LeanTweenType.easeOutBack;
    // 界面隐藏动画类型
    public static LeanTweenType HIDE_EASE = LeanTweenType.easeInBack;
    // 界面出场等待时间
    public static float SHOW_DELAY_TIME = 0.1f;
    // 界面隐藏等待时间
    public static float HIDE_DELAY_TIME = 0;
    // 界面出场时间
    public static float SHOW_TWEEN_TIME = 0.35f;
    // 界面隐藏时间
    public static float HIDE_TWEEN_TIME = 0.35f;
    // 界面粒子特效时间
    public static float VILLAGE_FLYPARTICLE_TIME = 2f;
    // 界面滑动时间
    public static float SCROLL_TIME = 0.2f;
    // 界面滑动动画
    public static LeanTweenType SCROLL_EASE = LeanTweenType.easeOutCubic;
    // 界面按钮点击时间间隔
    public static float ANTI_MULTI_CKLICK_TIMEOUT = 0.4f;
    // 界面可点击状态
    public static bool ENABLED_INTERACTABLE = true;
    // ui规模
    public static float CANVAS_SCALE = 1.35f;

    /// <summary>
    /// Event ids for EventData, the same names the EventManager events carry.
    /// </summary>
    public class EVENTS
    {
        public static string ON_HIDE_WINDOW_EVENT = "OnHideWindowEvent";
        public static string ON_OPEN_FORM_NEEDED_EVENT = "OnOpenFormNeededEvent";
        public static string ON_MAP_MOVE_EVENT = "OnMapMoveEvent";
        public static string ON_TUTORIAL_NEEDED_EVENT = "OnTutorialNeededEvent";
        public static string ON_TUTORIAL_CLOSE_NEEDED_EVENT = "OnTutorialCloseNeededEvent";
        public static string ON_SHOW_FLASHSALE = "OnShowFlashSale";
    }

    /// <summary>
    /// Keys of EventData.Data that the receivers read.
    /// </summary>
    public class DATA
    {
        public static string FORM = "form";
        public static string ID = "id";
        public static string OFFSET = "offset";
        public static string PARENT = "parent";
    }

    // 界面枚举
    public enum FORM_ID
    {
        /// <summary>
        /// NONE marks no form and is not a valid index into either form array.
        /// </summary>
        NONE = -1,
        /// <summary>
        /// The entries after SHOP take 1 to 39 in order, and each value indexes FORM_NAMES and
        /// CLASS_NAMES. For example, MINIGAME is 28, which gives "minigame" and
        /// MiniGameUIController.
        /// </summary>
        SHOP = 0,
        MAIN_MENU,
        OPTIONS_WINDOW,
        EXIT_GAME_WINDOW,
        /// <summary>
        /// Maps to "match_3_main_menu", the same object name the chest popup searches for when it
        /// looks up the inventory.
        /// </summary>
        MATCH3_MAIN_MENU,
        INVENTORY,
        PLAY_WINDOW,
        NOMOVE_WINDOW,
        INPUT_WINDOW,
        NEW_USER_WINDOW,
        USER_SELECTION_WINDOW,
        CONFIRM_WINDOW,
        CREDITS,
        /// <summary>
        /// Its name entry is "reshuffle_text_animation", which differs from the enum spelling, so
        /// the lookup relies only on position.
        /// </summary>
        RESHUFFLE_ANIMATION,
        HELP,
        TUTOR,
        FINISHLEVEL_WINDOW,
        POWERUP_BUY,
        SPECIAL_PLAY_WINDOW,
        TEMP_WINDOW,
        MORE_GAMES,
        CHALLENGE_MAIN_MENU,
        LEADERBOARD,
        SELECTFRIENDS_WINDOW,
        CONNECTFACEBOOK_WINDOW,
        CONFIRM_WINDOW_BIG,
        PURCHASE_FADER,
        REMOVE_ADS_WINDOW,
        /// <summary>
        /// The treasure chest popup requests this form for chests that are not Temporary, while
        /// SHOP is requested when no keys are held.
        /// </summary>
        MINIGAME,
        SUPER_MAP_WINDOW,
        MODE_WINDOW,
        OUT_OF_TIME_WINDOW,
        DAILY_REWARD_WINDOW,
        EYEBALL_MAP_WINDOW,
        POWER_UP_REFILL_WINDOW,
        REVIEW_GAME_WINDOW,
        FLASH_SALE_WINDOW,
        TIMED_SALE_WINDOW,
        DAILY_REWARD7_WINDOW,
        /// <summary>
        /// Last entry, value 39. A new form needs its name and type appended at the same position
        /// in both arrays.
        /// </summary>
        SLOT_MACHINE
    }
    // 弹窗界面枚举
    public enum POP_UP_ID
    {
        NONE = -1,
        /// <summary>
        /// OBSTACLE_POP_UP is 0, so TREASURE_CHEST_POP_UP is 1, matching "treasure_chest_pop-up"
        /// and TreasureChestPopUpUIController.
        /// </summary>
        OBSTACLE_POP_UP = 0,
        TREASURE_CHEST_POP_UP,
        CAUTION_POP_UP
    }
    
    /// <summary>
    /// Forty names, one per FORM_ID value from 0, in the enum's order.
    /// </summary>
    public static string[] FORM_NAMES = new string[]
    {
        "shop",
        "main_menu",
        "options_window",
        "exit_game_window",
        "match_3_main_menu",
        "inventory",
        "play_window",
        "nomove_window",
        "input_window",
        "new_user_window",
        "user_selection_window",
        "confirm_window",
        "credits",
        "reshuffle_text_animation",
        "help",
        "tutor",
        "finishlevel_window",
        "powerup_buy",
        "special_play_window",
        "temp_window",
        "more_games",
        "challenge_main_menu",
        "leaderboard",
        "select_friends_window",
        "connect_facebook_window",
        "confirm_window_big",
        "purchase_fader",
        "remove_ads_window",
        "minigame",
        "super_map_window",
        "mode_window",
        "out_of_time_window",
        "daily_reward_window",
        "eyeball_map_window",
        "power_up_refill_window",
        "review_game_window",
        "flash_sale_window",
        "timed_sale_window",
        "daily_reward7_window",
        "slot_machine"
    };

    /// <summary>
    /// Controller types in the same order as FORM_NAMES, so one index gives both the name and the
    /// type of a form.
    /// </summary>
    public static System.Type[] CLASS_NAMES = new Type[]
    {
        typeof(ShopUIController),
        typeof(MainMenuUIController),
        typeof(OptionsWindowUIController),
        typeof(ExitGameWindowUIController),
        typeof(Match3MainMenuWindowUIController),
        typeof(InventoryUIController),
        typeof(PlayWindowUIController),
        typeof(NoMoveWindowUIController),
        typeof(InputWindowUIController),
        typeof(NewUserWindowUIController),
        typeof(UserSelectionWindowUIController),
        typeof(ConfirmWindowUIController),
        typeof(CreditsUIController),
        typeof(ReshuffleAnimationController),
        typeof(HelpUIController),
        typeof(TutorUIController),
        typeof(FinishLevelWindowController),
        typeof(PowerupBuyWindowUIController),
        typeof(SpecialPlayWindowUIController),
        typeof(TempWindowUIController),
        typeof(MoreGamesUIController),
        typeof(ChallengeMainMenuWindowUIController),
        typeof(LeaderboardUIController),
        typeof(SelectFriendsUIController),
        typeof(ConnectFacebookWindowUIController),
        typeof(ConfirmWindowBigUIController),
        typeof(PurchaseFaderUIController),
        typeof(RemoveAdsWindowUIController),
        typeof(MiniGameUIController),
        typeof(SuperMapWindowUIController),
        typeof(ModeWindowUIController),
        typeof(OutOfTimeWindowUIController),
        typeof(DailyRewardWindowUIController),
        typeof(EyeBallMapWindowUIController),
        typeof(PowerUpRefillUIController),
        typeof(ReviewGameWindowUIController),
        typeof(FlashSaleWindowUIController),
        typeof(TimedSaleWindowUIController),
        typeof(DailyReward7WindowUIController),
        typeof(SlotMachineUIController)
    };
    /// <summary>
    /// Names for POP_UP_ID values 0 to 2, in order.
    /// </summary>
    public static string[] POP_UP_NAMES = new string[]
    {
        "obstacle_pop-up",
        "treasure_chest_pop-up",
        "caution_pop-up"
    };
    /// <summary>
    /// Controller types in the same order as POP_UP_NAMES.
    /// </summary>
    public static System.Type[] CLASS_POP_UP_NAMES = new Type[]
    {
        typeof(ObstaclePopUpUIController),
        typeof(TreasureChestPopUpUIController),
        typeof(CautionPopUpUIController)

};

    /// <summary>
    /// Used by flyTreasure: the key flies for 0.9 seconds, with no delay beyond its own 0.4-second
    /// wait, easing in cubically so it starts slowly and speeds up.
    /// </summary>
    public static float EFFECTS_FLY_OBSTACLE_TWEEN_TIME = 0.9f;
    public static float EFFECTS_FLY_OBSTACLE_DELAY_TIME = 0f;
    public static float EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT = 10f;
    public static LeanTweenType EFFECTS_FLY_OBSTACLE_EASE = LeanTweenType.easeInCubic;
    /// <summary>
    /// Timings for relocating an obstacle: 0.3 seconds, no delay, cubic ease-in.
    /// </summary>
    public static float EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME = 0.3f;
    public static float EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME = 0f;
    public static LeanTweenType EFFECTS_RELOCATION_OBSTACLE_EASE = LeanTweenType.easeInCubic;

    public enum SCENE_ID
    {
        /// <summary>
        /// NONE is -1, so STARTSCENE is 0 and each value indexes SCENE_NAMES.
        /// </summary>
        NONE = -1,
        STARTSCENE,
        MAINMENU,
        VILLAGE,
        /// <summary>
        /// MATCH3 is 3, which loads "GameBoardScene"; the scene names do not follow the enum
        /// spelling.
        /// </summary>
        MATCH3,
        MATCH3_CHALLANGE,
        DEBUG_LEVELLIST,
        MAP_EDITOR_SCENE,
        CREDITS_SCENE,
        TEMP_SCENE,
        SPLASH_SCENE,
        INTRO_SCENE,
        OUTRO_SCENE,
        EMPTY_SCENE
    }

    /// <summary>
    /// Scene names in SCENE_ID order, starting from STARTSCENE at 0.
    /// </summary>
    public static string[] SCENE_NAMES = new string[]
    {
        "StartGameScene",
        "MainMenu",
        "VillageScene",
        "GameBoardScene",
        "GameBoardChallengeScene",
        "LevelsListScene",
        "MapeditorScene",
        "CreditsScene",
        "TempScene",
        "SplashScene",
        "IntroScene",
        "OutroScene",
        "EmptyScene"
    };
}
