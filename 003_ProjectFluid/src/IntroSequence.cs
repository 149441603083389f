/*
 * Runs the scripted opening cutscene as a timed state machine. Update adds the frame time to
 * stateTime and, depending on the state, moves on after a fixed time or once the player turns the
 * camera or moves. NextState resets the timer and runs the actions for entering a state: showing
 * and moving the magic entities, starting thunderbolts and sounds, or unlocking mouse look. While
 * cameraFixed is true, UpdateCamera pins the player in place and sets the look direction every
 * frame, with shake during thunderbolts. FreePlayer ends that and hands movement back. PostDraw
 * draws the splash, the fade overlay and the input hints for the current state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectFluid.Particles;
namespace ProjectFluid
{
    public class IntroSequence
    {
		/// <summary>
		/// Added to both the eye and the look target in UpdateCamera, so it moves the viewpoint 0.3
		/// units along -X without changing the view direction.
		/// </summary>
		Vector3 eyeOffset = new Vector3(-0.3f, 0, 0);
		
		/// <summary>
		/// Durations in seconds for the timed states; each of these states moves on once stateTime
		/// reaches its value.
		/// </summary>
		public const float TIME_FIRST_FADE_IN = 3f;
		public const float TIME_ZEROTH_BREAK = 3f;
		public const float TIME_RED_MAGIC = 30f;
		public const float TIME_FIRST_BREAK = 3f;
	
		public const float TIME_BLACK_FLASH = 0.3f;
		
		
		public const float TIME_SECOND_BREAK = 2f;
		
		public const float TIME_THIRD_BREAK = 3f;
		
		public const float TIME_FOURTH_BREAK = 3f;
		public const float TIME_MAGIC_HANGOUT = 3f;
		
		/// <summary>
		/// In the thunderbolt states the effects switch at THUNDERBOLT_TIME and the state ends at
		/// THUNDERBOLT_FULL_TIME, so the sharpening fade-out lasts 2.5 s.
		/// </summary>
		public const float THUNDERBOLT_TIME = 2.5f;
		public const float THUNDERBOLT_FULL_TIME = 5f;
		
		
		/// <summary>
		/// The splash image fades in over SPLASH_FADE_IN_TIME. Input to leave the splash is read,
		/// and the prompt is drawn, only after SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME.
		/// </summary>
		public const float SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME = 8f;
		public const float SPLASH_FADE_IN_TIME = 2f;
		
		/// <summary>
		/// While shaking, a new random camera offset is picked every SHAKE_CAM_RESHAKE_TTL seconds,
		/// scaled by at most SHAKE_CAM_RESHAKE_AMOUNT.
		/// </summary>
		public const float SHAKE_CAM_RESHAKE_TTL = 0.1f;
		public const float SHAKE_CAM_RESHAKE_AMOUNT = 0.2f;
		
        /// <summary>
        /// Seconds since the last NextState call; every timed transition and ramp reads it.
        /// </summary>
        float stateTime = 0;
        readonly GameStateManager dad;
        readonly Level28_INTRO level;
        readonly FluidScene scene;
        IntroSequenceState state;
        /// <summary>
        /// The main magic entity and two more, looked up by id only when FIRST_SPLASH is entered.
        /// They stay null if that state is skipped or no entity is found.
        /// </summary>
        PlayerMagicEntity magic;
		PlayerMagicEntity magic2;
		PlayerMagicEntity magic3;
		
		/// <summary>
		/// While true, Update calls UpdateCamera every frame; FreePlayer is the only code here that
		/// clears it.
		/// </summary>
		bool cameraFixed;
		
		/// <summary>
		/// Set during the thunderbolt states. UpdateCamera then adds shakeCamOffsetVector to the
		/// forward vector and refreshes the offset whenever shakeCamTTL drops below zero.
		/// </summary>
		bool shakeCam = false;
		Vector3 shakeCamOffsetVector;
		float shakeCamTTL = 0;
		
		SpriteFont font;
		
		// copied from player, except for diretion look controls
        PlayerEntity pl;
		/// <summary>
		/// Pitch in Y is clamped to ±1.42 rad and yaw in X is wrapped in UpdateCamera.
		/// </summary>
		Vector2 playerLookRotation; // x,y = ang y,
		/// <summary>
		/// Set by AllowCameraTurn; until then cameraRotMat is the identity and the view cannot
		/// turn.
		/// </summary>
		bool enable_turn;
		/// <summary>
		/// Set by UpdateCamera when look input goes past 0.01 on either axis;
		/// WAIT_FOR_PLAYER_TURNAROUND waits for it.
		/// </summary>
		bool had_rotation = false;
		Matrix cameraRotMat;
		
        /// <summary>
        /// NextState(initial) runs the entry actions of that state. Starting anywhere other than
        /// FIRST_SPLASH leaves the magic fields null and skips SetFixedCamera, although cameraFixed
        /// is still set here.
        /// </summary>
        public IntroSequence(GameStateManager _dad, Level28_INTRO _level, FluidScene _scene, IntroSequenceState initial)
        {
            dad = _dad;
            level = _level;
            scene = _scene;
            NextState(initial);
			stateTime = 0;
			
			cameraFixed = true;
			GameManager.TimepadEnabled = false;
			font = GameManager.GameContentManager.Load<SpriteFont>("QuartzMS");
        }
        public bool IsFinished()
        {
            return state == IntroSequenceState.DONE;
        }
        /// <summary>
        /// Any transition made in this switch resets stateTime to zero, so the next state starts
        /// its timing on the following call.
        /// </summary>
        public void Update(float deltaSec)
        {
            stateTime += deltaSec;
			// The flag is set before the switch runs, so after a transition in this call it
			// reflects the old state until the next Update.
			GameManager.IntroOutroSplashActive = state == IntroSequenceState.FIRST_SPLASH;
			// Taken from the scene on first use. UpdateCamera dereferences it, so the scene must
			// have a current player by the first Update.
			if(pl == null) pl = scene.CurrentPlayer;
			
			if(cameraFixed) UpdateCamera(deltaSec);
			
            switch (state)
            {
			
			
			// Start and accept are only checked after 8 s; presses before then are not consumed by
			// this code.
			case IntroSequenceState.FIRST_SPLASH:
				// enter pressed or FIRST_SPLASH_TTL time passed
				if(stateTime > SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME) 
				if(dad.MenuInputManager.ConsumeStart() || dad.MenuInputManager.ConsumeAccept())
					{
						NextState(IntroSequenceState.FIRST_FADE_IN);
					}
				break;
				
			case IntroSequenceState.FIRST_FADE_IN:
				if(stateTime >= TIME_FIRST_FADE_IN)
				{
					NextState(IntroSequenceState.ZEROTH_BREAK);
					break;
				}
				// Desaturation and blur fall from 1 to 0 over the fade. At 1.5 s the value is 1 -
				// 0.5 = 0.5, the same as the black overlay's alpha in PostDraw.
				float mul1 = 1.0f - Math.Min(1.0f, Math.Max(0.0f, stateTime / TIME_FIRST_FADE_IN ));
				GameManager.Renderer.PostEffectLayerManager.Apply( EffectLayer.Desaturation, mul1);
				GameManager.Renderer.PostEffectLayerManager.Apply( EffectLayer.Blur, mul1);
				
				break;
			
                case IntroSequenceState.ZEROTH_BREAK:
					if(stateTime >= TIME_ZEROTH_BREAK)
						NextState(IntroSequenceState.RED_MAGIC);
                    break;
					
				case IntroSequenceState.RED_MAGIC:
					if(stateTime >= TIME_RED_MAGIC) 
						NextState(IntroSequenceState.FIRST_BREAK);
					
                    break;
                case IntroSequenceState.FIRST_BREAK:
					if(stateTime >= TIME_FIRST_BREAK)
						NextState(IntroSequenceState.MAGIC_HANGOUT_0);
                    break;
					
                case IntroSequenceState.MAGIC_HANGOUT_0:
                    if (stateTime >= TIME_MAGIC_HANGOUT)
                        NextState(IntroSequenceState.MAGIC_HANGOUT_1);
                    break;
					
                case IntroSequenceState.MAGIC_HANGOUT_1:
                    if (stateTime >= TIME_MAGIC_HANGOUT)
                        NextState(IntroSequenceState.MAGIC_HANGOUT_2);
                    break;

                    
                    
				case IntroSequenceState.MAGIC_HANGOUT_2:
					if(stateTime >= TIME_MAGIC_HANGOUT)
						NextState(IntroSequenceState.SECOND_BREAK);
					break;
					
				case IntroSequenceState.SECOND_BREAK:
					
					// The magic's extra pitch rises from 0 to 0.5 over the break, for example 0.25
					// at 1 s. FIRST_THUNDERBOLTS then brings it back down.
					if(stateTime >= TIME_SECOND_BREAK)
						NextState(IntroSequenceState.FIRST_THUNDERBOLTS);
					else 
						if(magic != null) magic.ExtraSoundPitch = 0.5f * (stateTime / TIME_SECOND_BREAK);
					
					break;
					
				case IntroSequenceState.FIRST_THUNDERBOLTS:
                    // From 2.5 s on this runs every frame: the pitch is set to 0, the thunderbolts
                    // stop and shaking ends.
                    if (stateTime >= THUNDERBOLT_TIME)
                    {
						if(magic != null) {
							magic.ExtraSoundPitch = 0.00f;
							magic.ThunderboltToPlayer(false);
						}
						shakeCam = false;
						
					} else
					
						
						magic.ExtraSoundPitch = 0.5f - 0.5f * (stateTime / THUNDERBOLT_TIME);
						
					if(stateTime >= THUNDERBOLT_FULL_TIME)
						NextState(IntroSequenceState.WAIT_FOR_PLAYER_TURNAROUND);
					
					// Shake and sharpening start at 0.75 s and last 9 reshake periods, which is
					// 0.9 s. Sharpening is (t-0.75)/0.8333, for example 0.3 at 1.0 s. From 1.65 s
					// to 2.5 s neither branch runs and shakeCam stays set.
					if (stateTime >= 0.75f && stateTime < 0.75f+SHAKE_CAM_RESHAKE_TTL*9)
					{
						
						shakeCam = true;
						GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Sharpening, (stateTime - 0.75f)/0.8333333f);
						
					} else if (stateTime >= THUNDERBOLT_TIME)
					{
						
						
						// Sharpening falls linearly from 1 at 2.5 s to 0 at 5 s, for example 0.5
						// at 3.75 s.
						GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Sharpening, 
						  1 - (stateTime - THUNDERBOLT_TIME)/(THUNDERBOLT_FULL_TIME-THUNDERBOLT_TIME));
						
						
					}
					
					
					break;
				    
				// The flag is reset when this state is entered and set by UpdateCamera once the
				// mouse turns the view.
				case IntroSequenceState.WAIT_FOR_PLAYER_TURNAROUND:
					if(had_rotation)
						NextState(IntroSequenceState.THIRD_BREAK);
				    

					break;

				case IntroSequenceState.THIRD_BREAK:
					if(stateTime >= TIME_THIRD_BREAK)
						NextState(IntroSequenceState.CAMERA_TRANSIT_TO_FACE_MAGIC);
					else
						if(magic != null) magic.ExtraSoundPitch = 0.5f * (stateTime / TIME_THIRD_BREAK);
						
					break;
					
					
				// This state passes straight on at the next Update; its only role is to lead into
				// the second thunderbolts.
				case IntroSequenceState.CAMERA_TRANSIT_TO_FACE_MAGIC:
					NextState(IntroSequenceState.SECOND_THUNDERBOLTS);
				
					break;
				
				
				case IntroSequenceState.SECOND_THUNDERBOLTS:
                    // From 2.5 s on, FreePlayer is called every frame. Its RespondToInput guard
                    // means only the first call has an effect.
                    if(stateTime >= THUNDERBOLT_TIME) 
                    {
						
						if(magic != null) {
							magic.ExtraSoundPitch = 0.00f;
							magic.ThunderboltToPlayer(false);
						} else
						magic.ExtraSoundPitch = 0.5f - 0.5f * (stateTime / THUNDERBOLT_TIME);
						
						
						shakeCam = false;
						FreePlayer();
						
					}
					
					
					if(stateTime >= THUNDERBOLT_FULL_TIME)
					{
						// Cleared here so that PLAYER_RELEASED waits for the flag to be set again
						// after the player is released.
						pl.had_movement = false;
						NextState(IntroSequenceState.PLAYER_RELEASED);
					}
					// Uses the same shake and sharpening timing as FIRST_THUNDERBOLTS.
					if (stateTime >= 0.75f && stateTime < 0.75f+SHAKE_CAM_RESHAKE_TTL*9)
					{
						shakeCam = true;
						GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Sharpening, (stateTime - 0.75f)/0.8333333f);
						
					} else if (stateTime >= THUNDERBOLT_TIME)
					{
						
						GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Sharpening, 
						  1 - (stateTime - THUNDERBOLT_TIME)/(THUNDERBOLT_FULL_TIME-THUNDERBOLT_TIME));
						
					}
					
					
					break;
					
				case IntroSequenceState.PLAYER_RELEASED:
					if(pl.had_movement)
						NextState(IntroSequenceState.FOURTH_BREAK);
					
					
					break;
					
				case IntroSequenceState.FOURTH_BREAK:
					// Uses a strict comparison, unlike the other timed states.
					if(stateTime > TIME_FOURTH_BREAK)
						NextState(IntroSequenceState.DONE);
					
					break;
                    
            }
        }

        /// <summary>
        /// Draws overlays for the current state using dad.Batch; the states not listed below draw
        /// nothing.
        /// </summary>
        public void PostDraw()
        {           
            SpriteBatch batch = dad.Batch;
			Viewport view = GameManager.Renderer.GraphicsDevice.Viewport;

            switch (state)
            {
				
			case IntroSequenceState.FIRST_SPLASH:{
				Texture2D sp = GameManager.TextureManager.LoadNoAsync<Texture2D>("splash_intro");
				dad.ClearScreenToColorNoPresent(new Color(0f,0f,0f,1f));
				batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, 
				  SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
				
				
				// Alpha rises as stateTime / 2 and reaches 1 at SPLASH_FADE_IN_TIME.
				batch.Draw(sp, 
				  new Rectangle(0,0, view.Width, view.Height),
				  new Color(1,1,1,Math.Max(0, stateTime / SPLASH_FADE_IN_TIME)));
				
				
				// press enter
				if(stateTime > SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME) {
					// The text starts 330 px left of the horizontal centre and 150 px above the
					// bottom edge.
					batch.DrawString(font, "Press [Enter] to continue", 
					  new Vector2(view.Width/2 - 330, view.Height - 150), new Color(0.7f,0.7f,0.7f, 1f));
				}
				
				batch.End();
				
				break;}
			
			case IntroSequenceState.FIRST_FADE_IN:
				// The black fill's alpha falls from 1 to 0 over the fade, for example 0.5 at 1.5
				// s.
				float mul = Math.Min(1.0f, Math.Max(0.0f, stateTime / TIME_FIRST_FADE_IN ));
				dad.ClearScreenToColorNoPresent(new Color(0,0,0,1-mul));
				break;
				
				
			case IntroSequenceState.WAIT_FOR_PLAYER_TURNAROUND:

				DrawHint("Use your mouse\nto turn around", Color.White);
					
				break;
				
				
			case IntroSequenceState.THIRD_BREAK:
				// For 0.5 s after the turn, the hint shows in red with alpha 1 - 2t, for example
				// 0.5 at 0.25 s.
				if (stateTime < 0.5f) DrawHint("Use your mouse\nto turn around", new Color(1, 0, 0, 1-stateTime*2));
				
				break;
				
					
			case IntroSequenceState.PLAYER_RELEASED:
				DrawHint("Use [W], [A], [S], [D]\nto move", Color.White);
				
				break;
				
			case IntroSequenceState.FOURTH_BREAK:
				if (stateTime < 0.5f) DrawHint("Use [W], [A], [S], [D]\nto move", new Color(1, 0, 0, 1-stateTime*2));
				
				break;
				
                default:
                    break;
            }
        }
		
		
		/// <summary>
		/// Opens and closes its own Begin/End on dad.Batch, so it cannot be called while that batch
		/// has already begun.
		/// </summary>
		private void DrawHint(string text, Color col)
		{
			Viewport view = GameManager.Renderer.GraphicsDevice.Viewport;

            SpriteBatch batch = dad.Batch;

            batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, 
              SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            dad.DrawShadowedString(font, text, new Vector2(view.Width * 0.5f, view.Height * 0.5f), col, true);
			
			batch.End();
		}

        /// <summary>
        /// Resets the timer before the entry actions, so they see stateTime as 0. The method is
        /// public, so callers can jump to any state.
        /// </summary>
        public void NextState(IntroSequenceState newState)
        {
            stateTime = 0;
            state = newState;
            GameManager.Logger.LogInformation("IntroSequence: " + newState.ToString());
            switch (state)
            {
				case IntroSequenceState.FIRST_SPLASH:
				
					GameManager.NoPausePossible = true;
					SetFixedCamera();
					
					Entity tempFindMag;
					
					// Each lookup runs only while its field is still null, so entering
					// FIRST_SPLASH again keeps the references already found. Each entity found is
					// hidden until a later state shows it.
					if(magic == null && scene.TryGetFirstEntityWithId(PlayerMagicEntity.MAGIC_ENTITY_ID, out tempFindMag)){
						magic = tempFindMag as PlayerMagicEntity;
						magic.Show(false);
					}
					
					if(magic2 == null && scene.TryGetFirstEntityWithId(PlayerMagicEntity.NameMagic(4), out tempFindMag)){
						magic2 = tempFindMag as PlayerMagicEntity;
						magic2.Show(false);
					}
					if(magic3 == null && scene.TryGetFirstEntityWithId(PlayerMagicEntity.NameMagic(3), out tempFindMag)){
						magic3 = tempFindMag as PlayerMagicEntity;
						magic3.Show(false);
					} 			
                    break;
					
				case IntroSequenceState.RED_MAGIC:
					if (magic2 != null) {
						magic2.Show(true);
						magic2.RequestMoveToNext();
					}
					
					if (magic3 != null) {
						magic3.Show(true);
						magic3.RequestMoveToNext();
					}
					break;
					
				// The main magic first appears here. Each of the three hangout states asks for one
				// move, so it makes one move every 3 s.
				case IntroSequenceState.MAGIC_HANGOUT_0:
					if(magic != null) 
					{
						magic.Show(true);
						magic.RequestMoveToNext();
					}
					break;
					
				case IntroSequenceState.MAGIC_HANGOUT_1:
					if(magic != null) 
					{
						magic.RequestMoveToNext();
					}
					break;
					
				case IntroSequenceState.MAGIC_HANGOUT_2:
					if(magic != null) magic.RequestMoveToNext();
					
					break;
					
					
				// Starts the thunderbolts toward the player and plays the lightning sound once on
				// entry; Update stops the thunderbolts at THUNDERBOLT_TIME.
				case IntroSequenceState.FIRST_THUNDERBOLTS:
					if(magic != null) 
					{
						magic.ThunderboltToPlayer(true);
						
						GameManager.SoundManager.QuickStartSound("magic_lightning", 1.0f, 0f);

					} else magic.ExtraSoundPitch = 0.5f * (stateTime / THUNDERBOLT_TIME);
				    break;
				    
				// Turns on mouse look and clears had_rotation so that earlier input does not
				// count.
				case IntroSequenceState.WAIT_FOR_PLAYER_TURNAROUND:
				    AllowCameraTurn();
				    had_rotation = false;
				    break;
				    
				case IntroSequenceState.SECOND_THUNDERBOLTS:
					if(magic != null) 
					{
						magic.ThunderboltToPlayer(true);
						
						GameManager.SoundManager.QuickStartSound("magic_lightning", 1f, 0f);
					}
					
					break;
					
				// When the player is released, the magic moves on and pausing is allowed again.
				case IntroSequenceState.PLAYER_RELEASED:
					magic.RequestMoveToNext();
					GameManager.NoPausePossible = false;
					
					break;
            }
        }
		
		// respond to player movement
		private void FreePlayer() 
		{
			// Returns at once when input handling is already on. SetFixedCamera turns it off, so
			// after that only the first call does the release.
			if(GameManager.GameSettingsTbl.RespondToInput) return;
			
			// Moves the player to a set spot, turns gravity on and sets a +X target velocity.
			pl.enable_movements = true;
			// compensate for the Z-shift
			pl.SetPosition(new Vector3(3.0f, 23.8179f, 23.24066f));
			pl.PlayerBody.AffectedByGravity = true;
			pl.PlayerBody.TargetVelocity = new Vector3(1,0,0);
			GameManager.GameSettingsTbl.RespondToInput = true;

			GameManager.TimepadEnabled = true;
			// UpdateCamera stops running, so the player's position and look vectors are no longer
			// overwritten.
			cameraFixed = false;
		}
		
		// do not allow digging and camera-looking
		private void SetFixedCamera() 
		{				
			// Input stays off until FreePlayer sets RespondToInput again.
			GameManager.GameSettingsTbl.RespondToInput = false;			
			cameraFixed = true;
		}
		
		// free camera rotation
		private void AllowCameraTurn() 
		{				
			enable_turn = true;
            had_rotation = false;
		}
		
		
		// override the camera direction after player update
		private void UpdateCamera(float delta)
		{
			// Runs every frame while the camera is fixed. Gravity is turned off and the position
			// is pinned, so the body cannot drift.
			pl.PlayerBody.AffectedByGravity = false;
			
			// Z shifted figure
			pl.SetPosition(new Vector3(2.5f, 25.8179f, 23.34066f));

			// Forward points from the pinned position to a fixed target. Right is the cross
			// product of forward and up and is used as the pitch axis.
			Vector3 forw = new Vector3(3.406f, 25.52f, 23.019f) - pl.Position;
			Vector3 up = new Vector3(0.36081f, 0.9209f, -0.1f);

			Vector3 right  = Vector3.Cross( forw, up );
			
			
			if(enable_turn) {
				
				Vector2 rotation = GameManager.InputManager.PlayerRotate;
				// Any input past 0.01 on either axis counts as a turn; this is checked before
				// inversion and scaling.
				if(Math.Abs(rotation.X) > 0.01f || Math.Abs(rotation.Y) > 0.01f) had_rotation = true;
				
				if(GameManager.GameSettingsTbl.YInverted) 
					rotation.Y = -rotation.Y;

				playerLookRotation += rotation * delta*  pl.rotSpeedFactor;
				// Pitch is clamped to ±1.42 rad (about 81°), stopping short of looking straight up
				// or down.
				if(playerLookRotation.Y > 1.42f) playerLookRotation.Y = 1.42f;
				if(playerLookRotation.Y < -1.42f) playerLookRotation.Y = -1.42f;
				
				// Yaw is wrapped into the range (-2π, 2π); for example 7.0 becomes 7.0 - 6.283 =
				// 0.717.
				while(playerLookRotation.X > MathHelper.TwoPi)  { playerLookRotation.X -= MathHelper.TwoPi; }
				while(playerLookRotation.X < -MathHelper.TwoPi) { playerLookRotation.X += MathHelper.TwoPi; }
				
				// Pitches about the right vector first, then yaws about world Y.
				cameraRotMat = Matrix.CreateFromAxisAngle(right,playerLookRotation.Y) *
					Matrix.CreateRotationY(-playerLookRotation.X);
			
			} else {
				cameraRotMat = Matrix.Identity;
			}
			
			if(shakeCam) {
				shakeCamTTL-=delta;
				if(shakeCamTTL < 0) {	
					// The new offset is a random vector times 0.2 times a random factor in [0, 1).
					shakeCamOffsetVector = GeoUtils.RandomVec3() * SHAKE_CAM_RESHAKE_AMOUNT * (float)GameManager.rand.NextDouble();
					shakeCamTTL = SHAKE_CAM_RESHAKE_TTL;
				}	
				forw += shakeCamOffsetVector;
			}
			
			
			// Overwrites the player's look and up vectors with the rotated forward and up vectors.
			pl.lookDir = Vector3.TransformNormal(forw, cameraRotMat);
			
			pl.lookDir_Up = Vector3.TransformNormal(up, cameraRotMat);

			// The camera sits at the eye and looks toward eye plus look direction, with eyeOffset
			// added to both points.
			GameManager.GetPlayerCam().SetPlayerView(pl.EyePosition + eyeOffset, pl.EyePosition + pl.LookDir + eyeOffset, pl.lookDir_Up);
		}


        
	}
}
