/*
 * Lists popup names as strings, covering game results and losses, pen choice, sharing, settings,
 * info, errors, multiple sessions, menus, replays, world completion, shortages and quitting. Each
 * value is the field name in PascalCase, and the class derives from MonoBehaviour although its
 * static fields need no instance.
 */
using UnityEngine;

public class PopupNames : MonoBehaviour {

	public static string RESULT_GAME_POPUP = "ResultGamePopup";
    public static string LOSE_GAME_POPUP = "LoseGamePopup";
	public static string PEN_SELECTOR_POPUP = "PenSelectorPopup";
	public static string SHARE_POPUP =  "SharePopup";
	public static string SETTINGS_POPUP = "SettingsPopup";
	public static string INFO_POPUP = "InfoPopup";
	public static string ERROR_POPUP = "ErrorPopup";
	public static string MULTISESSION_POPUP = "MultisessionPopup";
	public static string MENU_POPUP = "MenuPopup";
    public static string REPLAY_LEVEL_POPUP = "ReplayLevelPopup";
    public static string WORLD_COMPLETED_POPUP = "WorldCompletedPopup";
	public static string NOT_ENOUGH_POPUP = "NotEnoughPopup";
    public static string QUIT_GAME_POPUP = "QuitGamePopup";
    public static string QUIT_GAMEPLAY_POPUP = "QuitGameplayPopup";
}
