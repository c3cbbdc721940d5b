/// <summary>
/// Holds the string keys that name tutorial steps and related progress flags, so callers share one
/// spelling of each key. Most keys follow the pattern Tutorial_ plus a step number. Sub-steps such
/// as 7_1 to 7_4, 42_1 and 43_1 are written as extra underscore parts. The fields are static but
/// neither const nor readonly, so they are read at run time and any assignment to one changes it
/// for every caller.
/// </summary>
public class TutorialConsts
{
    public static string TUTORIAL_1 = "Tutorial_1";
    public static string TUTORIAL_2 = "Tutorial_2";
    public static string TUTORIAL_3 = "Tutorial_3";
    public static string TUTORIAL_4 = "Tutorial_4";
    public static string TUTORIAL_5 = "Tutorial_5";
    public static string TUTORIAL_6 = "Tutorial_6";
    public static string TUTORIAL_7_1 = "Tutorial_7_1";
    public static string TUTORIAL_7_2 = "Tutorial_7_2";
    public static string TUTORIAL_7_3 = "Tutorial_7_3";
    public static string TUTORIAL_7_4 = "Tutorial_7_4";
    public static string TUTORIAL_8 = "Tutorial_8";
    public static string TUTORIAL_9 = "Tutorial_9";
    public static string TUTORIAL_10 = "Tutorial_10";
    public static string TUTORIAL_11 = "Tutorial_11";
    public static string TUTORIAL_12 = "Tutorial_12";
    public static string TUTORIAL_13 = "Tutorial_13";
    public static string TUTORIAL_14 = "Tutorial_14";
    public static string TUTORIAL_15 = "Tutorial_15";
    public static string TUTORIAL_16 = "Tutorial_16";
    public static string TUTORIAL_17 = "Tutorial_17";
    public static string TUTORIAL_18 = "Tutorial_18";
    public static string TUTORIAL_19 = "Tutorial_19";
    public static string TUTORIAL_20 = "Tutorial_20";
    public static string TUTORIAL_21 = "Tutorial_21";
    public static string TUTORIAL_22 = "Tutorial_22";
    public static string TUTORIAL_23 = "Tutorial_23";
    public static string TUTORIAL_24 = "Tutorial_24";
    public static string TUTORIAL_25 = "Tutorial_25";
    public static string TUTORIAL_26 = "Tutorial_26";
    public static string TUTORIAL_27 = "Tutorial_27";
    public static string TUTORIAL_28 = "Tutorial_28";
    public static string TUTORIAL_29 = "Tutorial_29";
    public static string TUTORIAL_30 = "Tutorial_30";
    public static string TUTORIAL_31 = "Tutorial_31";
    public static string TUTORIAL_32 = "Tutorial_32";
    public static string TUTORIAL_33 = "Tutorial_33";
    public static string TUTORIAL_34 = "Tutorial_34";
    public static string TUTORIAL_35 = "Tutorial_35";
    public static string TUTORIAL_36 = "Tutorial_36";
    public static string TUTORIAL_37 = "Tutorial_37";
    public static string TUTORIAL_38 = "Tutorial_38";
    public static string TUTORIAL_39 = "Tutorial_39";
    public static string TUTORIAL_40 = "Tutorial_40";
    public static string TUTORIAL_41 = "Tutorial_41";
    public static string TUTORIAL_42 = "Tutorial_42";
    public static string TUTORIAL_42_1 = "Tutorial_42_1";
    public static string TUTORIAL_43 = "Tutorial_43";
    public static string TUTORIAL_43_1 = "Tutorial_43_1";
    public static string TUTORIAL_44 = "Tutorial_44";
    public static string TUTORIAL_45 = "Tutorial_45";
    public static string TUTORIAL_46 = "Tutorial_46";
    public static string TUTORIAL_47 = "Tutorial_47";
    public static string TUTORIAL_48 = "Tutorial_48";
    public static string TUTORIAL_49 = "Tutorial_49";
    public static string TUTORIAL_50 = "Tutorial_50";
    public static string TUTORIAL_51 = "Tutorial_51";
    /// <summary>
    /// The field name and its value differ: the key stored is Chip_5, not a Tutorial_ key.
    /// </summary>
    public static string SHIELD_PIECE = "Chip_5";
    /// <summary>
    /// Lower-case jump suffix, unlike the numbered keys.
    /// </summary>
    public static string TUTORIAL_JUMP = "Tutorial_jump";

    /// <summary>
    /// Like SHIELD_PIECE, this key and the next do not start with Tutorial_.
    /// </summary>
    public static string TUTORIAL_END_SIDE_QUESTS = "End_Side_Quests";

    public static string TUTORIAL_SLOTMACHINE_UNLOCK = "SM.Unlock";
}
