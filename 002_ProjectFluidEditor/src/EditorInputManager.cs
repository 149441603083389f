using System;
using ProjectFluid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectFluidEditor;

namespace ProjectFluidEditor
{
    /// <summary>
    /// manages input via mouse, keyboard and XBox360 Controller
    /// </summary>
    public class EditorInputManager : IInputManager
    {
        #region Input Variables

        /// <summary>
        /// Direction the Player wants to move in
        /// </summary>
        private Vector2 playerMoveVec = new Vector2(0.0f, 0.0f);
        /// <summary>
        /// Direction the Player wants to move in
        /// </summary>
        public Vector2 PlayerMove { get { return playerMoveVec; } }

        /// <summary>
        /// Camerarotation the Player wants to have
        /// </summary>
        private Vector2 playerRotateVec = new Vector2(0.0f, 0.0f);
        /// <summary>
        /// Camerarotation the Player wants to have
        /// </summary>
        public Vector2 PlayerRotate { get { return playerRotateVec; } }
        /// <summary>
        /// Boostfactor the Player caused by the current action
        /// </summary>
        private float playerRun = 0.0f;
        /// <summary>
        /// Boostfactor the Player caused by the current action
        /// </summary>
        public float PlayerRun { get { return playerRun; } }
        /// <summary>
        /// Defining whether or not the Timefield-Button is pressed
        /// </summary>
        private bool keyDown_UseTimepad = false;
        /// <summary>
        /// Defining whether or not the Timefield-Button is pressed
        /// </summary>
        public bool KeyDown_UseTimepad { get { return keyDown_UseTimepad; } }
        /// <summary>
        /// Defining whether or not the jump-Button is pressed
        /// </summary>
        private bool keyDown_PlayerJump = false;
        /// <summary>
        /// Defining whether or not the jump-Button is pressed
        /// </summary>
        public bool KeyDown_PlayerJump { get { return keyDown_PlayerJump; } }
        /// <summary>
        /// Defining whether or not the Action-Button is pressed
        /// </summary>
        private bool keyDown_PlayerAction = false;
        /// <summary>
        /// Defining whether or not the Action-Button is pressed
        /// </summary>
        public bool KeyDown_PlayerAction { get { return keyDown_PlayerAction; } }
        /// <summary>
        /// Defining whether or not the Run-Button is pressed
        /// </summary>
        private bool keyDown_FastReverse = false;
        /// <summary>
        /// Defining whether or not the Run-Button is pressed
        /// </summary>
        public bool KeyDown_FastReverse { get { return keyDown_FastReverse; } }
        /// <summary>
        /// Defining whether or not the shoot or shockwave-Button is pressed
        /// </summary>
        private bool keyDown_PlayerShoot = false;
        /// <summary>
        /// Defining whether or not the shoot or shockwave-Button is pressed
        /// </summary>
        public bool KeyDown_PlayerShoot { get { return keyDown_PlayerShoot; } }
        /// <summary>
        /// Defining whether or not the Change-Weapon-Button is pressed
        /// </summary>
        private bool keyDown_PlayerWeaponChange = false;
        /// <summary>
        /// Defining whether or not the Change-Weapon-Button is pressed
        /// </summary>
        public bool KeyDown_PlayerWeaponChange { get { return keyDown_PlayerWeaponChange; } }
        /// <summary>
        /// Defining whether or not the Down-Button of the main menu is pressed
        /// </summary>
        private bool keyDown_MenuDown = false;
        /// <summary>
        /// Defining whether or not the Down-Button of the main menu is pressed
        /// </summary>
        public bool KeyDown_MenuDown { get { return keyDown_MenuDown; } }
        /// <summary>
        /// Defining whether or not the Up-Button of the main menu is pressed
        /// </summary>
        private bool keyDown_MenuUp = false;
        /// <summary>
        /// Defining whether or not the Up-Button of the main menu is pressed
        /// </summary>        
        public bool KeyDown_MenuUp { get { return keyDown_MenuUp; } }
        /// <summary>
        /// Defining whether or not the Accept-Button of the main menu is pressed
        /// </summary>
        private bool keyDown_MenuAccept = false;
        /// <summary>
        /// Defining whether or not the Accept-Button of the main menu is pressed
        /// </summary>
        public bool KeyDown_MenuAccept { get { return keyDown_MenuAccept; } }
        /// <summary>
        /// Defining whether or not the break-menu-Button is pressed
        /// </summary>
        private bool keyDown_MenuBreak = false;
        /// <summary>
        /// Defining whether or not the break-menu-Button is pressed
        /// </summary>
        public bool KeyDown_MenuBreak { get { return keyDown_MenuBreak; } }
        /// <summary>
        /// Defining whether or not the pause-Button is pressed
        /// </summary>
        private bool keyDown_Pause = false;
        /// <summary>
        /// Defining whether or not the pause-Button is pressed
        /// </summary>
        public bool KeyDown_Pause { get { return keyDown_Pause; } }

        /// <summary>
        /// Defining whether or not the menu left-Button
        /// </summary>
        private bool keyDown_MenuLeft = false;
        /// <summary>
        /// Defining whether or not the menu left-Button
        /// </summary>
        public bool KeyDown_MenuLeft { get { return keyDown_MenuLeft; } }
        /// <summary>
        /// Defining whether or not the menu right-Button
        /// </summary>
        private bool keyDown_MenuRight = false;
        /// <summary>
        /// Defining whether or not the menu right-Button
        /// </summary>
        public bool KeyDown_MenuRight { get { return keyDown_MenuRight; } }

        /// <summary>
        /// Mouse-rotation speed
        /// </summary>
        private float rotationSpeedMouse = 0.005f;
        /// <summary>
        /// Gamepad-rotation speed
        /// </summary>
        private float rotationGamePad = 2.0f;

        /// <summary>
        /// Save if the player had his camera enabled
        /// </summary>
        private Boolean wasPlayerCam = false;
        /// <summary>
        /// Last registered mouse X-Position
        /// </summary>
        private int lastMouseXPos = 0;
        /// <summary>
        /// Last registered mouse Y-Position
        /// </summary>
        private int lastMouseYPos = 0;

        #endregion


        KeyboardState keyboardState;
        public KeyboardState KeyboardState
        {
            get { return keyboardState; }
            private set { keyboardState = value; }
        }

        public PlayerIndex PlayerIndex
        {
            // Always player one; the gamepad is read for the same index.
            get { return PlayerIndex.One; }
        }

        /// <summary>
        /// Reads keyboard, mouse and gamepad once per frame and rebuilds every command flag from
        /// them. elapsedSeconds must be above zero, because the mouse-look delta is divided by it.
        /// </summary>
        public void UpdateInput(float elapsedSeconds)
        {

            KeyboardState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            // In the editor the keyboard goes only to the editor, and the method returns before
            // anything is reset. Movement, rotation and button flags keep whatever values they had
            // on the last non-editor frame.
            if (EditorManager.IsEditorEnabled)
            {
                EditorManager.HandleKeyboardInput(keyboardState);
                return;
            }
            playerMoveVec = Vector2.Zero;

            //reset rotationVector
            playerRotateVec = Vector2.Zero;

            playerMoveVec = Vector2.Zero;


            // Arrow keys also set the menu flags below, so in game an arrow press both moves and
            // navigates.
            if (KeyboardState.IsKeyDown(Keys.D) || KeyboardState.IsKeyDown(Keys.Right))
                playerMoveVec += Vector2.UnitX;
            if (KeyboardState.IsKeyDown(Keys.A) || KeyboardState.IsKeyDown(Keys.Left))
                playerMoveVec -= Vector2.UnitX;
            if (KeyboardState.IsKeyDown(Keys.S) || KeyboardState.IsKeyDown(Keys.Down))
                playerMoveVec -= Vector2.UnitY;
            if (KeyboardState.IsKeyDown(Keys.W) || KeyboardState.IsKeyDown(Keys.Up))
                playerMoveVec += Vector2.UnitY;

            // Keeps diagonals at unit length. For example, D plus W gives (1,1), which becomes
            // about (0.707, 0.707) instead of length 1.414.
            if (playerMoveVec != Vector2.Zero)
                playerMoveVec.Normalize();

            //key mappings
            keyDown_UseTimepad = mouseState.RightButton == ButtonState.Pressed;
            keyDown_PlayerJump = KeyboardState.IsKeyDown(Keys.Space);
            keyDown_PlayerAction = KeyboardState.IsKeyDown(Keys.F);
            keyDown_FastReverse = KeyboardState.IsKeyDown(Keys.LeftShift);
            keyDown_PlayerShoot =  mouseState.LeftButton == ButtonState.Pressed;

            //menu key mapping
            keyDown_MenuLeft = KeyboardState.IsKeyDown(Keys.Left);
            keyDown_MenuRight = KeyboardState.IsKeyDown(Keys.Right);
            keyDown_MenuUp = KeyboardState.IsKeyDown(Keys.Up);
            keyDown_MenuDown = KeyboardState.IsKeyDown(Keys.Down);
            keyDown_MenuAccept = KeyboardState.IsKeyDown(Keys.Enter);
            // Escape sets both Pause and MenuBreak in the same frame.
            keyDown_Pause = KeyboardState.IsKeyDown(Keys.Escape);
            keyDown_MenuBreak = KeyboardState.IsKeyDown(Keys.Escape);


            if (GameManager.CamType == CameraManager.CameraStrategyType.PlayerView)
            {
                // On the first frame of the player camera only the cursor position is stored. This
                // keeps the jump from wherever the cursor was from turning into a rotation.
                if (wasPlayerCam == false)
                { // center mouse
                    lastMouseXPos = mouseState.X;
                    lastMouseYPos = mouseState.Y;
                }
                else
                {
                    // Y is inverted, so moving the mouse up gives positive pitch. For example, 20
                    // px right at 0.005 over 0.016 s gives X = 20 * 0.005 / 0.016 = 6.25.
                    playerRotateVec = new Vector2((mouseState.X - lastMouseXPos) * rotationSpeedMouse / elapsedSeconds,
                                                    (lastMouseYPos - mouseState.Y) * rotationSpeedMouse / elapsedSeconds);
                    // Moves the cursor back to the stored point, so each frame's delta is measured
                    // from the same origin and the cursor cannot reach the screen edge.
                    Mouse.SetPosition(lastMouseXPos, lastMouseYPos);

                }
                // Leaving the player camera clears this flag, so re-entering it stores a fresh
                // origin again.
                wasPlayerCam = true;
            }
            else wasPlayerCam = false;

            // Gamepad input is added after the keyboard and mouse, so a pressed stick can override
            // their vectors.
            if (gamePadState.IsConnected)
            {
                // map right stick to Viewing-Angle
                if (gamePadState.ThumbSticks.Right != Vector2.Zero)
                    playerRotateVec = gamePadState.ThumbSticks.Right * rotationGamePad;


                // With gamepad debug keys on, only the right stick is used; pad movement and
                // buttons are ignored.
                if (!GameManager.DebugKeysGamepadDebug)
                {
                    // Replaces the keyboard vector as is. A partly tilted stick gives a length
                    // below 1, because it is not normalized like the keyboard vector.
                    if (gamePadState.ThumbSticks.Left != Vector2.Zero)
                        playerMoveVec = gamePadState.ThumbSticks.Left;


                    // Flags are ORed, so either device can set them. Any trigger pull above zero
                    // counts as pressed.
                    keyDown_UseTimepad = keyDown_UseTimepad || gamePadState.Triggers.Left > 0;
                    keyDown_PlayerJump = keyDown_PlayerJump || gamePadState.Buttons.A == ButtonState.Pressed;
                    keyDown_PlayerAction = keyDown_PlayerAction || gamePadState.Buttons.B == ButtonState.Pressed;
                    keyDown_FastReverse = keyDown_FastReverse || gamePadState.Buttons.X == ButtonState.Pressed;
                    keyDown_PlayerShoot = keyDown_PlayerShoot || gamePadState.Triggers.Right > 0;

                    // Any nonzero left-stick tilt also counts as a menu direction, so stick
                    // movement navigates menus as well.
                    keyDown_MenuDown = keyDown_MenuDown || gamePadState.DPad.Down == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y < 0;
                    keyDown_MenuUp = keyDown_MenuUp || gamePadState.DPad.Up == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y > 0;
                    keyDown_MenuAccept = keyDown_MenuAccept || gamePadState.Buttons.A == ButtonState.Pressed;
                    keyDown_MenuBreak = keyDown_MenuBreak || gamePadState.Buttons.B == ButtonState.Pressed;
                    keyDown_Pause = keyDown_Pause || gamePadState.Buttons.Start == ButtonState.Pressed;
                    keyDown_MenuLeft = keyDown_MenuLeft || gamePadState.DPad.Left == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X < 0;
                    keyDown_MenuRight = keyDown_MenuRight || gamePadState.DPad.Right == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X > 0;
                }
            }
        }
    }
}
