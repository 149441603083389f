#region File Description
//-----------------------------------------------------------------------------
// GameSettings.cs
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework;
#endregion
namespace ProjectFluid
{
	/// <summary>
	/// Plain mutable holder of player options with no logic; each new instance starts from the
	/// defaults below, such as music at full volume, sound at 0.75 and input response switched on.
	/// </summary>
	public class GameSettings
	{
		// Controller
		public bool YInverted = false;
		public int ControllerSensitivity = 3;
		public bool NoVibration = false;

		// Sound
		public float MusicVolume = 1f;
		public float SoundVolume = .75f;

		// Video
		public float Brightness = .5f;
		public int Quality = 1;

		// Other
		public bool RespondToInput = true;
		public bool MenuMode = false;
	}
}
