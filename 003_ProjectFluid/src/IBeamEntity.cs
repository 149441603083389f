/*
 * Builds a static beam block that stretches along one axis over batchSize blocks and draws it
 * through an effect mesh. The constructor folds the direction onto forward, right or up, scales
 * the bounding box and orientation along that axis, and loads the border textures.
 * InitializeEntity sets up the mesh, so it has to run before drawing. For each draw stage,
 * OnBeginDraw first picks the technique and sets USCALE, then DrawGeometry hands the z-prepass and
 * standard stages to the mesh. The shadow pass instead uses the effect the caller passes in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using Microsoft.Xna.Framework.GamerServices;
using Jitter.Dynamics;


namespace ProjectFluid
{
    public class IBeamEntity : OrientedEntity
    {
        public const int DRAWORDER = 999;

        public Direction Dir;
        protected BoundingBox boundingBox;
        /// <summary>
        /// Number of blocks the beam spans along its axis; it scales the bounding box and
        /// orientation, and is sent to the shader as USCALE.
        /// </summary>
        private uint batchSize;
        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;
        protected EffectMeshComp effectMesh;

        protected override EntityType _type
        {
            get { return EntityType.None; }
        }
        protected override bool _needUpdate
        {
            get { return false; }
        }
        protected override bool _isStatic
        {
            get { return true; }
        }
        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }
        protected override bool _causesCollisions
        {
            get { return true; }
        }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }
        public IBeamEntity(Vector3 pos, FluidScene scene, Direction _Dir = Direction.FORWARD, uint _batchSize = 1, Effect eSolid = null)
            : base(pos, scene, eSolid ?? GameManager.EffectManager.Get("IBeam"), 1, null, -1, -1, null)
        {
            batchSize = _batchSize;
            DrawOrder = DRAWORDER;

            // Opposite directions give the same beam, so only forward, right and up remain, and
            // the switch below handles each of them.
            if (_Dir == Direction.BACKWARD) { _Dir = Direction.FORWARD; }
            else if (_Dir == Direction.LEFT) { _Dir = Direction.RIGHT; }
            else if (_Dir == Direction.DOWN) { _Dir = Direction.UP; }
            Dir = _Dir;
            Vector3 scale = Vector3.One;
            // Stretches one axis by batchSize; for example FORWARD with batchSize 3 gives scale
            // (1,1,3), so the bounding box runs three blocks along Z from pos.
            switch (Dir)
            {
                case Direction.FORWARD:
                    scale.Z = batchSize;
                    break;
                case Direction.RIGHT:
                    scale.X = batchSize;
                    break;
                case Direction.UP:
                    scale.Y = batchSize;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            boundingBox = new BoundingBox(pos, pos + scale * GameConstants.BlockSize);

            Vector3 texCenter = new Vector3(0.5f, 0.5f, 0.5f);
            Direction uvDir = _Dir ==  Direction.FORWARD ? Direction.BACKWARD : _Dir;

            // Rotates the unit block about its centre (0.5,0.5,0.5) so the rotation keeps it
            // inside its own cell, then applies the stretch; FORWARD uses the BACKWARD rotation
            // here.
            Orientation = Matrix.CreateTranslation(-texCenter)
            * GeoUtils.DirectionMatrix(Direction.RIGHT)
            * GeoUtils.DirectionMatrix(uvDir)           
            * Matrix.CreateTranslation(texCenter) 
            * Matrix.CreateScale(scale);
            borderColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("textures/ibeam");
            borderNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("textures/ibeam_NM");

            effectMesh = new EffectMeshComp(this, "ibeams", 0, 0);

            // Only the standard and z-prepass stages are enabled, and these are the two stages
            // DrawGeometry forwards to the mesh.
            ActiveRenderStages = 0 | StandardGeometryMesh.DRAW_STANDARD | StandardGeometryMesh.DRAW_ZBUFFER;
        }

        public override void InitializeEntity() 
        {
            base.InitializeEntity();
            effectMesh.Initialize();
        }


        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // Sets only the world matrix on the caller's shadow effect, then draws the standard
            // geometry with its first pass.
            defaultEffect.Parameters["W"].SetValue(Transform);
            var pass = defaultEffect.CurrentTechnique.Passes[0];
            pass.Apply();
            DrawGeometry(StandardGeometryMesh.DRAW_STANDARD, pass);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect effect = base.effect;
            // Stage 1 yields no effect, so no parameters are set for it.
            if (stage == 1)
            {
                return null;
            }
            else if (stage == StandardGeometryMesh.DRAW_ZBUFFER)
            {
                effect.CurrentTechnique = effect.Techniques["Technique_ZPre"];
                // Both enabled stages pass batchSize to the shader as USCALE.
                effect.Parameters["USCALE"].SetValue(batchSize);
            }
            else if (stage == StandardGeometryMesh.DRAW_STANDARD)
            {
                // The technique name comes from the current block quality level.
                string tech = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];

                effect.CurrentTechnique = effect.Techniques[tech];
                effect.Parameters["USCALE"].SetValue(batchSize);

                effect.Parameters["COLORTEX"].SetValue(borderColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(borderNormalMap);
            }

            EffectParameters.SetupStandardEffectParameters(effect, Transform);
            return effect;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            if (stage == StandardGeometryMesh.DRAW_STANDARD
                || stage == StandardGeometryMesh.DRAW_ZBUFFER)
            {
                effectMesh.DrawGeometry(stage, pass);
            }
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }
    }
}
