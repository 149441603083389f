/*
 * Polls keyboard, mouse and gamepad on each UpdateInput call and stores the results in fields,
 * which the IInputManager properties return unchanged until the next call. The keyboard is read
 * first, using rebindable keys from GameManager.GameSettingsTbl plus fixed arrow, Enter and Escape
 * keys. The mouse then supplies look rotation, but only while the player-view camera captures it.
 * A connected gamepad is merged last: a non-zero stick replaces the keyboard or mouse value, and
 * its buttons are OR-ed into the key flags. The mouse anchor and _wasPlayerCam carry over between
 * calls, so each rotation depends on the previous frame.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Remoting.Messaging;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    public class DefaultInputManager : IInputManager
    {
        /// <summary>
        /// Movement direction, with x positive to the right and y positive forward; keyboard input
        /// gives unit length, while a gamepad stick gives its raw deflection.
        /// </summary>
        Vector2 playerMoveVec = new Vector2(0.0f, 0.0f);
        /// <summary>
        /// Rotation for the current frame only, rebuilt each call; y is positive when the mouse
        /// moves up the screen.
        /// </summary>
        Vector2 playerRotateVec = new Vector2(0.0f, 0.0f);
        float playerRun = 0.0f;
        bool _keyDownUseTimepad = false;
        bool _keyDownPlayerJump = false;
        bool _keyDownPlayerAction = false;
        bool _keyDown_FastReverse = false;
        bool _keyDownPlayerShoot = false;
        bool keyDown_PlayerWeaponChange = false;

        bool _keyDownMenuDown = false;
        bool _keyDownMenuUp = false;
        bool _keyDownMenuLeft = false;
        bool _keyDownMenuRight = false;
        bool _keyDownMenuAccept = false;
        bool _keyDownMenuBreak = false;
        bool _keyDownPause = false;

        /// <summary>
        /// True when the previous active call saw the player-view camera with mouse capture. On the
        /// first capturing frame after it was false, only the anchor is recorded, so stale
        /// coordinates cause no sudden turn.
        /// </summary>
        bool _wasPlayerCam = false;
        /// <summary>
        /// Anchor position that the mouse is warped back to after each captured frame; the rotation
        /// is the pixel offset from this point.
        /// </summary>
        int _lastMouseXPos = 0;
        int _lastMouseYPos = 0;

        /// <summary>
        /// Mouse rotation is pixels × sensitivity scale × 0.1, while gamepad rotation is stick
        /// deflection (−1..1) × 2.
        /// </summary>
        const float RotationSpeedMouse = 0.1f;
        const float RotationSpeedGamePad = 2.0f;

        KeyboardState keyboardState;
        public Microsoft.Xna.Framework.Vector2 PlayerMove
        {
            get { return playerMoveVec; }
        }

        public Microsoft.Xna.Framework.Vector2 PlayerRotate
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

        public bool KeyDown_FastReverse
        {
            get { return _keyDown_FastReverse; }
        }

        public bool KeyDown_PlayerShoot
        {
            get { return _keyDownPlayerShoot; }
        }

        public bool KeyDownPlayerWeaponChange
        {
            get { return keyDown_PlayerWeaponChange; }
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
        /// <summary>
        /// Snapshot from the latest call made while the window was active; it is not refreshed
        /// while inactive, so it keeps the last state read.
        /// </summary>
        public Microsoft.Xna.Framework.Input.KeyboardState KeyboardState
        {
            get { return keyboardState; }
            private set { keyboardState = value; }
        }

        /// <summary>
        /// Fixed to player one, which is also the pad that UpdateInput polls.
        /// </summary>
        public Microsoft.Xna.Framework.PlayerIndex PlayerIndex
        {
            get { return PlayerIndex.One; }
        }
        
        /// <summary>
        /// When the game window is not active, movement, rotation and the key flags are cleared
        /// before the early return.
        /// </summary>
        public void UpdateInput(float elapsedSeconds)
        {
            if (!GameManager.GetGame().IsActive)
            {
                // Returning since the game should not react to inputs when not in focus.
                playerMoveVec = Vector2.Zero;
                playerRotateVec = Vector2.Zero;
                _keyDownUseTimepad = _keyDownPlayerJump = _keyDownPlayerAction = _keyDown_FastReverse = _keyDownPlayerShoot = false;
                _keyDownMenuDown = _keyDownMenuUp = _keyDownMenuLeft = _keyDownMenuRight = _keyDownMenuAccept = _keyDownMenuBreak = _keyDownPause = false;
                return;
            }

            // Fresh snapshots are taken each call, and every flag below reflects whether a key is
            // held, not a new press, so a held key reads true on every frame.
            KeyboardState = Keyboard.GetState();
            MouseState mouse = Mouse.GetState();
            GamePadState gamePadState = GamePad.GetState(this.PlayerIndex);


            // Movement and rotation are zeroed each frame so that key contributions do not carry
            // over from one call to the next.
            playerMoveVec = Vector2.Zero;
            playerRotateVec = Vector2.Zero;
            playerMoveVec = Vector2.Zero;


            // Player Movement
            if (KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyRight)
                || KeyboardState.IsKeyDown(Keys.Right))
            {
                playerMoveVec += new Vector2(1.0f, 0.0f);
            }

            if (KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyLeft)
                || KeyboardState.IsKeyDown(Keys.Left))
            {
                playerMoveVec += new Vector2(-1.0f, 0.0f);
            }

            if (KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyBack)
                || KeyboardState.IsKeyDown(Keys.Down))
            {
                playerMoveVec += new Vector2(0.0f, -1.0f);
            }

            if (KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyForward)
                || KeyboardState.IsKeyDown(Keys.Up))
            {
                playerMoveVec += new Vector2(0.0f, 1.0f);
            }

            // Normalizing keeps diagonal movement at unit length: Right plus Forward gives (1,1),
            // which becomes about (0.707,0.707). Opposite keys cancel to zero, and the check
            // avoids dividing by a zero length.
            if (playerMoveVec != Vector2.Zero)
            {
                playerMoveVec.Normalize();
            }

            // Each of these flags is true while its mouse button or its alternative bound key is
            // held.
            _keyDownUseTimepad = mouse.RightButton == ButtonState.Pressed || KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyTimepadAlternative);
            _keyDownPlayerShoot = mouse.LeftButton == ButtonState.Pressed || KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyShootAlternative);
            _keyDownPlayerJump = KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyJump);
            _keyDownPlayerAction = KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyAction);
            _keyDown_FastReverse = KeyboardState.IsKeyDown(GameManager.GameSettingsTbl.KeyFastReverse);

            // Menu directions use the fixed arrow keys regardless of bindings, and the same keys
            // also moved the player above. Escape sets both the pause flag and the menu-break
            // flag.
            _keyDownMenuLeft = KeyboardState.IsKeyDown(Keys.Left);
            _keyDownMenuRight = KeyboardState.IsKeyDown(Keys.Right);
            _keyDownMenuUp = KeyboardState.IsKeyDown(Keys.Up);
            _keyDownMenuDown = KeyboardState.IsKeyDown(Keys.Down);
            _keyDownMenuAccept = KeyboardState.IsKeyDown(Keys.Enter);
            _keyDownPause = KeyboardState.IsKeyDown(Keys.Escape);
            _keyDownMenuBreak = KeyboardState.IsKeyDown(Keys.Escape);

            if (GameManager.CamType == CameraManager.CameraStrategyType.PlayerView && CameraManager.CaptureMouse)
            {
                if (!_wasPlayerCam)
                {
                    // Initialize mouse pos.
                    _lastMouseXPos = mouse.X;
                    _lastMouseYPos = mouse.Y;
                }
                else
                {
                    // The mouse is centered and captured if the camera is set to follow the player.
                    float sensScale = 1f;
                    // Maps the sensitivity setting 1..10 to a scale. The step from 6 to 7 is 0.2
                    // rather than 0.1, and any value outside 1..10 keeps the scale at 1.0.
                    switch (GameManager.GameSettingsTbl.ControllerSensitivity)
                    {
                        case 1:
                            sensScale = 0.1f;
                            break;
                        case 2:
                            sensScale = 0.2f;
                            break;
                        case 3:

                            sensScale = 0.3f;
                            break;
                        case 4:
                            sensScale = 0.4f;
                            break;
                        case 5:
                            sensScale = 0.5f;
                            break;
                        case 6:
                            sensScale = 0.6f;
                            break;
                        case 7:
                            sensScale = 0.8f;
                            break;
                        case 8:
                            sensScale = 1.0f;
                            break;
                        case 9:
                            sensScale = 1.5f;
                            break;
                        case 10:
                            sensScale = 2.0f;
                            break;
                        default:
                            break;
                    }

                    // Example: at sensitivity 3, moving 20 px right and 10 px up gives
                    // (20×0.3×0.1, 10×0.3×0.1) = (0.6, 0.3). The y term is last minus current
                    // because screen Y grows downward.
                    playerRotateVec = new Vector2((float)(mouse.X - _lastMouseXPos) * sensScale * RotationSpeedMouse,
                        (float)(_lastMouseYPos - mouse.Y) * sensScale * RotationSpeedMouse);
                    // Warping back to the anchor makes the next frame's offset relative to the
                    // same point and keeps the cursor from stopping at a screen edge.
                    Mouse.SetPosition(_lastMouseXPos, _lastMouseYPos);
                }
                _wasPlayerCam = true;

            }
            else
            {
                _wasPlayerCam = false;
            }

            // A non-zero right stick replaces the mouse rotation rather than adding to it.
            if (gamePadState.IsConnected)
            {
                if (gamePadState.ThumbSticks.Right != Vector2.Zero)
                {
                    playerRotateVec = gamePadState.ThumbSticks.Right * RotationSpeedGamePad;
                }
                // While DebugKeysGamepadDebug is set, only right-stick rotation is taken from the
                // pad.
                if (!GameManager.DebugKeysGamepadDebug)
                {
                    if (gamePadState.ThumbSticks.Left != Vector2.Zero)
                    {
                        // The left stick replaces keyboard movement without normalization, so a
                        // partial tilt gives a length below 1.
                        playerMoveVec = gamePadState.ThumbSticks.Left;
                    }

                    _keyDownUseTimepad = _keyDownUseTimepad || gamePadState.Triggers.Left > 0.0;
                    _keyDownPlayerJump = _keyDownPlayerJump || gamePadState.Buttons.A == ButtonState.Pressed;
                    _keyDownPlayerAction = _keyDownPlayerAction || gamePadState.Buttons.B == ButtonState.Pressed;
                    _keyDown_FastReverse = _keyDown_FastReverse || gamePadState.Buttons.X == ButtonState.Pressed;

                    _keyDownPlayerShoot = _keyDownPlayerShoot || gamePadState.Triggers.Right > 0.0;

                    // Any non-zero left-stick component counts as a menu direction, as does the
                    // D-pad. A serves as both jump and accept, and B as both action and menu
                    // break.
                    _keyDownMenuDown = _keyDownMenuDown || gamePadState.DPad.Down == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y < 0.0f;
                    _keyDownMenuUp = _keyDownMenuUp || gamePadState.DPad.Up == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y > 0.0f;
                    _keyDownMenuLeft = _keyDownMenuLeft || gamePadState.DPad.Left == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X < 0.0f;
                    _keyDownMenuRight = _keyDownMenuRight || gamePadState.DPad.Right == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X > 0.0f;
                    _keyDownMenuAccept = _keyDownMenuAccept || gamePadState.Buttons.A == ButtonState.Pressed;
                    _keyDownMenuBreak = _keyDownMenuBreak || gamePadState.Buttons.B == ButtonState.Pressed;
                    _keyDownPause = _keyDownPause || gamePadState.Buttons.Start == ButtonState.Pressed;
                }
            }
        }
    }
}
