/*
 * Builds the player's physics body and switches it between two movement modes. In the walking mode
 * a PlayerController constraint drives the body. In the carried mode a distance constraint ties
 * the body to a static anchor that trails the scene's current player magic. CreatePlayerBody must
 * be followed by InitializePlayerBodyController, because the constructor registers neither
 * constraint with the physics system. After that, SetMagicConstraintEnabled only records the
 * wanted mode, and the next Update performs the switch. Update also runs the controller's
 * per-frame logic, plays walk and landing sounds, and feeds walked distance to the level
 * statistics, all through the shared GameManager.Scene.
 */
using System;
using System.Linq;
using System.Text;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Microsoft.Xna.Framework.Input;
using ProjectFluid.Sounds;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace ProjectFluid
{
    public class PlayerBody : RigidBody
    {
        /// <summary>
        /// The owning entity. Its velocity gates the walk sound, and it is passed to the base body
        /// and to the controller.
        /// </summary>
        private readonly PlayerEntity parent;

        /// <summary>
        /// The walking-mode constraint. It is in the physics system only while the body is not
        /// carried by magic.
        /// </summary>
        public readonly PlayerController PlayerBodyController;

        private readonly float playerWidth;
        private float currPlayerHeight;

        /// <summary>
        /// Looping walk sound, created and registered in the constructor. It is started lazily in
        /// Update and faded out there, never stopped.
        /// </summary>
        private readonly SoundEmitter sound_Walk = null;

        /// <summary>
        /// Static body placed under the magic. It exists exactly while magicConstraint exists, and
        /// both are created and removed together.
        /// </summary>
        private RigidBody magicConstraintAnchorBody = null;
        private Jitter.Dynamics.Constraints.PointPointDistance magicConstraint = null;
        /// <summary>
        /// The mode the body should be in. Update compares it with whether magicConstraint exists
        /// and performs any needed switch.
        /// </summary>
        public bool MagicConstraintRequested { get; private set; }
        /// <summary>
        /// Linear velocity from the previous Update, used to detect sudden upward velocity changes
        /// (landings).
        /// </summary>
        private Jitter.LinearMath.JVector lastVel = Jitter.LinearMath.JVector.Zero;
        /// <summary>
        /// Position from the previous Update. The horizontal part of the difference becomes walked
        /// distance.
        /// </summary>
        private Jitter.LinearMath.JVector lastPos;

        /// <summary>
        /// Reports the current mode, not the requested one, so it can disagree with
        /// MagicConstraintRequested until the next Update.
        /// </summary>
        public bool isBeeingTransportedByMagic()
        {
            return magicConstraint != null;
        }

        #region Proxies
        /// <summary>
        /// Exposes the controller's Jitter vector as an XNA vector, converting in both directions.
        /// </summary>
        public Vector3 TargetVelocity
        {
            get { return Util.JitterConvert.Convert(this.PlayerBodyController.TargetVelocity); }
            set { this.PlayerBodyController.TargetVelocity = Util.JitterConvert.Convert(value); }
        }

        public float RunningSpeed
        {
            get { return PlayerBodyController.RunningSpeed; }
            set { PlayerBodyController.RunningSpeed = value; }
        }

        public bool IsJumping
        {
            get { return PlayerBodyController.IsJumping; }
        }
        #endregion

        /// <summary>
        /// Builds a capsule plus four foot spheres under its corners. For height 2 and width 0.8:
        /// footRadius = 0.2 and cylHeight = 1 - 0.2 = 0.8. The feet are centered at x and z of ±0.2
        /// and y of -0.79. The capsule gets length 1.2 and radius 0.4.
        /// </summary>
        public static PlayerBody CreatePlayerBody(float playerHeight, float playerWidth, PlayerEntity parent)
        {
            // We create a fun player-body
            // The player is a capsule with four small spheres at its feet
            float footRadius = playerWidth / 4f;
            float cylHeight = playerHeight / 2f - footRadius - 0.0f;
            // Raises every foot centre by 0.01 above -cylHeight.
            float footOffset = 0.01f;
            
            Jitter.Collision.Shapes.CompoundShape.TransformedShape leftFootFrontShape = new
                Jitter.Collision.Shapes.CompoundShape.TransformedShape(
                new Jitter.Collision.Shapes.SphereShape(footRadius),
                Jitter.LinearMath.JMatrix.Identity, new Jitter.LinearMath.JVector(-footRadius, -cylHeight + footOffset, -footRadius));

            Jitter.Collision.Shapes.CompoundShape.TransformedShape leftFootBackShape = new
                Jitter.Collision.Shapes.CompoundShape.TransformedShape(
                new Jitter.Collision.Shapes.SphereShape(footRadius),
                Jitter.LinearMath.JMatrix.Identity, new Jitter.LinearMath.JVector(-footRadius, -cylHeight + footOffset, footRadius));

            Jitter.Collision.Shapes.CompoundShape.TransformedShape rightFootFrontShape = new
                Jitter.Collision.Shapes.CompoundShape.TransformedShape(
                new Jitter.Collision.Shapes.SphereShape(footRadius),
                Jitter.LinearMath.JMatrix.Identity, new Jitter.LinearMath.JVector(footRadius, -cylHeight + footOffset, -footRadius));

            Jitter.Collision.Shapes.CompoundShape.TransformedShape rightFootBackShape = new
                Jitter.Collision.Shapes.CompoundShape.TransformedShape(
                new Jitter.Collision.Shapes.SphereShape(footRadius),
                Jitter.LinearMath.JMatrix.Identity, new Jitter.LinearMath.JVector(footRadius, -cylHeight + footOffset, footRadius));

            Jitter.Collision.Shapes.CompoundShape.TransformedShape capsuleShape = new
                Jitter.Collision.Shapes.CompoundShape.TransformedShape(
                new Jitter.Collision.Shapes.CapsuleShape(playerHeight - (playerWidth), playerWidth / 2),
                Jitter.LinearMath.JMatrix.Identity, new Jitter.LinearMath.JVector(0, 0,0));

            CompoundShape shape = new CompoundShape(new CompoundShape.TransformedShape[] {
                    capsuleShape, leftFootFrontShape, leftFootBackShape, rightFootFrontShape, rightFootBackShape
            });

            // Body config
            return new PlayerBody(playerHeight, playerWidth, parent, shape);
        }

        /// <summary>
        /// Private; bodies are built through CreatePlayerBody, which supplies the compound shape.
        /// </summary>
        private PlayerBody(float playerHeight, float playerWidth, PlayerEntity parent, Shape bodyShape)
            : base(bodyShape, GameConstants.MATERIAL_PLAYER_SURFACE, parent)
        {
            this.parent = parent;

            this.playerWidth = playerWidth;
            this.currPlayerHeight = playerHeight;
            // With setAsInverse true, the zero matrix is taken as inverse inertia, so impulses
            // cannot rotate the body. The 0.025 is inverse mass, which gives a mass of 40.
            this.SetMassProperties(Jitter.LinearMath.JMatrix.Zero, 0.025f, true);

            PlayerBodyController = new PlayerController(this, parent);
            // Keeps the body simulated even while it rests, so the controller's impulses are never
            // applied to a sleeping body.
            AllowDeactivation = false;

            // Setup emitter
            sound_Walk = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.PlayerWalk, Util.JitterConvert.Convert(Position), Vector3.Forward, Vector3.Up, false);
            sound_Walk.ForceUpdate = true;
            GameManager.SoundManager.AddSound(sound_Walk);

            // Seeds lastPos so the first Update does not count the distance from the origin as
            // walking.
            lastPos = Position;
        }

        /// <summary>
        /// Registers the starting mode and must run once after construction. When magic is
        /// requested but the scene has no current magic, no constraint is added here; Update
        /// creates the magic constraint once magic appears.
        /// </summary>
        public void InitializePlayerBodyController(bool hasMagicConstraint)
        {
            this.MagicConstraintRequested = hasMagicConstraint;

            if (hasMagicConstraint)
            {
                if (GameManager.Scene.CurrentPlayerMagic != null)
                {
                    CreatePlayerMagicConstraint();
                    GameManager.Scene.CurrentPlayerMagic.IsCarryingPlayer = true;
                }
            }
            else
            {
                GameManager.Scene.PhysicsSystem.AddConstraint(PlayerBodyController);
                if (GameManager.Scene.CurrentPlayerMagic != null)
                {
                    GameManager.Scene.CurrentPlayerMagic.IsCarryingPlayer = false;
                }
            }
            // Resets lastPos so a spawn or teleport before this call is not recorded as walked
            // distance.
            lastPos = Position;
        }

        /// <summary>
        /// Disposes the player controller -> Back to normal Jitter
        /// </summary>
        public void Dispose()
        {
            // Tears down only the magic-mode anchor and constraint, removing each from the physics
            // system before dropping the reference.
            if (magicConstraintAnchorBody != null)
            {
                GameManager.Scene.PhysicsSystem.RemoveBody(magicConstraintAnchorBody);
                magicConstraintAnchorBody = null;
            }
            if (magicConstraint != null)
            {
                GameManager.Scene.PhysicsSystem.RemoveConstraint(magicConstraint);
                magicConstraint = null;
            }
        }

        /// <summary>
        /// Sets player movement controlled type (Fake-Jitter or Magic-Constraint)
        /// </summary>
        public void SetMagicConstraintEnabled(bool isEnabled)
        {
            // Only records the request. The constraints are swapped in the next Update, and only
            // if the state actually differs.
            MagicConstraintRequested = isEnabled;
        }
        public void CreatePlayerMagicConstraint()
        {
            // Does nothing if a magic constraint already exists or there is no current magic, so
            // repeated calls are harmless.
            if (magicConstraint == null && GameManager.Scene.CurrentPlayerMagic != null)
            {
                // Création d'un body d'ancrage de contrainte
                magicConstraintAnchorBody = new RigidBody(new SphereShape(0.1f), null);
                // Static, so the solver never moves the anchor. Update repositions it by writing
                // Position directly.
                magicConstraintAnchorBody.IsStatic = true;
                magicConstraintAnchorBody.Mass = 1.0f;
                magicConstraintAnchorBody.Position = Util.JitterConvert.Convert(GameManager.Scene.CurrentPlayerMagic.Center);
                GameManager.Scene.PhysicsSystem.AddBody(magicConstraintAnchorBody);

                // Création de la contrainte
                Jitter.LinearMath.JVector anchorPoint = magicConstraintAnchorBody.Position;
                Jitter.LinearMath.JVector bodyPoint = GameManager.Scene.CurrentPlayer.Body.Position;
                // The constraint links the anchor to the scene's CurrentPlayer body, not
                // necessarily to this instance, with both points taken at their current world
                // positions.
                magicConstraint = new Jitter.Dynamics.Constraints.PointPointDistance(magicConstraintAnchorBody, GameManager.Scene.CurrentPlayer.Body, anchorPoint, bodyPoint);

                // LimitDistance with Distance 1. Softness and BiasFactor set how loosely and how
                // quickly the solver corrects distance error.
                magicConstraint.Behavior = Jitter.Dynamics.Constraints.PointPointDistance.DistanceBehavior.LimitDistance;
                magicConstraint.Distance = 1f;
                magicConstraint.Softness = 0.008f;
                magicConstraint.BiasFactor = 0.3f;
                GameManager.Scene.PhysicsSystem.AddConstraint(magicConstraint);

                // Tells the magic which entity it is carrying. The switch back in Update clears
                // this with SetTarget(null).
                GameManager.Scene.CurrentPlayerMagic.SetTarget(GameManager.Scene.CurrentPlayer);
            }
        }

        public void Update(float deltaSecs, EntityCollision[] collBuffer, int collCount)
        {
            // Magic constraint management
            if (MagicConstraintRequested && magicConstraint == null && GameManager.Scene.CurrentPlayerMagic != null)
            {
                // Entering magic mode: the walking constraint is removed first so the two
                // constraints never act on the body together.
                GameManager.Scene.PhysicsSystem.RemoveConstraint(PlayerBodyController);
                this.CreatePlayerMagicConstraint();
                GameManager.Scene.CurrentPlayerMagic.IsCarryingPlayer = true;
            }
            else if (!MagicConstraintRequested && magicConstraint != null)
            {
                // Leaving magic mode: removes the constraint and anchor, gives control back to
                // PlayerController, and clears the magic's target and carrying flag.
                GameManager.Scene.PhysicsSystem.RemoveConstraint(magicConstraint);
                GameManager.Scene.PhysicsSystem.RemoveBody(magicConstraintAnchorBody);
                GameManager.Scene.PhysicsSystem.AddConstraint(PlayerBodyController);
                GameManager.Scene.CurrentPlayerMagic.SetTarget(null);
                magicConstraint = null;
                magicConstraintAnchorBody = null;
                GameManager.Scene.CurrentPlayerMagic.IsCarryingPlayer = false;
            }



            // Horizontal speed as a fraction of walk speed. Moving at exactly PLAYER_WALK_SPEED
            // gives 1; vertical motion is ignored.
            float walkingVolume = new Microsoft.Xna.Framework.Vector2(LinearVelocity.X, LinearVelocity.Z).Length() / GameConstants.PLAYER_WALK_SPEED;
            // The walk sound plays only when moving faster than 5% of walk speed, not carried, not
            // jumping, and with the entity's vertical speed below 4.
            if (walkingVolume > 0.05f && magicConstraint == null && IsJumping == false && Math.Abs(parent.Velocity.Y) < 4f)
            {
                if (sound_Walk.IsStarted == false)
                {
                    sound_Walk.Start();
                }
                sound_Walk.Volume = 1.0f;
                // Pitch rises with speed: -0.4 when still, -0.2 at half walk speed, 0 at walk
                // speed.
                sound_Walk.Pitch = -0.4f + (walkingVolume * 0.4f);
                sound_Walk.SetOrientation(deltaSecs, Util.JitterConvert.Convert(Position), Vector3.Forward, Vector3.Up);
            }
            else
            {
                // Otherwise the volume fades out over about one second, and never exceeds the
                // horizontal speed, so the sound fades rather than cutting off.
                sound_Walk.Volume = Math.Max(0f, Math.Min(walkingVolume, sound_Walk.Volume - deltaSecs));
            }

            // Runs after the sound logic, so the sound reads this frame's velocity before the
            // controller clamps it.
            PlayerBodyController.Update(deltaSecs, collBuffer, collCount);

            // Change in vertical velocity since the last Update. A jump larger than 3 is treated
            // as an impact: going from -8 to 0 gives 8, then dVelInterp = (8 - 3) / 7 ≈ 0.71, so
            // the cue gets 0.8 + 0.2 × 0.71 ≈ 0.94. Changes of 10 or more give 1.0.
            float deltaVel = LinearVelocity.Y - lastVel.Y;
            if (deltaVel > 3f)
            {
                float dVelInterp = deltaVel < 10f ? (deltaVel - 3) / 7f : 1f;
                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.PlayerDown, Util.JitterConvert.Convert(Position), Vector3.Forward, Vector3.Up, 0.8f + 0.2f * dVelInterp, 0f, true);
            }
            lastVel = LinearVelocity;



            // Scene Statistics ========================================================
            if (magicConstraint == null)
            {
                // Only horizontal movement in walking mode counts. Because lastPos is updated
                // below in both modes, travel while carried is never counted later.
                Jitter.LinearMath.JVector posDiff = Position - lastPos;
                posDiff.Y = 0;
                float distDiff = posDiff.Length();
                if (distDiff > 0f)
                {
                    GameManager.Scene.LevelStatsMgr.OnDistanceWalked(distDiff);
                }
            }
            lastPos = Position;
            // =========================================================================

            // Magic constraint, enabled
            if (magicConstraintAnchorBody != null && GameManager.Scene.CurrentPlayerMagic != null)
            {
                if (deltaSecs > 0)
                {
                    // The anchor is steered toward a point 1.2 below the magic's center.
                    Jitter.LinearMath.JVector desiredAnchorPoint = Util.JitterConvert.Convert(GameManager.Scene.CurrentPlayerMagic.Center + (Vector3.Up * -1.2f));
                    Jitter.LinearMath.JVector moveAnchoringBody = desiredAnchorPoint - magicConstraintAnchorBody.Position;

                    float distFromMagicCenter = Microsoft.Xna.Framework.Vector2.Distance(
                        new Microsoft.Xna.Framework.Vector2(GameManager.Scene.CurrentPlayerMagic.Center.X, GameManager.Scene.CurrentPlayerMagic.Center.Z),
                        new Microsoft.Xna.Framework.Vector2(magicConstraintAnchorBody.Position.X, magicConstraintAnchorBody.Position.Z));
                    // The smoothing time is 0.3 s when the anchor is horizontally under the magic
                    // center and shrinks linearly to 0 at a distance of 3 or more.
                    float interpFactor = 0.3f - (0.3f * (Math.Min(3f, distFromMagicCenter) / 3f));

                    // The fraction of the gap closed this frame. At 1/60 s and distance 0 it is
                    // (1/60) / 0.3 ≈ 0.056; at distance 1.5 it is ≈ 0.11. At distance 3 or more
                    // the float division gives infinity, Math.Min returns 1, and the anchor snaps
                    // into place. The deltaSecs > 0 check above avoids 0 / 0 producing NaN.
                    magicConstraintAnchorBody.Position += moveAnchoringBody * (Math.Min(1f, deltaSecs / interpFactor));

                    if (moveAnchoringBody != Jitter.LinearMath.JVector.Zero && LinearVelocity != Jitter.LinearMath.JVector.Zero)
                    {
                        Jitter.LinearMath.JVector moveAnchoringBodyN = Jitter.LinearMath.JVector.Normalize(moveAnchoringBody);
                        // power = 1.25 × deltaSecs, about 0.021 at 60 frames per second. The new
                        // velocity is 97.9% of the old one plus 2.1% of the unit vector toward the
                        // anchor's target.
                        float power = 0.01f * (deltaSecs * 125f);
                        float non_power = 1f - power;
                        // Blends the velocity toward the anchor direction, keeping its signs.
                        LinearVelocity = new Jitter.LinearMath.JVector(
                            LinearVelocity.X * non_power + power * moveAnchoringBodyN.X,
                            LinearVelocity.Y * non_power + power * moveAnchoringBodyN.Y,
                            LinearVelocity.Z * non_power + power * moveAnchoringBodyN.Z);
                    }
                }
            }
        }

        public void Jump()
        {
            // The controller only queues the jump; the impulse is applied later in its Iterate.
            // Statistics and the jump sound run only when the jump is accepted.
            if (PlayerBodyController.Jump())
            {
                GameManager.Scene.LevelStatsMgr.OnJumped();
                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.PlayerJump, Util.JitterConvert.Convert(Position), Vector3.Forward, Vector3.Up, 1f, 0f, true);
            }
        }
    }
}
