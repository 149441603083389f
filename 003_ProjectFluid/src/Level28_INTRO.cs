/*
 * Intro level logic that starts an intro sequence on the first update once a state manager exists,
 * and uses three triggers to toggle cellar fog and show a jump hint. The turn flag keeps fog-in
 * and fog-out strictly alternating, and each change is recorded with its inverse for undo. The
 * hint stays on screen until the player jumps, then fades in red over OVERLAY_TIME before it is
 * cleared. Pausing removes the hint and rebuilds it afterwards, and ending the level clears it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OnTrigger = ProjectFluid.GameLogic.OnTrigger;




namespace ProjectFluid
{
    public class Level28_INTRO : LevelLogicBase
    {
		/// <summary>
		/// Seconds the jump hint takes to fade after the first jump; also the divisor for its
		/// alpha.
		/// </summary>
		public const float OVERLAY_TIME = 0.8f;

		IntroSequence sequence = null;
		bool play_intro_sequence = false;

		float overlay_timer;
		bool show_overlay;
		bool overlay_done = false;
		/// <summary>
		/// True while the fog is at its starting state, so enter only acts after a leave, and leave
		/// only after an enter.
		/// </summary>
		bool turn;

		float initialDensity;
		Vector3 initialColor;

		public static Level28_INTRO Create()
		{
			return new Level28_INTRO();
		}

		public override string Name
		{
			get
			{
				return "The Beginning";
			}
		}

		public Level28_INTRO()
		{
			SetTriggers(
					new OnTrigger(OnEnterCellar),
					new OnTrigger(OnLeaveCellar),
					new OnTrigger(OnShouldJump)
				);
		}

		public override void OnStartLevel()
		{
			turn = true;
			// Captured at level start so FogOut can restore these values and FogIn can scale from
			// them.
			initialDensity = GameManager.Scene.VolumetricFogDensity;
			initialColor = GameManager.Scene.FogColor;

			play_intro_sequence = true;
			overlay_timer = -1f;

			base.OnStartLevel();
		}

		public void OnEnterCellar()
		{
			if (turn)
			{
				// The undo entry holds the opposite fade, so undoing this step brings the fog back
				// out.
				GameManager.Scene.Undo.Record(() => { FogOut(); });

				FogIn();
				turn = false;
			}
		}

		public void OnLeaveCellar()
		{
			if (!turn)
			{
				GameManager.Scene.Undo.Record(() => { FogIn(); });

				FogOut();
				turn = true;
			}
		}

		void FogIn()
		{
			// Fades towards four times the starting density with a zero colour over 4f, for
			// example density 0.05 becoming 0.2.
			GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(
					EffectLayer.VolumetricFogAdjust,
					new LowerFogDensity(initialDensity * 4, Vector3.Zero, 4f)
				);
		}

		void FogOut()
		{
			GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(
					EffectLayer.VolumetricFogAdjust,
					new LowerFogDensity(initialDensity, initialColor, 2f)
				);
		}

		public void OnShouldJump()
		{
			// Once the hint is showing, or has been jumped past, further triggers don't recreate
			// it.
			if (show_overlay || overlay_done) return;
			InitOverlays();
		}

		public override void OnEndLevel()
		{
			base.OnEndLevel();
			if (!show_overlay) return;
			ClearOverlays();
		}

		public override void OnStartPause()
		{
			base.OnStartPause();
			// show_overlay stays true here, so OnEndPause knows to rebuild the hint.
			if (show_overlay) ClearOverlays();
		}

		public override void OnEndPause(IngameState ingameState)
		{
			base.OnEndPause(ingameState);
			if (show_overlay) InitOverlays();
		}

		public override void OnUpdate(float dt)
		{
			base.OnUpdate(dt);

			if (play_intro_sequence && sequence == null && GameStateManager != null)
			{
				sequence = new IntroSequence(GameStateManager, this, GameManager.Scene, IntroSequenceState.FIRST_SPLASH);
				play_intro_sequence = false;
			}

			if (sequence != null)
			{
				sequence.Update(dt);
				if (sequence.IsFinished())
				{
					sequence = null;

					// Reset had_jump
					PlayerEntity player = GameManager.Scene.CurrentPlayer;
					if (player != null)
						player.had_jump = false;
				}
			}

			if (show_overlay || overlay_timer > 0f)
			{
				if (show_overlay)
				{
					PlayerEntity player = GameManager.Scene.CurrentPlayer;
					// A jump while the hint shows starts the fade, and overlay_done stops
					// OnShouldJump from showing it again.
					if (player != null && player.had_jump) 
					{
						overlay_timer = OVERLAY_TIME;
						show_overlay = false;
						overlay_done = true;
					}
				}

				// The timer also drops while the hint is steady, but a jump resets it, so only the
				// fade depends on its value.
				overlay_timer -= dt;

				if (!show_overlay)
				{
					if (overlay_timer < 0)
					{
						ClearOverlays();
						// With show_overlay false and the timer below zero, the outer branch stops
						// running on later frames.
						return;
					}

					OverlayManager overlays = GameManager.OverlayManager;
					TextOverlay tutorialOverlay1 = overlays.Get("jump_hint") as TextOverlay;
					tutorialOverlay1.col.R = (byte)255;
					tutorialOverlay1.col.G = (byte)0;
					tutorialOverlay1.col.B = (byte)0;
					// Alpha falls linearly with time left: at 0.4 seconds it is 255 * 0.4 / 0.8,
					// truncated to 127.
					tutorialOverlay1.col.A = (byte)(255 * overlay_timer / OVERLAY_TIME);
				}
			}

		}

		public override void OnPostDraw()
		{
			if(sequence != null) sequence.PostDraw();
		}

		void InitOverlays()
		{
			OverlayManager overlays = GameManager.OverlayManager;
            SpriteFont font = GameManager.GameContentManager.Load<SpriteFont>("QuartzMS");

			overlays.Set("jump_hint", new TextOverlay("Press [Space] to jump", new Vector2(0.5f, 0.45f), new Color(1f, 1f, 1f, 1f), true, font, true));
			show_overlay = true;
		}


		void ClearOverlays()
		{
			OverlayManager overlays = GameManager.OverlayManager;
			overlays.Set("jump_hint", null);
		}

		public override int NextLevelIndex()
		{
			return 78;
		}
	}

}
