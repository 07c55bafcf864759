/*
 * Central string constants: scene names, language keys and named keys used elsewhere in the game.
 */
using UnityEngine;

public static class Tags
{
    /// <summary>
    /// GameManager compares the active scene name to this to detect the generation room.
    /// </summary>
    public const string SCENE_GENERATION_ROOM = "demoscene";
    public const string SCENE_MENU = "Menu";
    /// <summary>
    /// Being const, this can serve as a switch case label, as in GameManager.BeforeSceneUnload; the
    /// static strings below cannot.
    /// </summary>
    public const string SCENE_GAME = "LevelScene";

    public const string LANG_LOOSE = "GameLoose";
    public const string LANG_WIN = "GameWin";
    public const string LANG_LEVEL = "Level";

    public const string TUTORIAL = "tutorial";
    public const string SOUND_ON = "sound";

    public static string CURRENT_LEVEL = "Current level";
    public static string CURRENT_CHAPTER = "Current chapter";
    public static string SAVED_LEVEL = "Saved Level";
    public static string FIRST_START = "First Start";
    public static string FIRST_START_SECOND_LEVEL = "First Start Second Level";
    public static string FIRST_DEATH = "First Death";
    public static string GAME_PASSED = "Game passed";
    public static string MAX_LEVEL_NUM = "Max level number";
    public static string STARS_AMOUNT = "Stars Amount";
	public static string QUALITY_LEVEL = "QualityLevel";
    public static string UNLOCK_TYPE = "UnlockType";
    public static string LOCK_FROM = "LockLevelsFrom";

    public static string NO_ADS = "no ad";
    
    public static string SAVE_NAME = "aq_save";
}
