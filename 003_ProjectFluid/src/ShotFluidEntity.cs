/*
 * A gravity shot that flies from the player's weapon anchor point and then does one of three
 * things: it anchors as a growing gravity bubble on a shot-accepting block, bursts at any other
 * target, or dies on leaving the scene. ShotStart picks the outcome. UpdateState advances the
 * flight or, once anchored, counts TTL down, scales the field and feeds force into a GravySpot.
 * UpdateBubbleMove lets a player looking at the anchored bubble drag it along block surfaces
 * through filtered raycasts. UpdateVisualization registers spot, particles and render stages,
 * OnBeginDraw sets per-stage effect parameters, and the save-state methods store and interpolate
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.LinearMath;
using JCollision = Jitter.Collision;

using ProjectFluid.Particles;
using ProjectFluid.Util;

using ProjectFluid.Sounds;

namespace ProjectFluid
{
    //Small fluid that animates towards a position to mergo there
    public class ShotFluidEntity : FluidEntity
    { 
        //Constants
        public const int DRAWORDER = 1105;

#region Light Sphere
        //LightSphere
        public static Vector3 LIGHT_COLOR = new Vector3(0.35f, 0.35f, 1f);
        /// <summary>
        /// Attenuation of the point light drawn at Center while the shot is still in flight.
        /// </summary>
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0.0f, 0.6f, 0);
        public const float LIGHT_INTENSITY = 3.0f;

        public static Vector3 LIGHT_COLOR_ANCHORED_FIXED = new Vector3(0.2f, 0.2f, 1f);
        /// <summary>
        /// Colour of an anchored bubble that is neither in move mode nor being fired at by the
        /// player's laser.
        /// </summary>
        public static Vector3 LIGHT_COLOR_ANCHORED = Color.LightBlue.ToVector3();
        /// <summary>
        /// Colour used once the laser is firing at the anchored bubble or it has been in move mode;
        /// GetBubbleColor also blends from this towards the non-accept red.
        /// </summary>
        public static Vector3 LIGHT_COLOR_ANCHORED_MOVEMODE = Color.Gold.ToVector3();
        public static Vector3 LIGHT_COLOR_ANCHORED_NONACCEPT = new Vector3(1f, 0.3f, 0.4f);      //Light shines still, but red color signalliing no accept.
        /// <summary>
        /// Attenuation of the light placed at Center + lightPosOffset once the shot is anchored.
        /// </summary>
        public static Vector3 LIGHT_ATTENUATION_ANCHORED = new Vector3(0.0f, 0.1f, 0.98f);
        public const float LIGHT_RANGE_ANCHORED = 5;                                              //Core light radius.
        /// <summary>
        /// Multiplied by Scale / GRAVYSHOT_FIELD_RADIUS when drawn, so the anchored light grows and
        /// shrinks with the field.
        /// </summary>
        public const float LIGHT_INTENSITY_ANCHORED = 5.0f;
        //provides vague information that this target cannot be reached
        private const float FADE_NONACCEPT_COLOR_TIME = 0.1f;
#endregion
        
#region Timing
        /// <summary>
        /// TTL given by Anchor; the fade-in window is the first FADE_IN_TIME seconds after
        /// anchoring, i.e. TTL between 9.5 and 10.
        /// </summary>
        public const float TIME_TO_LIVE = 10.0f;
        /// <summary>
        /// TTL is reset to this every frame the player stays connected in move mode, so the bubble
        /// lives three more seconds after the player looks away.
        /// </summary>
        public const float AFTER_MOVE_TTL = 3.0f;
        public const float FADE_IN_TIME = 0.5f;
        /// <summary>
        /// Scale shrinks during the last FADE_OUT_TIME seconds of TTL; because AFTER_MOVE_TTL
        /// equals it, a freshly reset move-mode TTL gives exactly full size.
        /// </summary>
        public const float FADE_OUT_TIME = 3;
        public const float EARLY_DEATH_TIME = 2.0f;
        /// <summary>
        /// Start value of moveModeWaitTTL; UpdateBubbleMove does nothing until that timer drops
        /// below zero.
        /// </summary>
        public const float TIME_UNTIL_MOVEMODE = 0.5f;
        /// <summary>
        /// Value moveModeReverseTtl is restored to in SetLogicStates; while it is above zero and
        /// the bubble is in move mode, UpdateState does not count TTL down.
        /// </summary>
        private const float MOVE_MODE_REVERSE_EXTRATIME = 1;
      #region Contour
        /// <summary>
        /// Start value of contourTTL; OnBeginDraw passes contourTTL / CONTOUR_TTL, clamped at zero,
        /// to the shader as contour strength.
        /// </summary>
        public const float CONTOUR_TTL = FADE_OUT_TIME;   //CONTOUR SHOULD BE ONLY UPDATED IN ANCHORED, NON TTL-EXPIRED STATE!
        /// <summary>
        /// Reset value of contourTTL on every connected move-mode frame, keeping the contour at
        /// full strength while dragged.
        /// </summary>
        public const float AFTER_MOVE_CONTOUR_TTL = FADE_OUT_TIME;
        /// <summary>
        /// Counted down in UpdateState only while CheckTTL passes; once negative the alpha-blend
        /// stage bit is cleared there.
        /// </summary>
        private float contourTTL;
      #endregion
        /// <summary>
        /// Counted down every anchored UpdateState frame from TIME_UNTIL_MOVEMODE.
        /// </summary>
        private float moveModeWaitTTL;  //while still moving into the block, it's not possible to enter move mode
        /// <summary>
        /// Set in SetLogicStates from saved slot 4 and read by MustDrawLaser only while
        /// scene.TimeReverse is set.
        /// </summary>
        private bool mustDrawLaserReverse = false;  //to reduce sudden jump of laser stop on reverse, the laser is still been drawn by the actual shot
        /// <summary>
        /// Lowered by deltaSecs each UpdateState and clamped at zero; KeepMoveModeAlive is true
        /// while it is positive.
        /// </summary>
        private float moveModeReverseTtl;
#endregion

#region Bubble movement
        private const float BubbleEffectMoveSpeed = 0.1f; //relating to scale 1
        /// <summary>
        /// posLatency of the previous SetBubbleMovePosition call, between 0 and 1; it scales the
        /// next step of BubbleMovePoint so the target does not run ahead when Position lags behind
        /// it.
        /// </summary>
        private float lastBubbleDeacc = 1f;
        /// <summary>
        /// Seconds spent on a non-accepting spot; above 0.9 UpdateState bursts the bubble, and only
        /// an accepted move in UpdateBubbleMove or Anchor resets it.
        /// </summary>
        private float onNonAcceptTime = 0;            //for the thing that if it's not been moved away...
        /// <summary>
        /// Rises while IsOnNonAccepting up to FADE_NONACCEPT_COLOR_TIME and falls back at the same
        /// rate; drives the red blend in GetBubbleColor.
        /// </summary>
        private float fadeNonAcceptingTime1 = 0;      //for the color animation
        /// <summary>
        /// Same as fadeNonAcceptingTime1 but saturating at nine times FADE_NONACCEPT_COLOR_TIME;
        /// dims particle force and move-mode light.
        /// </summary>
        private float fadeNonAcceptingTime2 = 0;      //for the spin falling animation
        /// <summary>
        /// Point the dragged bubble is heading for; set to Position on Anchor and advanced by the
        /// damped step in SetBubbleMovePosition.
        /// </summary>
        private Vector3 BubbleMovePoint;

        /// <summary>
        /// Candidate next BubbleMovePoint for the current frame; the move-ray callback also reads
        /// it to measure hit distance.
        /// </summary>
        private Vector3 bubbleMovePtTmp;
        /// <summary>
        /// Cleared each drag frame and set when the surface under the bubble faces the same way as
        /// the surface under the gun target.
        /// </summary>
        private bool MovingOnFlat = false;
        /// <summary>
        /// Gravity spot holding only this entity in its list; registered with the scene manager by
        /// UpdateBubbleState while anchored.
        /// </summary>
        private GravySpot gravySpot = null;
        /// <summary>
        /// (TTL / limit)^2.5 from UpdateGravispotForce, between 0 and 1; scales spot force and
        /// anchored light brightness.
        /// </summary>
        private float gravyForceFactor = 1f;

        /// <summary>
        /// Set by UpdateAnchor so the octree refresh runs once in the next UpdateVisualization
        /// instead of on every reposition.
        /// </summary>
        private bool mustUpdateEntityOctrees = false;
#endregion

#region Sound
        //Sound
        private readonly SoundEmitter sound_Fly = null;
        /// <summary>
        /// Both emitters are created once in the constructor and reinitialised and re-added in
        /// InitializeEntity; only one plays at a time: fly in flight, anch when anchored.
        /// </summary>
        private readonly SoundEmitter sound_Anch = null;

        //Moving ray
        private JVector moveRayEye = JVector.Zero;
#endregion

        /// <summary>
        /// Starting Scale, spot range at anchoring, and the distance the anchored light sits behind
        /// the shot along flightDir.
        /// </summary>
        private const float ShotScale = 0.3f;   //Scale of Shot, while flying
        /// <summary>
        /// Top flight speed; UpdateState approaches it through tanh of the flying time.
        /// </summary>
        private const float ShotSpeed = 30.0f;

#region Properties
        /// <summary>
        /// This block of overrides makes the entity dynamic and always updated, without causing
        /// collisions or owning collision bodies.
        /// </summary>
        protected override EntityType _type { get { return EntityType.ShotFluidEntity; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _causesCollisions { get { return false; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        public override float FluidEffectFactor { get { return Factor; } }

        /// <summary>
        /// While the gravyshot is anchored, this is set after the first laser hit and resetted if player stops firing
        /// </summary>
        public bool HasBeenTargetedByLaser { get; set; }

        /// <summary>
        /// Becomes true at the very end of Anchor and is also restored from saved states.
        /// </summary>
        public bool Anchored { get; private set; }

        //When in flight, this specifies the remaining lifetime, when anchored (or connected to player) the
        //time until shot dies
        public float TTL { get; set; }
        /// <summary>
        /// Entered from UpdateBubbleMove once the player looks at the anchored bubble; stays set
        /// after the player looks away.
        /// </summary>
        public bool IsInMoveMode { get; private set; }
        /// <summary>
        /// Stays true after move mode was entered, so the colour remains gold until Anchor or
        /// ShotStart clears it.
        /// </summary>
        public bool WasInMoveMode { get; private set; }
        public bool MoveModePlayerConnected { get; private set; }
        /// <summary>
        /// True only during the countdown started when saved states are restored in move mode or
        /// with the laser flag set.
        /// </summary>
        public bool KeepMoveModeAlive { get { return moveModeReverseTtl > 0; } }
        /// <summary>
        /// Goes from 1 down to 0 as moveModeReverseTtl drains.
        /// </summary>
        public float KeepMoveModeAliveProgress { get { return moveModeReverseTtl / MOVE_MODE_REVERSE_EXTRATIME; } }

        /// <summary>
        /// Set whenever a drag raycast finds no accepting block; SetLogicStates rederives it from
        /// onNonAcceptTime.
        /// </summary>
        public bool IsOnNonAccepting { get; private set; }
        /// <summary>
        /// Decided by ShotStart: true only when the gun target was a BatchedBlockBodyParent with
        /// AcceptShot.
        /// </summary>
        public bool WillAnchor { get; private set; }
        /// <summary>
        /// True from ShotStart until Die or DisposeEntity; every update and draw path checks it
        /// first.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Remembers whether gravySpot and shotLaserParticles are currently registered, so
        /// UpdateBubbleState adds and removes them once each.
        /// </summary>
        private bool shotBubbleActive = false;
        
        /// <summary>
        /// IsActive as of the end of the previous UpdateVisualization; decides whether re-adding to
        /// the octree is logged as a warning.
        /// </summary>
        private bool wasActive = false;

        /// <summary>
        /// Scale given by the base constructor; the lower bound of every scale computed while
        /// anchored.
        /// </summary>
        private readonly float initialScale;
        /// <summary>
        /// Accumulated visual time, turned into a scrolling UV offset along distortionDirection.
        /// </summary>
        private float absTime = 0f;
        /// <summary>
        /// Random 2D direction chosen once per instance, so different shots scroll their distortion
        /// differently.
        /// </summary>
        Vector2 distortionDirection;
        /// <summary>
        /// Set in Anchor to -flightDir * ShotScale, placing the anchored light back towards where
        /// the shot came from.
        /// </summary>
        Vector3 lightPosOffset;
        /// <summary>
        /// Cube of half-size GRAVYSHOT_FIELD_RADIUS around Center, returned by BoundingBox while
        /// anchored.
        /// </summary>
        BoundingBox anchoredBB;

        /// <summary>
        /// Drag speed from the last move-mode frame, 0 to 5; also raises the anchored sound pitch.
        /// </summary>
        public float bubbleMoveSpeed { get; private set; }
#endregion


        /// <summary>
        /// Render stages start at 0, so nothing is drawn until UpdateVisualization picks stages for
        /// the quality level. The gravity spot starts at the shot's center with 1.5 times the base
        /// gravity force and range ShotScale.
        /// </summary>
        public ShotFluidEntity(FluidScene scene) : base(Vector3.Zero, scene, 1f, ShotScale, 0.01f,
            new Jitter.Dynamics.Material(0f, 0f, 0f), GameManager.EffectManager.Get("Shot"), false, false, false, false, null)
        {
            DrawOrder = ShotFluidEntity.DRAWORDER;
            ActiveRenderStages = 0;
            initialScale = Scale;
            bubbleMoveSpeed = 0;
            distortionDirection = GeoUtils.RandomVec2();
            this.Instancer = null;

            var particles = new List<Entity>();
            particles.Add(this);
            gravySpot = new GravySpot(Center, ShotScale, GameConstants.GRAVYSHOT_GRAVITY_FORCE*1.5f, EntityType.All, particles);
            sound_Fly = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravyFly, Position, Forward, Up, false);
            sound_Anch = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravyAnchored, Position, Forward, Up, false);
        }


        /// <summary>
        /// Resets move-mode flags and reuses the two emitters by reinitialising them at the current
        /// pose and re-adding them to the sound manager. Position goes back to startPos, which is
        /// the default zero vector before any ShotStart.
        /// </summary>
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            IsInMoveMode = false;
            WasInMoveMode = false;
            MoveModePlayerConnected = false;
            moveRayEye = JVector.Zero;
            sound_Fly.ReInitialize(Position, Forward, Up, false);
            sound_Anch.ReInitialize(Position, Forward, Up, false);
            GameManager.SoundManager.AddSound(sound_Fly);
            GameManager.SoundManager.AddSound(sound_Anch);
            Position = startPos;
        }
        /// <summary>
        /// IsActive is cleared before the emitters are disposed, so any later update or draw call
        /// on this entity returns early.
        /// </summary>
        public override void DisposeEntity()
        {
            IsActive = false;
            sound_Anch.Dispose();
            sound_Fly.Dispose();
            base.DisposeEntity();
        }
        #region Logic
        /// <summary>
        /// startPos and flightDir describe the flight line; they are set by ShotStart and restored
        /// by SetLogicStates.
        /// </summary>
        private Vector3 startPos, flightDir;
        /// <summary>
        /// Set together with WillAnchor in ShotStart; when both are false the shot flies until it
        /// leaves the scene.
        /// </summary>
        private bool willDie;
        /// <summary>
        /// Distance from startPos to the target point, set only when a gun target exists; read only
        /// when WillAnchor or willDie holds.
        /// </summary>
        private float maxFlightDist;
        /// <summary>
        /// Flight progress measured along flightDir, and seconds since ShotStart used to ramp up
        /// speed.
        /// </summary>
        private float currentFlightDist, currentFlyingTime;
        /// <summary>
        /// Impact particle effect reused as the anchored bubble's particles; created lazily and
        /// dropped when the bubble stops.
        /// </summary>
        private ParticleGraviLaserImpact shotLaserParticles;

        /// <summary>
        /// Must only be called on an inactive shot. Three cases by scene.GravyGunTarget: an
        /// accepting BatchedBlockBodyParent makes the shot anchor at targetPoint; any other target
        /// makes it burst there; no target sends it along the player's last look direction until it
        /// leaves the scene.
        /// </summary>
        public void ShotStart(ICollidableBodyParent shotTarget, JVector targetPoint)
        {
            Debug.Assert(!IsActive);
            
            // Activation first; the remaining resets make a reused instance start with no
            // move-mode state and full gravity factor.
            IsActive = true;
            IsInMoveMode = false;
            WasInMoveMode = false;
            MoveModePlayerConnected = false;
            gravyForceFactor = 1f;

            HasBeenTargetedByLaser = false;

            //SETUP
            startPos = scene.CurrentPlayer.currentWeaponAnchorPoint;

            // Both counters restart; UpdateState derives Position from startPos, flightDir and
            // currentFlightDist, so a reused shot starts from the new anchor point.
            currentFlightDist = 0; currentFlyingTime = 0;

            if (scene.GravyGunTarget != null)
            {
                if(scene.GravyGunTarget is BatchedBlockBodyParent && ((BatchedBlockBodyParent)scene.GravyGunTarget).AcceptShot)
                {
                    WillAnchor = true;
                    willDie=false;
                    // Length is taken before normalising, so maxFlightDist is the exact distance
                    // to targetPoint.
                    flightDir = (targetPoint.Convert() - startPos);
                    maxFlightDist = flightDir.Length();
                    flightDir.Normalize();
                } 
                else
                {
                    WillAnchor = false;
                    willDie=true;
                    flightDir = (targetPoint.Convert() - startPos);
                    maxFlightDist = flightDir.Length();
                    flightDir.Normalize();
                }
            }
            else
            {
                // No target: flight distance is unbounded and only scene bounds in UpdateState end
                // it.
                flightDir = scene.LastPlayerLookDir.Convert();
                WillAnchor = false;
                willDie = false;
            }

            // Anchoring grows Scale up to the field radius, so a reused shot must shrink back to
            // its flight size.
            Scale = initialScale;

            //Sound
            sound_Fly.Start();
            sound_Fly.SetOrientation(0f, Position, flightDir, Vector3.Up);

            // Cleared last so UpdateState takes the flight branch from the next frame on.
            Anchored = false;
        }

        /// <summary>
        /// Drives dragging of an anchored bubble and needs IsActive. Nothing happens until
        /// moveModeWaitTTL is negative. After that, each call checks whether the player looks
        /// towards the bubble, builds a candidate point, corrects it against block surfaces with
        /// raycasts, and moves Position towards it through SetBubbleMovePosition. A final ray
        /// decides whether the new spot accepts the shot.
        /// </summary>
        public void UpdateBubbleMove(ICollidableBodyParent shotTarget, JVector targetPoint, float deltaSecs)
        {
            Debug.Assert(IsActive);

            if (Anchored)
            {
                if (moveModeWaitTTL < 0)
                {
                    // Dot of the look direction with the bubble-to-eye direction below -0.2 means
                    // the player looks within about 78 degrees of the direction from eye to
                    // bubble.
                    if (Vector3.Dot(Vector3.Normalize(GameManager.Scene.CurrentPlayer.LookDir), Vector3.Normalize(GameManager.Scene.CurrentPlayer.EyePosition - Center)) < -0.2f)
                    {
                        // Holding shoot cancels the reverse keep-alive, so TTL counts down
                        // normally again in UpdateState.
                        if(GameManager.InputManager.KeyDown_PlayerShoot)
                            moveModeReverseTtl = 0;

                        MoveModePlayerConnected = true;
                        IsInMoveMode = true;
                        WasInMoveMode = true;
                        // Refreshed each connected frame, so TTL and contour only run out after
                        // the player stops looking at the bubble.
                        TTL = AFTER_MOVE_TTL;
                        contourTTL = AFTER_MOVE_CONTOUR_TTL;
                        // Without a gun target there is nothing to drag towards; only the
                        // non-accept timer keeps running.
                        if(shotTarget != null) {
                            // Desired motion goes from the current target point BubbleMovePoint
                            // towards where the gun points now.
                            var wantedPoint = scene.GravyGunTargetPoint.Convert();
                            var wantedDir = (wantedPoint - BubbleMovePoint);
                            bubbleMovePtTmp = BubbleMovePoint;
                            Vector3 bubbleMove = Vector3.Zero;
                            var dirLength = wantedDir.Length();
                            // Tiny distances are skipped so a zero vector is never normalised;
                            // bubbleMove then stays zero.
                            if(dirLength > 0.00001f)
                            {
                                wantedDir = Vector3.Normalize(wantedDir);
                                // Speed grows with distance, capped at 3 units: speed =
                                // (min(d,3)/3)^0.6 * 5. For d = 0.5, 0.167^0.6 is about 0.34, so
                                // speed is about 1.7; any d of 3 or more gives 5.
                                var align = Math.Min(3.0f, dirLength) / 3.0;

                                var biasedMoveSpeed = Math.Pow(align, 0.6f);
                                bubbleMoveSpeed = (float)biasedMoveSpeed * 5;

                                // The cap matches the non-accept speed used in
                                // SetBubbleMovePosition.
                                if(IsOnNonAccepting)
                                    bubbleMoveSpeed = Math.Min(bubbleMoveSpeed, 1.6f);  //we want to move away the bubble whne it is on a non accepting component


                                // Step for this frame, scaled by last frame's posLatency so the
                                // candidate does not outrun a lagging Position.
                                bubbleMove = wantedDir * (bubbleMoveSpeed * deltaSecs);
                                bubbleMovePtTmp += bubbleMove * lastBubbleDeacc;
                            }

                            #region get position
                            // Recomputed below from the surface normals each frame.
                            MovingOnFlat = false;

                            JVector rayInter, normal;
                            RigidBody hitBody;
                            ICollidableBodyParent hit;
                            float fraction;

                            //check out if the level is-dir indeed pointed at!
                            JVector eye = scene.CurrentPlayer.EyePosition.Convert();
                            // First ray, from the eye towards the gun target point, filtered by
                            // the GravTarg callback, which also returns the surface normal at the
                            // hit.
                            JVector dir = JVector.Normalize((scene.GravyGunTargetPoint.Convert() - scene.CurrentPlayer.EyePosition).Convert());
                            scene.PhysicsSystem.CollisionSystem.Raycast( eye, dir,
                                new RaycastCallback(UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_GravTarg),
                                out hitBody, out normal, out fraction);
                            hit = hitBody != null ? hitBody.Parent : null;
                            // Pointing into the void: the bubble does not move, but the non-accept
                            // timer runs, so staying here for 0.9 s bursts it.
                            if (hit == null)    //hit nothing -> is pointed into the void. we don't move if true
                            {
                                onNonAcceptTime += deltaSecs;
                                IsOnNonAccepting = true;
                                UpdateAnchor();
                                return;
                            }

                            //now first get the position on our side of Gravy Generator
                            normal.Normalize();
                            // Ray origin lifted off the targeted surface along its normal by 1 +
                            // 2d; for d = 1 that is 3 units.
                            var wantedRayPt = scene.GravyGunTargetPoint + normal * (1f + dirLength*2f);   //slight tweaking with + dir.. :D
                            normal.Normalize();

                            //calculate angle-offset of wanted direction
                            JVector eyeMixture = JVector.Zero;

                            //see if move ray only collides with us (and pos correction wasn't neccessary)
                            eye = scene.CurrentPlayer.EyePosition.Convert();
                            // Second ray, from the eye towards the bubble with the Bubble filter;
                            // rayInter receives the surface normal at that hit.
                            dir = JVector.Normalize((Position - scene.CurrentPlayer.EyePosition).Convert());
                            scene.PhysicsSystem.CollisionSystem.Raycast( eye, dir,
                                new RaycastCallback(UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_Bubble),
                                out hitBody, out rayInter, out fraction);
                            hit = hitBody != null ? hitBody.Parent : null;
                            if (hit != null)
                            {
                                eyeMixture = rayInter;
                                eyeMixture.Normalize();
                                // Sum of absolute component differences between the two normals;
                                // below 0.1 both surfaces face the same way, which lets the
                                // move-ray filter accept near-exact hits on non-accepting blocks.
                                var wantedDiff = Math.Abs(normal.X - eyeMixture.X) + Math.Abs(normal.Y - eyeMixture.Y) + Math.Abs(normal.Z - eyeMixture.Z);
                                if (wantedDiff < 0.1f)
                                    MovingOnFlat = true; //- may move on flat if the wantedPoint is near this :)

                                // Same lift applied from the bubble's own surface, then averaged
                                // with the target-side point, so the ray origin sits between both
                                // surfaces.
                                var diffPos = Position.Convert() + eyeMixture * (1f + dirLength * 2f);
                                wantedRayPt = (wantedRayPt + diffPos) * 0.5f; //mix 2 positions :)
                            }

                            #region calculate actual Bubble Ray Pt
                            //now make sure the actual bubbble search ray is not obstructed
                            var bubbleRayStart = wantedRayPt;
                            // JVector.Zero marks an unset eye, which Anchor and InitializeEntity
                            // restore; later frames move moveRayEye towards the new origin by
                            // min(1, 3 * deltaSecs) units, e.g. 0.05 at 60 frames per second,
                            // instead of jumping.
                            if( moveRayEye == JVector.Zero )
                                moveRayEye = bubbleRayStart;
                            else 
                            {
                                var diff = bubbleRayStart - moveRayEye;
                                if (diff.LengthSquared() > 0.00001f)
                                {
                                    diff.Normalize();
                                    moveRayEye+= diff * Math.Min(1f, deltaSecs * 3);
                                }   else
                                    moveRayEye = bubbleRayStart;
                            }
                            //clamp moveRayDir on first result intersection -> same work as on player use callback
                            if (scene.CurrentPlayer != null)
                            {
                                #region originalMoveRayCallbackStuff
                                // Move ray from the smoothed eye to the candidate point; closer
                                // than 0.1 units, the candidate is used without a raycast.
                                dir = (bubbleMovePtTmp.Convert() - moveRayEye);
                                if (dir.Length() > 0.1f)
                                {
                                    dir = JVector.Normalize(dir);
                                    scene.PhysicsSystem.CollisionSystem.Raycast(moveRayEye, dir, new RaycastCallback(UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_RaycastCallback),
                                        out hitBody, out rayInter, out fraction);
                                    hit = hitBody != null ? hitBody.Parent : null;
                                    // With a unit direction the fraction is a distance, so
                                    // rayHitDirFrac is how far the hit lies beyond (positive) or
                                    // short of (negative) the candidate.
                                    var rayHitPt = moveRayEye + (dir * fraction);
                                    var rayHitDirFrac = fraction - Vector3.Distance(bubbleMovePtTmp, moveRayEye.Convert());
                                    if (hit is BatchedBlockBodyParent)
                                    {
                                        // A hit within a tenth of a block of the candidate counts
                                        // as the candidate lying on the block surface.
                                        if (Math.Abs(rayHitDirFrac) < GravyShotOnAccepting_Raycast_Ignore_Tolerance)
                                        {                       //it's ok, even directly on the border :)
                                            SetBubbleMovePosition(bubbleMovePtTmp, bubbleMove, deltaSecs);
                                        }
                                        else {
                                            // Otherwise the bubble heads for the hit point; above
                                            // the threshold the offset is rescaled to length 0.001
                                            // / deltaSecs, e.g. 0.06 units at 60 frames per
                                            // second, before the speed limit in
                                            // SetBubbleMovePosition applies.
                                            var acceptDir = rayHitPt.Convert() - Position;
                                            var acceptDirLen = acceptDir.Length() * deltaSecs;
                                            if (acceptDirLen > 0.001f)
                                            {
                                                acceptDir /= acceptDirLen / 0.001f;
                                            }
                                            SetBubbleMovePosition(Position + acceptDir, bubbleMove, deltaSecs);
                                        }
                                    }
                                    else
                                    {   //if nothing or the player was hit, point is not in block and we got non accept for sure
                                        // Neither a block nor a hit: the bubble still moves to the
                                        // candidate, but the method returns before the acceptance
                                        // check, so IsOnNonAccepting stays set.
                                        onNonAcceptTime += deltaSecs;
                                        IsOnNonAccepting = true;
                                        SetBubbleMovePosition(bubbleMovePtTmp, bubbleMove, deltaSecs);
                                        return;
                                    }
                                }
                                else
                                    SetBubbleMovePosition(bubbleMovePtTmp, bubbleMove, deltaSecs);
                                #endregion

                            }
                            #endregion

                            #endregion

                            //Move, if on accepting component :)
                            eye = scene.CurrentPlayer.EyePosition.Convert();
                            // Final ray from the eye to the bubble's new Position with the AnchPos
                            // filter decides acceptance.
                            dir = JVector.Normalize((Position - scene.CurrentPlayer.EyePosition).Convert());
                            scene.PhysicsSystem.CollisionSystem.Raycast( eye, dir,
                                new RaycastCallback(UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_AnchPos),
                                out hitBody, out rayInter, out fraction);
                            hit = hitBody != null ? hitBody.Parent : null;
                            if (!(hit is BatchedBlockBodyParent && ((BatchedBlockBodyParent)hit).AcceptShot))
                            {   //NO accept
                                onNonAcceptTime += deltaSecs;
                                IsOnNonAccepting = true;
                                return;
                            }
                            else
                            {   //We accept this move
                                // Clearing onNonAcceptTime here is what stops the 0.9 s burst in
                                // UpdateState.
                                IsOnNonAccepting = false;
                                onNonAcceptTime = 0;
                            }
                        } else {
                            // No target: the timer keeps growing only if the last drag already
                            // ended on a non-accepting spot.
                            if (IsOnNonAccepting)
                                onNonAcceptTime += deltaSecs;
                        }
                    }
                    else
                    {
                        //player disconnect
                        MoveModePlayerConnected = false;
                        // Looking away keeps IsInMoveMode set; TTL then runs down from
                        // AFTER_MOVE_TTL.
                        if(IsOnNonAccepting)
                            onNonAcceptTime += deltaSecs;
                    }
                }
            }
        }
        /// <summary>
        /// Moves Position towards newPos by at most 5 units per second, or 1.6 while non-accepting.
        /// For dist 1, deltaSec 1/60 and speed 5: step 0.083, so posLatency is 0.083 and only that
        /// share of the frame's progress is passed on to the bubble target.
        /// </summary>
        private void SetBubbleMovePosition(Vector3 newPos, Vector3 bubbleMove, float deltaSec)
        {
            //pos interpolation
            var distVec = newPos - Position;
            var speed = (IsOnNonAccepting ? 1.6f : 5f)*deltaSec;
            var dist = distVec.Length();
            float posLatency;
            // Close enough to arrive this frame: snap and report full latency 1.
            if (dist <= speed)
            {    //force nopos
                posLatency = 1;
                Position = newPos;
            }
            else {
                posLatency = speed/dist;
                Position = Position + distVec * posLatency;
            }
            //bubble pt interpolation
            BubbleMovePoint += bubbleMove * lastBubbleDeacc;
            lastBubbleDeacc = posLatency;

            // Moves box, spot and transform to the new Position.
            UpdateAnchor();
        }

        /// <summary>
        /// Tolerances scale with the block size; a negative min lets a hit lie in front of the
        /// reference distance.
        /// </summary>
        private static readonly float GravyShotOnAccepting_Raycast_Ignore_Tolerance = GameConstants.BlockSize * 0.1f;
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_Max_Ignore = GameConstants.BlockSize * 0.8f;
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_Min = -GameConstants.BlockSize * 0.8f;
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_Bubble_Min = -GameConstants.BlockSize * 0.8f;
        /// <summary>
        /// Absolute distance tolerance, not scaled by block size, used only while MovingOnFlat.
        /// </summary>
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_Accept_MaxFract = 0.05f;
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_Min = -GameConstants.BlockSize * 4.1f;
        private static readonly float UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_Max = GameConstants.BlockSize * 10f;

        /// <summary>
        /// actualFrac is the hit distance minus the eye-to-bubble distance. Accepts
        /// parentless-free, non-player bodies: batched blocks within 0.8 units either side of the
        /// bubble, or movable blocks from 1.5 units in front to 0.8 behind it.
        /// </summary>
        public bool UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_AnchPos(RigidBody body, JVector normal, float fraction)
        {
            var actualFrac = fraction - Vector3.Distance(Position, scene.CurrentPlayer.EyePosition);
            return(   body.Parent != null   //to avoid collisions with player!
                && body.Parent != scene.CurrentPlayer
                && (  ( body.Parent is BatchedBlockBodyParent && actualFrac >= -0.8f && actualFrac <= 0.8f )
                    || ( body.Parent is MovableBlockEntity && actualFrac >= -1.5f && actualFrac <= 0.8f)
                   )
                );
        }
        //Raycast test if gravy target is right
        public bool UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_GravTarg(RigidBody body, JVector normal, float fraction)
        {
            // Accepts any non-player hit up to 0.8 block sizes past the gun target point, without
            // a lower bound, and skips bodies tagged GraviGunMovement, BasicPhysics, XSensor or
            // YSensor.
            var actualFrac = fraction - Vector3.Distance(scene.GravyGunTargetPoint.Convert(), scene.CurrentPlayer.EyePosition);
            return (body.Parent != null   //to avoid collisions with player!
                && body.Parent != scene.CurrentPlayer
                && actualFrac <= UpdatePhysics_Player_GravyShotOnAccepting_Max_Ignore
                && (body.Parent.CollidableBodyTag & CollidableBodyTags.GraviGunMovement) == 0
                && (body.Parent.CollidableBodyTag & CollidableBodyTags.BasicPhysics) == 0
                && (body.Parent.CollidableBodyTag & CollidableBodyTags.XSensor) == 0
                && (body.Parent.CollidableBodyTag & CollidableBodyTags.YSensor) == 0
                );
        }
        /// <summary>
        /// Accepts only ThroughGround-tagged batched blocks whose hit lies strictly within 0.8
        /// block sizes before or after the bubble's distance from the eye.
        /// </summary>
        public bool UpdatePhysics_Player_GravyShotOnAccepting_RaycastCallback_Bubble(RigidBody body, JVector normal, float fraction)
        {
            var actualFrac = fraction - Vector3.Distance(Position, scene.CurrentPlayer.EyePosition);
            return (body.Parent != null   //to avoid collisions with player!
                && body.Parent != scene.CurrentPlayer
                && actualFrac > UpdatePhysics_Player_GravyShotOnAccepting_Bubble_Min
                && actualFrac < UpdatePhysics_Player_GravyShotOnAccepting_Max_Ignore
                && ((body.Parent.CollidableBodyTag & CollidableBodyTags.ThroughGround) != 0
                && body.Parent is BatchedBlockBodyParent)
                );
        }
        // Raycast callbacks for player EyePos -> moveray
        public bool UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_RaycastCallback(RigidBody body, JVector normal, float fraction)
        {
            // On player: ignore collisions (they may happen from rollbacks or so)
            var actualFrac = fraction - Vector3.Distance(bubbleMovePtTmp, moveRayEye.Convert());
            // Accepts ThroughGround-tagged batched blocks from 4.1 block sizes in front of the
            // candidate to 10 behind it. The block must accept shots, or, while MovingOnFlat, the
            // hit must be within 0.05 of the candidate.
            return (body.Parent != null   //to avoid collisions with player!
                && body.Parent != scene.CurrentPlayer
                && actualFrac > UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_Min
                && actualFrac < UpdatePhysics_Player_GravyShotOnAccepting_MoveRay_Max
                && ((body.Parent.CollidableBodyTag & CollidableBodyTags.ThroughGround) != 0 //don't interfere with movable blocks etc.
                  && body.Parent is BatchedBlockBodyParent
                  && (((BatchedBlockBodyParent)body.Parent).AcceptShot//we actually may move the point onto the block
                    || (MovingOnFlat && Math.Abs(actualFrac) <= UpdatePhysics_Player_GravyShotOnAccepting_Accept_MaxFract))
                    )
                );
        }


        /// <summary>
        /// Inactive shots skip everything, including the base update. Anchored: bursts on long
        /// non-acceptance, counts TTL, updates force, contour, killer collisions and scale. In
        /// flight: advances along flightDir and anchors, bursts or leaves the scene at the end.
        /// </summary>
        public override void UpdateState(float deltaSecs)
        {
            if (IsActive)
            {
                #region UpdateTime
                base.UpdateState(deltaSecs);
   
                #endregion

                if (Anchored)
                {
                    // Die only clears IsActive; the rest of this frame still runs. The TTL
                    // countdown that follows is skipped only while KeepMoveModeAlive and
                    // IsInMoveMode are both true.
                    if (onNonAcceptTime > 0.9f)
                    {
                        Die();
                        scene.OnGraviBurst();
                    }


                    //Logic Processing (TTL, deform and stuff)
                    if(!KeepMoveModeAlive || !Anchored || !IsInMoveMode)
                        TTL -= deltaSecs;
                    
                    // Force follows the TTL of this frame, so it weakens as the bubble ages.
                    if (gravySpot != null)
                    {
                        UpdateGravispotForce();
                    }


                    // Counts below zero after TIME_UNTIL_MOVEMODE, which unlocks dragging in
                    // UpdateBubbleMove.
                    moveModeWaitTTL -= deltaSecs;
                    
                    // Fade in maps TTL 10 to 9.5 onto t from 0 to 1 and grows by t cubed: at TTL
                    // 9.75, t = 0.5, so scale is 12.5% of the way from initialScale to the field
                    // radius.
                    if (CheckTTL())
                    {
                        contourTTL -= deltaSecs;
                        if (contourTTL < 0)
                            ActiveRenderStages &= ~Renderer.RS_ALPHA_BLEND;

                        //check if in range of colliding fluids. if so, die and create smoke and display some line maybe
                        CheckKillerCollision();

                        //FORCE DERIVATION FOR TTL (SCALE)
                        if (TTL > TIME_TO_LIVE - FADE_IN_TIME)
                        {
                            //fade in
                            Scale = initialScale + (GameConstants.GRAVYSHOT_FIELD_RADIUS - initialScale) * (float)Math.Pow(1f - (TTL - (TIME_TO_LIVE - FADE_IN_TIME)) / FADE_IN_TIME, 3);
                        }
                        else
                        {
                            //fade out
                            Scale = GameConstants.GRAVYSHOT_FIELD_RADIUS;
                            // Fade out: radius * (1 - (1 - TTL/3)^3); at TTL 1.5 that is 0.875 of
                            // the radius, at TTL 0 it is 0.
                            if (TTL < FADE_OUT_TIME)
                                Scale = GameConstants.GRAVYSHOT_FIELD_RADIUS * (1f - (float)Math.Pow(1f - TTL / FADE_OUT_TIME, 3));
                        }
                        // Never smaller than the flight size, even at the end of the fade.
                        Scale = Math.Max(initialScale, Scale);
                        // Spot range tracks the visible field size.
                        if(gravySpot != null)   //gravyspot kudos
                            gravySpot.Range = Scale;
                    }
                    UpdateTransform();
                }
                else
                {
                    //Logic-Processing
                    currentFlyingTime += deltaSecs;
                    // Speed ramps as 30 * tanh(2t): 13.9 units per second at t = 0.25, 28.9 at t =
                    // 1.
                    float currentMoveSpeed = ShotSpeed * (float)Math.Tanh(currentFlyingTime * 2f);
                    currentFlightDist += currentMoveSpeed * deltaSecs;
                    if (WillAnchor || willDie)
                    {
                        // Overshooting the target this frame clamps Position to the exact target
                        // point before anchoring or bursting.
                        if (currentFlightDist > maxFlightDist)
                        {
                            var p = Position = startPos + flightDir * maxFlightDist;
                            if (WillAnchor)
                            {
                                Position = p;
                                Anchor();
                            }
                            else
                            {
                                if (IsActive)
                                {
                                    // Burst effect at the impact point, tinted with the current
                                    // bubble colour, then the shot deactivates.
                                    var part = GameManager.ParticleManager.CreateGraviLaserImpact(Position, 1f, ZoneBits, Vector3.One, true);
                                    part.ColorFactor = GetBubbleColor();
                                    GameManager.ParticleManager.QuickPlayParticles(part, 0.8f, false, 0.6f, false);

                                    Die();
                                }
                            }
                        }
                        else
                            Position = startPos + currentFlightDist * flightDir;
                    }
                    else
                    {
                        // A free flight ends only when the next point would lie outside the scene.
                        var p = startPos + currentFlightDist * flightDir;
                        if (scene.IsPointInScene(p))
                            Position = p;
                        else
                            Die();
                    }
                }

                // Drains in flight and anchored states alike.
                moveModeReverseTtl = Math.Max(0, moveModeReverseTtl - deltaSecs);
            }
        }
        /// <summary>
        /// Collects nearby shots, lightning and dynamic-mass fluids within Scale, plus players
        /// within 1.175 times Scale, and lets FixedGraviSpotEntity.CheckKillerCollisionDeath decide
        /// whether this bubble bursts.
        /// </summary>
        protected void CheckKillerCollision()
        {
            //kinda ugly, but super well seeable and MUCH faster. we just check the entities today!
            var ents = scene.GetDynamicEntitiesInRadius(Position, Scale, EntityType.ShotFluidEntity | EntityType.LightningFluidEntity | EntityType.FluidEntity_DynamicMass);
            ents.AddRange(scene.GetDynamicEntitiesInRadius(Position, Scale * 1.175f, EntityType.PlayerEntity));   //you cannot get anything out of death :)
            if( FixedGraviSpotEntity.CheckKillerCollisionDeath(ents, this) ) {
                Die();
                scene.OnGraviBurst();
            }
        }
        /// <summary>
        /// Returns false after bursting an anchored shot whose TTL is below zero, so UpdateState
        /// skips contour, collision and scale work that frame.
        /// </summary>
        protected bool CheckTTL()
        {
            if (Anchored && TTL < 0) {
                Die();
                scene.OnGraviBurst();
                return false;   //stop updating!
            } else
                return true;
        }
        
        #region Anchor upon end of shot
        /// <summary>
        /// Must run once per flight, before Anchored is set. Resets drag and non-accept state,
        /// fixes BubbleMovePoint at the landing spot, restarts TTL and contour, and places spot and
        /// light. It swaps the fly sound for the anchored sound. Anchored becomes true only after
        /// UpdateAnchor.
        /// </summary>
        protected void Anchor() {
            Debug.Assert(!Anchored);

            BubbleMovePoint = Position;
            TTL = TIME_TO_LIVE;
            // Kept while shoot is held, so a shot anchored under a held trigger can still freeze
            // TTL.
            if(!GameManager.InputManager.KeyDown_PlayerShoot)   //if connected to the player, keep the kudos.
                moveModeReverseTtl = 0;
            
            IsInMoveMode = false;
            WasInMoveMode = false;
            MoveModePlayerConnected = false;
            lastBubbleDeacc = 1f;
            moveRayEye = JVector.Zero;
            gravyForceFactor = 1f;

            fadeNonAcceptingTime1 = 0;
            fadeNonAcceptingTime2 = 0;
            onNonAcceptTime = 0;
            IsOnNonAccepting = false;
            contourTTL = CONTOUR_TTL;
            // Dragging stays locked for TIME_UNTIL_MOVEMODE seconds after landing.
            moveModeWaitTTL = TIME_UNTIL_MOVEMODE;
            anchoredBB = new BoundingBox(Center - new Vector3(GameConstants.GRAVYSHOT_FIELD_RADIUS), Center + new Vector3(GameConstants.GRAVYSHOT_FIELD_RADIUS));
            UpdateEntityOctreeEntries();
            lightPosOffset = -flightDir * ShotScale;
            
            //Gravispot anchor add
            gravySpot.Center = Center;
            // Range starts at the flight size and grows with Scale in UpdateState.
            gravySpot.Range = ShotScale;
            gravySpot.Force = GameConstants.GRAVYSHOT_GRAVITY_FORCE * 1.5f;

            sound_Fly.Stop(false);

            sound_Anch.Start();
            sound_Anch.SetOrientation(0f, Position, -flightDir, Vector3.Up);
            // Pitch -Scale/radius + 0.2: a field at full radius would give -0.8, while the small
            // just-landed shot gives a higher pitch.
            sound_Anch.Pitch = -(Scale / GameConstants.GRAVYSHOT_FIELD_RADIUS) + 0.2f; //-1 means final field scale, 1 means shot radius
            
            UpdateAnchor();
            Anchored = true;
        }
        /// <summary>
        /// Recomputes the anchored box from the current Center and moves the gravity spot. The
        /// octree refresh is only flagged here and runs in the next UpdateVisualization.
        /// </summary>
        private void UpdateAnchor() {
            anchoredBB = new BoundingBox(Center - new Vector3(GameConstants.GRAVYSHOT_FIELD_RADIUS), Center + new Vector3(GameConstants.GRAVYSHOT_FIELD_RADIUS));

            mustUpdateEntityOctrees = true;

            if (gravySpot != null)
                gravySpot.Center = Center; //not neccessary for ShotFluidEntity, but for its inherited classes

            UpdateTransform();
        }
        #endregion


        #endregion

        #region Gravi Spot
        #endregion

        #region Bubble state
        /// <summary>
        /// Re-adds an active shot to the octree when the scene knows it but it dropped out while
        /// inside the scene; the warning is logged only if it was already active last frame. Then
        /// it rebuilds render stages, updates sound, flushes the deferred octree update and steps
        /// the non-accept fade timers.
        /// </summary>
        public override void UpdateVisualization(float deltaSecs)
        {
            if(IsActive && !IsInContaintingOctree && scene.ContainsEntityFast(this) && scene.IsPointInScene(Position))
            {
                if(wasActive)
                    GameManager.Logger.LogWarning(ToString(), "UpdateVisualization", "Entity in no more octree - readding it");
                scene.ReAddToOctree(this);
            }

            UpdateBubbleState();
            if (IsActive)
            {
                absTime += deltaSecs;
                UVOffset = absTime * distortionDirection * 0.1f;
                // Quality 0 draws only the depth prepass; 1 adds lighting and alpha-blend
                // contours; higher levels also add the refraction post stage.
                switch (GameManager.GameGraphics.FluidQualityLevel)
                {
                    case 0: ActiveRenderStages = Renderer.RS_ZPRE; break;
                    case 1: ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_LIGHTING | Renderer.RS_ALPHA_BLEND; break;
                    default: ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_LIGHTING | Renderer.RS_ALPHA_BLEND | Renderer.RS_REFRACT_POST; break;
                }
                if (GameManager.Renderer.SSAOQualityLevel == 0)
                    ActiveRenderStages &= ~Renderer.RS_NORMAL;
                if (Anchored)
                {
                    sound_Anch.SetOrientation(0f, Position, -flightDir, Vector3.Up);
                    // Pitch rises with drag speed: fac goes from 0 at rest to 1 at speed 5.
                    var fac = Math.Min(bubbleMoveSpeed, 5f) / 5f;
                    sound_Anch.Pitch = -(Scale / GameConstants.GRAVYSHOT_FIELD_RADIUS) + MiniFluidLightIntensityScale * fac; //-1 means final field scale, 1 means shot radius
                }
                else
                {
                    sound_Fly.SetOrientation(deltaSecs, Position, flightDir, Vector3.Up);
                }
            }

            // Flag from UpdateAnchor, handled once here however often the bubble moved this frame.
            if (mustUpdateEntityOctrees)
            {
                mustUpdateEntityOctrees = false;
                UpdateEntityOctreeEntries();
            }

            wasActive = IsActive;
            if (IsOnNonAccepting)
            {
                // Timer 1 saturates at 0.1 s and timer 2 at 0.9 s; both fall back at the same rate
                // once accepted.
                fadeNonAcceptingTime1 = Math.Min(fadeNonAcceptingTime1 + deltaSecs, FADE_NONACCEPT_COLOR_TIME);
                fadeNonAcceptingTime2 = Math.Min(fadeNonAcceptingTime2 + deltaSecs, FADE_NONACCEPT_COLOR_TIME * 9);
            }
            else
            {
                fadeNonAcceptingTime1 = Math.Max(0, fadeNonAcceptingTime1 - deltaSecs);
                fadeNonAcceptingTime2 = Math.Max(0, fadeNonAcceptingTime2 - deltaSecs);
            }
            base.UpdateVisualization(deltaSecs);
        }
        /// <summary>
        /// While active and anchored, creates the particle effect on first use, keeps it on
        /// Position and tints it gold or red-blended in move mode. It registers spot and particles
        /// once. Any other state unregisters both once and drops the particle effect, so the next
        /// anchoring creates a fresh one.
        /// </summary>
        private void UpdateBubbleState()
        {
            if(IsActive && Anchored)
            {
                if (shotLaserParticles == null)
                {
                    shotLaserParticles = GameManager.ParticleManager.CreateGraviLaserImpact(Position, 1f, ZoneBits, Vector3.One, true);
                }
                else
                    shotLaserParticles.Position = Position;

                if (IsInMoveMode)
                {
                    shotLaserParticles.ColorFactor = GetBubbleColor();
                }
                else
                    shotLaserParticles.ColorFactor = (GameManager.Scene.CurrentPlayer.laser.currentlyFiringAt(this) || WasInMoveMode) ? LIGHT_COLOR_ANCHORED_MOVEMODE : LIGHT_COLOR_ANCHORED;

                if (!shotBubbleActive)
                {
                    GameManager.Scene.GravySpotMgr.AddSpot(gravySpot);
                    GameManager.ParticleManager.AddSpot(shotLaserParticles, true);
                    shotBubbleActive = true;
                }

                UpdateGravispotForce();
            }
            else
            {
                if (shotBubbleActive)
                {
                    GameManager.Scene.GravySpotMgr.RemoveSpot(gravySpot);
                    GameManager.ParticleManager.RemoveSpot(shotLaserParticles, 0f);
                    shotLaserParticles = null;
                    shotBubbleActive = false;
                }
            }
        }
        #endregion
        /// <summary>
        /// Linear blend from gold to red over the first 0.1 s of non-acceptance: at 0.05 s the
        /// colour is halfway.
        /// </summary>
        private Vector3 GetBubbleColor() {
            var factor = Math.Min(1, fadeNonAcceptingTime1 / FADE_NONACCEPT_COLOR_TIME);
            return LIGHT_COLOR_ANCHORED_NONACCEPT * factor + LIGHT_COLOR_ANCHORED_MOVEMODE * (1 - factor);
        }

        /// <summary>
        /// x is TTL over the limit of the current mode (3 in move mode, 10 otherwise). Force = G *
        /// (0.8 + 0.7 * x^2.5); TTL 5 outside move mode gives x = 0.5, factor 0.177, force about
        /// 0.92 G. Negative TTL leaves force unchanged.
        /// </summary>
        private void UpdateGravispotForce()
        {
            float x = IsInMoveMode ? TTL / AFTER_MOVE_TTL : TTL / TIME_TO_LIVE ;
            if (TTL >= 0)
            {
                gravyForceFactor = (float)Math.Pow(x, 2.5f);
                var f = 1.5f * gravyForceFactor + 0.8f * (1f - gravyForceFactor);
                gravySpot.Force = GameConstants.GRAVYSHOT_GRAVITY_FORCE * f;

                if (Anchored && shotLaserParticles != null && shotBubbleActive)
                {
                    // Particle force drops to half as fadeNonAcceptingTime2 reaches 0.9 s.
                    var factor = 1f - Math.Max(0, Math.Min(1, fadeNonAcceptingTime2 / (FADE_NONACCEPT_COLOR_TIME * 9)));
                    factor = 0.5f + 0.5f * factor;

                    shotLaserParticles.Force = f * factor;
                }

            }
        }




        //basic effect drawing
        protected override Microsoft.Xna.Framework.Graphics.Effect OnBeginDraw(int stage, bool instanced)
        {
            // Depth prepass goes to the base. Normal and contour stages pick a technique and fall
            // through to the standard parameters. Refraction sets screen data and textures.
            // Lighting draws a point light and returns null, so no mesh is drawn in that stage.
            if (!IsActive)
                return null;

            Effect eff = effect;
            int fluidQualityLevel = GameManager.GameGraphics.FluidQualityLevel;
            
            // Draw shadow mask
            if (stage == Renderer.RS_ZPRE)
                return base.OnBeginDraw(stage);
            // Draw DepthG texture and CampToFragDir map
            else if (stage == Renderer.RS_NORMAL)
            {
                eff.CurrentTechnique = eff.Techniques["TechniqueFillNorDepth"];
            }
            //DEPTHG based CONTOUR DRAWING
            else if (stage == Renderer.RS_ALPHA_BLEND)
            {
                var depthTarg = GameManager.Renderer.SemanticTargetCache["DepthG"];
                eff.Parameters["DEPTHG_TEX"].SetValue(depthTarg);
                eff.Parameters["CONTOUR_TTL"].SetValue(Math.Max(0, contourTTL / CONTOUR_TTL));
                eff.CurrentTechnique = eff.Techniques["TechniqueFillContours"];
            }
            else
            {
                Texture2D depthTarg;
                if (stage == Renderer.RS_REFRACT_POST)
                {
                    //CENTER_UV is used to render the shot. it consists of its centerUV and a distance information (.Z)
                    if (!instanced)
                        eff.Parameters["UV_OFFSET"].SetValue(UVOffset);
                    // Projects the center to clip space and divides by W; ((x+1)/2, (y+1)/2) maps
                    // normalised device coordinates to 0..1, e.g. x = 0 gives 0.5. The third
                    // component is the field radius divided by the projected depth.
                    var scrPos = Vector4.Transform(Position, GameManager.Camera.ViewProjection);
                    scrPos.X = scrPos.X / scrPos.W;
                    scrPos.Y = scrPos.Y / scrPos.W;
                    scrPos.Z = scrPos.Z / scrPos.W;
                    var sizeOnScreen = GameConstants.GRAVYSHOT_FIELD_RADIUS / scrPos.Z;
                    eff.Parameters["CENTER_UV"].SetValue(new Vector3((scrPos.X+1)*0.5f, (scrPos.Y+1)*0.5f, sizeOnScreen * 0.5f));
                    //render refractive color
                    var renderer = GameManager.Renderer;
                    // Technique names are built from suffixes, e.g.
                    // "TechniqueColorRefract_HDR_Instanced_DepthClamp"; the depth texture is bound
                    // only when the clamp variant is chosen.
                    bool depthClamp = renderer.HDRQualityLevel > 1 && GameManager.GameGraphics.ShotQualityLevel > 0;
                    eff.Parameters["HDR_INTENSITY_SCALE"].SetValue(renderer.HDRHighLuminanceScale);
                    eff.CurrentTechnique = eff.Techniques["TechniqueColorRefract" + (renderer.HDRQualityLevel > 1 ? "_HDR" : "") + (instanced ? "_Instanced" : "") 
                        + (depthClamp ? "_DepthClamp" : "")];
                    
                    //UseSceneTex
                    var targ = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                    eff.Parameters["SCENETEX"].SetValue(targ);
                    if (depthClamp)
                    {
                        depthTarg = GameManager.Renderer.SemanticTargetCache["DepthG"];
                        eff.Parameters["DEPTHG_TEX"].SetValue(depthTarg);
                    }
                }
                else if (stage == Renderer.RS_LIGHTING)
                {
                    DeferredLighting lighting = GameManager.Renderer.Lighting;
                    // draw non-moved grav shots as dark light spots
                    if (!Anchored)
                    {
                        // In flight a fixed blue light sits at Center and the shadow raytracer
                        // gets the shot as a sphere.
                        lighting.DrawPointLight(Center, LIGHT_ATTENUATION, LIGHT_COLOR, 100, 3f, ShadingMode.Phong, 0.5f, true);
                        lighting.ShadowRaytracer.SetSphere(new Vector4(Position, Scale));
                    }
                    else
                    {
                        var lightPos = Center + lightPosOffset;
                        Vector3 lightColor;
                        if (IsInMoveMode)
                        {
                            // In move mode the light fades to black as fadeNonAcceptingTime2
                            // reaches 0.9 s.
                            var factor = Math.Max(0, Math.Min(1, fadeNonAcceptingTime2 / (FADE_NONACCEPT_COLOR_TIME * 9)));
                            lightColor = GetBubbleColor() * (1 - factor);
                        } else
                            lightColor = (GameManager.Scene.CurrentPlayer.laser.currentlyFiringAt(this) || WasInMoveMode) ? LIGHT_COLOR_ANCHORED_MOVEMODE : LIGHT_COLOR_ANCHORED;

                        // Brightness factor 0.2 + 0.8 * (0.5 + 0.5 * gravyForceFactor): 0.6 at
                        // zero force factor, 1.0 at full.
                        lightColor *= ( 0.2f + (0.8f * (0.5f + gravyForceFactor * 0.5f)));

                        // Light intensity scales with Scale relative to the field radius.
                        lighting.DrawPointLight(lightPos, LIGHT_ATTENUATION_ANCHORED, lightColor, LIGHT_RANGE_ANCHORED, LIGHT_INTENSITY_ANCHORED * (Scale / GameConstants.GRAVYSHOT_FIELD_RADIUS), ShadingMode.Phong, 1f, true);
                        lighting.ShadowRaytracer.SetPointLight(lightPos, LIGHT_RANGE_ANCHORED);
                    }

                    return null;
                }
                else
                    return null;
            }
            // Reached by the normal, alpha-blend and refraction stages.
            EffectParameters.SetupStandardEffectParameters(eff, Transform);
            return eff;
        }


        // laser targetting dependencies
        public bool MustDrawLaser()
        {
            // The laser shows while shoot is held during flight, on a shot that will anchor, or in
            // connected move mode. It also shows during time reversal when the restored flag says
            // it was drawn.
            return IsActive &&
                 ((GameManager.InputManager.KeyDown_PlayerShoot &&
                  (!Anchored || WillAnchor || (IsInMoveMode && MoveModePlayerConnected)))
                   || (scene.TimeReverse && mustDrawLaserReverse));
        } 
        
        /// <summary>
        /// Only the first call has an effect. The burst pitch is -(Scale/radius)/1.5 + 0.6, so
        /// bigger fields burst lower. The spot and particles are unregistered later by
        /// UpdateBubbleState once it sees IsActive false.
        /// </summary>
        public void Die()
        {
            if (IsActive)
            {
                var factor = -(Scale / GameConstants.GRAVYSHOT_FIELD_RADIUS) / 1.5f + 0.6f;
                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.GravyBurst, Position, flightDir, Vector3.Up, 1f, factor, false);

                if (sound_Fly.IsStarted)
                    sound_Fly.Stop(false);
                if (sound_Anch.IsStarted)
                    sound_Anch.Stop(false);
                IsActive = false;
            }
        }

        /// <summary>
        /// The setter writes orient directly.
        /// </summary>
        public override Matrix Orientation
        {
            get
            {
                return base.Orientation;
            }
            protected set
            {
                orient = value;
            }
        }
        /// <summary>
        /// While anchored, the box covers the full field radius instead of the flight body.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                if (Anchored)
                    return anchoredBB;
                else
                    return base.BoundingBox;
            }
        }
#region Save States
        /// <summary>
        /// Counts must match the slots written in SaveLogicStates: 5 bools and 16 floats.
        /// </summary>
        protected override short GetBoolLogicStateCount()
        {
            return 5;
        }
        protected override short GetShortLogicStateCount()
        {
            return 0;
        }
        protected override short GetFloatLogicStateCount()
        {
            return 16; //-> onNonAcceptTime!
        }
        protected override short GetBoolPhysicsStateCount()
        {
            return 0;
        }
        protected override short GetFloatPhysicsStateCount()
        {
            return 0;
        }
        
        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffset, int shortOffset, int floatOffset)
        {
            // Bool slots: anchored, active, non-accepting, move mode, and whether the laser was
            // drawn or move mode kept alive.
            boolStates[boolOffset] = Anchored;
            boolStates[boolOffset+1] = IsActive;
            boolStates[boolOffset+2] = IsOnNonAccepting;
            boolStates[boolOffset+3] = IsInMoveMode;
            boolStates[boolOffset+4] = MustDrawLaser() || KeepMoveModeAlive;

            // Flight frames store ShotScale rather than the live Scale.
            floatStates[floatOffset] = Anchored ? Scale : ShotScale;
            floatStates[floatOffset+1] = TTL;
            floatStates[floatOffset+2] = currentFlightDist;
            floatStates[floatOffset+3] = startPos.X;
            floatStates[floatOffset+4] = startPos.Y;
            floatStates[floatOffset+5] = startPos.Z;
            floatStates[floatOffset+6] = flightDir.X;
            floatStates[floatOffset+7] = flightDir.Y;
            floatStates[floatOffset+8] = flightDir.Z;
            floatStates[floatOffset+9] = BubbleMovePoint.X;
            floatStates[floatOffset+10] = BubbleMovePoint.Y;
            floatStates[floatOffset+11] = BubbleMovePoint.Z;
            floatStates[floatOffset+12] = Position.X;
            floatStates[floatOffset+13] = Position.Y;
            floatStates[floatOffset+14] = Position.Z;
            floatStates[floatOffset+15] = onNonAcceptTime;
        }

        /// <summary>
        /// A flag holds only if both frames have it, and floats are interpolated by frame2Weight.
        /// An anchored-to-flight transition restores flight scale and sounds. TTL is clamped to the
        /// limit of the restored mode, and anchored frames take Position from the saved floats.
        /// </summary>
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            var anchored = boolStates[boolOffsetF1] && boolStates[boolOffsetF2];
            IsActive = boolStates[boolOffsetF1+1] && boolStates[boolOffsetF2+1];
            
            IsOnNonAccepting = boolStates[boolOffsetF1+2] && boolStates[boolOffsetF2+2];
            IsInMoveMode = boolStates[boolOffsetF1+3] && boolStates[boolOffsetF2+3];
            mustDrawLaserReverse = boolStates[boolOffsetF1 + 4] && boolStates[boolOffsetF2 + 4];
            // A restored move mode or laser flag grants a full extra second during which TTL is
            // frozen and the laser may show.
            moveModeReverseTtl = (IsInMoveMode || mustDrawLaserReverse) ? MOVE_MODE_REVERSE_EXTRATIME : 0;
            
            // Fades restart from zero after every restore.
            fadeNonAcceptingTime1 = 0;
            fadeNonAcceptingTime2 = 0;
            
            // Anchored.
            if (!anchored && Anchored)   //currently, there can just exist 2 of these moods:
            {                       //  - being on flight movement
                                    //  - having reached anchored state (not meaning fully flight state is reached!)
                Scale = ShotScale;
                UpdateEntityOctreeEntries();

                sound_Anch.Stop(false);
                sound_Fly.Start();
                sound_Fly.SetOrientation(0f, Position, flightDir, Vector3.Up);
                
                UpdateTransform();
            } 
            else
            {
                // Anchored or flying in both states: scale is interpolated between the saved
                // frames.
                Scale = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
                UpdateTransform();
            }
            // Assigned only after the branch above, which compares against the old value.
            Anchored = anchored;

            var t1 = Entity.Interpolate(floatStates[floatOffsetF1+1], floatStates[floatOffsetF2+1], frame2Weight);
            
            if (Anchored)
            {
                // Interpolated TTL can exceed the mode's limit; the clamp keeps force and scale
                // curves in range.
                if (IsInMoveMode)
                    TTL = Math.Min(t1, AFTER_MOVE_TTL);
                else
                    TTL = Math.Min(t1, TIME_TO_LIVE);
            }
            else
                TTL = t1;

            currentFlightDist = Entity.Interpolate(floatStates[floatOffsetF1+2], floatStates[floatOffsetF2+2], frame2Weight);
            
            if (gravySpot != null) {
                // Recomputed from the restored TTL so the spot force matches the frame.
                UpdateGravispotForce();
            }

            //other
            onNonAcceptTime = Entity.Interpolate(floatStates[floatOffsetF1 + 15], floatStates[floatOffsetF2 + 15], frame2Weight);
            // Overrides the bool read from slot 2: any nonzero interpolated time counts as
            // non-accepting.
            IsOnNonAccepting = onNonAcceptTime != 0;
            
            startPos = new Vector3(
                Entity.Interpolate(floatStates[floatOffsetF1 + 3], floatStates[floatOffsetF2 + 3], frame2Weight),
                Entity.Interpolate(floatStates[floatOffsetF1 + 4], floatStates[floatOffsetF2 + 4], frame2Weight),
                Entity.Interpolate(floatStates[floatOffsetF1 + 5], floatStates[floatOffsetF2 + 5], frame2Weight));

            flightDir = new Vector3(
                Entity.Interpolate(floatStates[floatOffsetF1 + 6], floatStates[floatOffsetF2 + 6], frame2Weight),
                Entity.Interpolate(floatStates[floatOffsetF1 + 7], floatStates[floatOffsetF2 + 7], frame2Weight),
                Entity.Interpolate(floatStates[floatOffsetF1 + 8], floatStates[floatOffsetF2 + 8], frame2Weight));

            if (Anchored)
            {
                if (gravySpot != null)
                    gravySpot.Range = Scale;
                BubbleMovePoint = new Vector3(
                    Entity.Interpolate(floatStates[floatOffsetF1 + 9], floatStates[floatOffsetF2 + 9], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 10], floatStates[floatOffsetF2 + 10], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 11], floatStates[floatOffsetF2 + 11], frame2Weight));

                Position = new Vector3(
                    Entity.Interpolate(floatStates[floatOffsetF1 + 12], floatStates[floatOffsetF2 + 12], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 13], floatStates[floatOffsetF2 + 13], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 14], floatStates[floatOffsetF2 + 14], frame2Weight));

                // Rebuilds box, spot center and transform at the restored Position.
                UpdateAnchor();
            }
            else {
                // Flight frames rebuild Position from the flight line, the same formula
                // UpdateState uses.
                Position = startPos + currentFlightDist * flightDir;
            }
        }
#endregion
        

        #region Observation
        public override bool DetailedStatsObserve { get { return true; } }

        /// <summary>
        /// Writes an active flag and, only when active, three bools, position, TTL and Scale;
        /// ReadShotObserveStats must read in exactly this order.
        /// </summary>
        public override void WriteObservStats(QUARAREN.StreamOperator stream)
        {
            if(IsActive)
            {
                stream.Write(true);
                stream.Write(Anchored);
                stream.Write(IsInMoveMode);
                stream.Write(IsOnNonAccepting);
                
                stream.Write(Position.X);
                stream.Write(Position.Y);
                stream.Write(Position.Z);
                stream.Write(TTL);
                stream.Write(Scale);
            }   else {
                stream.Write(false);
            }
        }
        /// <summary>
        /// C# evaluates the constructor arguments left to right, so the reads follow the order
        /// written by WriteObservStats. An inactive record holds only the flag and yields zeroed
        /// stats.
        /// </summary>
        public static ShotEntityStats ReadShotObserveStats(QUARAREN.StreamOperator stream)
        {
            bool active = stream.ReadBoolean();
            if (active)
            {
                return new ShotEntityStats(true,
                    stream.ReadBoolean(),//bool anch
                    stream.ReadBoolean(),
                    stream.ReadBoolean(),
                    new Vector3(stream.ReadSingle(),//Vector3 pos
                        stream.ReadSingle(), stream.ReadSingle()),
                    stream.ReadSingle(),//float ttl
                    stream.ReadSingle());//float scale
            }
            else {
                return new ShotEntityStats(false, false, false, false, Vector3.Zero, 0, 0);
            }
        }
        /// <summary>
        /// Read-only snapshot of one shot's observed state.
        /// </summary>
        public class ShotEntityStats : Entity.EntityDetailedStats
        {
            public readonly bool IsActive;
            public readonly bool Anchored, IsInMoveMode, IsOnNonAccepting;
            public readonly Vector3 Position;
            public readonly float TTL, Scale;

            public override EntityType EntType { get { return EntityType.ShotFluidEntity; } }
            public ShotEntityStats(bool isActive, bool anchored, bool isInMoveMode, bool isOnNonAccepting, Vector3 position, float ttl, float scale) {
                IsActive = isActive;
                Anchored = anchored;
                IsInMoveMode = isInMoveMode;
                IsOnNonAccepting = isOnNonAccepting;
                Position = position;
                TTL = ttl;
                Scale = scale;
            }
        }
        #endregion
    }
}
