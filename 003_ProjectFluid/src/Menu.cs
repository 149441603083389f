/*
 * Runs the game's menu screens. Each frame, Update reads mouse and menu input, moves the
 * selection, switches screens and edits settings. Draw then renders the current screen over a
 * masked background and records the screen rectangle of every clickable item. The two calls depend
 * on each other: the next Update hit-tests the mouse against the rectangles from the previous Draw
 * and then clears them, and a key captured by Update is only written into the settings during
 * Draw. Settings are snapshotted when the options screen opens so Back can revert them. Level
 * select shows a preview, a caption, best-run statistics and a star rating.
 */
namespace ProjectFluid
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;
    using ProjectFluid.Statistics;

    /// <summary>
    /// Holds one menu session. The current MenuState, selected index, fade timers, hover flags and
    /// key-capture state live on the instance, while settings, level packs and statistics are read
    /// from and written to the static GameManager.
    /// </summary>
    public class Menu
    {
        #region Member_Variables

        /// <summary>
        /// Default fade-in length in seconds used by the constructor. Draw derives opacity from
        /// menuFadeInTTL divided by the stored length, so a larger value gives a slower fade.
        /// </summary>
        public const float MENU_FADE_IN_TIME = 0.5f;
        /// <summary>
        /// Together with the height below, this sizes both the on-screen preview rectangle and the
        /// source rectangle read from each preview texture, so preview images are read from their
        /// top-left 556 by 334 pixels.
        /// </summary>
        public const int LEVEL_PREVIEW_WIDTH = 556;
        public const int LEVEL_PREVIEW_HEIGHT = 334;
        /// <summary>
        /// Divisor for the preview fade in Draw. Select sets levelPreviewFadeTTL to 0.5, the same
        /// length, so previewAlpha runs from 0 up to 1 over half a second.
        /// </summary>
        public const float LEVEL_PREVIEW_FADE_LENGTH = 0.5f;
        /// <summary>
        /// Number of mouse sensitivity values. Update wraps the setting inside the range 1 to this
        /// value in both directions.
        /// </summary>
        private const int CONTROLLER_SENSITIVITY_STEPS = 10;

        /// <summary>
        /// Text colours for the statistics values in DrawStatistics: light red for goals not
        /// reached here, and light green on the next line for achieved goals.
        /// </summary>
        private readonly Color missedCol = new Color(255, 204, 204);
        private readonly Color doneCol = new Color(204, 255, 204);

        /// <summary>
        /// A reference to the game's state manager
        /// </summary>
        private GameStateManager GameStateManager;
        /// <summary>
        /// Dark box drawn behind the statistics table while the mouse is over the level preview. It
        /// is loaded once, when the instance is created.
        /// </summary>
        private readonly Texture2D backgroundBox = GameManager.TextureManager.LoadNoAsync<Texture2D>("infotextbox");

        // background textures
        private Texture2D[] backgrounds = new Texture2D[6];
        /// <summary>
        /// Backgrounds and masks are cached per menu state and loaded lazily by Draw. This array
        /// and every per-state array around it are indexed by (int)MenuState, so their order must
        /// follow the enum's order.
        /// </summary>
        private Texture2D[] background_masks = new Texture2D[6];
        /// <summary>
        /// Texture names per state. Several states share the same background, but each state index
        /// still gets its own cache slot.
        /// </summary>
        private string[] background_names = new string[]
        {
            "menubg", 
            "menubg2", 
            "menubg2", 
            "menubg2", 
            "menubg3", 
            "menubg2"
        };
        /// <summary>
        /// Mask names in the same state order as the backgrounds. The mask is passed to the menu
        /// effect as MASKTEX.
        /// </summary>
        private string[] background_mask_names = new string[]
        {
            "menubg_mask", 
            "menubg2_mask", 
            "menubg2_mask", 
            "menubg2_mask", 
            "menubg3_mask", 
            "menubg2_mask"
        };		
        /// <summary>
        /// Width of background.
        /// </summary>
        private int[] background_width = new int[] { 370, 709, 709, 709, 450, 709 };
        /// <summary>
        /// Height of background.
        /// </summary>
        private int[] background_height = new int[] { 410, 530, 530, 530, 330, 530 };

        /// <summary>
        /// the graphics device
        /// </summary>
        private GraphicsDevice GraphicsDevice;

        /// <summary>
        /// The content manager.
        /// </summary>
        private ContentManager Content;

        /// <summary>
        /// The sprite batch.
        /// </summary>
        private SpriteBatch batch;

        /// <summary>
        /// The font.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// The font_tiny
        /// </summary>
        private SpriteFont fontTiny;

        /// <summary>
        /// The font_medium
        /// </summary>
        private SpriteFont fontMedium;
        /// <summary>
        /// Button glyphs drawn next to the Accept and Back captions. DrawStatistics also reuses
        /// icon_a for achieved goals and icon_b for missed ones.
        /// </summary>
        private Texture2D icon_a;
        private Texture2D icon_b;
        /// <summary>
        /// Star textures for the level rating: starFull for earned stars and starEmpty for stars
        /// not earned.
        /// </summary>
        private Texture2D starEmpty;
        private Texture2D starFull;
        /// <summary>
        /// Arrow images drawn by DrawArrows. Their sizes also define the arrow hit boxes.
        /// </summary>
        private Texture2D arrowLeft;
        private Texture2D arrowRight;

        /// <summary>
        /// The index of the selected menu entry.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The menu entry count.
        /// </summary>
        public static int[] MENU_ENTRY_COUNT = new int[]
        {
            5,	// main menu: play / choose level / options / credits / exit
            25,	// level select: dyn
            6,	// options: music volume / sound volume / y-invert	/ sens / bright / keys
            1,	// input menu: return
            4,	// game paused				
            9	// keybindings
        };

        /// <summary>
        /// Effect used to blend the background through its mask over the rendered scene, but only
        /// when the renderer has a "Final" render target.
        /// </summary>
        private Effect menuEffect;

        /// <summary>
        /// Counts down by the frame time in Update and may go below zero. Draw clamps its share at
        /// zero, so opacity stays at 1 once the fade is over.
        /// </summary>
        private float menuFadeInTTL;
        /// <summary>
        /// Starting length of the current fade, kept so Draw can turn the remaining time into a
        /// fraction. For example, with a length of 0.5 and 0.2 left, opacity is 1 − 0.2/0.5 = 0.6.
        /// </summary>
        private float menuFadeTime;

        /// <summary>
        /// Windows cursors loaded from .cur files. SetActionCursor shows cursor0 over clickable
        /// boxes, and SetNormalCursor shows cursor1 elsewhere.
        /// </summary>
        private System.Windows.Forms.Cursor cursor0;
        private System.Windows.Forms.Cursor cursor1;
        /// <summary>
        /// Windows Forms form behind the game window, found from the window handle in the
        /// constructor. The cursor setters assign to its Cursor property.
        /// </summary>
        private readonly System.Windows.Forms.Form baseForm;

        /// <summary>
        /// Caches: textTextures maps texture ids to loaded textures for GetText, and levelPreviews
        /// maps preview file paths to textures created from those files.
        /// </summary>
        private readonly Dictionary<string, Texture2D> textTextures = new Dictionary<string, Texture2D>(16);
        private readonly Dictionary<string, Texture2D> levelPreviews = new Dictionary<string, Texture2D>();
        #endregion

        /// <summary>
        /// Loads fonts, icons, stars, arrows, cursors and the menu effect, builds three spline
        /// animators over the camera key frames, and writes the level count of the current pack
        /// into MENU_ENTRY_COUNT[1]. That array is static, so the count is shared by every Menu
        /// instance. The initial state and selection are taken as given, without the level-select
        /// setup that NextState performs.
        /// </summary>
        public Menu(GameStateManager dad, GraphicsDevice dev, ContentManager content, MenuState initialState = ProjectFluid.MenuState.MAIN, int _selectedIndex = 0, float fadeInLength = MENU_FADE_IN_TIME)
        {
            this.GameStateManager = dad;
            this.GraphicsDevice = dev;
            this.Content = content;
            this.MenuState = initialState;
            // Both fade fields start equal, so the first frame draws the menu fully transparent,
            // and opacity reaches 1 after fadeInLength seconds of Update calls.
            this.menuFadeInTTL = this.menuFadeTime = fadeInLength;
            this.batch = this.GameStateManager.Batch;

            this.font = this.Content.Load<SpriteFont>("fonts/all/PlaySmall");
            this.fontTiny = this.Content.Load<SpriteFont>("fonts/all/PlayTiny");
            this.fontMedium = this.Content.Load<SpriteFont>("fonts/all/PlayNormal");
            this.icon_a = this.Content.Load<Texture2D>("menu_a");
            this.icon_b = this.Content.Load<Texture2D>("menu_b");
            this.starFull = this.Content.Load<Texture2D>("stern1");
            this.starEmpty = this.Content.Load<Texture2D>("stern2");
            this.arrowLeft = this.Content.Load<Texture2D>("arrow_left");
            this.arrowRight = this.Content.Load<Texture2D>("arrow_right");
            this.menuEffect = GameManager.EffectManager.Get("Menu");

            this.selectedIndex = _selectedIndex;

            // Positions, look targets and up vectors each get their own animator with the same
            // duration. AnimateCameraMovement advances all three by the same delta, so they stay
            // in step.
            this.animPos = new SplineAnimator(Positions, ANIM_DURATION, true, false, 1f);
            this.animTargets = new SplineAnimator(Targets, ANIM_DURATION, true, false, 1f);
            this.animUps = new SplineAnimator(Ups, ANIM_DURATION, true, false, 1f);

            // Cursor files are read from the cursor folder under GameManager.ContentPath, not
            // through the content pipeline.
            this.cursor1 = CursorUtils.LoadCustomCursor(GameManager.ContentPath + "\\cursor\\BLACK_CURSOR2.cur");
            this.cursor0 = CursorUtils.LoadCustomCursor(GameManager.ContentPath + "\\cursor\\RED_CURSOR2.cur");

            // Sets the number of level-select entries so that Select clamping and the wrap-around
            // navigation in Update stay within the pack's levels.
            MENU_ENTRY_COUNT[1] = this.GetLevelCount();

            // The form is found once here. The two cursor setters then use it to change the
            // pointer shown over the game window.
            this.baseForm = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(GameManager.GetGame().Window.Handle);
        }

        #region Menu_handling

        ///<summary>
        /// gets the level count in the current level pack
        ///</summary>
        private int GetLevelCount()
        {
            // The number of level indices in the loaded pack. It also serves as the number of
            // level-select entries.
            return GameManager.LevelPackMgr.LevelIndices.Count;
        }

        /// <summary>
        /// Animates the camera on menu screens.
        /// </summary>
        /// <param name="d">delta time</param>
        public void AnimateCameraMovement(float d, bool animate)
        {
            // The camera is left alone in the pause menu, and in options or key bindings opened
            // from the paused game, so the frozen game view stays visible behind those screens.
            if (
                MenuState == MenuState.GAME_PAUSED || 
                (GameStateManager.GameState == GameState.INGAME_PAUSED && (MenuState == MenuState.OPTIONS || MenuState == MenuState.KEYBINDINGS)))
            {
                return;
            }

            // Without a player camera there is nothing to move. In that case the animators are not
            // advanced either, so the flight resumes where it stopped.
            var camera = GameManager.GetPlayerCam();
            if(camera == null)
            {
                return;
            }

            // With animation off, the animators get a zero step. The camera is still placed at the
            // current key-framed pose, but it does not travel.
            if(!animate)
            {
                d = 0;
            }

            this.animPos.Update(d);
            this.animTargets.Update(d);
            this.animUps.Update(d);

            // The interpolated position, look target and up vector from the three splines together
            // define the player's view.
            camera.SetPlayerView(this.animPos.Current, this.animTargets.Current, this.animUps.Current);

            // The gravity gun is switched off on every frame the camera is animated here, not
            // once.
            if(GameManager.Scene.CurrentPlayer != null)
            {
                // Remove the gravity gun from the player so that we don't see the blue vortex behind it
                // because it would look odd if it is rendered between menus.
                GameManager.Scene.CurrentPlayer.HasGravyGun = false;
            }
        }
        #endregion

        #region 3d_camera_animations

        /// <summary>
        /// Duration passed to each of the three SplineAnimators built in the constructor, so all
        /// three splines share one period.
        /// </summary>
        public const float ANIM_DURATION = 45f;

        /// <summary>
        /// Key frames of the menu camera flight. Positions[i] is used together with Targets[i] and
        /// Ups[i] at the same key frame.
        /// </summary>
        public static Vector3[] Positions = new Vector3[]
        {
            new Vector3(11.072f, 9.85f, 8.238f),
            new Vector3(15.534f, 9.849f, 11.072f),
            new Vector3(18.768f, 10.85f, 12.831f),
            new Vector3(24.786f, 13.9f, 8.68f),
            new Vector3(27.981f, 11.7f, 22.161f),
            new Vector3(15.042f, 10.85f, 13.744f)
        };

        /// <summary>
        /// Look targets per key frame. Each sits close to the matching position, which keeps the
        /// view aimed a short distance ahead.
        /// </summary>
        public static Vector3[] Targets = new Vector3[]
        {
            new Vector3(10.072f, 9.85f, 8.238f),
            new Vector3(10.072f, 9.85f, 9.238f),
            new Vector3(16.768f, 10.2f, 11.831f),
            new Vector3(23.92f, 13.421f, 08.506f),
            new Vector3(23.981f, 11f, 21.261f),
            new Vector3(16.742f, 9.85f, 14.844f),
        };

        /// <summary>
        /// Up vectors per key frame. All point along +Y, so the camera never rolls during the
        /// flight.
        /// </summary>
        public static Vector3[] Ups = new Vector3[]
        {
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f),
            new Vector3(0.0f, 1.0f, 0.0f)
        };

        /// <summary>
        /// The animators are advanced only through AnimateCameraMovement, and the camera reads
        /// their Current values after each update.
        /// </summary>
        private SplineAnimator animPos;
        private SplineAnimator animTargets;
        private SplineAnimator animUps;

        //animation state
        public MenuState MenuState { get; private set; }

        #endregion

        #region Input_Handling

        /// <summary>
        /// The menu down last frame.
        /// </summary>
        private bool menuDownLastFrame = false;

        /// <summary>
        /// The menu up last frame.
        /// </summary>
        private bool menuUpLastFrame = false;
        #endregion
        
        #region UI

        /// <summary>
        /// Sets the state to the menu displays the next state.
        /// Selected index is set to 0.
        /// </summary>
        /// <param name="state">The next's state state to be prepared in order to display.</param>
        public void NextState(MenuState state, float fadeInLength = 0.5f)
        {
            // Asking for the state already shown does nothing, so its fade, selection and click
            // guard are kept.
            if (state == this.MenuState)
            {
                return;
            }

            // Forces the next Update to re-run hover detection even when the mouse has not moved,
            // so the new screen can react to a pointer that is already resting on it.
            this.changedView = true;

            // Remembered so that entering options can tell whether it is returning from the
            // key-binding screen.
            var previousState = this.MenuState;

            // the new state now be our's
            this.MenuState = state;
            // Resets the click guard. Update counts mouse clicks only after more than 0.5 seconds
            // in a state, so the click that opened this screen cannot also act on it.
            timeInThisState = 0;

            // anything to execute when a new menu is presented?
            if (state == MenuState.LEVEL_SELECT)
            {
                // if we are in a 'fresh' session, select the first level
                if (GameManager.LastStartedLevel != -1 && GameManager.LevelPackMgr.LevelIndices.Contains((uint)GameManager.LastStartedLevel))
                {
                    this.Select(GameManager.LevelPackMgr.LevelIndices.IndexOf((uint)GameManager.LastStartedLevel));
                }
                else
                {
                    this.Select(0);
                }
            }

            // Main menu, key bindings, level select and options restart the menu fade-in. The
            // pause menu and the input screen keep whatever fade time remains.
            switch (state)
            {
                case MenuState.MAIN:
                    menuFadeInTTL = menuFadeTime = fadeInLength;
                    break;
                case MenuState.KEYBINDINGS:
                case MenuState.LEVEL_SELECT:
                    menuFadeInTTL = menuFadeTime = fadeInLength;
                    break;
                case MenuState.OPTIONS:
                    // Entering options from anywhere except the key-binding screen snapshots and
                    // saves the settings, so Back can revert to that snapshot. Returning from key
                    // bindings keeps the earlier snapshot.
                    if(previousState != MenuState.KEYBINDINGS)
                    {
                        this.SaveOptions();
                    }

                    menuFadeInTTL = menuFadeTime = fadeInLength;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the selection index of the current menu entry.
        /// </summary>
        /// <param name="index">The selection index.</param>
        public void Select(int index)
        {
            // The index is clamped between 0 and the current state's entry count. In level select,
            // an actual change stores the previous index and restarts the preview fade.
            int lastIndex = selectedIndex;

            selectedIndex = Math.Max(Math.Min(index, MENU_ENTRY_COUNT[(int)MenuState]), 0);

            if(MenuState == MenuState.LEVEL_SELECT && lastIndex != selectedIndex)
            {
                this.lastLevelIndex = lastIndex;
                // The value matches LEVEL_PREVIEW_FADE_LENGTH. Draw counts it down and derives
                // previewAlpha from it.
                this.levelPreviewFadeTTL = 0.5f;
            }
        }
        #endregion

        #region Advanced_stuff

        /// <summary>
        /// Menu timing.
        /// </summary>
        private float levelPreviewFadeTTL = -1f;
        /// <summary>
        /// A value of -1 means no earlier preview has been shown. Draw's second preview draw only
        /// happens once this holds a real index.
        /// </summary>
        private int lastLevelIndex = -1;
        /// <summary>
        /// Seconds since the last NextState, increased at the end of Update. Mouse clicks count
        /// only after it passes 0.5.
        /// </summary>
        private float timeInThisState = 0f;
        /// <summary>
        /// Edge flag shared by the Y-invert, sensitivity and index 5 options. A held key or button
        /// changes the value only once, until everything is released.
        /// </summary>
        private bool wasLeftPrev = false;

        /// <summary>
        /// Snapshot written by SaveOptions and copied back by RestoreOptions. Until SaveOptions has
        /// run, it holds a freshly constructed table.
        /// </summary>
        private GameSettingsTable savedSettings = new GameSettingsTable();

        /// <summary>
        /// Mouse position from the last frame in which hover was re-evaluated. The starting value
        /// of -1 makes the first frame count as a move unless the pointer really is at -1.
        /// </summary>
        private int lastMouseX = -1;
        private int lastMouseY = -1;
        /// <summary>
        /// Left button state from the previous Update. A change from Pressed to Released counts as
        /// a click.
        /// </summary>
        private ButtonState lastLeftButton = ButtonState.Released;
        /// <summary>
        /// Hover flags derived from the hit-tested box key, but only when the mouse moved or the
        /// view changed. Draw uses them for highlighting, and Update uses them to route clicks.
        /// </summary>
        private bool hoverAccept = false;
        private bool hoverBack = false;
        private bool hoverLevelPreview = false;
        /// <summary>
        /// Grows every frame and is reset to zero while the mouse is off the preview.
        /// DrawStatistics uses it to fade in the statistics box.
        /// </summary>
        private float timeSinceHoveringLevelPreview = 0;
        /// <summary>
        /// Set every frame from the hit test, moved or not. Back and accept clicks additionally
        /// require the pointer to be on some box.
        /// </summary>
        private bool mouseCurrentlyOverBB = false;
        private bool hoverArrowLeft = false;
        private bool hoverArrowRight = false;
        /// <summary>
        /// Raised by NextState and cleared by the next Update after it re-evaluates hover.
        /// </summary>
        private bool changedView = false;

        /// <summary>
        /// Set after a frame whose drawing threw an exception. If the next frame throws too, the
        /// exception is rethrown.
        /// </summary>
        private bool _exceptionInLastFrame = false;
        /// <summary>
        /// Key of the box under the mouse, set only on frames where the mouse moved or the view
        /// changed, and null otherwise. DrawMenuEntry and DrawKeyBinding select the entry with this
        /// key, so a resting mouse does not override keyboard navigation.
        /// </summary>
        private string lastBoundingBoxIntersect = null;
        /// <summary>
        /// Screen rectangles of clickable items stored as (left, top, right, bottom). Draw fills
        /// them and Update clears them after hit-testing, so each Update tests the boxes drawn by
        /// the previous Draw.
        /// </summary>
        private readonly Dictionary<string, Vector4> boundingBoxes = new Dictionary<string, Vector4>();

        public void SaveOptions()
        {
            // Takes the snapshot first and then has GameManager write the settings.
            this.savedSettings = GameManager.GameSettingsTbl.Clone();
            GameManager.SaveGameSettings();
        }

        public void RestoreOptions()
        {
            // Replaces the live table with a copy of the snapshot. Later edits therefore do not
            // change the snapshot, and Back can revert again.
            GameManager.GameSettingsTbl = this.savedSettings.Clone();;
        }

        /// <summary>
        /// Sets the cursor to normal cursor.
        /// </summary>
        public void SetNormalCursor()
        {
            // cursor1 is the pointer used when the mouse is not over a recorded box.
            this.baseForm.Cursor = this.cursor1;
        }

        /// <summary>
        /// Sets the cursor to hand cursor.
        /// </summary>
        public void SetActionCursor()
        {
            // cursor0 is shown whenever Update finds the mouse over a recorded box.
            this.baseForm.Cursor = this.cursor0;
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        /// <param name="d">delta time</param>
        public void Update(float d, bool animCamera)
        {
            // The camera is moved first, then the timers advance, then mouse hover and clicks are
            // evaluated, and finally keyboard and menu actions.
            this.AnimateCameraMovement(d, animCamera);

            this.menuFadeInTTL -= d;
            this.timeSinceHoveringLevelPreview += d;

            // handle mouse 'clicks' in menu
            MouseState mouseState = Mouse.GetState();

            var presentation = GameManager.GraphicsDevice.PresentationParameters;
            // The bounds are inclusive, so a position exactly at the back-buffer width or height
            // still counts as inside.
            bool mouseInsideViewport = mouseState.X >= 0 && mouseState.Y >= 0
                && mouseState.X <= presentation.BackBufferWidth
                && mouseState.Y <= presentation.BackBufferHeight;

            // Hit-tested against the boxes left by the previous Draw, before they are cleared
            // below. The point tested is eight pixels right of and below the reported position.
            string currentlyIntersectedWith = this.intersectsBoundingBox(new Vector2(mouseState.X + 8, mouseState.Y + 8));

            // Hover state is refreshed only when the mouse moves or NextState flagged a view
            // change. Only then can the hovered entry take over the selection in Draw.
            if (lastMouseX != mouseState.X || lastMouseY != mouseState.Y || this.changedView)
            {
                this.changedView = false;

                lastMouseX = mouseState.X;
                lastMouseY = mouseState.Y;

                lastBoundingBoxIntersect = currentlyIntersectedWith;

                // Hovering the preview shows the statistics table in DrawStatistics, and a click
                // there is treated as accept.
                this.hoverLevelPreview = lastBoundingBoxIntersect == "level_preview";

                // should be smooth transition when hovering over preview image, reset fade
                // only after mouse leaves the image
                if (!this.hoverLevelPreview)
                {
                    this.timeSinceHoveringLevelPreview = 0;
                }

                hoverAccept = lastBoundingBoxIntersect == "Accept";
                // The second button reads "Reset (Defaults)" on the key-binding screen and "Back"
                // elsewhere, so both captions set hoverBack.
                hoverBack = lastBoundingBoxIntersect == "Back" || lastBoundingBoxIntersect == "Reset (Defaults)";
                hoverArrowLeft = lastBoundingBoxIntersect == "arrow_left";
                hoverArrowRight = lastBoundingBoxIntersect == "arrow_right";

                // hand cursor
                if (lastBoundingBoxIntersect != null)
                {
                    // Any recorded box, including plain menu entries, switches to the action
                    // cursor.
                    SetActionCursor();
                }
                else
                {
                    SetNormalCursor();
                }
            }
            else
            {
                // A resting mouse reports no box, so DrawMenuEntry leaves the keyboard selection
                // alone on those frames.
                lastBoundingBoxIntersect = null;
            }

            // Unlike the hover flags, this follows the current hit test even when the mouse has
            // not moved.
            this.mouseCurrentlyOverBB = currentlyIntersectedWith != null;

            // Draw refills the boxes this frame. Update and Draw must alternate for hit-testing to
            // see the current screen's items.
            boundingBoxes.Clear();

            // if the mouse moved: find which bounding box it is within
            //       - any just released (transition down->up) mouse button
            // OR  - the accept key is released
            var mouseClicked = (false
                || (
                    mouseInsideViewport
                    && mouseState.LeftButton == ButtonState.Released
                    && lastLeftButton == ButtonState.Pressed
                    && this.timeInThisState > 0.5f));

            // needed so we can click away
            if (putKey)
            {
                // While a binding waits for a key, the first pressed key other than Escape, Enter
                // or an arrow key becomes putKeyResult and ends the capture. Draw then writes it
                // into the chosen binding. Menu navigation is skipped during capture.
                KeyboardState state = Keyboard.GetState();
                foreach(var k in state.GetPressedKeys())
                {
                    switch(k)
                    {
                        case Keys.Escape:
                        case Keys.Enter:
                        case Keys.Up:
                        case Keys.Right:
                        case Keys.Left:
                        case Keys.Down:
                            // Reserved menu keys are skipped and the next pressed key is examined.
                            // If only reserved keys are down, capture keeps waiting.
                            continue;
                        default:
                            break;
                    }

                    this.putKeyResult = k;
                    this.putKey = false;
                    break;
                }
            }
            else
            {
                // no blending between changing key statements
                if(this.GameStateManager.InputManager.KeyDown_MenuDown
                    || (this.GameStateManager.InputManager.KeyDown_MenuRight && this.MenuState == MenuState.LEVEL_SELECT)
                    || (mouseClicked && this.hoverArrowRight && this.MenuState != MenuState.OPTIONS))
                {
                    // The step happens once per press: while the input stays held,
                    // menuDownLastFrame blocks repeats. Moving down from the last entry wraps to
                    // 0, for example from 4 to 0 on the five-entry main menu. In level select,
                    // right and a click on the right arrow step the same way.
                    if (!this.menuDownLastFrame)
                    {
                        this.Select(selectedIndex < MENU_ENTRY_COUNT[(int)MenuState] - 1 ? selectedIndex + 1 : 0);
                    }

                    this.menuDownLastFrame = true;
                }
                else
                {
                    this.menuDownLastFrame = false;
                }

                if (this.GameStateManager.InputManager.KeyDown_MenuUp
                    || (this.GameStateManager.InputManager.KeyDown_MenuLeft && this.MenuState == MenuState.LEVEL_SELECT)
                    || (mouseClicked && this.hoverArrowLeft && this.MenuState != MenuState.OPTIONS))
                {
                    if (!this.menuUpLastFrame)
                    {
                        // Moving up from entry 0 wraps to the last entry, for example from 0 to 4
                        // on the main menu. Arrow clicks in options are excluded here because
                        // there they change values instead of the selection.
                        this.Select(selectedIndex > 0 ? selectedIndex - 1 : MENU_ENTRY_COUNT[(int)MenuState] - 1);
                    }

                    this.menuUpLastFrame = true;
                }
                else
                {
                    this.menuUpLastFrame = false;
                }
            }

            // On the key-binding screen, a click on the second button ("Reset (Defaults)") cancels
            // any pending capture and writes the default keys into the live settings table without
            // saving them.
            if(this.MenuState == MenuState.KEYBINDINGS && mouseClicked && hoverBack && this.mouseCurrentlyOverBB)
            {
                this.putKey = false;
                this.putKeyIndex = -1;
                GameManager.GameSettingsTbl.KeyForward = Keys.W;
                GameManager.GameSettingsTbl.KeyLeft = Keys.A;
                GameManager.GameSettingsTbl.KeyRight = Keys.D;
                GameManager.GameSettingsTbl.KeyBack = Keys.S;
                GameManager.GameSettingsTbl.KeyJump = Keys.Space;
                GameManager.GameSettingsTbl.KeyAction = Keys.F;
                GameManager.GameSettingsTbl.KeyFastReverse = Keys.LeftShift;
                GameManager.GameSettingsTbl.KeyTimepadAlternative = Keys.J;
                GameManager.GameSettingsTbl.KeyShootAlternative = Keys.H;
            }
            else
            {
                // Back comes from the menu input's break action or from a click on Back. It is
                // checked before accept, so one frame handles at most one of the two.
                if (this.GameStateManager.MenuInputManager.ConsumeBreak() || (mouseClicked && hoverBack && this.mouseCurrentlyOverBB))
                {
                    switch (MenuState)
                    {
                        case MenuState.LEVEL_SELECT:						
                            this.NextState(MenuState.MAIN);
                            break;
                        case MenuState.KEYBINDINGS:
                            this.putKey = false;
                            this.putKeyIndex = -1;
                            this.NextState(MenuState.OPTIONS);
                            break;
                        case MenuState.OPTIONS:
                            // Back from options reverts everything changed since the snapshot. It
                            // then returns to the pause menu when the game is paused, and to the
                            // main menu otherwise.
                            this.RestoreOptions();
                            //Menu state is Options, when pressing Esc. when game is running. ("ingame menu") 
                            if (GameStateManager.GameState == GameState.INGAME_PAUSED)
                            {
                                this.NextState(MenuState.GAME_PAUSED);
                            }
                            else
                            {
                                // back to Main Menu, when on Options state.	
                                this.NextState(MenuState.MAIN);
                            }
                            break;
                        case MenuState.INPUT:
                            this.NextState(MenuState.MAIN);
                            break;
                        // Back in the pause menu resumes the game directly instead of changing the
                        // menu state.
                        case MenuState.GAME_PAUSED:
                            // continue			
                            this.GameStateManager.NextState(GameState.INGAME);			
                            break;
                        default:
                            break;
                    }
                }
                else if (this.GameStateManager.MenuInputManager.ConsumeAccept() || (mouseClicked && this.mouseCurrentlyOverBB && (this.hoverAccept || this.hoverLevelPreview || (!this.hoverBack && !this.hoverArrowLeft && !this.hoverArrowRight))))
                {
                    // Accept comes from the accept action or from a click on a recorded box: the
                    // Accept button, the preview, or any item that is not Back or an arrow. Draw
                    // has already selected a hovered entry, so the click acts on the entry under
                    // the pointer.
                    var oldMenuState = MenuState;
                    switch (MenuState)
                    {
                        case MenuState.MAIN:
                            switch (selectedIndex)
                            {
                                case 0: // play 
                                    // "New Game" always starts the first level of the pack.
                                    this.GameStateManager.SetNextLevel(GameManager.LevelPackMgr.LevelIndices[0]);
                                    this.GameStateManager.NextState(GameState.MENU_LEAVING);
                                    break;
                                case 1: // level select
                                    this.NextState(MenuState.LEVEL_SELECT);
                                    break;
                                case 2: // toggle options screen
                                    this.NextState(MenuState.OPTIONS);
                                    break;
                                case 3: // credits
                                    this.GameStateManager.NextState(GameState.CREDITS);
                                    break;
                                case 4:	// exit
                                    GameManager.ExitGame();
                                    break;
                            }
                            break;
                        case MenuState.LEVEL_SELECT:
                            // enter the previously marked level
                            // in trial mode, all levels behind the 4th lead to the marketplace
                            if (GameManager.IsTrialMode)
                            {
                                // In trial mode, only the first four entries (indices 0 to 3) can
                                // be played. Later ones open the marketplace, unless the guide is
                                // already visible.
                                if (this.selectedIndex + 1 <= 4)
                                {
                                    this.GameStateManager.SetNextLevel(GameManager.LevelPackMgr.LevelIndices[this.selectedIndex]);
                                    this.GameStateManager.NextState(GameState.MENU_LEAVING);
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        try
                                        {
                                            // The marketplace is opened only for a signed-in gamer
                                            // at the player index, and an error box is shown
                                            // otherwise. Any exception leads to a general error
                                            // box and is logged, and a failure of that box is
                                            // logged separately.
                                            if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameManager.PlayerIndex] != null)
                                            {
                                                Guide.ShowMarketplace(GameManager.PlayerIndex);
                                            }
                                            else
                                            {
                                                Guide.BeginShowMessageBox("Error", "Unable to enter marketplace!\r\nYou are playing Entropy with a gamecontroller that is not signed in.\r\nPlease sign in or restart with another controller", new string[]{ "OK" }, 0, MessageBoxIcon.Error, null, null);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            try
                                            {
                                                Guide.BeginShowMessageBox("Error", "Unable to enter marketplace! No player signed in?", new string[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                                            }
                                            catch (Exception exErrorMessage)
                                            {
                                                GameManager.Logger.LogException(this.ToString(), "Update()-Purchase-ErrorMessage", exErrorMessage);
                                            }

                                            GameManager.Logger.LogException(this.ToString(), "Update()-Purchase", ex);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A click that landed on an arrow only changed the level, so it
                                // does not start one. Locked levels are never started from here.
                                if(!this.hoverArrowLeft && !this.hoverArrowRight)
                                {
                                    if(GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Contains(GameManager.LevelPackMgr.LevelIndices[this.selectedIndex]))
                                    {
                                        this.GameStateManager.SetNextLevel(GameManager.LevelPackMgr.LevelIndices[this.selectedIndex]);
                                        this.GameStateManager.NextState(GameState.MENU_LEAVING);
                                    }
                                }
                            }
                            break;
                        case MenuState.INPUT:
                            this.NextState(MenuState.MAIN);
                            break;
                        case MenuState.KEYBINDINGS:
                            // On a binding entry, accept starts key capture for that entry's
                            // index. On the Accept button, it saves and returns to options. The
                            // Reset button was already handled above.
                            if(!this.hoverAccept && !this.hoverBack)
                            {
                                this.putKey = true;
                                this.putKeyIndex = this.selectedIndex;
                            }
                            else
                            {
                                if(hoverAccept)
                                {
                                    GameManager.SaveGameSettings();
                                    this.NextState(MenuState.OPTIONS);
                                }
                            }

                            break;
                        case MenuState.OPTIONS:
                            // Entry 5 opens the key-binding screen. Any other entry saves the
                            // settings and leaves options, to the pause menu when in-game and to
                            // the main menu otherwise.
                            if (selectedIndex == 5)
                            {
                                // toggle keybindings open / close
                                this.NextState(MenuState.KEYBINDINGS);
                            }
                            else
                            {
                                GameManager.SaveGameSettings();


                                //Menu state is Options, when pressing Esc. when game is running. ("ingame menu") 
                                if (GameStateManager.GameState == GameState.INGAME_PAUSED)
                                {
                                    this.NextState(MenuState.GAME_PAUSED);
                                }
                                else
                                {
                                    // back to main menu, when on Options state.
                                    this.NextState(MenuState.MAIN);
                                }
                            }

                            break;
                        case MenuState.GAME_PAUSED:
                            switch (selectedIndex)
                            {
                                case 0:
                                    // continue
                                    this.GameStateManager.NextState(GameState.INGAME);
                                    break;
                                case 1:
                                    // restart level	
                                    this.GameStateManager.LevelState.NextState(IngameState.LEVEL_BEGIN);
                                    this.GameStateManager.NextState(GameState.INGAME);
                                    break;
                                case 2:
                                    this.NextState(MenuState.OPTIONS);
                                    break;
                                case 3:
                                    // leave game
                                    this.GameStateManager.NextState(GameState.INGAME_LEAVING);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }

                    // don't continue the whole if-statement if menu state has been changed
                    if (oldMenuState != this.MenuState)
                    {
                        // Clearing the click keeps the options block below from treating the same
                        // click as a toggle on a screen that was just entered.
                        mouseClicked = false;
                    }
                }

                // Options are edited directly in the live settings table. Volumes and brightness
                // change continuously while input is held, and arrow clicks react to a held button
                // rather than to a release.
                if (MenuState == MenuState.OPTIONS)
                {
                    switch (selectedIndex)
                    {
                        case 0:
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowLeft))
                            {
                                // Volume moves by 0.2 per second and is clamped to 0..1, so
                                // sweeping the full range takes five seconds. At d ≈ 0.0167 (60
                                // frames per second), each frame changes it by about 0.0033.
                                GameManager.GameSettingsTbl.MusicVolume = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.MusicVolume - d * 0.2f));
                            }
                            else if (this.GameStateManager.InputManager.KeyDown_MenuRight || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowRight))
                            {
                                GameManager.GameSettingsTbl.MusicVolume = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.MusicVolume + d * 0.2f));
                            }
                            break;
                        case 1:
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowLeft))
                            {
                                GameManager.GameSettingsTbl.SoundVolume = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.SoundVolume - d * 0.2f));
                            }
                            else if (this.GameStateManager.InputManager.KeyDown_MenuRight || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowRight))
                            {
                                GameManager.GameSettingsTbl.SoundVolume = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.SoundVolume + d * 0.2f));
                            }
                            break;
                        case 2:
                            // Left, right or a click toggles Y inversion once per press, using the
                            // shared edge flag.
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || this.GameStateManager.InputManager.KeyDown_MenuRight || mouseClicked)
                            {
                                if (!wasLeftPrev)
                                {
                                    wasLeftPrev = true;
                                    GameManager.GameSettingsTbl.YInverted = !GameManager.GameSettingsTbl.YInverted;
                                }
                            }
                            else
                            {
                                wasLeftPrev = false;
                            }
                            break;
                        case 3:
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || this.GameStateManager.InputManager.KeyDown_MenuRight || mouseClicked)
                            {
                                if (!wasLeftPrev)
                                {
                                    wasLeftPrev = true;
                                    if (this.GameStateManager.InputManager.KeyDown_MenuLeft)
                                    {
                                        // Left steps down, and the loop wraps values below 1
                                        // upward: 1 becomes 0, then 10.
                                        int newVal = GameManager.GameSettingsTbl.ControllerSensitivity - 1;
                                        while (newVal < 1) { newVal += CONTROLLER_SENSITIVITY_STEPS; }
                                        GameManager.GameSettingsTbl.ControllerSensitivity = newVal;
                                    }
                                    else if (this.GameStateManager.InputManager.KeyDown_MenuRight || mouseClicked)
                                    {
                                        // Right or a click steps up and wraps: 10 gives (10 % 10)
                                        // + 1 = 1, and 3 gives (3 % 10) + 1 = 4.
                                        GameManager.GameSettingsTbl.ControllerSensitivity = ((GameManager.GameSettingsTbl.ControllerSensitivity + 1 - 1) % CONTROLLER_SENSITIVITY_STEPS) + 1;
                                    }
                                }
                            }
                            else
                            {
                                wasLeftPrev = false;
                            }
                            break;
                        case 4:
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowLeft))
                            {
                                // Brightness moves at half the volume rate, 0.1 per second, so the
                                // full 0..1 range takes ten seconds of holding.
                                GameManager.GameSettingsTbl.Brightness = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.Brightness - d * 0.1f));
                            }
                            else if (this.GameStateManager.InputManager.KeyDown_MenuRight || ((mouseInsideViewport && mouseState.LeftButton == ButtonState.Pressed) && this.hoverArrowRight))
                            {
                                GameManager.GameSettingsTbl.Brightness = Math.Max(0f, Math.Min(1, GameManager.GameSettingsTbl.Brightness + d * 0.1f));
                            }
                            break;
                        case 5:
                            if (this.GameStateManager.InputManager.KeyDown_MenuLeft || this.GameStateManager.InputManager.KeyDown_MenuRight || mouseClicked)
                            {
                                if (!wasLeftPrev)
                                {
                                    wasLeftPrev = true;
                                    // Index 5 also toggles NoVibration on left, right or a click
                                    // while the options screen stays open.
                                    GameManager.GameSettingsTbl.NoVibration = !GameManager.GameSettingsTbl.NoVibration;
                                }
                            }
                            else
                            {
                                wasLeftPrev = false;
                            }
                            break;
                    }
                }

                // Both updates run only on frames that are not the key-binding reset click.
                this.timeInThisState += d;
                this.lastLeftButton = mouseState.LeftButton;
            }
        }

        private Texture2D GetLevelPreviewTexture(int index)
        {
            // Preview images are looked up as "<level index>.png" in the level pack folder. A
            // texture is created from the file once and cached by path, and the missing-preview
            // texture is used when no file exists.
            uint levelIndex = GameManager.LevelPackMgr.LevelIndices[index];
            string previewPath = GameManager.FileStreamProvider.GetLevelPackFolderPath() + "\\" + levelIndex + ".png";

            Texture2D cached;
            if (this.levelPreviews.TryGetValue(previewPath, out cached))
            {
                return cached;
            }

            // The fallback texture is not stored in levelPreviews, so levels without a file are
            // checked on disk again on every call.
            if (File.Exists(previewPath))
            {
                using (var stream = new FileStream(previewPath, FileMode.Open, FileAccess.Read))
                {
                    // The texture is created from the open file stream and cached by its path. The
                    // stream is closed when the using block ends.
                    cached = Texture2D.FromStream(GameManager.GraphicsDevice, stream);
                    this.levelPreviews[previewPath] = cached;
                    return cached;
                }
            }

            return GameManager.TextureManager.LoadNoAsync<Texture2D>("level_previews/level_missing_preview");
        }

        private string GetLevelCaption(int index)
        {
            // The caption is the one-based list position followed by the level name from its
            // header. For example, index 2 gives "3: " followed by that name.
            return (index + 1).ToString() + ": " + GameManager.LevelPackMgr.LevelHeaders[GameManager.LevelPackMgr.LevelIndices[index]].Name;
        }

        private Texture2D GetControllerMap()
        {
            // Keyboard map image drawn centered on the INPUT screen.
            return GameManager.TextureManager.LoadNoAsync<Texture2D>("PCKeyMap");
        }

        private Texture2D GetText(string id)
        {
            Texture2D texture;
            // Each id is loaded through TextureManager once and then served from textTextures.
            if (!this.textTextures.TryGetValue(id, out texture))
            {
                texture = GameManager.TextureManager.LoadNoAsync<Texture2D>(id);
                this.textTextures[id] = texture;
            }

            return texture;
        }

        /// <summary>
        /// Returns the key of the first bounding box containing the point, or null.
        /// </summary>
        public string intersectsBoundingBox(Vector2 point)
        {
            // Left and top edges are inclusive, and right and bottom edges are exclusive. If boxes
            // overlap, whichever matching entry the enumeration reaches first is returned.
            foreach (var box in this.boundingBoxes)
            {
                if (point.X >= box.Value.X && point.X < box.Value.Z && point.Y >= box.Value.Y && point.Y < box.Value.W)
                {
                    return box.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Draws a shadowed string and remembers its bounding box for mouse handling.
        /// </summary>
        public void DrawShadowedString(SpriteFont font, string cap, Vector2 center, Color color, string key = null, int padding = 4)
        {
            Vector4 bounds;
            // The state manager draws the text and returns its bounds. Padding then widens them on
            // every side: a span from 100 to 180 becomes 96 to 184 with the default of 4.
            this.GameStateManager.DrawShadowedString(font, cap, center, color, out bounds, false);

            bounds.X -= padding;
            bounds.Y -= padding;
            bounds.Z += padding;
            bounds.W += padding;

            // The box is stored under the key, or under the caption if no key is given. A later
            // string with the same key replaces the earlier box. Update compares against literal
            // keys such as "Accept", "Back" and "Reset (Defaults)".
            this.boundingBoxes[key ?? cap] = bounds;
        }

        /// <summary>
        /// Draws a selectable entry and selects it while the mouse hovers over it.
        /// </summary>
        private void DrawMenuEntry(SpriteFont entryFont, string caption, Vector2 position, int index, Color selectedColor, Color normalColor, string key = null)
        {
            // The entry is drawn in the selected colour when it holds the selection. A hovered
            // entry takes the selection only on frames where Update saw the mouse move.
            this.DrawShadowedString(entryFont, caption, position, this.selectedIndex == index ? selectedColor : normalColor, key);

            if (this.lastBoundingBoxIntersect == (key ?? caption))
            {
                this.selectedIndex = index;
            }
        }

        /// <summary>
        /// Draws a key binding entry. Returns true when a new key was captured for it.
        /// </summary>
        private bool DrawKeyBinding(string label, Keys current, string key, Vector2 position, int index, Color selectedColor, Color normalColor)
        {
            // Red marks the binding that is waiting for a key press.
            Color color = this.putKeyIndex == index ? Color.Red : (this.selectedIndex == index ? selectedColor : normalColor);
            this.DrawShadowedString(this.font, label + ": [" + KeyNameFormatter.Format(current) + "]", position, color, key);

            if (this.lastBoundingBoxIntersect == key)
            {
                this.selectedIndex = index;
            }

            // If putKeyIndex still points here while putKey is cleared, Update has captured a key.
            // The index is reset so the caller copies putKeyResult only once. Cancelling resets
            // putKeyIndex instead, so nothing is written.
            if (this.putKeyIndex == index && !this.putKey)
            {
                this.putKeyIndex = -1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        /// <param name="d">delta time</param>
        public void Draw(float d)
        {
            // The inner try provides the one-frame failure tolerance, and the outer finally ends
            // the sprite batch begun for the menu text.
            try
            {
                try
                {
                    // The main menu is drawn 20 pixels above the screen center, and all other
                    // screens 60 pixels above it.
                    int offsetY = -60;
                    if (this.MenuState == MenuState.MAIN)
                    {
                        offsetY = -20;
                    }

                    Viewport viewport = this.GraphicsDevice.Viewport;
                    float lineHeight = 52f;
                    int stateIndex = (int)this.MenuState;

                    // Each state's background and mask are loaded the first time that state is
                    // drawn, then reused.
                    if (this.backgrounds[stateIndex] == null)
                    {
                        this.backgrounds[stateIndex] = GameManager.TextureManager.LoadNoAsync<Texture2D>(this.background_names[stateIndex]);
                    }

                    if (this.background_masks[stateIndex] == null)
                    {
                        this.background_masks[stateIndex] = GameManager.TextureManager.LoadNoAsync<Texture2D>(this.background_mask_names[stateIndex]);
                    }

                    Texture2D background = this.backgrounds[stateIndex];
                    Texture2D mask = this.background_masks[stateIndex];
                    int width = this.background_width[stateIndex];
                    int height = this.background_height[stateIndex];

                    // The fade share is clamped at zero, so opacity rises from 0 to 1 and then
                    // stays at 1. Entries and their highlight share this alpha.
                    float opacity = 1f - Math.Max(0f, this.menuFadeInTTL / this.menuFadeTime);
                    Color selectedColor = Color.Gold;
                    Color normalColor = Color.White;
                    normalColor.A = (byte)(opacity * 255f);
                    selectedColor.A = (byte)(opacity * 255f);

                    // The background is centered. For example, a 1280 by 720 viewport with the 370
                    // by 410 main background gives x = 455 and y = (720 − 410) / 2 − 20 = 135.
                    Rectangle backgroundRect = new Rectangle((viewport.Width - width) / 2, (viewport.Height - height) / 2 + offsetY, width, height);

                    RenderTarget2D finalTarget;
                    // With the "Final" render target, the background goes through the menu effect
                    // with the mask, the screen image, sizes and opacity. Without it, the
                    // background is drawn plainly at half alpha.
                    if (GameManager.Renderer.SemanticTargetCache.TryGetValue("Final", out finalTarget))
                    {
                        this.menuEffect.Parameters["MASKTEX"].SetValue(mask);
                        this.menuEffect.Parameters["SCREENTEX"].SetValue(finalTarget);
                        this.menuEffect.Parameters["SCREENTEX_SIZE_INV"].SetValue(new Vector2(1f / viewport.Width, 1f / viewport.Height));
                        this.menuEffect.Parameters["VIEWPORT_SIZE"].SetValue(new Vector2(viewport.Width, viewport.Height));
                        this.menuEffect.Parameters["TEXTURE_SIZE"].SetValue(new Vector2(background.Width, background.Height));
                        this.menuEffect.Parameters["OPACITY"].SetValue(opacity);

                        this.batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, this.menuEffect);
                        // The vertex colour is full white here because the effect applies opacity
                        // itself.
                        this.batch.Draw(background, backgroundRect, new Rectangle(0, 0, width, height), new Color(1f, 1f, 1f, 1f));
                        this.batch.End();
                    }
                    else
                    {
                        this.batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
                        this.batch.Draw(background, backgroundRect, new Rectangle(0, 0, width, height), new Color(1f, 1f, 1f, 0.5f));
                        this.batch.End();
                    }

                    Vector2 center = new Vector2(viewport.Width * 0.5f, viewport.Height * 0.5f + offsetY);

                    // This Begin is ended by the finally block, not inside the try, so the batch
                    // is closed even after an error.
                    this.batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);

                    GameSettingsTable settings = GameManager.GameSettingsTbl;
                    // Horizontal offset of option entries from origin. On the key-binding screen
                    // it moves a further 50 pixels left.
                    float column = -60f;
                    Vector2 origin;

                    switch (this.MenuState)
                    {
                        case MenuState.MAIN:
                            origin = center + new Vector2(-150f, -130f);
                            this.DrawMenuEntry(this.fontMedium, "New Game", origin, 0, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Choose Level", origin + new Vector2(0f, lineHeight), 1, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Options", origin + new Vector2(0f, lineHeight * 2f), 2, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Credits", origin + new Vector2(0f, lineHeight * 3f), 3, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Quit", origin + new Vector2(0f, lineHeight * 4f), 4, selectedColor, normalColor);
                            break;

                        case MenuState.GAME_PAUSED:
                            origin = center + new Vector2(-145f, -100f);
                            this.DrawMenuEntry(this.fontMedium, "Continue", origin, 0, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Restart Level", origin + new Vector2(0f, lineHeight), 1, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Options", origin + new Vector2(0f, lineHeight * 2f), 2, selectedColor, normalColor);
                            this.DrawMenuEntry(this.fontMedium, "Main Menu", origin + new Vector2(0f, lineHeight * 3f), 3, selectedColor, normalColor);
                            break;

                        case MenuState.LEVEL_SELECT:
                            {
                                origin = center + new Vector2(-135f, -130f);
                                width = LEVEL_PREVIEW_WIDTH;
                                height = LEVEL_PREVIEW_HEIGHT;

                                Rectangle previewRect = new Rectangle((viewport.Width - width) / 2 + 4, (viewport.Height - height) / 2 + offsetY + 36, width, height);
                                // Registering the preview lets hover show the statistics and a
                                // click accept the level. The box stores right and bottom as
                                // position plus size.
                                this.boundingBoxes["level_preview"] = new Vector4(previewRect.X, previewRect.Y, previewRect.Width + previewRect.X, previewRect.Y + previewRect.Height);

                                // The preview fade is counted down here in Draw with the frame
                                // time, not in Update.
                                if (this.levelPreviewFadeTTL > 0f)
                                {
                                    this.levelPreviewFadeTTL -= d;
                                }

                                // With 0.2 seconds left, previewAlpha is 1 − 0.2/0.5 = 0.6. Once
                                // the timer is at or below zero, previewAlpha is 1.
                                float previewAlpha = this.levelPreviewFadeTTL > 0f ? 1f - this.levelPreviewFadeTTL / LEVEL_PREVIEW_FADE_LENGTH : 1f;

                                Texture2D preview;
                                // Trial mode shows real previews only for the first four entries.
                                // Otherwise, unlocked levels show their preview and locked levels
                                // show the unknown image.
                                if (GameManager.IsTrialMode)
                                {
                                    // in trial mode, all levels behind the 4th show the trial picture
                                    if (this.selectedIndex + 1 <= 4)
                                    {
                                        preview = this.GetLevelPreviewTexture(this.selectedIndex);
                                    }
                                    else
                                    {
                                        preview = GameManager.TextureManager.LoadNoAsync<Texture2D>("level_previews/level_trial");
                                    }
                                }
                                else if (GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Contains(GameManager.LevelPackMgr.LevelIndices[this.selectedIndex]))
                                {
                                    preview = this.GetLevelPreviewTexture(this.selectedIndex);
                                }
                                else
                                {
                                    preview = GameManager.TextureManager.LoadNoAsync<Texture2D>("level_previews/level_unknown");
                                }

                                Rectangle previewSource = new Rectangle(0, 0, LEVEL_PREVIEW_WIDTH, LEVEL_PREVIEW_HEIGHT);
                                this.batch.Draw(preview, previewRect, previewSource, new Color(1f, 1f, 1f, previewAlpha));
                                if (previewAlpha < 1f && this.lastLevelIndex != -1)
                                {
                                    this.batch.Draw(preview, previewRect, previewSource, new Color(1f, 1f, 1f, 1f - previewAlpha));
                                }

                                // The caption has no key, so its own text becomes a box key, and a
                                // click on it falls into the accept branch.
                                this.DrawShadowedString(this.font, this.GetLevelCaption(this.selectedIndex), origin - new Vector2(150f, 60f), new Color(1f, 1f, 1f, 1f));
                                this.DrawStatistics(origin);
                                // The arrows are placed to the right of the caption row. Their
                                // boxes make left and right clicks step through levels.
                                this.DrawArrows(origin - new Vector2(-310f, 58f));
                            }
                            break;

                        case MenuState.INPUT:
                            {
                                Texture2D controllerMap = this.GetControllerMap();
                                width = controllerMap.Width;
                                height = controllerMap.Height;
                                // The map is centered horizontally and drawn 78 pixels above the
                                // vertical center.
                                this.batch.Draw(controllerMap, new Rectangle((viewport.Width - width) / 2, (viewport.Height - height) / 2 - 78, width, height), new Rectangle(0, 0, width, height), new Color(1f, 1f, 1f, 1f));
                            }
                            break;

                        case MenuState.KEYBINDINGS:
                            {
                                // Bindings are laid out in two columns 325 pixels apart. The index
                                // passed to each call must match the selection order used by
                                // putKeyIndex.
                                origin = center + new Vector2(-135f, -170f);
                                column -= 50f;
                                float rightColumn = column + 325f;
                                GameSettingsTable keys = GameManager.GameSettingsTbl;

                                // When DrawKeyBinding reports a captured key, the new key is
                                // written into the matching settings field.
                                if (this.DrawKeyBinding("Forward", keys.KeyForward, "forward", origin + new Vector2(column, lineHeight * 0f), 0, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyForward = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Back", GameManager.GameSettingsTbl.KeyBack, "backward", origin + new Vector2(column, lineHeight * 1f), 1, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyBack = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Left", GameManager.GameSettingsTbl.KeyLeft, "left", origin + new Vector2(rightColumn, lineHeight * 0f), 2, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyLeft = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Right", GameManager.GameSettingsTbl.KeyRight, "right", origin + new Vector2(rightColumn, lineHeight * 1f), 3, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyRight = this.putKeyResult;
                                }

                                // Extra 15-pixel gaps separate the movement, jump/action and
                                // alternative-key groups.
                                origin.Y += 15f;

                                if (this.DrawKeyBinding("Jump", GameManager.GameSettingsTbl.KeyJump, "jump", origin + new Vector2(column, lineHeight * 2.5f), 4, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyJump = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Action", GameManager.GameSettingsTbl.KeyAction, "action", origin + new Vector2(rightColumn, lineHeight * 2.5f), 5, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyAction = this.putKeyResult;
                                }

                                origin.Y += 15f;

                                if (this.DrawKeyBinding("Shoot (alt)", GameManager.GameSettingsTbl.KeyShootAlternative, "shoot", origin + new Vector2(column, lineHeight * 4f), 6, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyShootAlternative = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Rewind time (alt)", GameManager.GameSettingsTbl.KeyTimepadAlternative, "rewind", origin + new Vector2(column, lineHeight * 5f), 7, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyTimepadAlternative = this.putKeyResult;
                                }

                                if (this.DrawKeyBinding("Speed up Rewind", GameManager.GameSettingsTbl.KeyFastReverse, "speedRewind", origin + new Vector2(column, lineHeight * 6f), 8, selectedColor, normalColor))
                                {
                                    GameManager.GameSettingsTbl.KeyFastReverse = this.putKeyResult;
                                }
                            }
                            break;

                        case MenuState.OPTIONS:
                            origin = center + new Vector2(-135f, -170f);

                            // The options entries use fixed keys because their captions contain
                            // changing values. A stable key keeps the hover match working while a
                            // value changes between frames.
                            this.DrawMenuEntry(this.font, "Music Volume: " + ((int)(settings.MusicVolume * 100f)).ToString() + "%", origin + new Vector2(column, 0f), 0, selectedColor, normalColor, "mvol");
                            // Arrows are drawn only for the selected continuous setting, so only
                            // that setting registers arrow boxes.
                            if (this.selectedIndex == 0)
                            {
                                this.DrawArrows(origin + new Vector2(column + 380f, 0f));
                            }

                            this.DrawMenuEntry(this.font, "Sound Volume: " + ((int)(settings.SoundVolume * 100f)).ToString() + "%", origin + new Vector2(column, lineHeight), 1, selectedColor, normalColor, "svol");
                            if (this.selectedIndex == 1)
                            {
                                this.DrawArrows(origin + new Vector2(column + 380f, lineHeight));
                            }

                            this.DrawMenuEntry(this.font, "Invert Y-Axis: " + (settings.YInverted ? "Yes" : "No"), origin + new Vector2(column, lineHeight * 2f), 2, selectedColor, normalColor, "yinv");

                            this.DrawMenuEntry(this.font, "Mouse Sensitivity: " + settings.ControllerSensitivity.ToString(), origin + new Vector2(column, lineHeight * 3f), 3, selectedColor, normalColor, "msens");

                            this.DrawMenuEntry(this.font, "Brightness: " + ((int)(settings.Brightness * 100f)).ToString() + "%", origin + new Vector2(column, lineHeight * 4f), 4, selectedColor, normalColor, "bright");
                            if (this.selectedIndex == 4)
                            {
                                this.DrawArrows(origin + new Vector2(column + 380f, lineHeight * 4f));
                            }

                            // This entry has no key, so its caption is its box key.
                            this.DrawMenuEntry(this.font, "Keyboard Bindings", origin + new Vector2(column, lineHeight * 6f), 5, selectedColor, normalColor);
                            break;
                    }

                    // accept / back buttons
                    int iconY = 390;
                    // Icon and caption offsets are relative to origin. The pause and main menus
                    // shift them, even though the buttons are only drawn on other screens.
                    int iconX = -20;
                    int buttonSpacing = 140;
                    int iconWidth = 45;

                    if (this.MenuState == MenuState.GAME_PAUSED)
                    {
                        iconX += 5;
                        iconY -= 100;
                    }
                    else if (this.MenuState == MenuState.MAIN)
                    {
                        iconY -= 40;
                    }

                    // Accept and Back buttons appear on every screen except the main menu and the
                    // pause menu.
                    if (this.MenuState != MenuState.MAIN && this.MenuState != MenuState.GAME_PAUSED)
                    {
                        origin = center + new Vector2(-150f, -130f);

                        this.batch.Draw(this.icon_a, new Rectangle((int)origin.X + iconX, (int)origin.Y + iconY, this.icon_a.Width, this.icon_a.Height), Color.White);
                        this.DrawShadowedString(this.font, "Accept", origin + new Vector2(iconX + iconWidth, iconY - 7), this.hoverAccept ? selectedColor : Color.White);

                        this.batch.Draw(this.icon_b, new Rectangle((int)origin.X + iconX + buttonSpacing + iconWidth, (int)origin.Y + iconY, this.icon_b.Width, this.icon_b.Height), Color.White);
                        // On the key-binding screen the second button reads "Reset (Defaults)",
                        // and Update's hoverBack matches both captions.
                        this.DrawShadowedString(this.font, this.MenuState == MenuState.KEYBINDINGS ? "Reset (Defaults)" : "Back", origin + new Vector2(iconX + buttonSpacing + iconWidth * 2, iconY - 7), this.hoverBack ? selectedColor : Color.White);
                    }

                    // Reached only when the whole frame was drawn, so the failure streak resets.
                    this._exceptionInLastFrame = false;
                }
                catch (Exception)
                {
                    // tolerate a single failing frame, rethrow if it happens twice in a row
                    if (this._exceptionInLastFrame)
                    {
                        // A second failure in a row is rethrown, while a single failing frame is
                        // skipped.
                        throw;
                    }

                    this._exceptionInLastFrame = true;
                }
            }
            finally
            {
                this.batch.End();
            }
        }

        private void DrawArrows(Vector2 pos)
        {
            this.batch.Draw(this.arrowLeft, new Rectangle((int)pos.X, (int)pos.Y, this.arrowLeft.Width, this.arrowLeft.Height), this.hoverArrowLeft ? Color.Gold : Color.LightGray);
            // The arrow boxes are rebuilt every draw so the next Update can hover-test them. The
            // left box takes its height from the right arrow image.
            this.boundingBoxes["arrow_left"] = new Vector4((int)pos.X, (int)pos.Y, pos.X + this.arrowLeft.Width, (int)pos.Y + this.arrowRight.Height);

            // The right arrow starts two pixels after the left arrow's width.
            int rightX = (int)pos.X + this.arrowLeft.Width + 2;
            this.batch.Draw(this.arrowRight, new Rectangle(rightX, (int)pos.Y, this.arrowRight.Width, this.arrowRight.Height), this.hoverArrowRight ? Color.Gold : Color.LightGray);
            this.boundingBoxes["arrow_right"] = new Vector4(rightX, (int)pos.Y, pos.X + this.arrowLeft.Width + 2f + this.arrowLeft.Width, (int)pos.Y + this.arrowRight.Height);
        }

        private void DrawStatistics(Vector2 menuCenterTmp)
        {
            int lineSpacing = 30;
            int offsetX = -130;
            int offsetY = 30;
            int valueOffsetX = 300;
            int iconOffsetX = 500;
            int iconOffsetY = 5;

            // Uses the selected level's best recorded run and the best possible values from its
            // header.
            uint levelIndex = GameManager.LevelPackMgr.LevelIndices[this.selectedIndex];
            LevelPlayStatistics best = GameManager.LevelPackMgr.GetLevelBestStatistics(levelIndex);
            LevelBestPossibleStatistics possible = GameManager.LevelPackMgr.GetLevelHeader(levelIndex).BestPossibleStatistics;

            bool passed = best.AchievedCompletedLevel;
            bool allBlocks = best.AchievedAllBlocksCollected;
            bool allPaintings = best.AchievedAllHiddenPaintingsFound;
            bool minTime = best.AchievedMinTime;
            bool noReverse = best.AchievedNotUsedReverse;
            bool noDie = best.AchievedNoDie;
            bool minGravshots = best.AchievedMinGravshots;

            // Three parallel lists hold one table row per index. Optional rows appear only when
            // the level has something of that kind, and skippedRows counts the rows left out.
            int skippedRows = 0;
            var captions = new List<string>();
            var values = new List<string>();
            var achieved = new List<bool>();

            captions.Add("Level passed:");
            values.Add(passed ? "yes" : "no");
            achieved.Add(passed);

            captions.Add("Completion time:");
            string playTime = passed ? best.LevelPlayTime.ToString("0.00") + "s" : "-";
            // Shows the best time with two decimals, or "-" if the level was not passed, followed
            // by the rounded possible time, for example "42.50s / 40s".
            values.Add(playTime + " / " + Math.Round(possible.LevelPlayTime) + "s");
            achieved.Add(passed && minTime);

            captions.Add("No time reverse used:");
            values.Add(passed && noReverse ? "yes" : "no");
            achieved.Add(passed && noReverse);

            captions.Add("Completed without dying:");
            values.Add(passed && noDie ? "yes" : "no");
            achieved.Add(passed && noDie);

            if (possible.GraviShotsAnchored > 0)
            {
                captions.Add("Gravi-bubbles created:");
                values.Add(best.GraviShotsAnchored + " of " + possible.GraviShotsAnchored);
                achieved.Add(passed && minGravshots);
            }
            else
            {
                skippedRows++;
            }

            if (possible.CollectableBuildBlocks.Count > 0)
            {
                captions.Add("Building blocks collected:");
                values.Add(best.CollectedBuildBlocks.Count + " of " + possible.CollectableBuildBlocks.Count);
                achieved.Add(passed && allBlocks);
            }
            else
            {
                skippedRows++;
            }

            if (possible.HiddenPaintingsToFind.Count > 0)
            {
                captions.Add("Hidden paintings found:");
                values.Add(best.HiddenPaintingsFound.Count + " of " + possible.HiddenPaintingsToFind.Count);
                achieved.Add(passed && allPaintings);
            }
            else
            {
                skippedRows++;
            }

            // Locked levels return here, after the lists are built but before anything is drawn,
            // so they show neither table nor stars.
            if (!GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Contains(GameManager.LevelPackMgr.LevelIndices[this.selectedIndex]))
            {
                return;
            }

            // The table is drawn only while the preview is hovered. The box alpha is
            // timeSinceHoveringLevelPreview × 2, capped at 1, so it fades in over half a second.
            if (this.hoverLevelPreview)
            {
                this.batch.Draw(this.backgroundBox, new Rectangle((int)menuCenterTmp.X + offsetX - 40, (int)menuCenterTmp.Y + offsetY - 25, 606, 207), new Color(0f, 0f, 0f, Math.Min(1f, this.timeSinceHoveringLevelPreview * 2f)));

                for (int row = 0; row < captions.Count; row++)
                {
                    int rowOffset = row * lineSpacing;
                    Vector2 iconPos = menuCenterTmp + new Vector2(offsetX + iconOffsetX, iconOffsetY + offsetY + rowOffset);
                    Texture2D icon = achieved[row] ? this.icon_a : this.icon_b;
                    Color valueColor = achieved[row] ? this.doneCol : this.missedCol;

                    // Goal icons are drawn at half their texture size.
                    this.batch.Draw(icon, new Rectangle((int)iconPos.X, (int)iconPos.Y, icon.Width / 2, icon.Height / 2), Color.White);
                    this.DrawShadowedString(this.fontTiny, captions[row], menuCenterTmp + new Vector2(offsetX, offsetY + rowOffset), Color.White);
                    this.DrawShadowedString(this.fontTiny, values[row], menuCenterTmp + new Vector2(offsetX + valueOffsetX, offsetY + rowOffset), valueColor);
                }
            }

            // share of achieved goals decides the stars
            double share = 1d / Math.Max(1d, captions.Count);
            // Each row is worth 1/rows. For example, with 7 rows and 5 achieved, completion is
            // about 0.714, and if the level was not passed it stays 0.
            double completion = 0d;
            if (passed)
            {
                foreach (bool done in achieved)
                {
                    if (done)
                    {
                        completion += share;
                    }
                }
            }

            // captions.Count + skippedRows always equals 7: four fixed rows plus three optional
            // rows that are either shown or skipped. The stars therefore sit at the same height
            // for every level.
            Vector2 starPos = menuCenterTmp + new Vector2(offsetX + 50, offsetY + (captions.Count + skippedRows) * lineSpacing);
            Texture2D[] stars = new Texture2D[3];
            // The first star is earned by passing the level, the second when more than 0.599 of
            // the rows are achieved, and the third when all rows are achieved.
            stars[0] = achieved[0] ? this.starFull : this.starEmpty;
            stars[1] = completion > 0.599 ? this.starFull : this.starEmpty;
            stars[2] = completion > 0.999 ? this.starFull : this.starEmpty;

            float starScale = 0.7f;
            for (int i = 0; i < stars.Length; i++)
            {
                Texture2D star = stars[i];
                // Stars are scaled to 70 percent and placed side by side, starting 80 pixels right
                // of starPos.
                this.batch.Draw(star, new Rectangle((int)starPos.X + (int)(i * star.Width * starScale) + 80, (int)starPos.Y - 5, (int)(star.Width * starScale), (int)(star.Height * starScale)), Color.White);
            }
        }


        #region Keybinding_Menu

        /// <summary>
        /// Whether the next pressed key is captured for a key binding.
        /// </summary>
        private bool putKey = false;
        /// <summary>
        /// Key captured by Update. Draw copies it into the binding whose index is in putKeyIndex.
        /// </summary>
        private Keys putKeyResult = Keys.Enter;
        /// <summary>
        /// Index of the binding waiting for a key, or -1 when no binding is waiting. Cancelling and
        /// completing capture both reset it.
        /// </summary>
        private int putKeyIndex = -1;

        #endregion

        #endregion		
    }
}
