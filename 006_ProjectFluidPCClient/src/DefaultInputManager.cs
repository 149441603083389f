/*
 * Polls the keyboard, mouse and first gamepad once per UpdateInput call and stores the results in
 * fields that the read-only properties return, so reads between calls see the previous snapshot.
 * UpdateInput should run each frame before the properties are read. Keyboard and mouse are read
 * first, then a connected gamepad adds its button presses with OR and can replace the movement and
 * rotation vectors from its sticks. Mouse-look works only in first-person camera mode with the
 * capture flag set: it measures how far the cursor moved from a reference point and then moves the
 * cursor back to that point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
	public class DefaultInputManager : IInputManager
	{
		/// <summary>
		/// Scale per pixel of mouse movement; the result is later divided by elapsed seconds,
		/// turning a per-frame delta into a per-second rate.
		/// </summary>
		private const float RotationSpeedMouse = 0.005F;
		/// <summary>
		/// Thumbstick axes run from -1 to 1, so stick rotation ranges from -2 to 2.
		/// </summary>
		private const float RotationGamePad = 2;

		private Game _game;
		private Vector2 playerMoveVec = new Vector2(0, 0);
		private Vector2 playerRotateVec = new Vector2(0, 0);
		private float playerRun;
		private bool _keyDownUseTimepad;
		private bool _keyDownPlayerJump;
		private bool _keyDownPlayerAction;
		private bool _keyDownPlayerDragItem;
		private bool _keyDownPlayerShoot;
		private bool keyDown_PlayerWeaponChange;
		private bool _keyDownMenuDown;
		private bool _keyDownMenuUp;
		private bool _keyDownMenuLeft;
		private bool _keyDownMenuRight;
		private bool _keyDownMenuAccept;
		private bool _keyDownMenuBreak;
		private bool _keyDownPause;
		/// <summary>
		/// Whether the previous update was in captured first-person mode; lets the first frame in
		/// that mode take a reference point instead of a delta.
		/// </summary>
		private bool _wasPlayerCam;
		/// <summary>
		/// Reference cursor position; the cursor is moved back here after each delta, so every
		/// delta is measured from the same point.
		/// </summary>
		private int _lastMouseXPos, _lastMouseYPos;

		public Vector2 PlayerMove
		{
			get { return playerMoveVec; }
		}

		public Vector2 PlayerRotate
		{
			get { return playerRotateVec; }
		}

		public float PlayerRun
		{
			get { return playerRun; }
		}

		public bool KeyDown_UseTimepad
		{
			get { return _keyDownUseTimepad; }
		}

		public bool KeyDown_PlayerJump
		{
			get { return _keyDownPlayerJump; }
		}

		public bool KeyDown_PlayerAction
		{
			get { return _keyDownPlayerAction; }
		}

		public bool KeyDown_PlayerDragItem
		{
			get
			{
				return _keyDownPlayerDragItem;
			}
		}

		public bool KeyDown_PlayerShoot
		{
			get
			{
				return _keyDownPlayerShoot;
			}
		}

		public bool KeyDownPlayerWeaponChange
		{
			get
			{
				return keyDown_PlayerWeaponChange;
			}
		}

		public bool KeyDown_MenuDown
		{
			get { return _keyDownMenuDown; }
		}

		public bool KeyDown_MenuUp
		{
			get { return _keyDownMenuUp; }
		}

		public bool KeyDown_MenuLeft
		{
			get { return _keyDownMenuLeft; }
		}

		public bool KeyDown_MenuRight
		{
			get { return _keyDownMenuRight; }
		}

		public bool KeyDown_MenuAccept
		{
			get { return _keyDownMenuAccept; }
		}

		public bool KeyDown_MenuBreak
		{
			get { return _keyDownMenuBreak; }
		}

		public bool KeyDown_Pause
		{
			get { return _keyDownPause; }
		}

		public DefaultInputManager(Game game)
		{
			_game = game;
		}

		/// <summary>
		/// Raw keyboard snapshot from the last update, so callers can check keys that have no
		/// mapping here.
		/// </summary>
		public KeyboardState KeyboardState { get; private set; }

		public PlayerIndex PlayerIndex
		{
			get { return PlayerIndex.One; }
		}

		/// <summary>
		/// elapsedSeconds should be positive, because the mouse delta is divided by it.
		/// </summary>
		public void UpdateInput(float elapsedSeconds)
		{
			KeyboardState = Keyboard.GetState();
			MouseState mouseState = Mouse.GetState();
			GamePadState gamepadState = GamePad.GetState(PlayerIndex);

			// Cleared each call so released keys give zero; rotation stays zero unless mouse-look
			// or the right stick sets it.
			playerMoveVec = Vector2.Zero;
			playerRotateVec = Vector2.Zero;

			playerMoveVec = Vector2.Zero;

			// Opposite keys cancel out: D and A held together add to zero.
			if (KeyboardState.IsKeyDown(Keys.D) || KeyboardState.IsKeyDown(Keys.Right)) {
				playerMoveVec += Vector2.UnitX;
			}
			if (KeyboardState.IsKeyDown(Keys.A) || KeyboardState.IsKeyDown(Keys.Left)) {
				playerMoveVec -= Vector2.UnitX;
			}
			if (KeyboardState.IsKeyDown(Keys.S) || KeyboardState.IsKeyDown(Keys.Down)) {
				playerMoveVec -= Vector2.UnitY;
			}
			if (KeyboardState.IsKeyDown(Keys.W) || KeyboardState.IsKeyDown(Keys.Up)) {
				playerMoveVec += Vector2.UnitY;
			}

			// Diagonals are scaled to unit length: W+D gives (1,1), which becomes about
			// (0.707,0.707). Normalizing a zero vector would divide by a zero length.
			if (playerMoveVec != Vector2.Zero)
			{
				playerMoveVec.Normalize();
			}

			_keyDownUseTimepad = mouseState.RightButton == ButtonState.Pressed;
			_keyDownPlayerJump = KeyboardState.IsKeyDown(Keys.Space);
			_keyDownPlayerAction = KeyboardState.IsKeyDown(Keys.F);
			_keyDownPlayerDragItem = KeyboardState.IsKeyDown(Keys.G);
			_keyDownPlayerShoot = mouseState.LeftButton == ButtonState.Pressed;

			// The arrow keys drive both movement and menu navigation.
			_keyDownMenuLeft = KeyboardState.IsKeyDown(Keys.Left);
			_keyDownMenuRight = KeyboardState.IsKeyDown(Keys.Right);
			_keyDownMenuUp = KeyboardState.IsKeyDown(Keys.Up);
			_keyDownMenuDown = KeyboardState.IsKeyDown(Keys.Down);
			_keyDownMenuAccept = KeyboardState.IsKeyDown(Keys.Enter);
			_keyDownPause = KeyboardState.IsKeyDown(Keys.Escape);
			_keyDownMenuBreak = KeyboardState.IsKeyDown(Keys.Escape);

			if ((GameManager.CamType == CameraManager.CameraStrategyType.FirstPerson) && CameraManager.CaptureMouse)
			{
				// On entering the mode, only record the cursor position so the first frame gives
				// no sudden turn.
				if (!_wasPlayerCam)
				{
					_lastMouseXPos = mouseState.X;
					_lastMouseYPos = mouseState.Y;
				}
				else
				{
					float sensitivityMultiplier = 1.0F;
					// Levels 1–5 map to multipliers; any other value, including 0, gives 1.0.
					switch (GameManager.GameSettings.ControllerSensitivity)
					{
						case 1:
							sensitivityMultiplier = 0.3F;
							break;
						case 2:
							sensitivityMultiplier = 0.7F;
							break;
						case 3:
							sensitivityMultiplier = 0.9F;
							break;
						case 4:
							sensitivityMultiplier = 1.2F;
							break;
						case 5:
							sensitivityMultiplier = 1.3F;
							break;
						default:
							sensitivityMultiplier = 1.0F;
							break;
					}
					
					// Y is inverted so moving the cursor up gives positive pitch. Example: 10 px
					// right at level 2 over 0.016 s gives 10*0.7*0.005/0.016 ≈ 2.19.
					playerRotateVec = new Vector2((mouseState.X - _lastMouseXPos) * sensitivityMultiplier * RotationSpeedMouse / elapsedSeconds,
						(_lastMouseYPos - mouseState.Y) * sensitivityMultiplier * RotationSpeedMouse / elapsedSeconds);

					Mouse.SetPosition(_lastMouseXPos, _lastMouseYPos);
				}
				_wasPlayerCam = true;
			}
			else
			{
				// Clearing the flag makes the next entry take a fresh reference point.
				_wasPlayerCam = false;
			}

			if (gamepadState.IsConnected)
			{
				// A right stick that is not centered replaces mouse rotation completely.
				if (gamepadState.ThumbSticks.Right != Vector2.Zero)
				{
					playerRotateVec = gamepadState.ThumbSticks.Right * RotationGamePad;
				}

				// When this debug flag is set, the right stick is the only gamepad input used.
				if (!GameManager.DebugKeysGamepadDebug)
				{
					if (gamepadState.ThumbSticks.Left != Vector2.Zero)
					{
						// Replaces keyboard movement without normalizing, so speed follows how far
						// the stick is pushed.
						playerMoveVec = gamepadState.ThumbSticks.Left;
					}

					// OR keeps keyboard and mouse presses; any trigger value above 0 counts as
					// pressed.
					_keyDownUseTimepad = _keyDownUseTimepad || gamepadState.Triggers.Left > 0;
					_keyDownPlayerJump = _keyDownPlayerJump || gamepadState.Buttons.A == ButtonState.Pressed;
					_keyDownPlayerAction = _keyDownPlayerAction || gamepadState.Buttons.B == ButtonState.Pressed;
					_keyDownPlayerDragItem = _keyDownPlayerDragItem || gamepadState.Buttons.X == ButtonState.Pressed;
					_keyDownPlayerShoot = _keyDownPlayerShoot || gamepadState.Triggers.Right > 0;

					// Any left-stick push in a direction also counts as menu navigation.
					_keyDownMenuDown = _keyDownMenuDown || (gamepadState.DPad.Down == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y < 0);
					_keyDownMenuUp = _keyDownMenuUp || (gamepadState.DPad.Up == ButtonState.Pressed || gamepadState.ThumbSticks.Left.Y > 0);
					_keyDownMenuLeft = _keyDownMenuLeft || (gamepadState.DPad.Left == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X < 0);
					_keyDownMenuRight = _keyDownMenuRight || (gamepadState.DPad.Right == ButtonState.Pressed || gamepadState.ThumbSticks.Left.X > 0);
					// A serves as both jump and accept, and B as both action and break.
					_keyDownMenuAccept = _keyDownMenuAccept || gamepadState.Buttons.A == ButtonState.Pressed;
					_keyDownMenuBreak = _keyDownMenuBreak || (gamepadState.Buttons.B == ButtonState.Pressed);
					_keyDownPause = _keyDownPause || gamepadState.Buttons.Start == ButtonState.Pressed; 
				}
			}
		}
	}
}
