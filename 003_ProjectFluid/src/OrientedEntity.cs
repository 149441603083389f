using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Jitter.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Entity that has position, scale and orientation
    /// </summary>
    public abstract class OrientedEntity : Entity
    {
        /// <summary> The position (is representend internally in this class to allow setter and getter separation) </summary>
        protected Vector3 _pos;
        /// <summary> the scale </summary>
        protected float scale;
        /// <summary> The orientation </summary>
        protected Matrix orient;
        /// <summary> The effect used for rendering (can be null if reused from other Entities ) </summary>
        protected Microsoft.Xna.Framework.Graphics.Effect effect;
        /// <summary> Effect to use when drawing the z prepass </summary>
        protected Microsoft.Xna.Framework.Graphics.Effect zpre;

        /// <summary> Associated block id </summary>
        public readonly short BlockID;

        /// <summary>Access to position of this entity</summary>
        public override Vector3 Position
        {
            get { return this._pos; }
            // The setter writes the backing field so that subclasses can read _pos directly even
            // when they override the setter.
            protected set { this._pos = value; }
        }
        public override Vector3 Center
        {
            get 
            { 
                var bb = this.BoundingBox;
                // Adds half of the box extent to the box's minimum corner, so Center is the real
                // middle even when Position is elsewhere. WeaponSpawnEntity
                // moves Position one block away from its box minimum.
                return bb.Min + (bb.Max - bb.Min) * 0.5f;
            }
        }

        /// <summary> Scale of this entity </summary>
        public virtual float Scale { get { return this.scale; } set { this.scale = value; } }

        /// <summary> Orientation of the entity as a 3x3 matrix </summary>
        public virtual Matrix Orientation { get { return this.orient; } protected set { this.orient = value; } }

        /// <summary> Transformation matrix (includes orientation, scale and position) </summary>
        public virtual Matrix Transform
        {
            // Scales only the 3x3 rotation rows, then adds the position to the translation row,
            // matching XNA's row-vector layout. If the orientation carries its own translation,
            // the position is added on top of it.
            get
            {
                Matrix m = this.Orientation;
                float s= this.Scale;
                m.M11 *= s;
                m.M12 *= s;
                m.M13 *= s;
                m.M21 *= s; 
                m.M22 *= s;
                m.M23 *= s; 
                m.M31 *= s; 
                m.M32 *= s; 
                m.M33 *= s;
                var p = Position;

                m.M41 += p.X;   
                m.M42 += p.Y;   
                m.M43 += p.Z;
                return m;
            }
        }

        /// <summary> Returns the forward direction </summary>
        public override Vector3 Forward { get { return Orientation.Forward; } }
        /// <summary> Returns the up direction </summary>
        public override Vector3 Up { get { return Orientation.Up; } }


        public OrientedEntity(Vector3 pos, FluidScene scene, Microsoft.Xna.Framework.Graphics.Effect e = null,
            float scale = 1, Matrix? orientation = null, int _OcclusionBodyRef = -1, short blockID = -1, string id = null)
            : base(scene, pos, _OcclusionBodyRef, id)
        {
            // constructed  first 
            this._pos =  pos;
            this.scale = scale;
            // A null orientation becomes Identity, so Forward and Up always have a defined value.
            this.orient = orientation ?? Matrix.Identity;
            this.effect = e;
            this.BlockID = blockID;
        }

        /// <summary> Draws the basic xna shape </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            // Entities built with a null effect, such as WeaponSpawnEntity, draw nothing here in
            // any stage.
            if (effect == null) 
                return;
            Microsoft.Xna.Framework.Graphics.Effect eff = this.OnBeginDraw(stage); // set effect parameters

            if (eff == null)
                return;

            // Only the first pass of the current technique is used; any further passes are
            // ignored.
            EffectPass pass = eff.CurrentTechnique.Passes[0];
            pass.Apply();

            this.DrawGeometry(stage, pass);

            OnEndDraw(stage);
        }
        /// <summary> Called after effector has been applied by Draw (includes applying pass) </summary>
        protected virtual void DrawGeometry(int stage, Microsoft.Xna.Framework.Graphics.EffectPass pass)
        {
        }
        /// <summary> Called before effector is applied by Draw </summary>
        protected virtual Microsoft.Xna.Framework.Graphics.Effect OnBeginDraw(int stage)
        {
            Microsoft.Xna.Framework.Graphics.Effect eff = this.effect;
            // Stage 1 is the z prepass and uses zpre, which is never assigned here; when zpre is
            // null, Draw returns before applying any pass.
            if (stage == 1)
                eff = this.zpre;
            EffectParameters.SetupStandardEffectParameters(eff, this.Transform);
            return eff;
        }
        /// <summary> Called by Draw, after rendering has been completed.</summary>
        protected virtual void OnEndDraw(int stage)
        {
        }


        #region some default entity method implementations

        public override string ToString()
        {
            return base.ToString() + " BlockID: " + BlockID.ToString();
        }

        #endregion
    }
}
