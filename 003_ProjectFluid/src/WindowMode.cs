/*
 * Display mode choices: windowed, borderless fullscreen or fullscreen.
 */
namespace ProjectFluid
{
	public enum WindowMode
	{
		Windowed,
		BorderlessFullscreen,
		Fullscreen
	}
}
