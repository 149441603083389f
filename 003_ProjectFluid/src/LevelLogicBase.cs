/*
 * Runs per-level scripting: subclasses register numbered trigger callbacks, and callers fire them
 * by index. It also shows a level title overlay that fades in, holds and fades out. OnStartLevel
 * puts the title up and starts a countdown, and each OnUpdate advances the countdown and sets the
 * title's alpha. The pause hooks take the title down and restore it, and they also toggle
 * GameManager.TimepadPaused. Level79_END registers no triggers, and its hooks only call the base.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class LevelLogicBase
    {
        public const float LEVEL_NAME_SHOW_TIME = 3.0f;
        public const float LEVEL_NAME_FADE_TIME = 2.0f;

        /// <summary>
        /// Seconds of title display left. It only decreases in OnUpdate while show_name is true, so
        /// it stays frozen while the title is cleared for a pause.
        /// </summary>
        private float levelNameTTL = 0.0f;
        private bool show_name = false;

        public GameLogic.OnTrigger[] Triggers { get; private set; }

        protected GameStateManager GameStateManager;

        public LevelLogicBase()
        {
            Triggers = new GameLogic.OnTrigger[0];
        }

        /// <summary>
        /// Replaces the trigger table outright. Each callback's array position is the index that
        /// Trigger later uses.
        /// </summary>
        protected void SetTriggers(params GameLogic.OnTrigger[] t)
        {
            Triggers = t;
        }

        public virtual string Name { get { return GameManager.Scene.Name; } }

        /// <summary> Index of the level that follows; -1 when the level names none </summary>
        public virtual int NextLevelIndex()
        {
            return -1;
        }

        public void SetGameStateManager(GameStateManager state)
        {
            GameStateManager = state;
        }

        public void Trigger(int index)
        {
            // An index at or beyond the table length is logged and ignored instead of invoked.
            if (index >= Triggers.Length)
            {
                GameManager.Logger.LogWarning("LevelLogicBase", "trigger", "trigger entry index out of bounds: " + index);
                return;
            }
            Triggers[index].Invoke();
        }

        private bool paused = false;

        public virtual void OnStartLevel()
        {
            InitOverlays();
            // Total title time is hold plus fade in plus fade out: 3 + 2 * 2 = 7 seconds.
            levelNameTTL = LEVEL_NAME_SHOW_TIME + 2 * LEVEL_NAME_FADE_TIME;
        }

        public virtual void OnEndLevel()
        {
            if (!show_name)
            {
                // do nothing
            }
            else
            {
                // remove overlay title
                ClearOverlays();
            }
        }

        public virtual void OnStartPause()
        {
            // Pauses must not nest: a second OnStartPause without OnEndPause trips the assertion
            // in debug builds.
            Debug.Assert(!paused);
            paused = true;
            GameManager.TimepadPaused = true;

            if (show_name)
            {
                ClearOverlays();
            }
        }

        public virtual void OnEndPause(IngameState ingameState)
        {
            // OnEndPause may also run with no matching pause when the state is LEVEL_BEGIN.
            Debug.Assert(paused || ingameState == IngameState.LEVEL_BEGIN);
            paused = false;
            GameManager.TimepadPaused = false;

            // after a pause, re-init overlays
            if (levelNameTTL > 0)
            {
                // The title is re-created at alpha 0, but the countdown is not reset, so the next
                // OnUpdate resumes the fade where it stopped.
                InitOverlays();
            }
        }

        private void InitOverlays()
        {
            OverlayManager manager = GameManager.OverlayManager;

            SpriteFont font = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayLarge");
            // The text starts fully transparent so that OnUpdate's fade-in controls when it
            // appears.
            manager.Set("level_title", new TextOverlay(GameManager.Scene.Name,
                                      new Vector2(0.5f, 0.7f), new Color(1f, 1f, 1f, 0f),
                                      true, font, false,
                                      -1f, 1f, 0f));
            show_name = true;
        }

        private void ClearOverlays()
        {
            OverlayManager manager = GameManager.OverlayManager;
            manager.Set("level_title", null);
            show_name = false;
        }

        public virtual void OnUpdate(float elapsed)
        {
            if (!show_name)
            {
                return; // do nothing
            }

            levelNameTTL -= elapsed;

            if (levelNameTTL < 0)
            {
                ClearOverlays();
                return; // do nothing
            }
            
            TextOverlay text = (TextOverlay)GameManager.OverlayManager.Get("level_title");

            // With more than 5 seconds left the title fades in: at 6 seconds, f = 1 - (6 - 3 - 2)
            // / 2 = 0.5.
            if (levelNameTTL > LEVEL_NAME_FADE_TIME + LEVEL_NAME_SHOW_TIME)
            {
                // fade in
                float f = 1f - ((levelNameTTL - LEVEL_NAME_SHOW_TIME - LEVEL_NAME_FADE_TIME) / LEVEL_NAME_FADE_TIME);
                text.col = new Color(1f, 1f, 1f, f);
                return;
            }
            else if (levelNameTTL <= LEVEL_NAME_FADE_TIME)
            {
                // fade out
                float f = levelNameTTL / LEVEL_NAME_FADE_TIME;
                // In the last 2 seconds alpha falls linearly, for example 1 / 2 = 0.5 at one
                // second left. Between 2 and 5 seconds the title stays opaque.
                text.col = new Color(1f, 1f, 1f, f);
                return;
            }

            text.col = new Color(1f, 1f, 1f, 1f);

            return;
        }

        public virtual void OnDrawHook(ProjectFluid.EntityDrawList sorted) {}
        public virtual void OnPostDraw() { }
    }

    public class Level79_END : LevelLogicBase
    {
        public static Level79_END Create()
        {
            return new Level79_END();
        }

        public Level79_END()
        {
            // This level registers no triggers, so any Trigger call only logs a warning.
            SetTriggers(new GameLogic.OnTrigger[] {});
        }

        public override void OnDrawHook(ProjectFluid.EntityDrawList sorted)
        {
            base.OnDrawHook(sorted);
        }

        public override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);
        }

        public override void OnPostDraw()
        {
            base.OnPostDraw();
        }
    }
}
