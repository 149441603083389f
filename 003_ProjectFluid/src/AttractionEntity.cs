/*
 * Counts how long the current player stays within a set distance of a box in the scene, and once
 * that time passes a threshold it fires a configured event. For the magic event it links a
 * thunderbolt from the scene's magic entity to the player, adds a timed sharpening layer and turns
 * the player to face the magic entity. Draw adds up the watch time each frame, and UpdateState
 * checks it, fires and resets it. UpdateState also runs two countdowns: one ends the thunderbolt,
 * the other blocks further counting. Starting and ending the effect each record the opposite call
 * on the scene's undo stack.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using SysMath = System.Math;

namespace ProjectFluid
{
    /// <summary>
    /// Allows the spawning of an object in the scene
    /// when the player observes the attractionpoint from
    /// 3rd person view for a certain amount of time.
    /// Think of: camera distant focus physics objects
    /// </summary>
    public class AttractionEntity : OrientedEntity
    {
        public const int DRAWORDER = 919;
        /// <summary>
        /// Seconds after the magic event fires during which Draw stops adding watch time;
        /// UpdateState counts it down.
        /// </summary>
        public const float MAGIC_COOLDOWN = 8;
        /// <summary>
        /// Seconds the thunderbolt stays linked before UpdateState ends it; also the duration
        /// passed to the sharpening post-effect layer.
        /// </summary>
        public const float THUNDERBOLT_TIME = 3;

        /// <summary>
        /// Chosen per instance in the constructor and dispatched by FireEvent once the watch time
        /// exceeds Time.
        /// </summary>
        public enum AttractionEvent
        {
            CallMagic,
            PushAchievement,
        }
        
        /// <summary>
        /// BoundingBox of the location point
        /// </summary>
        private readonly BoundingBox boundingBox;

        /// <summary>
        /// Center of the BoundingBox
        /// </summary>
        private Vector3 center;

        /// <summary>
        /// Max distance the player can be away from this entity to trigger an event.
        /// </summary>
        public readonly float MinDistance;

        /// <summary>
        /// Time the player has to "focus" on to the object before the event
        /// is triggered.
        /// </summary>
        public readonly float Time;

        public readonly AttractionEvent Action;

        /// <summary>
        /// AchievementID, if eventType is pushAchievement
        /// </summary>
        public readonly int AchievementID;

        /// <summary>
        /// Square of MinDistance, so Draw can compare squared lengths without a square root; for
        /// MinDistance 5 this is 25, and a player 4 units away (16) counts as in range.
        /// </summary>
        private readonly float minDistanceSqr;

        /// <summary>
        /// Time the player has already spent watching this object
        /// </summary>
        private float attractionTime;
        /// <summary>
        /// Remaining cooldown in seconds; while it is above zero, Draw leaves the watch time
        /// untouched.
        /// </summary>
        private float cooldownTTL;
        /// <summary>
        /// Remaining thunderbolt time in seconds; EndMagicAttraction is called once UpdateState
        /// takes it below zero.
        /// </summary>
        private float thunderboltTTL;

        /// <summary>
        /// The entity is updated every frame, is not static and takes no part in collisions.
        /// </summary>
        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            // Assigning the position through this property throws; the box and center are fixed in
            // the constructor.
            protected set
            {
                throw new Exception("AttractionEntity is immovable");
            }
        }

        public override Vector3 Center
        {
            get { return center; }
        }

        /// <summary>
        /// The box spans pos to pos + dim and the center is its midpoint, e.g. pos (0,0,0) and dim
        /// (2,4,2) give center (1,2,1). Only the PostGBuffer render stage is enabled, which Draw
        /// asserts.
        /// </summary>
        public AttractionEntity(Vector3 pos, FluidScene scene, Vector3 dim, AttractionEvent _Action, float _MinDistance, float _Time, int _AchievementID = -1)
            : base(pos, scene)
        {
            MinDistance = _MinDistance;
            minDistanceSqr = _MinDistance * _MinDistance;
            Time = _Time;
            Action = _Action;
            AchievementID = _AchievementID;
            boundingBox = new BoundingBox(pos, pos + dim);
            center = pos + dim * .5f;
            ActiveRenderStages = RenderStages.PostGBuffer;
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect) { }

        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);
        }

        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            // Update your entity behaviour here.

            if (attractionTime > Time)
            {
                FireEvent();
                ResetAttraction();
            }

            // Counts the thunderbolt down only while it is active; crossing below zero ends the
            // effect, and EndMagicAttraction then sets the countdown to 0.
            if (thunderboltTTL > 0)
            {
                thunderboltTTL -= deltaSec;

                if (thunderboltTTL < 0)
                {
                    EndMagicAttraction();
                }
            }

            if (cooldownTTL > 0)
                cooldownTTL -= deltaSec;
            
            
        }

        /// <summary>
        /// Watch time is added here rather than in UpdateState, using the draw delta; it only grows
        /// while the cooldown is over and a current player exists.
        /// </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            base.Draw(deltaSec, stage, ents, whoami);
            Debug.Assert(stage == RenderStages.PostGBuffer);

            // IGNORE dT AFTER SCENE REVERSE - SUPER UGLY MODE
            if (scene.TimeReverse)
            {
                
            }
            else
            {
                if (cooldownTTL > 0)
                    return;

                PlayerEntity cp = GameManager.Scene.CurrentPlayer;
                if (cp == null)
                    return;

                // Leaving the range resets the time to zero, so the player has to stay near
                // without a break; time does not carry over between visits.
                if ((this.Center - cp.Center).LengthSquared() > minDistanceSqr)
                {
                    ResetAttraction();
                }
                else
                    attractionTime += deltaSec;


            }
        }

        private void ResetAttraction()
        {
            attractionTime = 0;
        }

        /// <summary>
        /// Runs the action chosen in the constructor; a value outside the enum reaches the failing
        /// assert.
        /// </summary>
        private void FireEvent()
        {
            switch (Action)
            {
                case AttractionEvent.CallMagic:
                    StartMagicAttraction();
                    break;
                case AttractionEvent.PushAchievement:
                    Debug.Assert(AchievementID != -1);
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
        }

        /// <summary>
        /// Reads pitch, yaw and roll from a rotation matrix, with yaw taken from asin(M13), and
        /// returns only pitch in X and yaw in Y. The outer branches cover M13 at or beyond +1 or
        /// -1, where asin reaches its limit and yaw and roll can't be told apart; there yaw is
        /// fixed at ±π/2, roll at 0, and pitch comes from M21 and M22. For the identity matrix
        /// every angle is 0.
        /// </summary>
        static Vector2 DecomposeMatrixIntoXYEuler(Matrix m)
        {
            const float PI2 = (float)SysMath.PI / 2;
            float pitch, yaw, roll;

            if (m.M13 < 1)
            {
                if (m.M13 > -1)
                {
                    yaw = (float)System.Math.Asin(m.M13);
                    pitch = (float)System.Math.Atan2(-m.M23, m.M33);
                    roll = (float)System.Math.Atan2(-m.M12, m.M11);
                }
                else
                {
                    yaw = -PI2;
                    pitch = -(float)System.Math.Atan2(m.M21, m.M22);
                    roll = 0;
                }
            }
            else
            {
                // m[0][2] == +1
                yaw = PI2;
                pitch = (float)System.Math.Atan2(m.M21, m.M22);
                roll = 0;
            }

            Debug.Assert(roll == 0);
            return new Vector2(pitch, yaw);
        }

        /// <summary>
        /// Looks the magic entity up by id on each call and returns before any effect if there is
        /// none, so no timers or cooldown start. With undo true it replays only the sound, effect
        /// layer and thunderbolt, and leaves the undo stack, view and timers alone; this is the
        /// path taken when an end is undone.
        /// </summary>
        private void StartMagicAttraction(bool undo = false)
        {
            UndoDelegate undodlg = null;
            PlayerEntity player = GameManager.Scene.CurrentPlayer;
            Debug.Assert(player != null);

            // set sync
            IMagicEntity magicE = scene.GetFirstEntityWithId(WorkerMagicEntity.MAGIC_ENTITY_ID) as IMagicEntity;

            if (magicE == null)
                return;

            // set cinematic post fx
            GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.Sharpening,
                new TimedPostEffectLayer(1.2f, THUNDERBOLT_TIME, true, true, true));
            
            // play spark sound
            magicE.QuickplaySparkSound(pitch: 1.5f);

            // set thunderbolt to player
            magicE.ThunderboltToPlayer(doit: true);

            // reverse thunterbolt
            if (!undo)
            {
                // Records a delegate that ends the effect with undo true, so undoing does not
                // record again.
                GameManager.Scene.Undo.Record(undodlg ?? (
                    undodlg = delegate { EndMagicAttraction(true); }
                ));

                // set player view direction
                Vector3 viewDir = magicE.Center - player.Center;
                viewDir.Normalize();
                // Builds a world matrix facing the magic entity and takes its angles; X and Y are
                // then swapped so the look rotation receives yaw first and pitch second.
                Vector2 viewDirYawPitch = DecomposeMatrixIntoXYEuler(
                    Matrix.CreateWorld(Vector3.Zero, viewDir, Vector3.UnitY));
                float pitch = viewDirYawPitch.X;
                viewDirYawPitch.X = viewDirYawPitch.Y;
                viewDirYawPitch.Y = pitch;
                player.SetPlayerLookRotation(viewDirYawPitch);
                
                // start activation ttl and cooldown
                thunderboltTTL = THUNDERBOLT_TIME;
                cooldownTTL = MAGIC_COOLDOWN;
            }
        }

        /// <summary>
        /// Also returns early when the magic entity is missing. With undo false it records a
        /// delegate that restarts the effect with undo true, then clears the thunderbolt countdown
        /// so UpdateState stops counting it; with undo true the countdown is left as it is.
        /// </summary>
        private void EndMagicAttraction(bool undo = false)
        {
            UndoDelegate undodlg = null;
            // unset sync
            IMagicEntity magicE = scene.GetFirstEntityWithId(WorkerMagicEntity.MAGIC_ENTITY_ID) as IMagicEntity;

            if (magicE == null)
                return;

            // unset thunderbolt to player
            magicE.ThunderboltToPlayer(doit: false);

            // update pitch
            magicE.ExtraSoundPitch = 0;

            // reverse thunterbolt
            if (!undo)
            {
                GameManager.Scene.Undo.Record(undodlg ?? (
                    undodlg = delegate { StartMagicAttraction(true); }
                ));

                // disable ttl
                thunderboltTTL = 0;
            }
        }
    }
}
