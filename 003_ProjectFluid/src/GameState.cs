/*
 * Top-level game states and the menu pages that can be shown.
 */
namespace ProjectFluid
{
	public enum GameState
	{
		NONE,
		BETAINFO,
		SPLASH,
		LOGO,
		MENU,
		INGAME,
		INGAME_PAUSED,
		CREDITS,
		MENU_LEAVING,
		INGAME_LEAVING,
		INGAME_SPLASH
	}

	public enum MenuState
	{
		MAIN,
		LEVEL_SELECT,
		OPTIONS,
		INPUT,
		GAME_PAUSED,
		KEYBINDINGS
	}
}
