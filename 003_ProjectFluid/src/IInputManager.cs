/*
 * Player input abstraction: analog move, rotate and run values, action and menu key states, and
 * the gamepad player index; UpdateInput takes elapsed seconds to refresh them.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public interface IInputManager
	{
		Vector2 PlayerMove { get; }
		Vector2 PlayerRotate { get; }
		float PlayerRun { get; }

		bool KeyDown_UseTimepad { get; }
		bool KeyDown_FastReverse { get; }
		bool KeyDown_PlayerJump { get; }
		bool KeyDown_PlayerAction { get; }
		bool KeyDown_PlayerShoot { get; }

		bool KeyDown_MenuLeft { get; }
		bool KeyDown_MenuRight { get; }
		bool KeyDown_MenuDown { get; }
		bool KeyDown_MenuUp { get; }
		bool KeyDown_MenuAccept { get; }
		bool KeyDown_MenuBreak { get; }
		bool KeyDown_Pause { get; }

		void UpdateInput(float elapsedSeconds);

		PlayerIndex PlayerIndex { get; }
	}
}
