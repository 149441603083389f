/*
 * Models a solid block that switches between its original cell and the position of a target entity
 * found by ID, with a timed fade around each switch. SetTargetState records the requested flag and
 * plays sounds. UpdateVisualization watches that flag for changes, runs a one-second countdown and
 * then calls SetState. SetState moves the block, swaps which of its two static bodies is enabled,
 * wakes nearby dynamic entities and refreshes the octree and zones. A second countdown then fades
 * the block in, and OnBeginDraw turns both countdowns into the alpha of the translucent stage 32.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;
using Jitter.Collision.Shapes;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
    public class MovableBlockEntity : SolidBlockEntity
    {
        public const int DRAWORDER = 1101;
        public const float TRANSITION_TIME = 1f;
        public const float ALPHA_START_VALUE = 0.5f;
        public readonly string TargetID;
        public readonly Vector3 OriginalPos;
        /// <summary>
        /// Shared palette indexed by ColorIndex; the translucent stage draws five times the chosen
        /// colour.
        /// </summary>
        public static Vector3[] ColorPalette = new Vector3[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(1, 1, 0), new Vector3(0, 1, 1) };
        public readonly int ColorIndex;
        /// <summary>
        /// Body A is enabled while State is false; body B is enabled only when State is true and
        /// the target is resolved.
        /// </summary>
        private StaticBodyComp bodyCompA;
        private StaticBodyComp bodyCompB;
        /// <summary>
        /// Counts down from TRANSITION_TIME before a pending state change; a value below zero means
        /// no change is pending.
        /// </summary>
        private float transitionTimer;
        /// <summary>
        /// Counts down from TRANSITION_TIME after SetState has moved the block, driving the
        /// fade-in.
        /// </summary>
        private float transitionReverseTimer;
        private Effect currentEffect;
        private float absTime;
        /// <summary>
        /// FlagState as seen on the previous UpdateVisualization, used to detect a change.
        /// </summary>
        private bool lastTriggerState;

        public Vector3 TargetPos {get; private set;}
        public bool TargetResolved {get; private set;}
        public MarkerEntity TargetMarker {get; private set;}
        public bool State {get; private set;} //wheter to keep the entities position, or to place it into the targeted position
        public bool FlagState {get; private set;} //NOT THE SAME AS TRIGGERED Wheter the trigger requires a change of the State

        protected override EntityType _type
        {
            get
            {
                return EntityType.MovableBlockEntity;
            }
        }

        protected override bool _isStatic
        {
            get
            {
                return false;
            }
        }
         protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }
       
        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            protected set
            {
                dirtyTransform = true;
                _pos = value;
                // The bounding box is rebuilt on every move and spans from the position to the
                // position plus BlockSize times Scale on each axis.
                boundingBox = new BoundingBox(_pos, _pos + new Vector3((float)GameConstants.BlockSize) * Scale);
            }
        }

        public Vector3 GetColor() { return ColorPalette[ColorIndex]; }

        public MovableBlockEntity(Vector3 pos, FluidScene scene, short blockID, string ID, string _TargetID, Effect e = null, int _OcclusionBodyRef = -1, int _ColorIndex = 0, int _TextureIndex = 0)
            : base(pos, scene, blockID, e, _OcclusionBodyRef, _TextureIndex, false, null)
        {
            OriginalPos = pos;
            TargetID = _TargetID;
            currentEffect = GameManager.EffectManager.Get("MovableBlock");
            State = false;
            // Wraps the index into the five colours; for example 7 becomes 2.
            ColorIndex = _ColorIndex % ColorPalette.Length;

            // Both timers start below zero, so no transition is shown at first.
            transitionReverseTimer = -1;
            transitionTimer = -1;
            scene.RegisterEntityWithId(ID, this);


            bodyCompA = new StaticBodyComp(this,
                Vector3.Zero,
                new BoxShape(JitterConvert.Convert(new Vector3(1, 1, 1))),
                GameConstants.MATERIAL_BLOCK_SURFACE);
            bodyCompB = new StaticBodyComp(this,
                Vector3.Zero,
                new BoxShape(JitterConvert.Convert(new Vector3(1, 1, 1))),
                GameConstants.MATERIAL_BLOCK_SURFACE);
            // Only body A collides at the start, matching State false.
            bodyCompB.RequestEnabledStatusChange(false);
        }


        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            //do not draw to shadow map!
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // The target is looked up here; an empty TargetID or an unknown ID leaves
            // TargetResolved false, and SetState then never moves the block.
            if (!TargetResolved)
            {
                Entity e;
                if (TargetID != "" && scene.TryGetFirstEntityWithId(TargetID, out e))
                {
                    TargetPos = e.Position;
                    TargetMarker = e as MarkerEntity;
                    // A marker target gets a link back to this block.
                    if (TargetMarker != null) { TargetMarker.MovableBlock = this; }
                    TargetResolved = true;
                }
                else
                {
                    TargetResolved = false;
                }
            }
        }

        public override void UpdateVisualization(float deltaSec)
        {
            bodyCompA.Update(deltaSec);
            bodyCompB.Update(deltaSec);

            // A change of FlagState starts the countdown. A change while the countdown is running
            // cancels it instead; State has not changed yet, so the SetState call that follows
            // does nothing, and quick toggling leaves the block where it was.
            if (FlagState)
            {
                if (!lastTriggerState)
                {
                    if (transitionTimer > 0)
                    {
                        transitionTimer = -1;
                    }
                    else
                    {
                        transitionTimer = TRANSITION_TIME;
                        transitionReverseTimer = -1;
                    }
                }
                // SetState runs only once the countdown is at or below zero; the check comes
                // before this frame's decrement, so the move happens on the update after the timer
                // expires.
                if (transitionTimer <= 0) { SetState(true); }
                lastTriggerState = true;
            }
            else
            {
                if (lastTriggerState)
                {
                    if (transitionTimer > 0)
                    {
                        transitionTimer = -1;
                    }
                    else
                    {
                        transitionTimer = TRANSITION_TIME;
                        transitionReverseTimer = -1;
                    }
                }
                if (transitionTimer <= 0) { SetState(false); }
                lastTriggerState = false;
            }

            base.UpdateVisualization(deltaSec);

            absTime += deltaSec;
            // Absolute values keep both timers counting down even for a negative delta.
            transitionTimer -= Math.Abs(deltaSec);
            transitionReverseTimer -= Math.Abs(deltaSec);

            // While either timer is at or above zero, only the translucent stage 32 is drawn; a
            // block whose State is true without a resolved target is not drawn at all.
            if (TargetResolved || !State)
            {
                if (transitionTimer >= 0 || transitionReverseTimer >= 0)
                {
                    ActiveRenderStages = 32;
                }
                else
                {
                    ActiveRenderStages = StandardGeometryMesh.DRAW_STANDARD | StandardGeometryMesh.DRAW_ZBUFFER;
                }
            }
            else
            {
                ActiveRenderStages = 0;
            }
        }

        public void SetTargetState(bool s)
        {
            FlagState = s;
            // The sounds follow the current State, not the new flag: with State false, the
            // disappear cue plays at OriginalPos and the appear cue at TargetPos.
            if (State)
            {
                GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.BlockAppear, OriginalPos, Vector3.Forward, Vector3.Up, 1.0f, 0, false);
                GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.BlockDisappear, TargetPos, Vector3.Forward, Vector3.Up, 1.0f, 0, false);
            }
            else
            {
                GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.BlockDisappear, OriginalPos, Vector3.Forward, Vector3.Up, 1.0f, 0, false);
                GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.BlockAppear, TargetPos, Vector3.Forward, Vector3.Up, 1.0f, 0, false);
            }
        }

        protected void SetState(bool s)
        {
            if (State == s) { return; }

            //wakeup entities that span between the two positions
            List<Entity> entities = GameManager.Scene.GetDynamicEntitiesInRadius(s ? OriginalPos : TargetPos, GameConstants.BlockSize * 2, EntityType.All);
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].WakeUp();
            }
            // Starts the fade-in at the new position.
            transitionReverseTimer = TRANSITION_TIME;

            State = s;
            // Body A is turned off whenever State becomes true, even without a resolved target;
            // the move and body B follow only a resolved target.
            bodyCompA.RequestEnabledStatusChange(!s); 

            if (TargetResolved)
            {
                Position = s ? TargetPos : OriginalPos;
                bodyCompB.RequestEnabledStatusChange(s);
            }
            // The octree and zones are refreshed after the move, so spatial queries see the new
            // position.
            UpdateEntityOctreeEntries();

            UpdateZones();
        }


        #region Physics
        public override void InitializePhysics()
        {
            base.InitializePhysics();
            bodyCompA.PrePhysics(0.0f);
            bodyCompB.PrePhysics(0.0f);
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyCompA.PrePhysics(deltaSec);
            bodyCompB.PrePhysics(deltaSec);
        }
        #endregion

        protected override Effect OnBeginDraw(int stage, bool instanced)
        {
            if (stage == 32)
            {
                Debug.Assert(!instanced);

                Effect activeEffect = currentEffect;

                float a;
                // After a move, a rises from 0 to 1 as transitionReverseTimer runs down; otherwise
                // a falls from 1 to 0 with transitionTimer. For example, transitionReverseTimer
                // 0.25 gives a = 0.75, and 0.375 after the scaling below.
                if (transitionReverseTimer > 0)
                {
                    a = 1 - (transitionReverseTimer / TRANSITION_TIME);
                }
                else
                {
                    a = transitionTimer / TRANSITION_TIME;
                }

                // ALPHA_START_VALUE caps the alpha at 0.5.
                a *= ALPHA_START_VALUE;

                activeEffect.Parameters["COLOR_ALPHA"].SetValue(new Vector4(5 * ColorPalette[ColorIndex], a));

                EffectParameters.SetupStandardEffectParameters(activeEffect, Transform);
                return activeEffect;
            }
            else
            {
                return base.OnBeginDraw(stage, instanced);
            }
        }
    }
}
