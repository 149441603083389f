/*
 * A block-sized grass patch drawn from procedurally built, per-style blade meshes shared by all
 * patches. It sways and swishes near bodies and can burn down over a fixed time. The constructor
 * picks one of the shared GrassInstancer slots by texture and blade style and derives a matching
 * DrawOrder. UpdateVisualization scans for nearby fluids, players and NPCs on a staggered 12-frame
 * schedule, drives the swish sound and advances burning. Draw either batches the patch into its
 * instancer or draws it alone; whenever the next list entry has a different DrawOrder, or the list
 * ends, the last batched patch dispatches the batch. Burn state takes part in logic-state save and
 * restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using QUARAREN;
using ProjectFluid.Sounds;
using ProjectFluid.Particles;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class GrassEntity : OrientedEntity
    {
        /// <summary>
        /// The integer value of a style indexes the per-style lookup arrays below and is added into
        /// the instancer slot and DrawOrder, so it must stay below BLADE_TYPE_COUNT.
        /// </summary>
        public enum BladeStyle
        {
            DENSE,
            MEDIUM,
            LIGHT,
            SHORT,
            SINGLE
        }

        /// <summary>
        /// Sizes the per-style mesh arrays and the instancer table, so it must equal the number of
        /// BladeStyle members (5).
        /// </summary>
        public const int BLADE_TYPE_COUNT = 5;
        /// <summary>
        /// Names loaded through TextureManager; the array length (16) bounds TextureIndex and,
        /// times BLADE_TYPE_COUNT, sets how many shared instancers exist.
        /// </summary>
        public static String[] TextureLibrary = {
                                                    "gras2",
                                                    "gras1",
                                                    "fern1",
                                                    "gras3",
                                                    "gras_4",
                                                    "gras_5",
                                                    "gras_6",
                                                    "gras_7",
                                                    "gras_8",
                                                    "gras_9",
                                                    "gras_10",
                                                    "gras_11",
                                                    "gras_12",
                                                    "gras_13",
                                                    "gras_14",
                                                    "gras_15",
        };
        public const int DRAWORDER_BASE = 2017;
        public static int MAX_DRAWORDER = DRAWORDER_BASE + GrassEntity.TextureLibrary.Length - 1;

        /// <summary>
        /// Used as the capacity of every GrassInstancer and as the initial size of the
        /// technique-name cache.
        /// </summary>
        public const int DEFAULT_CACHE_SIZE = 16;

        /// <summary>
        /// Seconds a burn takes, since burnProgress grows by deltaSec / burnLength each update: 10
        /// s from 0 to 1.
        /// </summary>
        private const float burnLength = 10.0f;
        public const float BURN_TARGET_OFFSET = -0.135f;
        /// <summary>
        /// A fully burned patch ends at 85% of its initial scale; the swish sound also jumps to at
        /// least this volume when it starts rising.
        /// </summary>
        public const float BURN_TARGET_SCALE = 0.85f;

        /// <summary>
        /// Sizes the scan buffers, so at most 3 nearby bodies are tracked and sent to the shader.
        /// </summary>
        public const int MAX_CLOSE_FLUIDS = 3;
        public const float FLUID_SCAN_RADIUS = 1.7f;
        public const float PLAYER_DISTANCE_TRESHOLD = 1.5f;
        /// <summary>
        /// Compared against a squared distance so no square root is needed; 1.5 units gives 2.25.
        /// </summary>
        public const float PLAYER_DISTANCE_TRESHOLD_SQR = PLAYER_DISTANCE_TRESHOLD * PLAYER_DISTANCE_TRESHOLD;

        protected override EntityType _type
        {
            get { return EntityType.Grass; }
        }
        protected override bool _needUpdate
        {
            get { return true; }
        }
        protected override bool _isStatic
        {
            get { return false; }
        }

        protected override bool _causesCollisions
        {
            get { return true; }
        }

        protected override bool _isCollidableBodyParent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Set by Burn or by restored logic state and cleared by StopBurn; the particle and sound
        /// effects follow it in UpdateVisualization.
        /// </summary>
        private bool isBurning = false;
        /// <summary>
        /// Only burnable patches can start burning and save burn state; a patch created already
        /// burned is never burnable.
        /// </summary>
        private readonly bool isBurnable;
        private readonly bool isBurned;
        private readonly BoundingBox boundingBox;
        private readonly Vector3 center;
        private float burnProgress;
        private ParticleGrassBurn burnPEmitter = null;
        private ParticleGrassSmoke smokePEmitter = null;
        private SoundEmitter burnSEmitter = null;
        private SoundEmitter grassSwishSEmitter = null;

        /// <summary>
        /// Fluid scans run on a frame when FrameIndex modulo this equals randomMod.
        /// </summary>
        private const int UPDATE_FREQUENCY = 12; // every 12th frame
        private int randomMod;

        /// <summary>
        /// The last* arrays keep the previous scan's results, so a body still present keeps its
        /// original discovery time.
        /// </summary>
        private Entity[] lastCloseFluids = new Entity[MAX_CLOSE_FLUIDS];
        private Entity[] closeFluids = new Entity[MAX_CLOSE_FLUIDS];
        /// <summary>
        /// xyz is a body position and w a 0-to-1 fade-in weight; uploaded as CLOSE_FLUID_POSITIONS.
        /// </summary>
        private Vector4[] closeFluidPositions = new Vector4[MAX_CLOSE_FLUIDS];
        private int numCloseFluids = 0;
        private float[] lastFluidDiscoveryTime = new float[MAX_CLOSE_FLUIDS];
        private float[] fluidDiscoveryTime = new float[MAX_CLOSE_FLUIDS];
        /// <summary>
        /// Starting at -1 means the first scan matches nothing and stamps every body with the
        /// current time.
        /// </summary>
        private int lastNumCloseFluids = -1;
        /// <summary>
        /// Decided during the ZPre stage and reused by the other stage until the next ZPre draw.
        /// </summary>
        private bool isInInstancerThisFrame = false;
        public readonly int TextureIndex;
        public readonly BladeStyle Style;
        private GrassInstancer Instancer;
        /// <summary>
        /// Created lazily by the first constructed patch and shared by all patches afterwards; one
        /// instancer per texture-and-style pair.
        /// </summary>
        public static GrassInstancer[] DefaultInstancer;
        private static int staticRandomMod = 0;
        /// <summary>
        /// Static, so it carries the most recent batched patch across entities until a DrawOrder
        /// run ends and it dispatches.
        /// </summary>
        private static GrassEntity lastDispatchEntity = null;
        /// <summary>
        /// Set for burned or burning patches; forces individual drawing so the burn technique and
        /// transform apply.
        /// </summary>
        private bool noInstancing;
        private bool isPlayerClose;

        /// <summary>
        /// The base position is shifted by half a block in X and Z, so the entity sits at the
        /// block's center rather than its corner.
        /// </summary>
        public GrassEntity(Vector3 pos, FluidScene scene, bool isBurnable, bool isBurned, int _TextureIndex = 0, float _Scale = 1.0f, BladeStyle _BladeStyle = BladeStyle.MEDIUM)
            :base(pos + new Vector3(GameConstants.BlockSize, 0, GameConstants.BlockSize) * 0.5f, scene, GameManager.EffectManager.Get("Grass"))
        {
            // Successive patches get 0, 1, …, 11, 0, …, which spreads their fluid scans evenly
            // over the 12-frame cycle.
            randomMod = staticRandomMod++ % UPDATE_FREQUENCY;
            var szdiv2 = new Vector3(GameConstants.BlockSize * 0.5f, 0.0f, GameConstants.BlockSize * 0.5f);
            var cpos = pos + szdiv2;
            // The box bottom stays at pos.Y because szdiv2.Y is 0; it spans 1.05 × half a block ×
            // scale each way horizontally and 1.05 × scale upward, e.g. 1.05 units tall at scale
            // 1.
            this.boundingBox = new BoundingBox(cpos - szdiv2 * _Scale * 1.05f, cpos + new Vector3(szdiv2.X, 1, szdiv2.Z) * _Scale * 1.05f);
            // Reads _pos as set by the base constructor, so it is the shifted block-center
            // position.
            this.center = this._pos;

            this.ActiveRenderStages = Renderer.RS_NORMAL | Renderer.RS_ZPRE_NEWAGE;
            this.RotationSpeed = 0.3f;
            initialHeight = pos.Y;
            initialScale = this.Scale = _Scale;
            this.isBurned = isBurned;
            // A pre-burned patch starts at the final shrunken scale with progress 1 and is never
            // instanced or burnable.
            if (isBurned)
            {
                this.noInstancing = true;
                this.Scale = initialScale * BURN_TARGET_SCALE;
                this.burnProgress = 1.0f;
                this.isBurnable = false;
            }
            else
            {
                this.burnProgress = 0.0f;
                this.isBurnable = isBurnable;
            }
            // Random yaw in [0, π) so neighbouring patches sharing one mesh don't look identical.
            this.Orientation = Matrix.CreateRotationY((float)(GameManager.rand.NextDouble() * Math.PI));
            this.Style = _BladeStyle;
            // Wraps out-of-range indices, e.g. 18 becomes 2 with 16 textures.
            this.TextureIndex = _TextureIndex % GrassEntity.TextureLibrary.Length;
            if (DefaultInstancer == null)
            {
                // 16 textures × 5 styles = 80 instancers.
                GrassEntity.DefaultInstancer = new GrassInstancer[GrassEntity.TextureLibrary.Length * BLADE_TYPE_COUNT];
                for (int i = 0; i < DefaultInstancer.Length; i++)
                {
                    GrassEntity.DefaultInstancer[i] = new GrassInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
                }
            }
            // Same formula as DrawOrder, e.g. texture 3 with SHORT (3) gives slot 18 and DrawOrder
            // 2035, so patches sharing an instancer also share a DrawOrder.
            this.Instancer = GrassEntity.DefaultInstancer[this.TextureIndex * BLADE_TYPE_COUNT + (int)this.Style];
            this.DrawOrder = DRAWORDER_BASE + this.TextureIndex * (BLADE_TYPE_COUNT) + (int)this.Style;

            // Created here but only registered with the SoundManager in InitializeEntity.
            grassSwishSEmitter = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GrassSwish,
                                                                  center, Forward, Up, false);
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The mesh for a style is built once, by the first patch of that style to initialize
            // or draw, and then shared.
            if (grassVertsPerType[(int)this.Style] == null)
                CreateGrass(this.Style);

            if (isBurned)
            {
                // A pre-burned patch keeps a faint smoke at force 0.2, the same level a finished
                // burn settles to.
                this.smokePEmitter = GameManager.ParticleManager.CreateGrassSmoke(Position, 0.0f, ZoneBits);
                smokePEmitter.Zones = ZoneBits;
                smokePEmitter.Force = 0.2f;
                GameManager.ParticleManager.AddSpot(smokePEmitter, true);
            }
            GameManager.SoundManager.AddSound(grassSwishSEmitter);
        }

        /// <summary>
        /// Removes both particle spots and stops any running sounds so nothing outlives the entity.
        /// </summary>
        public override void DisposeEntity()
        {
            if (this.burnPEmitter != null)
                GameManager.ParticleManager.RemoveSpot(this.burnPEmitter, 0.0f);
            if (this.smokePEmitter != null)
                GameManager.ParticleManager.RemoveSpot(this.smokePEmitter, 0.0f);
            if (this.burnSEmitter != null && this.burnSEmitter.IsStarted)
                this.burnSEmitter.Stop(true);
            if (this.grassSwishSEmitter.IsStarted)
                this.grassSwishSEmitter.Stop(true);
            isBurning = false;
            base.DisposeEntity();
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // Builds the style mesh if needed; shadows are always drawn per patch with this
            // transform, never through the instancer.
            if (grassVertsPerType[(int)this.Style] == null)
                CreateGrass(this.Style);

            //Draw grass to shadow map
            Effect effect = GameManager.EffectManager.Get("GrassShadow");
            effect.Parameters["GRASSTEX"].SetValue(this.GrassTexture);
            EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
            effect.Parameters["W"].SetValue(this.Transform);
            effect.Parameters["LVP"].SetValue(lightViewProjection);
            EffectPass pass = effect.CurrentTechnique.Passes[0];
            pass.Apply();
            DrawGeometry(Renderer.RS_NORMAL, pass);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Draws the shared style mesh with whatever pass the caller applied; e.g. MEDIUM has
            // 4×4 blades × 3 quads = 48 quads, so 192 vertices and 288 indices, giving 96
            // triangles.
            VertexBuffer verts = GrassEntity.grassVertsPerType[(int)this.Style];
            IndexBuffer idxs = GrassEntity.grassIndicesPerType[(int)this.Style];
            Debug.Assert(verts != null);
            Debug.Assert(idxs != null);

            GraphicsDevice gd = GameManager.GraphicsDevice;
            gd.SetVertexBuffer(verts);
            gd.Indices = idxs;
            gd.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                     0,
                                     0,
                                     verts.VertexCount,
                                     0,
                                     idxs.IndexCount / 3);
            GameManager.Renderer.PushDrawCall();
        }

        // use this method to execute the actual drawing of the dispatched instances
        protected void DrawInstancedGeometry(int stage, bool clear = true, bool dispatch = true)
        {
            // Uses this patch's effect and texture for the whole batch, which works because every
            // batched patch in a DrawOrder run shares texture and style.
            Effect effect = this.OnBeginDrawInstanced(stage);

            if (effect == null)
                return;

            effect.CurrentTechnique.Passes[0].Apply();

            if (dispatch)
            {
                VertexBuffer verts = GrassEntity.grassVertsPerType[(int)this.Style];
                IndexBuffer idxs = GrassEntity.grassIndicesPerType[(int)this.Style];
                // clear is forwarded to the instancer; Draw passes false after the ZPre stage so
                // the batch is kept for the following stage.
                this.Instancer.Dispatch(verts, idxs, clear: clear);
            }
            GameManager.Renderer.PushDrawCall();
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            // A patch with zone bits updates only while one of its zones is visible; zone bits of
            // 0 mean it always updates.
            if (ZoneBits != 0)
            {
                if ((ZoneBits & GameManager.Scene.VisibleZoneBits) == 0)
                    return;
            }

            // Measures from a point 1.5 units above the patch, since C − P + (0,−1.5,0) = C − (P +
            // (0,1.5,0)); closer than 1.5 units counts as close.
            this.isPlayerClose = (GameManager.Camera.Position - this.Position + new Vector3(0, -1.5f, 0)).LengthSquared() < PLAYER_DISTANCE_TRESHOLD_SQR;

            if (GameManager.FrameIndex % UPDATE_FREQUENCY == randomMod)
                CheckForCloseFluids();

            float movedelta = 0.0f;
            if (numCloseFluids > 0)
            {
                Vector3 delta = Vector3.Zero;
                for (int i = 0; i < numCloseFluids; i++)
                {
                    var e = closeFluids[i];
                    var body = e.Body;
                    if (body == null) continue;
                    // w ramps from 0 to 1 over 0.5 s after the body was first found, e.g. 0.2 s
                    // later gives 0.4, so the bend fades in.
                    closeFluidPositions[i] = new Vector4(e.Position, 2 * Math.Min(0.5f, GameManager.AbsTime - fluidDiscoveryTime[i]));
                    // Velocities are summed as vectors before taking the length, so bodies moving
                    // in opposite directions partly cancel.
                    delta += JitterConvert.Convert(body.LinearVelocity);
                }
                movedelta = delta.Length();
            }

            if (isPlayerClose)
                movedelta += JitterConvert.Convert(this.scene.CurrentPlayer.Body.LinearVelocity).Length();

            // && binds tighter than ||: the swish starts above a combined speed of 1, or above 0.5
            // when the player is close.
            if (movedelta > 1.0f || isPlayerClose && movedelta > 0.5f)
            {
                // A rising volume first jumps to at least 0.85, then climbs 0.4 per second up to
                // 1.
                var targvol = Math.Max(BURN_TARGET_SCALE, this.grassSwishSEmitter.Volume);
                this.grassSwishSEmitter.Volume = Math.Min(1, targvol + deltaSec*0.4f);
                if (!this.grassSwishSEmitter.IsStarted)
                    this.grassSwishSEmitter.Start();
            }
            else
            {
                // Fades 0.2 per second down to a floor of 0.6, e.g. 2 s from 1.0; Math.Max returns
                // exactly 0.6 there, so the equality test then stops the sound.
                this.grassSwishSEmitter.Volume = Math.Max(0.6f, this.grassSwishSEmitter.Volume-deltaSec*0.2f);
                if (this.grassSwishSEmitter.IsStarted && this.grassSwishSEmitter.Volume == 0.6f)
                    this.grassSwishSEmitter.Stop(true);
            }

            if (this.isBurnable)
            {
                if (this.isBurning)
                {
                    // Emitters and the fire sound are created on the first burning frame, not in
                    // Burn, and are all registered together.
                    if (this.burnPEmitter == null)
                    {
                        Debug.Assert(this.smokePEmitter == null && this.burnSEmitter == null);
                        this.burnPEmitter = GameManager.ParticleManager.CreateGrassBurn(Position, 0.0f, ZoneBits);
                        this.smokePEmitter = GameManager.ParticleManager.CreateGrassSmoke(Position, 0.0f, ZoneBits);
                        this.burnSEmitter = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.Fire, 
                                                                                        Position, Forward, Up, false);
                        GameManager.ParticleManager.AddSpot(this.burnPEmitter, true);
                        GameManager.ParticleManager.AddSpot(this.smokePEmitter, true);
                        GameManager.SoundManager.AddSound(this.burnSEmitter);
                    }
                    this.noInstancing = true;
                    this.burnPEmitter.Zones = this.ZoneBits;
                    this.smokePEmitter.Zones = this.ZoneBits;
                    this.burnProgress += deltaSec / burnLength;
                    if (burnProgress < 1.0f)
                    {
                        // Flame and smoke stay at full force until 0.6; afterwards flame falls
                        // linearly to 0 and smoke to 0.2 at 1.0, e.g. progress 0.8 gives flame 0.5
                        // and smoke 0.6.
                        if (burnProgress < 0.6f)
                        {
                            this.burnPEmitter.Force = 1.0f;
                            this.smokePEmitter.Force = 1.0f;
                        }
                        else
                        {
                            this.burnPEmitter.Force = 1.0f - (burnProgress - 0.6f) / (1.0f - 0.6f);
                            this.smokePEmitter.Force = (1.0f - (burnProgress - 0.6f) / (1.0f - 0.6f)) * 0.8f + 0.2f;
                        }

                        // Shrinks linearly from initial scale to 85% of it, e.g. 0.925 × initial
                        // scale at progress 0.5.
                        this.Scale = this.initialScale + this.burnProgress *((BURN_TARGET_SCALE - 1.0f) * this.initialScale);
                        if (!this.burnSEmitter.IsStarted)
                            this.burnSEmitter.Start();
                        // Full volume until progress 0.7, then linear to silence at 1.0, e.g. 0.5
                        // at 0.85; pitch slides from 0.2 to −0.2 over the burn.
                        this.burnSEmitter.Volume = 1.0f - (this.burnProgress > 0.7f ? (this.burnProgress - 0.7f) / (1.0f - 0.7f) : 0.0f);
                        this.burnSEmitter.Pitch = 0.2f - 0.4f * this.burnProgress;
                        this.burnSEmitter.SetOrientation(deltaSec, Position, Forward, Up);
                    }
                    else
                    {
                        // Snaps to the exact final state so overshoot from the last delta never
                        // shrinks the patch further.
                        this.Scale = initialScale * BURN_TARGET_SCALE;
                        this.burnProgress = 1.0f;
                        this.smokePEmitter.Force = 0.2f;
                        StopBurn();
                    }
                }
                else if (this.burnPEmitter != null)
                {
                    // Also reached after a burn finishes: at progress 1 smoke stays at 0.2, while
                    // a burn stopped at 0.5 or less leaves no smoke.
                    this.smokePEmitter.Force = this.burnProgress > 0.5f ? burnProgress * 0.2f : 0;
                    this.burnPEmitter.Force = 0.0f;
                    this.burnSEmitter.Volume = 0.0f;
                    if (this.burnSEmitter.IsStarted)
                        this.burnSEmitter.Stop(false);
                }
            }
        }
        /// <summary>
        /// Fills closeFluids with fluid, player and NPC entities within 1.7 units of a point 0.5
        /// above the patch, keeping discovery times for bodies matched by reference from the
        /// previous scan.
        /// </summary>
        private void CheckForCloseFluids()
        {
            numCloseFluids = GameManager.Scene.GetDynamicEntitiesInRadius<Entity>(closeFluids, Position + new Vector3(0, 0.5f, 0), FLUID_SCAN_RADIUS, EntityType.Fluid | EntityType.Player | EntityType.NPC);
            for (int i = 0; i < numCloseFluids; i++)
            {
                var e = closeFluids[i];
                var body = e.Body;
                if (body == null) continue;
                bool found = false;
                for (int j = 0; j < lastNumCloseFluids; j++)
                {
                    if (lastCloseFluids[j] == e)
                    {
                        found = true;
                        fluidDiscoveryTime[i] = lastFluidDiscoveryTime[j];
                        break;
                    }
                }
                if (!found)
                    fluidDiscoveryTime[i] = GameManager.AbsTime;
            }
            for (int i = 0; i < numCloseFluids; i++)
            {
                lastFluidDiscoveryTime[i] = fluidDiscoveryTime[i];
                lastCloseFluids[i] = closeFluids[i];
            }
            lastNumCloseFluids = numCloseFluids;
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (this.Instancer == null)
            {
                base.Draw(deltaSec, stage, ents, whoami);
                return;
            }

            // Since Instancer is non-null here, this is true when the patch is burned or burning,
            // the player is close, or bodies are close; those cases need per-patch techniques and
            // are drawn individually.
            bool needsfluidpositions = !(this.Instancer != null && !this.noInstancing && !this.isPlayerClose) || this.numCloseFluids > 0;

            if (stage == Renderer.RS_ZPRE_NEWAGE)
                this.isInInstancerThisFrame = !needsfluidpositions && this.Instancer.Add(this);
            
            if (!this.isInInstancerThisFrame)
            {
                base.Draw(deltaSec, stage, ents, whoami);
            }
            else
            {
                GrassEntity.lastDispatchEntity = this;
            }

            // The || short-circuits on the last entity, so ents[whoami + 1] is never read past the
            // end.
            bool isLastEntity = whoami == ents.Count - 1;
            Entity nextEntity = null;
            if (isLastEntity || (nextEntity = ents[whoami + 1]).DrawOrder != this.DrawOrder)
            {
                if (lastDispatchEntity != null)
                    lastDispatchEntity.DrawInstancedGeometry(stage, stage != Renderer.RS_ZPRE_NEWAGE);
            }
        }

        /// <summary>
        /// Only a burnable patch that is not already burning and not fully burned starts; the
        /// effects appear on the next UpdateVisualization.
        /// </summary>
        public void Burn()
        {
            if (this.isBurnable)
            {
                if (!this.isBurning && this.burnProgress < 1.0f)
                    isBurning = true;
            }
        }

        /// <summary>
        /// Debug builds assert the patch was burning; non-burnable patches ignore the call.
        /// </summary>
        public void StopBurn()
        {
            if (this.isBurnable)
            {
                Debug.Assert(this.isBurning);
                this.isBurning = false;
            }
        }

        public Texture2D GrassTexture
        {
            get
            {
                if (grassTexture != null)
                    return grassTexture;
                // Loaded synchronously on first access and then kept per patch.
                return (grassTexture = GameManager.TextureManager.LoadNoAsync<Texture2D>(TextureLibrary[Math.Min(this.TextureIndex, TextureLibrary.Length - 1)]));
            }
        }

        // indexed lookup arrays for blade types
        // ordered by BladeStyle enum values
        public static int[] BLADES_X = { 4, 4, 2, 3, 1 };
        /// <summary>
        /// Each style is a BLADES_X × BLADES_Y grid of blades, each blade made of QUADS_PER_BLADE
        /// crossed quads, e.g. DENSE is 4 × 4 × 4 = 64 quads.
        /// </summary>
        public static int[] BLADES_Y = { 4, 4, 2, 3, 1 };
        public static int[] QUADS_PER_BLADE = { 4, 3, 2, 3, 3 };
        public static float[] BLADE_SIZE_X = { 0.95f, 0.55f, 0.45f, 0.8f, 0.5f };
        public static float[] BLADE_SIZE_Y = { 0.95f, 0.55f, 0.45f, 0.8f, 0.5f };
        public static float[] BLADE_HEIGHT = { 0.75f, 0.55f, 0.45f, 0.3f, 0.5f };

        /// <summary>
        /// Built once per style by CreateGrass and shared by every patch of that style, both for
        /// individual and for instanced draws.
        /// </summary>
        protected static VertexBuffer[] grassVertsPerType = new VertexBuffer[BLADE_TYPE_COUNT];
        protected static IndexBuffer[] grassIndicesPerType = new IndexBuffer[BLADE_TYPE_COUNT];

        private static Dictionary<int, String> cachedTechniques = new Dictionary<int, string>(DEFAULT_CACHE_SIZE);

        /// <summary>
        /// Builds a technique name from flag bits in the fixed order ZPre, Burning, PlayerClose,
        /// FluidClose, e.g. 0b1010 gives "Technique_ZPre_PlayerClose" and 0 gives
        /// "Technique_Normal"; each name is built once per bit combination and then cached.
        /// </summary>
        public static String GetCachedTechnique(int stringhash)
        {
            String str;
            if (cachedTechniques.TryGetValue(stringhash, out str))
                return str;
            if (stringhash == 0)
                str = "Technique_Normal";
            else
            {
                str = "Technique";
                if ((stringhash & 0b1000) != 0) str += "_ZPre";
                if ((stringhash & 0b1) != 0) str += "_Burning";
                if ((stringhash & 0b10) != 0) str += "_PlayerClose";
                if ((stringhash & 0b100) != 0) str += "_FluidClose";
            }
            cachedTechniques[stringhash] = str;
            return str;
        }

        private void SetAnimCurve()
        {
            // Sways between −0.02 and 0.02 with absolute time; only instanced draws set it.
            effect.Parameters["animCurve"].SetValue((float)(Math.Sin(GameManager.AbsTime)) * 0.02f);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            int stringhash = 0;

            // The burn flag is left out in the ZPre stage, e.g. a burning patch with the player
            // close uses 0b011, "Technique_Burning_PlayerClose", in the normal stage and 0b1010 in
            // ZPre.
            if (stage != Renderer.RS_ZPRE_NEWAGE && burnProgress > 0.0f)
            {
                stringhash |= 0b1;
                effect.Parameters["BURN_FACTOR"].SetValue(burnProgress);
            }
            if (this.isPlayerClose)
                stringhash |= 0b10;
            if (this.numCloseFluids != 0)
            {
                this.effect.Parameters["CLOSE_FLUID_POSITIONS"].SetValue(this.closeFluidPositions);
                stringhash |= 0b100;
            }
            if (stage == Renderer.RS_ZPRE_NEWAGE)
                stringhash |= 0b1000;

            effect.CurrentTechnique = effect.Techniques[GrassEntity.GetCachedTechnique(stringhash)];

            effect.Parameters["GRASSTEX"].SetValue(this.GrassTexture);
            EffectParameters.SetupStandardEffectParameters(this.effect, this.Transform);

            return effect;
        }
        protected Effect OnBeginDrawInstanced(int stage)
        {
            // Instanced draws carry no per-patch flags and set standard parameters without a world
            // matrix.
            if (stage == Renderer.RS_ZPRE_NEWAGE)
                effect.CurrentTechnique = effect.Techniques["Technique_Instanced_ZPre"];
            else
                effect.CurrentTechnique = effect.Techniques["Technique_Instanced"];
            SetAnimCurve();

            effect.Parameters["GRASSTEX"].SetValue(this.GrassTexture);
            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect);
            return effect;
        }
        /// <summary>
        /// Fills the shared buffers for one style, so it must run only while that style has none.
        /// </summary>
        protected static void CreateGrass(BladeStyle style)
        {
            int styleid = (int)style;
            VertexBuffer verts = grassVertsPerType[styleid];
            IndexBuffer idx = grassIndicesPerType[styleid];
            Debug.Assert(verts == null);
            VertexPositionNormalTexture[] vertsarr = new VertexPositionNormalTexture[BLADES_X[styleid] * BLADES_Y[styleid] * QUADS_PER_BLADE[styleid] * 4];
            ushort[] idxarr = new ushort[BLADES_X[styleid] * BLADES_Y[styleid] * QUADS_PER_BLADE[styleid] * 6];
            // The quads of a blade are spaced evenly over half a turn, e.g. 3 quads at 60° apart,
            // starting from a random angle.
            float ang_gap = (float)Math.PI / QUADS_PER_BLADE[styleid];
            ThreadSafeRandom rng = GameManager.rand;

            int idx_idx = 0;
            int idxarr_idx = 0;

            for (int x = 0; x < BLADES_X[styleid]; x++)
            {
                for (int y = 0; y < BLADES_Y[styleid]; y++)
                {
                    Vector3 blade_center;
                    // Places blades on an even grid centred in the block, e.g. with 4 per side at
                    // −1.5, −0.5, 0.5 and 1.5 cells; (rand − 1) × 0.1 lies in [−0.1, 0), so the
                    // jitter only shifts blades toward negative coordinates.
                    blade_center.X = (x - BLADES_X[styleid] * 0.5f + 0.5f + (float)(rng.NextDouble() - 1) * 0.1f) * GameConstants.BlockSize / BLADES_X[styleid];
                    blade_center.Y = -0.0f;
                    blade_center.Z = (y - BLADES_Y[styleid] * 0.5f + 0.5f + (float)(rng.NextDouble() - 1) * 0.1f) * GameConstants.BlockSize / BLADES_Y[styleid];

                    float ang = (float)rng.NextDouble() * 3.14149f;
                    for (int q = 0; q < QUADS_PER_BLADE[styleid]; q++, ang += ang_gap)
                    {
                        var ang_c = (float)Math.Cos(ang);
                        var ang_s = (float)Math.Sin(ang);

                        Vector3 blade_off;
                        blade_off.X = ang_c * BLADE_SIZE_X[styleid] * 0.5f;
                        blade_off.Y = -0.0f;
                        blade_off.Z = ang_s * BLADE_SIZE_Y[styleid] * 0.5f;

                        vertsarr[idx_idx + 0].Position = blade_center + blade_off;
                        vertsarr[idx_idx + 1].Position = blade_center - blade_off;
                        // Each quad has two base vertices at height 0 and two top vertices at
                        // BLADE_HEIGHT × [0.5, 1.1).
                        vertsarr[idx_idx + 0].Position.Y = vertsarr[idx_idx + 1].Position.Y = 0;
                        vertsarr[idx_idx + 2].Position = blade_center + blade_off;
                        vertsarr[idx_idx + 3].Position = blade_center - blade_off;
                        vertsarr[idx_idx + 2].Position.Y = BLADE_HEIGHT[styleid] * ((float)rng.NextDouble() * 0.6f + 0.5f);
                        vertsarr[idx_idx + 3].Position.Y = vertsarr[idx_idx + 2].Position.Y;
                        for (int i = 0; i < 4; i++)
                        {
                            // Normals tilt randomly up to 0.35 in X and Z before normalizing, so
                            // lighting varies between quads.
                            vertsarr[idx_idx + i].Normal = new Vector3(0.7f * (float)rng.NextDouble() - 0.35f, 1, 0.7f * (float)rng.NextDouble() - 0.35f);
                            vertsarr[idx_idx + i].Normal.Normalize();
                        }
                        vertsarr[idx_idx + 0].TextureCoordinate = new Vector2(1, 1);
                        vertsarr[idx_idx + 1].TextureCoordinate = new Vector2(0, 1);
                        vertsarr[idx_idx + 2].TextureCoordinate = new Vector2(1, 0);
                        vertsarr[idx_idx + 3].TextureCoordinate = new Vector2(0, 0);

                        // Two triangles, (0,1,2) and (1,3,2), per quad; the largest style needs
                        // 256 vertices, well within 16-bit indices.
                        idxarr[idxarr_idx++] = (ushort)(idx_idx);
                        idxarr[idxarr_idx++] = (ushort)(idx_idx + 1);
                        idxarr[idxarr_idx++] = (ushort)(idx_idx + 2);
                        idxarr[idxarr_idx++] = (ushort)(idx_idx + 1);
                        idxarr[idxarr_idx++] = (ushort)(idx_idx + 3);
                        idxarr[idxarr_idx++] = (ushort)(idx_idx + 2);

                        idx_idx += 4;
                    }
                }
            }

            verts = new VertexBuffer(GameManager.Renderer.GraphicsDevice, VertexPositionNormalTexture.VertexDeclaration, vertsarr.Length, BufferUsage.WriteOnly);
            verts.SetData(vertsarr);
            idx = new IndexBuffer(GameManager.Renderer.GraphicsDevice, IndexElementSize.SixteenBits, idxarr.Length, BufferUsage.WriteOnly);
            idx.SetData(idxarr);

            grassVertsPerType[styleid] = verts;
            grassIndicesPerType[styleid] = idx;
        }

        /// <summary>
        /// Burnable patches store one bool and one float of logic state, others none; the counts
        /// must match what SaveLogicStates and SetLogicStates read and write.
        /// </summary>
        protected override short GetBoolLogicStateCount()
        {
            return (short)(this.isBurnable ? 1 : 0);
        }

        protected override short GetFloatLogicStateCount()
        {
            return (short)(this.isBurnable ? 1 : 0);
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            if (this.isBurnable)
            {
                boolStates[boolOffset] = this.isBurning;
                floatStates[floatOffset] = this.burnProgress;
            }
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            if (this.isBurnable)
            {
                // A patch counts as burning if either of the two frames was burning, and progress
                // is blended between the two frames by frame2Weight.
                bool burning = boolStates[boolOffsetF1] || boolStates[boolOffsetF2];
                if (!this.isBurning && burning)
                    this.Burn();
                this.isBurning = burning;
                this.burnProgress = Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
            }
            grassSwishSEmitter.Volume = 0.0f; /* will be turned on in the next update cycle */

            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }


        public override Microsoft.Xna.Framework.BoundingBox BoundingBox
        {
            get { return this.boundingBox; }
        }

        /// <summary>
        /// Grass cannot move: setting Position throws, and the bounding box and center are fixed at
        /// construction.
        /// </summary>
        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            protected set
            {
                throw new Exception("GrassEntity is immovable");
            }
        }

        public override Vector3 Center
        {
            get
            {
                return this.center;
            }
        }

        public float RotationSpeed { get; private set; }

        private float initialScale;
        private float initialHeight;

        protected Texture2D grassTexture;
        public bool IsBurning
        {
            get { return this.isBurning; }
        }

        public float BurnProgress
        {
            get { return this.burnProgress; }
        }
    }
}
