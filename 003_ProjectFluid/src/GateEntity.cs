/*
 * Draws a gate as a scrolling refractive plane plus, for sideways directions only, a rusty
 * bump-mapped border mesh. The constructor fixes the size, orientation and bounding box and picks
 * a random distortion direction. UpdateVisualization advances the UV scroll and lazily builds a
 * plane mesh that all gates share. At draw time, OnBeginDraw and DrawGeometry split by render
 * stage: the normal stage draws the border with the bump effect, and the refraction stage draws
 * the shared plane with the gate effect over the scene texture.
 */
namespace ProjectFluid
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class GateEntity : OrientedEntity
    {
        /// <summary>
        /// Indexed by the block quality level; a level of 2 with tangents present gives
        /// "Technique_High_TanIn".
        /// </summary>
        protected static string[] BlockTechniques = new string[] { "Technique_Low", "Technique_Medium", "Technique_High" };
        public readonly float ScaleX;
        public readonly float ScaleY;
        public readonly Direction Dir;
        private Effect bumpEffect;
        private EffectMeshComp effectMesh;
        private Texture2D borderColorMap;
        private Texture2D borderNormalMap;
        public const int DRAWORDER = 0x3e9;
        private readonly BoundingBox boundingBox;
        private float moveSpeed;
        private float absTime;
        private Vector2 distortionDirection;
        /// <summary>
        /// Static and shared by every gate, so the plane is built once and only when it is still
        /// null.
        /// </summary>
        private static VertexBuffer verts;
        private static IndexBuffer indices;

        public GateEntity(Vector3 pos, FluidScene scene, Direction _Dir = Direction.FORWARD) : base(pos, scene, GameManager.EffectManager.Get("Gate"), 1f, null, -1, -1, null)
        {
            this.ScaleX = 1.5f;
            this.ScaleY = 2.4f;
            this.moveSpeed = 0.1f;
            // The Y extent is a fixed 0.4, while ScaleX and ScaleY map to the X and Z axes before
            // rotation.
            Vector3 scale = new Vector3(this.ScaleX, 0.4f, this.ScaleY);
            base.Orientation = GeoUtils.DirectionMatrix(_Dir);
            scale = Vector3.TransformNormal(scale, base.Orientation);
            // The box spans pos to pos plus the rotated scale, so a rotation can flip an axis
            // negative; the corners are sorted into min and max.
            this.boundingBox = new BoundingBox(Vector3.Min(pos, pos + scale), Vector3.Max(pos, pos + scale));
            base.ActiveRenderStages = Renderer.RS_NORMAL | Renderer.RS_REFRACT_POST;
            this.bumpEffect = GameManager.EffectManager.Get("SolidBumpEffect");
            this.Dir = _Dir;
            // Each gate scrolls its distortion in its own random direction.
            this.distortionDirection = GeoUtils.RandomVec2();
            // Gates facing up or down get no border mesh, so effectMesh and both border textures
            // stay null and every later use checks for null.
            if ((this.Dir != Direction.DOWN) && (this.Dir != Direction.UP))
            {
                this.effectMesh = new EffectMeshComp(this, "gate_border", 0, 0);
                this.borderColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_b", null);
                this.borderNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_nm", null);
            }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            if (this.effectMesh != null)
            {
                this.effectMesh.Initialize();
            }
        }

        protected static void CreateMesh()
        {
            GeoUtils.CreatePlane(out verts, out indices);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // The normal stage draws only the border mesh, and every other stage draws the shared
            // plane.
            if (stage == Renderer.RS_NORMAL)
            {
                if (this.effectMesh != null)
                {
                    this.effectMesh.DrawGeometry(stage, pass);
                }
            }
            else
            {
                GraphicsDevice gdev = GameManager.GraphicsDevice;
                gdev.SetVertexBuffer(verts);
                gdev.Indices = indices;
                // Draws a triangle list with one triangle per three indices, for example 6 indices
                // give 2 triangles.
                gdev.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, verts.VertexCount, 0, indices.IndexCount / 3);
                GameManager.Renderer.PushDrawCall();
            }
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // The shadow pass binds the scaled plane Transform as the world matrix and uses the
            // first pass of the given effect.
            defaultEffect.Parameters["W"].SetValue(this.Transform);
            EffectPass currentTechniquePass = defaultEffect.CurrentTechnique.Passes[0];
            currentTechniquePass.Apply();
            // Shadows use only the border mesh, so gates without one cast none.
            this.DrawGeometry(Renderer.RS_NORMAL, currentTechniquePass);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            Effect effect = base.effect;
            if (stage == Renderer.RS_ZPRE)
            {
                return null;
            }
            if (stage == Renderer.RS_NORMAL)
            {
                // The normal stage swaps in the bump effect and positions the border with
                // EffectMeshTransform rather than Transform.
                effect = this.bumpEffect;
                string str = BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
                effect.CurrentTechnique = effect.Techniques[str + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];
                effect.Parameters["COLORTEX"].SetValue(this.borderColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(this.borderNormalMap);
                EffectParameters.SetupStandardEffectParameters(effect, this.EffectMeshTransform);
                return effect;
            }
            if (stage == Renderer.RS_REFRACT_POST)
            {
                // The refraction stage samples the cached "RefractionSource" target and shifts it
                // by the current UVOffset.
                RenderTarget2D target = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                effect.Parameters["SCENETEX"].SetValue(target);
                effect.Parameters["UV_OFFSET"].SetValue(this.UVOffset);
            }
            // The refraction stage and any other stage fall through to the standard parameters
            // with the scaled Transform.
            EffectParameters.SetupStandardEffectParameters(effect, this.Transform);
            return effect;
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            this.absTime += deltaSec;
            // The offset grows linearly with time; after 10 s with direction (1, 0) and speed 0.1
            // it is (1, 0).
            this.UVOffset = ((this.absTime * this.distortionDirection) * this.moveSpeed);
            if (this.effectMesh != null)
            {
                this.effectMesh.Update(deltaSec);
            }
            // The shared plane is created on the first update, so the refraction draw depends on
            // at least one update having run.
            if (verts == null)
            {
                CreateMesh();
            }
        }

        protected override EntityType _type =>
            EntityType.None;

        protected override bool _needUpdate =>
            true;

        protected override bool _isStatic =>
            false;

        protected override bool _causesCollisions =>
            false;

        protected override bool _isCollidableBodyParent =>
            false;

        public override Matrix Transform
        {
            get
            {
                // Scales X by ScaleX and Z by ScaleY, then rotates by the orientation.
                Matrix mat = Matrix.Identity;
                mat.M11 = this.ScaleX;
                mat.M33 = this.ScaleY;
                mat *= base.Orientation;
                Vector3 position = base.Position;
                // The translation is written straight into the fourth row after the rotation, so
                // the position itself is not rotated.
                mat.M41 = position.X;
                mat.M42 = position.Y;
                mat.M43 = position.Z;
                return mat;
            }
        }

        public Matrix EffectMeshTransform
        {
            get
            {
                // The border mesh is turned 90° about X before orienting, and it gets no scaling.
                Matrix mat = Matrix.CreateRotationX(MathHelper.PiOver2);
                mat *= base.Orientation;
                Vector3 position = base.Position;
                mat.M41 = position.X;
                mat.M42 = position.Y;
                mat.M43 = position.Z;
                return mat;
            }
        }

        public float EffectMovementSpeed
        {
            get => 
                this.moveSpeed;
            set => 
                this.moveSpeed = value;
        }

        public override BoundingBox BoundingBox =>
            this.boundingBox;

        public Vector2 UVOffset { get; private set; }
    }
}
