/// <summary>
/// The sounds SoundManager plays; SoundConfig maps each to its clips. none and NONE are the same
/// value, as both spellings are used for "no sound".
/// </summary>
public enum SoundType
{
	none = 0,
	NONE = none,
	ui_popup_show,
	ui_popup_hide,
	ui_coin_counter,
	game_dotsCollision,
	game_dot_fall_out
}
