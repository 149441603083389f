/*
 * A block-sized marker in the scene, registered with the scene under an id. It draws through a
 * MarkerComp that is built lazily once MovableBlock is assigned, tinted with that block's palette
 * color. A magic marker also owns a cube renderer and a static box body, which start disabled.
 * MakeSolidBlock and restored logic state switch IsSolidBlock, and UpdateBodyState, run from
 * PrePhysics and SetPhysicsStates, enables or disables the body to match. WasUsedByMagic and
 * IsSolidBlock are the two booleans saved to and restored from the logic-state arrays.
 */
using System;

using QUARAREN;
using ProjectFluid.Util;

using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
    public class MarkerEntity : OrientedEntity
    {
        #region Constants
        public const int DRAWORDER = 1001;
        #endregion

        #region Fields
        public readonly int MarkerIndex;
        public readonly bool IsMagicMarker;
        public readonly int TextureIndex;

        /// <summary>
        /// Covers one block from the corner position; it is rebuilt whenever Position is set.
        /// </summary>
        protected BoundingBox boundingBox;

        private readonly SolidCubeComp singleCubeComp;
        private readonly StaticBodyComp singleCubeBodyComp;

        private MarkerComp markerDraw;

        /// <summary>
        /// Assigned from outside after construction. Until it is set, no marker drawing is created
        /// and GetColor cannot be used.
        /// </summary>
        public MovableBlockEntity MovableBlock;
        #endregion

        #region Logical Body State
        private bool _wasUsedByMagic;
        private bool _isSolidBlock;

        public bool WasUsedByMagic
        {
            get { return this._wasUsedByMagic; }
            private set { this._wasUsedByMagic = value; }
        }

        public bool IsSolidBlock
        {
            get { return this._isSolidBlock; }
            private set { this._isSolidBlock = value; }
        }
        #endregion

        #region Entity-Type-Booleans
        /// <summary>
        /// Only a magic marker that has become solid reports a collidable body; plain markers and
        /// non-solid magic markers do not.
        /// </summary>
        protected override bool _isCollidableBodyParent
        {
            get
            {
                return this.IsMagicMarker && this.IsSolidBlock;
            }
        }
        protected override EntityType _type
        {
            get
            {
                return EntityType.None;
            }
        }
        protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }
        protected override bool _isStatic
        {
            get
            {
                // Magic markers are static whether solid or not.
                return this.IsMagicMarker;
            }
        }
        protected override bool _causesCollisions
        {
            get
            {
                return this.IsMagicMarker && this.IsSolidBlock;
            }
        }
        #endregion

        public override Vector3 Position
        {
            get
            {
                return this._pos;
            }
            protected set
            {
                this._pos = value;
                // Scales the one-block extent by Scale; e.g. a Scale of 2 gives a two-block box
                // from the same corner.
                this.boundingBox = new BoundingBox(this._pos, this._pos + new Vector3(1, 1, 1) * (float)GameConstants.BlockSize * this.Scale);
            }
        }
        public void SetPos(Vector3 pos)
        {
            this.Position = pos;
        }

        public override BoundingBox BoundingBox
        {
            get
            {
                return this.boundingBox;
            }
        }

        public Vector3 GetColor()
        {
            // Indexes the palette with the movable block's color index, so MovableBlock must be
            // set.
            return MovableBlockEntity.ColorPalette[this.MovableBlock.ColorIndex];
        }

        public MarkerEntity(Vector3 _pos, FluidScene scene, string id, int markerIndex, bool isMagicMarker, int textureIndex)
            : base(_pos, scene, GameManager.EffectManager.Get("Marker"), 1, null, -1, -1)
        {
            // The initial box spans one BlockSize cube from the given corner.
            this.boundingBox = new BoundingBox(_pos, _pos + new Vector3(1, 1, 1) * GameConstants.BlockSize);
            this.MarkerIndex = markerIndex;
            this.IsMagicMarker = isMagicMarker;

            scene.RegisterEntityWithId(id, this);

            this.ActiveRenderStages = 4;
            this.DrawOrder = DRAWORDER;

            if (isMagicMarker)
            {
                this.singleCubeComp = new SolidCubeComp(this, textureIndex);
                this.singleCubeComp.Initialize();
                // The body's box is one block on each side, matching the drawn cube.
                this.singleCubeBodyComp = new StaticBodyComp(this, new Vector3(),
                    new BoxShape(JitterConvert.Convert(new Vector3((float)GameConstants.BlockSize))), GameConstants.MATERIAL_BLOCK_SURFACE);
                // Requested disabled before Initialize, so a fresh magic marker has no active body
                // until it becomes solid.
                this.singleCubeBodyComp.RequestEnabledStatusChange(false);
                this.singleCubeBodyComp.Initialize();
            }
            else
            {
                this.singleCubeComp = null;
                this.singleCubeBodyComp = null;
            }
        }

        public void OnUsedByMagic()
        {
            this.WasUsedByMagic = true;
        }

        /// <summary>
        /// Valid only on magic markers, where the cube renderer exists. The body is not enabled
        /// here; UpdateBodyState does that at the next PrePhysics.
        /// </summary>
        public void MakeSolidBlock(int blockTextureIndex)
        {
            this.IsSolidBlock = true;
            System.Diagnostics.Debug.Assert(this.singleCubeComp != null);
            this.singleCubeComp.SetTextureIndex(blockTextureIndex);
            this.ActiveRenderStages = RenderStage.DEFAULT_RENDERSTAGE | RenderStage.SHADOW_MAP;
        }

        public override void PrePhysics(float deltaSec)
        {
            // Syncs the body with IsSolidBlock before the component's own pre-physics step and the
            // base step run.
            this.UpdateBodyState();
            if (this.IsMagicMarker)
            {
                this.singleCubeBodyComp.PrePhysics(deltaSec);
            }
            base.PrePhysics(deltaSec);
        }

        private void UpdateBodyState()
        {
            if (!this.IsMagicMarker)
            {
                //never*
            }
            else
            {
                // Enables the body when the marker is solid but has no body, or disables it when
                // the marker is no longer solid. In both cases it calls the component's PrePhysics
                // with zero time right away, rather than waiting for the regular call.
                if (this.IsSolidBlock && this.singleCubeBodyComp.Body == null)
                {
                    this.singleCubeBodyComp.RequestEnabledStatusChange(true);
                    this.singleCubeBodyComp.PrePhysics(0);
                }
                else if (!this.IsSolidBlock && this.singleCubeBodyComp.Body != null)
                {
                    this.singleCubeBodyComp.RequestEnabledStatusChange(false);
                    this.singleCubeBodyComp.PrePhysics(0);
                }
            }
        }

        public void UnmakeSolidBlock()
        {
            System.Diagnostics.Debug.Assert(this.singleCubeComp != null);
        }

        public override void UpdateState(float deltaSec)
        {
            if (this.IsMagicMarker)
            {
                this.singleCubeBodyComp.Update(deltaSec);
            }
            base.UpdateState(deltaSec);
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            // Built on the first visualization update after MovableBlock is set, because its color
            // comes from that block.
            if (this.markerDraw == null && this.MovableBlock != null)
            {
                this.markerDraw = new MarkerComp(this, this.GetColor(), false);
                this.markerDraw.Initialize();
            }
            if (this.markerDraw != null)
            {
                this.markerDraw.Update(deltaSec);
            }

            if (this.IsMagicMarker && this.IsSolidBlock)
            {
                System.Diagnostics.Debug.Assert(this.singleCubeComp != null); //Marker has no texture defined, Is it correct ?
                this.singleCubeComp.Update(deltaSec);
            }
        }

        public override void Draw(float deltaSec, int stage, System.Collections.Generic.List<Entity> ents, int whoami)
        {
            // The solid cube is drawn only in the default and shadow-map stages, using the
            // effect's first pass; the marker itself is drawn afterwards by the base call.
            if ((stage == RenderStage.DEFAULT_RENDERSTAGE || stage == RenderStage.SHADOW_MAP) && IsMagicMarker && this.IsSolidBlock)
            {
                System.Diagnostics.Debug.Assert(this.singleCubeComp != null);
                Effect effect = this.singleCubeComp.OnBeginDraw(stage, false);
                EffectPass pass = effect.CurrentTechnique.Passes[0];
                pass.Apply();
                this.singleCubeComp.DrawGeometry(stage, pass);
            }
            base.Draw(deltaSec, stage, ents, whoami);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Relies on markerDraw existing; OnBeginDraw returns null until it does.
            this.markerDraw.DrawGeometry(stage, pass);
        }
        protected override Effect OnBeginDraw(int stage)
        {
            if (this.markerDraw == null)
            {
                return null;
            }
            return this.markerDraw.OnBeginDraw(stage);
        }

        public override string ToString()
        {
            return "Marker" + base.ToString() + " Index=" + this.MarkerIndex;
        }

        #region Logical State
        protected override short GetBoolLogicStateCount()
        {
            // Two boolean slots: WasUsedByMagic at the offset and IsSolidBlock at offset + 1.
            // SaveLogicStates and SetLogicStates must keep the same order.
            return 2;
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            boolStates[boolOffset] = this.WasUsedByMagic;
            boolStates[boolOffset + 1] = this.IsSolidBlock;
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetPhysicsStates(float frame2Weight, bool[] boolStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // Brings the body in line with the restored IsSolidBlock before the base applies the
            // physics state.
            this.UpdateBodyState();
            base.SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // The two stored frames are merged without weighting: used-by-magic if either frame
            // says so, solid only if both do. E.g. solid in frame 1 but not in frame 2 gives not
            // solid.
            this.WasUsedByMagic = boolStates[boolOffsetF1] || boolStates[boolOffsetF2];
            bool newSolidBlock = boolStates[boolOffsetF1 + 1] && boolStates[boolOffsetF2 + 1];
            // Render stages follow the transition: becoming solid adds the shadow-map stage, and
            // leaving the solid state drops back to the default stage only.
            if (newSolidBlock && !this.IsSolidBlock)
            {
                System.Diagnostics.Debug.Assert(this.singleCubeComp != null);
                if (this.singleCubeComp != null)
                {
                    this.ActiveRenderStages = RenderStage.DEFAULT_RENDERSTAGE | RenderStage.SHADOW_MAP;
                }
            }
            else if (!newSolidBlock && this.IsSolidBlock)
            {
                this.ActiveRenderStages = RenderStage.DEFAULT_RENDERSTAGE;
            }
            this.IsSolidBlock = newSolidBlock;
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
        #endregion
    }
}
