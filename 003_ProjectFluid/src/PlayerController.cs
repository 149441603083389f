/*
 * Drives the player body as a one-body Jitter constraint, with no second body, so that physics
 * steps call Iterate. Iterate steers horizontal velocity toward TargetVelocity times a walk or run
 * speed. It also nudges an airborne, nearly still body along gravity and applies a queued jump
 * impulse, with an equal and opposite impulse on a non-static body jumped from. Update, called
 * once per frame from PlayerBody.Update, advances jump timers and caps speed. It also finds the
 * ground body, first through contact normals and then through up to five downward raycasts. Jump
 * only checks the rules and sets shouldIJump, which Iterate consumes.
 */
using System;
using System.Text;
using Jitter;
using Jitter.LinearMath;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace ProjectFluid
{
    public class PlayerController : Constraint
    {
        /// <summary>
        /// While airborne, if motion along gravity is below this threshold, Iterate adds this much
        /// velocity along gravity.
        /// </summary>
        const float PlayerSnapDown_Threshold = 0.01f;
        const float PlayerSnapDown_Force = 0.005f;


        private readonly PlayerEntity parent;
        private readonly PlayerBody playerBody;

        /// <summary>
        /// The most recent ground body. It is kept after leaving the ground so Jump can use it
        /// during the tolerance window.
        /// </summary>
        private RigidBody lastBodyWalkingOn;
        private RigidBody bodyJumpingFrom;

        public JVector TargetVelocity { get; set; }
        public bool IsJumping { get; private set; }
        public float RunningSpeed = 0;

        private JVector deltaVelocity = JVector.Zero;
        private bool isOnGround = false;
        /// <summary>
        /// Starts above JUMP_GROUND_TOLERANCE_TIME, so no grace-period jump is possible before the
        /// first ground contact.
        /// </summary>
        private float timeSinceWasOnGround = 1.1f;
        private bool shouldIJump = false;
        private float jumpVelocity = 0;
        private float jumpingTime = 0;
        /// <summary>
        /// Starts at 0, so after creation or landing Update must accumulate 0.04 s before Jump
        /// accepts.
        /// </summary>
        private float jumpCoolDown = 0;
        const float JUMP_COOLDOWN_DURATION = 0.04f;
        /// <summary>
        /// Grace period after leaving the ground during which a jump is still allowed.
        /// </summary>
        const float JUMP_GROUND_TOLERANCE_TIME = 0.1f;

        const float GROUND_BODYPOS_GROUND_OFFSET = 0.15f;
        const float GROUND_RAYCAST_ADDITIONAL_OFFSET = 0.05f;
        const float GROUND_RAYCAST_MAX_DIST = 0.3f;
        /// <summary>
        /// Horizontal offset of the four corner rays from the entity's position.
        /// </summary>
        const float GROUND_RAYCAST_DIST_BETWEEN_RAYS = 0.25f;

        const float MIN_JUMP_TIME = 0.3f, MAX_JUMP_TIME = 3f;

        public PlayerController(PlayerBody body, PlayerEntity parent)
            : base(body, null)
        {
            this.parent = parent;
            this.playerBody = body;
            IsJumping = false;
        }

        public override void DebugDraw(IDebugDrawer drawer)
        {
        }

        public override void PrepareForIteration(float timestep)
        {
        }

        public void Update(float deltaSecs, EntityCollision[] collBuffer, int collCount)
        {
            // Jump counters
            if (jumpCoolDown < JUMP_COOLDOWN_DURATION)
            {
                jumpCoolDown += deltaSecs;
            }
            if (IsJumping)
            {
                jumpingTime += deltaSecs;
            }

            // Max velocity
            // Sets the terminal velocity of the body.
            float currVelLen = this.Body1.LinearVelocity.Length();
            // Upward speed is clamped to 14, keeping X and Z.
            if (Body1.LinearVelocity.Y > 14f)
            {
                Body1.LinearVelocity = new JVector(Body1.LinearVelocity.X, 14f, Body1.LinearVelocity.Z);
            }
            // The trigger limit is 30 when magic is requested and 20 otherwise. Either way the
            // velocity is rescaled to length 20.
            if (currVelLen > (playerBody.MagicConstraintRequested ? 30f : 20f))
            {
                Body1.LinearVelocity = JVector.Normalize(Body1.LinearVelocity) * 20f;
            }

            // Compute what body we walk on
            RigidBody bodyBelow = null;
            // Search in collision
            for (int i = 0; i < collCount; i++)
            {
                EntityCollision evtColl = collBuffer[i];
                // A contact counts as ground when its normal is within about 45.6° of the entity's
                // up vector (dot product above 0.7). The first such contact wins.
                if (Vector3.Dot(Util.JitterConvert.Convert(evtColl.Normal), this.parent.Orientation_Up) > 0.7f)
                {
                    bodyBelow = evtColl.OtherBody;
                    break;
                }
            }
            if (bodyBelow == null)
            {
                // Nothing? Try raycasting
                bodyBelow = TryRaycastBody(new JVector(0, 0, 0));
            }
            if (bodyBelow == null)
            {
                // Corner rays sit 0.25 off-center in x and z and start 0.05 higher than the center
                // ray. They are tried only until one finds a body.
                bodyBelow = TryRaycastBody(new JVector(-GROUND_RAYCAST_DIST_BETWEEN_RAYS, GROUND_RAYCAST_ADDITIONAL_OFFSET, -GROUND_RAYCAST_DIST_BETWEEN_RAYS));
            }
            if (bodyBelow == null)
            {
                bodyBelow = TryRaycastBody(new JVector(GROUND_RAYCAST_DIST_BETWEEN_RAYS, GROUND_RAYCAST_ADDITIONAL_OFFSET, -GROUND_RAYCAST_DIST_BETWEEN_RAYS));
            }
            if (bodyBelow == null)
            {
                bodyBelow = TryRaycastBody(new JVector(GROUND_RAYCAST_DIST_BETWEEN_RAYS, GROUND_RAYCAST_ADDITIONAL_OFFSET, GROUND_RAYCAST_DIST_BETWEEN_RAYS));
            }
            if (bodyBelow == null)
            {
                bodyBelow = TryRaycastBody(new JVector(-GROUND_RAYCAST_DIST_BETWEEN_RAYS, GROUND_RAYCAST_ADDITIONAL_OFFSET, GROUND_RAYCAST_DIST_BETWEEN_RAYS));
            }


            if (bodyBelow != null)
            {
                lastBodyWalkingOn = bodyBelow;
                isOnGround = true;
                timeSinceWasOnGround = 0f;
            }
            else
            {
                isOnGround = false;
                timeSinceWasOnGround += deltaSecs;
            }

            // Reset player jump once back on ground after the min jump time, or after the max jump time
            if ((isOnGround && IsJumping && jumpingTime > MIN_JUMP_TIME) || jumpingTime > MAX_JUMP_TIME)
            {
                jumpingTime = 0;
                jumpCoolDown = 0;
                IsJumping = false;
            }
        }

        private RigidBody TryRaycastBody(JVector relPos)
        {
            RigidBody body; JVector normal; float fraction;
            GameManager.Scene.PhysicsSystem.CollisionSystem.Raycast(
                Util.JitterConvert.Convert(this.parent.Position) + relPos,
                Util.JitterConvert.Convert(this.parent.Orientation.Down),
                CheckGround_RaycastCallback, out body, out normal, out fraction);

            // Non eligible if the raycast does not contact a body close enough
            return fraction <= GROUND_RAYCAST_MAX_DIST ? body : null;
        }

        // Filter for the collision callback.
        // Excludes the player itself
        private bool CheckGround_RaycastCallback(RigidBody body, JVector normal, float fraction)
        {
            return (body != this.Body1);
        }

        public bool Jump()
        {
            // Jumping is allowed when the scene exists and either the timepad is inactive or
            // TimeForwardTime exceeds 0.3.
            if (GameManager.Scene != null && (GameManager.Scene.TimeForwardTime > MIN_JUMP_TIME || GameManager.TimepadActive == false))
            {
                // Either standing now, or not mid-jump and off the ground for at most 0.1 s.
                bool canJump = lastBodyWalkingOn != null && (isOnGround || (!IsJumping && timeSinceWasOnGround <= JUMP_GROUND_TOLERANCE_TIME));
                if (shouldIJump == false && IsJumping == false && canJump && jumpCoolDown >= JUMP_COOLDOWN_DURATION)
                {
                    // Jumps from acid fluid are refused, and from a bouncy block only while
                    // vertical velocity is below 0.1. A refusal on acid plays the liquid sound.
                    if (lastBodyWalkingOn.Parent is AcidFluidEntity == false
                        && (lastBodyWalkingOn.Parent is BouncyBlockEntity == false || playerBody.LinearVelocity.Y < JUMP_GROUND_TOLERANCE_TIME))
                    {
                        bodyJumpingFrom = lastBodyWalkingOn;
                        jumpVelocity = GameConstants.PLAYER_JUMP_FORCE;
                        shouldIJump = true;

                        return true;
                    }
                    else
                    {
                        if (lastBodyWalkingOn.Parent is AcidFluidEntity)
                        {
                            GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.JumpingOnLiquid, Util.JitterConvert.Convert(playerBody.Position), Vector3.Forward, Vector3.Up, 1f, 0f, false);
                        }
                    }
                }
                
                return false;
            }
            return false;
        }

        public override void Iterate()
        {
            // On the ground, RunningSpeed blends from walk speed (0) to run speed (1); 0.5 lands
            // halfway. In the air the cap is always walk speed.
            float targetMaxSpeed = isOnGround && lastBodyWalkingOn != null
                ? GameConstants.PLAYER_WALK_SPEED + ((GameConstants.PLAYER_RUN_SPEED - GameConstants.PLAYER_WALK_SPEED) * RunningSpeed) : GameConstants.PLAYER_WALK_SPEED;
            JVector target = this.TargetVelocity * targetMaxSpeed;

            deltaVelocity = target - Body1.LinearVelocity;
            // Y is dropped so steering never fights gravity or jumps.
            deltaVelocity.Y = 0;

            if (!(deltaVelocity.LengthSquared() == 0.0f))
            {
                Body1.IsActive = true;
                if (isOnGround && lastBodyWalkingOn != null)
                {
                    // The impulse is a fraction of the velocity gap times mass, so heavier bodies
                    // respond alike. Ground and air use different inertia constants.
                    Body1.ApplyImpulse(deltaVelocity * Body1.Mass * 0.02f * GameConstants.PLAYER_MOVE_INERTIA);
                }
                else
                {
                    Body1.ApplyImpulse(deltaVelocity * Body1.Mass * 0.02f * GameConstants.PLAYER_MOVE_INERTIA_InAir);
                }
            }

            if(isOnGround == false)
            {
                JVector gravityDir = JVector.Normalize(GameManager.Scene.PhysicsSystem.Gravity);
                JVector doingDown = Body1.LinearVelocity;
                // With gravity straight down, this equals the absolute vertical speed.
                float gravityNess = new JVector(doingDown.X * gravityDir.X, doingDown.Y * gravityDir.Y, doingDown.Z * gravityDir.Z).Length();
                if(gravityNess < PlayerSnapDown_Threshold)
                {
                    Body1.LinearVelocity += PlayerSnapDown_Force * gravityDir;
                }
            }


            if (shouldIJump && !IsJumping)
            {
                Body1.IsActive = true;
                // An impulse of mass × jumpVelocity, so the upward velocity change is jumpVelocity
                // whatever the mass.
                Body1.ApplyImpulse(jumpVelocity * JVector.Up * Body1.Mass);
                if (bodyJumpingFrom != null && !bodyJumpingFrom.IsStatic)
                {
                    bodyJumpingFrom.IsActive = true;
                    // Pushes a movable body beneath down by the same impulse.
                    bodyJumpingFrom.ApplyImpulse(-1 * jumpVelocity * JVector.Up * Body1.Mass);
                }
                // Clearing the flag makes the impulse fire once. IsJumping then blocks re-queueing
                // until Update ends the jump.
                shouldIJump = false;
                IsJumping = true;
            }
        }
    }
}
