/*
 * Polls the keyboard and the first gamepad once per Update call and turns debug presses into
 * changes of global settings: camera mode, draw and post-processing toggles, quality levels,
 * physics, god mode, scene reset, savepoint return and stepping between scenes. Keyboard actions
 * require KeyboardDebugActive and GameManager.IsEditor, and gamepad actions work only in polls
 * where Back is held. Most actions pair with a was_..._Down flag that is set on the first frame
 * the input is down and cleared when it is up, so a held input acts once per press. Player reset,
 * scene reset, savepoint and tilt checks run only when GameManager.Scene is set.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Keeps no input history beyond the was flags, so Update must be called every frame for press
    /// detection to work.
    /// </summary>
    public class DebugKeys
    {
        private const Keys DebugKeyTriggerKey = Keys.LeftShift;
        /// <summary>
        /// Keyboard bindings; each is read only when the keyboard debug switch and editor mode both
        /// hold.
        /// </summary>
        private const Keys KBoard_Key_ResetPlayer = Keys.R;
        private const Keys KBoard_Key_Camera = Keys.C;
        private const Keys KBoard_Key_CollSkinDraw = Keys.B;
        private const Keys KBoard_Key_MeshDraw = Keys.M;
        private const Keys KBoard_Key_OccluderDraw = Keys.O;
        private const Keys KBoard_Key_PhysicsEnabled = Keys.P;
        private const Keys KBoard_Key_TargetsDraw = Keys.T;
        private const Keys KBoard_Key_LastSavepoint = Keys.U;
        private const Keys KBoard_Key_SceneReset = Keys.Z;
        private const Keys KBoard_Key_PostProcessing = Keys.N;
        private const Keys KBoard_Key_HDRQuali = Keys.H;
        private const Keys KBoard_Key_SSAOQuali = Keys.J;
        /// <summary>
        /// Q is a modifier held together with PageUp or PageDown, not an action on its own.
        /// </summary>
        private const Keys KBoard_Key_Config_Quality = Keys.Q;
        private const Keys KBoard_Key_Config_Up = Keys.PageUp;
        private const Keys KBoard_Key_Config_Down = Keys.PageDown;
        private const Keys KBoard_Key_GodMode = Keys.X;
        private const Keys KBoard_Key_Screenshot = Keys.L;
        private const Keys KBoard_Key_ShowFPS = Keys.E;
        private const Keys KBoard_Key_ScreenshotMode = Keys.K;
        private const Keys KBoard_Key_SpaceshipCam = Keys.V;

        /// <summary>
        /// Gamepad bindings, read only while Back is held; RightStick is the modifier for quality
        /// changes with the DPad.
        /// </summary>
        private const Buttons GPad_Button_Camera = Buttons.B;
        private const Buttons GPad_Button_PhysicsEnabled = Buttons.Y;
        private const Buttons GPad_Button_TargetsDraw = Buttons.LeftShoulder;
        private const Buttons GPad_Button_SceneReset = Buttons.A;
        private const Buttons GPad_Button_Config_Quality = Buttons.RightStick;
        /// <summary>
        /// DPadUp and DPadDown also step between scenes when RightStick is not held.
        /// </summary>
        private const Buttons GPad_Button_Up = Buttons.DPadUp;
        private const Buttons GPad_Button_Down = Buttons.DPadDown;
        private const Buttons GPad_Button_GodMode = Buttons.X;
        private const Buttons GPad_Button_DrawOSD = Buttons.RightShoulder;

        /// <summary>
        /// Guards the DPadDown scene step; was_Key_RTrigger guards the DPadUp step.
        /// </summary>
        private bool was_Key_LTrigger = false;
        private bool was_Key_RTrigger = false;
        private bool was_Key_C_Down = false;
        private bool was_Key_B_Down = false;
        private bool was_Key_M_Down = false;
        private bool was_Key_P_Down = false;
        private bool was_Key_T_Down = false;
        private bool was_Key_O_Down = false;
        private bool was_Key_U_Down = false;
        private bool was_Key_Z_Down = false;
        private bool was_Key_N_Down = false;
        private bool was_Key_H_Down = false;
        private bool was_Key_J_Down = false;
        /// <summary>
        /// Guards the god mode input, the X key or the X button.
        /// </summary>
        private bool was_Key_G_Down = false;
        private bool was_Key_K_Down = false;
        private bool was_Key_L_Down = false;
        private bool was_Key_V_Down = false;
        /// <summary>
        /// Guards the E key for the frame counter.
        /// </summary>
        private bool was_Key_FPS_Down = false;
        private bool was_Key_PageUp_Down = false;
        private bool was_Key_PageDown_Down = false;
        private bool was_Key_GP2C_Down = false; //This is for the controller to get the stats (FPS, PlayerPosition, etc.)

        private ProjFluidLogger logger;
        /// <summary>
        /// Null when running in the editor; the scene reset key uses this to choose between a level
        /// restart and a direct scene reset.
        /// </summary>
        private readonly GameStateManager gameStateMgr;

        /// <summary>
        /// Enables or disables the debug key check for the keyboard.
        /// </summary>
        private bool keyboardDebugActive;
        /// <summary>
        /// Set true by the constructor; clearing it disables every keyboard debug key.
        /// </summary>
        public bool KeyboardDebugActive
        {
            get { return keyboardDebugActive; }
            set { keyboardDebugActive = value; }
        }

        /// <summary>
        /// Enables or disables the debugkeycheck for the controllers as well as the
        /// gamepad's debug keys. Gets updated during the Update() method
        /// </summary>
        private bool gamepadDebugActive;
        /// <summary>
        /// Overwritten at the start of every Update from the Back button, so it cannot stay on by
        /// itself.
        /// </summary>
        public bool GamepadDebugActive
        {
            get { return gamepadDebugActive; }
            private set { gamepadDebugActive = value; }
        }

        /// <summary>
        /// The logger receives the physics and render-target messages; gameStateMgr may be null.
        /// </summary>
        public DebugKeys(ProjFluidLogger _logger, GameStateManager _gameStateMgr)
        {
            logger = _logger;
            gameStateMgr = _gameStateMgr;
            KeyboardDebugActive = true; //It's a good idea to generally have this set to true.
        }
        
        /// <summary>
        /// Each flag compares this poll with the previous one, so if a key is released and pressed
        /// again between two calls, the second press is not seen.
        /// </summary>
        public void Update()
        {
            // Both states are read once and used for every check in this call, so all actions see
            // the same snapshot.
            KeyboardState kbState = Keyboard.GetState();
            GamePadState gpState = GamePad.GetState(PlayerIndex.One); //It should always be PlayerIndex.One

            // Because this is reassigned each poll rather than flipped, gamepad debug input needs
            // Back held at the same time as the action button.
            GamepadDebugActive = (gpState.Buttons.Back == ButtonState.Pressed); //This is the "toggle" check. If we press back on the gamepad
                                                       //the bool will update, which will either enable or disable
                                                       //the gmepad keys.

            //Here we're checking for the keypress for the camera debugging. (This is also the template for everything else, might be good to move this to a function)
            // Debugs the camera
            bool isBECareful = keyboardDebugActive && GameManager.IsEditor; // to check keyboard key combinations efficiently
            // && binds tighter than ||, so the keyboard path needs both the debug switch and
            // editor mode, while the gamepad path needs only Back held. FloatingView switches to
            // PlayerView; any other camera, including SpaceshipView, switches to FloatingView.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_Camera) || gamepadDebugActive && gpState.IsButtonDown(GPad_Button_Camera))
            {
                if (!was_Key_C_Down)
                {
                    switch (GameManager.CamType)
                    {
                        case CameraManager.CameraStrategyType.FloatingView:
                            GameManager.CamType = CameraManager.CameraStrategyType.PlayerView;
                            break;
                        default:
                            GameManager.CamType = CameraManager.CameraStrategyType.FloatingView;
                            break;
                    }
                }
                was_Key_C_Down = true;
            }
            else
                was_Key_C_Down = false;

            // Keyboard only: SpaceshipView returns to PlayerView, and every other camera goes to
            // SpaceshipView.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_SpaceshipCam))
            {
                if (!was_Key_V_Down)
                {
                    switch (GameManager.CamType)
                    {
                        case CameraManager.CameraStrategyType.SpaceshipView:
                            GameManager.CamType = CameraManager.CameraStrategyType.PlayerView;
                            break;
                        default:
                            GameManager.CamType = CameraManager.CameraStrategyType.SpaceshipView;
                            break;
                    }
                }
                was_Key_V_Down = true;
            }
            else
                was_Key_V_Down = false;

            if (GameManager.Scene != null) // to check some keys that require an initialized scene
            {
                #region PlayerReset Key
                // Resets the player. (Setting the position to 0,0,0 cleaning velocity and angularvelocity).
                if (isBECareful && kbState.IsKeyDown(KBoard_Key_ResetPlayer))
                {
                    // There is no press flag here, so the reset runs on every Update while R is
                    // held; a missing player is skipped.
                    if (GameManager.Scene.CurrentPlayer != null)
                        GameManager.Scene.CurrentPlayer.ResetPlayer();
                }
                #endregion

                #region Scene reset key and Gamepad A
                // Resets the scene (on demand, rarely used
                if (isBECareful && kbState.IsKeyDown(KBoard_Key_SceneReset) || gamepadDebugActive && gpState.IsButtonDown(GPad_Button_SceneReset))
                {
                    // The flag is set before acting, so a held Z or A triggers one reset per
                    // press.
                    if (!was_Key_Z_Down)
                    {
                        was_Key_Z_Down = true;
                        if (gameStateMgr != null) // normal ingame mode
                        {
                            gameStateMgr.LevelState.NextState(IngameState.LEVEL_BEGIN);
                            gameStateMgr.NextState(GameState.INGAME);
                        }
                        else // editor mode
                        {
                            // In editor mode the scene resets itself directly, without going
                            // through game states.
                            GameManager.Scene.ResetSceneNow();
                        }
                    }
                }
                else
                {
                    was_Key_Z_Down = false;
                }
                #endregion

                #region Last Savepoint Key 
                // Sets the player Position to the last savepoint.
                if (isBECareful && kbState.IsKeyDown(KBoard_Key_LastSavepoint))
                {
                    if (!was_Key_U_Down)
                    {
                        // Returns the scene to its last savepoint once per press of U.
                        GameManager.Scene.BackToLastSavepoint();
                        was_Key_U_Down = true;
                    }
                }
                else
                {
                    was_Key_U_Down = false;
                }
                #endregion

                #region Gravy tilt stick (gamepad)
                // Left stick X drives the Z tilt target and Y drives the X tilt target, each in
                // the stick range -1 to 1; the targets are written every poll while Back is held
                // and keep their last values when it is released.
                if (gamepadDebugActive)
                {
                    GameManager.Scene.FlPhysics.TargetGravyTiltZ = gpState.ThumbSticks.Left.X;
                    GameManager.Scene.FlPhysics.TargetGravyTiltX = gpState.ThumbSticks.Left.Y;
                }
                #endregion
            }
            #region Collision Skin key
            // Draws the collision skin of every entity.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_CollSkinDraw))
            {
                if (!was_Key_B_Down)
                {
                    // Cycles 0, 1, 2 and back to 0; the HDR and SSAO levels below cycle the same
                    // way.
                    GameManager.CollSkinDrawMode = (GameManager.CollSkinDrawMode + 1) % 3;
                    was_Key_B_Down = true;
                }
            }
            else
            {
                was_Key_B_Down = false;
            }
            #endregion

            #region Mesh draw key
            // Toggles the mesh drawing on and off.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_MeshDraw))
            {
                if (!was_Key_M_Down)
                {
                    GameManager.MeshDraw = !GameManager.MeshDraw;
                    was_Key_M_Down = true;
                }
            }
            else
            {
                was_Key_M_Down = false;
            }
            #endregion

            #region Occluder key
            // Toggles the drawing of occluders for debugging purposes (Used with the Mesh Drawing key, which you can turn off to"draw" straight black occluders).
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_OccluderDraw))
            {
                if (!was_Key_O_Down)
                {
                    GameManager.SystemSettings.OccluderDrawEnabled = !GameManager.SystemSettings.OccluderDrawEnabled;
                    was_Key_O_Down = true;
                }
            }
            else
            {
                was_Key_O_Down = false;
            }
            #endregion
            
            #region HUD FPS key
            // Toggles the Framecounter.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_ShowFPS))
            {
                if (!was_Key_FPS_Down)
                {
                    GameManager.SystemSettings.DrawFPS = !GameManager.SystemSettings.DrawFPS;
                    was_Key_FPS_Down = true;
                }
            }
            else
            {
                was_Key_FPS_Down = false;
            }
            #endregion
            
            #region Post Process key
            // DEBUG: Get Rid of Shader-based PostProcessing
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_PostProcessing))
            {
                if (!was_Key_N_Down)
                {
                    // Toggles renderer post-processing as a whole, separately from the HDR and
                    // SSAO levels below.
                    GameManager.Renderer.PostProcessingEnabled = !GameManager.Renderer.PostProcessingEnabled;
                    was_Key_N_Down = true;
                }

            }
            else
            {
                was_Key_N_Down = false;
            }
            #endregion

            #region HDR Quality key
            // HDR post processing quality setting toggle.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_HDRQuali))
            {
                if (!was_Key_H_Down)
                {
                    // From level 2 the next press gives (2 + 1) % 3 = 0.
                    GameManager.Renderer.HDRQualityLevel = (GameManager.Renderer.HDRQualityLevel + 1) % 3;
                    was_Key_H_Down = true;
                }
            }
            else
            {
                was_Key_H_Down = false;
            }
            #endregion

            #region SSAO Quality key
            // SSAO post processing quality setting toggle.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_SSAOQuali))
            {
                if (!was_Key_J_Down)
                {
                    GameManager.Renderer.SSAOQualityLevel = (GameManager.Renderer.SSAOQualityLevel + 1) % 3;
                    was_Key_J_Down = true;
                }
            }
            else
            {
                was_Key_J_Down = false;
            }
            #endregion
            
            #region physics cheat
            // A keyboard P or gamepad Y press flips the global physics switch once, then logs the
            // new state.
            bool changedPhysics = isBECareful && (kbState.IsKeyDown(KBoard_Key_PhysicsEnabled)) || gamepadDebugActive && (gpState.IsButtonDown(GPad_Button_PhysicsEnabled));
            // Physics off/on
            if (changedPhysics)
            {
                if (!was_Key_P_Down)
                {
                    GameManager.PhysicsEnabled = !GameManager.PhysicsEnabled;
                    was_Key_P_Down = true;
                    if (GameManager.PhysicsEnabled)
                    {
                        logger.LogInformation("Physics enabled", 0);
                    }
                    else
                    {
                        logger.LogInformation("Physics disabled", 0);
                    }
                }
            }
            else
            {
                was_Key_P_Down = false;
            }
            #endregion

            #region drawingtargets cheat
            bool changedTargets = isBECareful && (kbState.IsKeyDown(KBoard_Key_TargetsDraw)) || gamepadDebugActive && (gpState.IsButtonDown(GPad_Button_TargetsDraw));
            if (changedTargets)
            {
                // Drawing targets off/on
                if (!was_Key_T_Down)
                {
                    // T or LeftShoulder flips render-target drawing once per press and logs the
                    // new state.
                    GameManager.TargetsDraw = !GameManager.TargetsDraw;
                    was_Key_T_Down = true;
                    if (GameManager.TargetsDraw)
                    {
                        logger.LogInformation("Render target debugging enabled", 0);
                    }
                    else
                    {
                        logger.LogInformation("Render target debugging disabled", 0);
                    }
                }
            }
            else
            {
                was_Key_T_Down = false;
            }
            #endregion

            #region PgUp & PgDown & Quality combo for Gamepad
            // Quality setting decrease
            if (isBECareful && (kbState.IsKeyDown(KBoard_Key_Config_Down) && kbState.IsKeyDown(KBoard_Key_Config_Quality)) ||
                gamepadDebugActive && (gpState.IsButtonDown(GPad_Button_Config_Quality) && gpState.IsButtonDown(GPad_Button_Down)))
            {
                // Both inputs of the combo must be down; releasing either one clears the flag, so
                // Q can stay held while PageDown is tapped for repeated steps.
                if (!was_Key_PageDown_Down)
                {
                    GameManager.QualityManager.Down();
                    was_Key_PageDown_Down = true;
                }
            }
            else
            {
                was_Key_PageDown_Down = false;
            }

            // Quality setting increase
            if (isBECareful && (kbState.IsKeyDown(KBoard_Key_Config_Up) && kbState.IsKeyDown(KBoard_Key_Config_Quality)) ||
                gamepadDebugActive && (gpState.IsButtonDown(GPad_Button_Config_Quality) && gpState.IsButtonDown(GPad_Button_Up)))
            {
                // The same rule applies to raising quality with PageUp or DPadUp.
                if (!was_Key_PageUp_Down)
                {
                    GameManager.QualityManager.Up();
                    was_Key_PageUp_Down = true;
                }
            }
            else
            {
                was_Key_PageUp_Down = false;
            }
            #endregion

            #region God mode
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_GodMode) || gamepadDebugActive && gpState.IsButtonDown(GPad_Button_GodMode))
            {
                if (!was_Key_G_Down)
                {
                    // God mode goes through GameManager.SetGodMode with the opposite of the
                    // current SystemSettings value, not a direct flip of the setting.
                    GameManager.SetGodMode(!GameManager.SystemSettings.GodMode);
                    was_Key_G_Down = true;
                }
            }
            else
            {
                was_Key_G_Down = false;
            }
            #endregion
            
            // Gamepad only: RightShoulder toggles the on-screen display.
            if (gamepadDebugActive && gpState.IsButtonDown(GPad_Button_DrawOSD))
            {
                if (!was_Key_GP2C_Down)
                {
                    GameManager.SystemSettings.DrawOSD = !GameManager.SystemSettings.DrawOSD;
                    was_Key_GP2C_Down = true;
                }
            }
            else
            {
                was_Key_GP2C_Down = false;
            }

            #region For loading back & forth between the levels and debugging reasons (Gamepad only!)
            // RightStick must be up so that the DPadDown quality combo does not also load the
            // previous scene; the flag is set after the attempt whether or not loading succeeded,
            // so a held button tries only once.
            if (gamepadDebugActive && gpState.IsButtonDown(Buttons.DPadDown) && !gpState.IsButtonDown(GPad_Button_Config_Quality))
            {
                if (!was_Key_LTrigger)
                {
                    try
                    {
                        // Loads the scene whose index is one below the current one and makes it
                        // current.
                        GameManager.SetScene(FluidScene.LoadScene(GameManager.Scene.Index - 1u));
                    }
                    catch (Exception)
                    {

                    }
                    was_Key_LTrigger = true;
                }
            }
            else
            {
                was_Key_LTrigger = false;
            }

            if (gamepadDebugActive && gpState.IsButtonDown(Buttons.DPadUp) && !gpState.IsButtonDown(GPad_Button_Config_Quality))
            {
                if (!was_Key_RTrigger)
                {
                    try
                    {
                        // Mirror of the step above for DPadUp, loading the next index.
                        GameManager.SetScene(FluidScene.LoadScene(GameManager.Scene.Index + 1u));
                    }
                    catch (Exception)
                    {

                    }
                    was_Key_RTrigger = true;
                }
            }
            else
            {
                was_Key_RTrigger = false;
            }
            #endregion

            #region Screenshot key
            // Takes a screenshot at the start of the next drawing phase.
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_Screenshot))
            {
                if (!was_Key_L_Down)
                {
                    GameManager.takeScreenshotThisFrame = true;
                    was_Key_L_Down = true;
                }
            }
            else
            {
                was_Key_L_Down = false;
            }
            #endregion

            #region Screenshot mode key
            // Toggels the HUD/"screenshot mode".
            if (isBECareful && kbState.IsKeyDown(KBoard_Key_ScreenshotMode))
            {
                // Like the other toggles, one press of K flips ScreenShotMode once, however long
                // it is held.
                if (!was_Key_K_Down)
                {
                    GameManager.ScreenShotMode = !GameManager.ScreenShotMode;
                    was_Key_K_Down = true;
                }
            }
            else
            {
                was_Key_K_Down = false;
            }
            #endregion
            
        }
    }
}
