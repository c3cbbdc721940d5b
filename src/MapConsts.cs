/*
 * Collects fixed tuning values for the map screen: timings and speeds, credits scrolling, dialog
 * blur and music volumes, name length limits, tutorial level ids kept as strings, and tutorial
 * arrow offsets. The const members are folded into calling code at compile time, whereas the
 * static fields are ordinary fields that code can change at runtime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapConsts {
	public static float UNLOCK_UPGRADE_SPEED = 0.5f;
	public static float UPGRADE_START_Z = -1f;
	public static float UPGRADE_DZ = -0.025f;
	public static float SCREEN_DX = 2903;
	public static float SCREEN_DY = 2048;
	public static float MAP_MOVE_TIME = 1.5f;
	public static float QUEST_ADDING_CHANCE = 50.0f;
	public const float CREDITS_SCROLL_SPEED = 60.0f;
	public const float CREDITS_SWITCH_DELAY = 5.0f;
	public const float CREDITS_SWITCH_SPEED = 1.0f;
	public const float DIALOGS_BLUR_SIZE = 2.0f;
	public static float DIALOGS_MUSIC_VOLUME = 0.1f;
	public static float INTRO_MUSIC_VOLUME = 0.25f;
	public static int HORSE_NAME_MAX_LENGTH = 15;
	public static float MAP_POINTS_SCALE = 0.6f;
	public const String TUTOR_19_LEVEL = "7";
	public const String TUTOR_20_LEVEL = "14";
	public const String TUTOR_29_LEVEL = "9";
	public static int USER_NAME_MAX_LENGTH = 9;
	public static int SHIELDS_FOR_ROYAL_COMMENDATION = 500;
	
	//tutorial arrow x/y
	public const float ARROW_AT_POINT_X = 212f - 212f;
	public const float ARROW_AT_POINT_Y = 1.5f;

	public const float ARROW_AT_INVENTORY_DY = -110f;

	public const float ARROW_AT_RIGHT_X = 518f - 48f;
	public const float ARROW_AT_RIGHT_Y = 132f - 132f; 

	public const float ARROW_AT_QUEST_X = 1.5f;
	public const float ARROW_AT_QUEST_Y = 132f - 132f;

	public const float ARROW_AT_PORTAL_X = 1f;
	public const float ARROW_AT_PORTAL_Y = 132f - 132f;

	public const float ARROW_AT_BOMB_X = 94f - 364f;
	public const float ARROW_AT_BOMB_Y = 1120f - 980f;

	public const float ARROW_AT_BLACKSMITH_BOTTOM_X = 856f - 536f;
	public const float ARROW_AT_BLACKSMITH_BOTTOM_Y = 732f - 1002f;

	public const float ARROW_AT_SLOT_MACHINE_BUTTON_X = 1140f - 880f;
	public const float ARROW_AT_SLOT_MACHINE_BUTTON_Y = 1416f - 1516f;

	public const float ARROW_AT_TUTOR_37_X = 3152f - 2768f;
	public const float ARROW_AT_TUTOR_37_Y = 1168f - 928f;
	
}
