/*
 * Defines the level tiles for point, spot and area lights, an acidity trigger, grass, a
 * temperature sensor and a block that breaks into fragments. Each tile has three parts: a
 * constructor from grid coordinates that fills in defaults, a constructor that reads its fields
 * from a QUARAREN.StreamOperator, and a Save that writes them back. CreateEntity turns the tile
 * into the runtime entities of a FluidScene. Reading and saving always go base class first, then
 * the subclass fields, so the order in each Save must match the order in the matching stream
 * constructor. Save writes every field in the newest layout, while the stream constructors check
 * streamVersion and fill defaults for fields that older streams lack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Jitter.Collision;
using Jitter.LinearMath;
using Jitter.Dynamics;
using System.Drawing;
using ProjectFluid.Util;
using System.Media;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    #region Trigger Tiles

    /// <summary>
    /// Base for the light tiles. It holds the colour, intensity, shading and shadow settings that
    /// PointLightTile and its subclasses share, and it serializes them ahead of the subclass
    /// fields.
    /// </summary>
    public abstract class LightTile : Tile
    {
        /// <summary>
        /// Color of the light.
        /// </summary>
        [Category("LightTile")]
        [Description("Light color")]
        public System.Drawing.Color Color
        {
            get
            {
                // Each channel is scaled back to 0..255 and truncated by the byte cast, so 0.5
                // gives 127.5 and then 127. The alpha channel comes out as fully opaque.
                return System.Drawing.Color.FromArgb((int)(byte)(_color.X * 255.0f), (int)(byte)(_color.Y * 255.0f), (int)(byte)(_color.Z * 255.0f));
            }
            set
            {
                // The alpha of the incoming colour is dropped, and only RGB is kept, as fractions
                // of 255. For example, R = 255 gives X = 1.0.
                this._color = new Vector3(((float)value.R) / 255.0f,((float)value.G) / 255.0f,((float)value.B) / 255.0f);
            }
        }
        /// <summary>
        /// Normalized RGB in 0..1. Save stores it as one byte per channel, so a value that is not a
        /// multiple of 1/255 changes on reload: 0.5 is written as 127 and read back as about 0.498.
        /// </summary>
        protected Vector3 _color;

        /// <summary>
        /// Intensity of the diffuse light.
        /// See LightEntity.Intensity for details.
        /// </summary>
        [Category("LightTile")]
        [Description("Light intensity")]
        public float Intensity { get; set; }

        /// <summary>
        /// Intensity of the specular light.
        /// </summary>
        [Category("LightTile")]
        [Description("Specular light intensity")]
        public float SpecularIntensity { get; set; }

        /// <summary>
        /// Shading model.
        /// </summary>
        [Category("LightTile")]
        [Description("Shading model")]
        public ShadingMode ShadingModel { get; set; }

        /// <summary>
        /// Whether light shafts are to be drawn.
        /// If enabled, the range volume will be drawn, by raytracing light shafts through the range volume.
        /// </summary>
        [Category("LightTile")]
        [Description("Whether to draw light shaft geometry")]
        public bool DrawLightShafts { get; set; }

        /// <summary>
        /// Shadowing priority; 0 disables shadows.
        /// </summary>
        [Category("LightTile")]
        [Description("Shadowing priority. Higher value == higher shadowing priority. 0: no shadows.")]
        public int ShadowLevel { get; set; }

        /// <summary>
        /// Bias for the shadow map size, on a log2 scale.
        /// </summary>
        [Category("LightTile")]
        [Description("Bias for shadow map size, on a log2 scale")]
        public int ShadowMapLog2ResolutionBias { get; set; }

        /// <summary>
        /// Intensity of light shafts, if enabled.
        /// Ignored otherwise.
        /// </summary>
        [Category("LightTile")]
        [Description("Intensity of light shafts, if enabled")]
        public float ShaftIntensity { get; set; }

        /// <summary>
        /// Disable dynamic shadows (i.e. shadows cast from fluid entities).
        /// </summary>
        [Category("LightTile")]
        [Description("Disable dynamic shadows (i.e. fluid shadows). Ignored unless shadows are on.")]
        public bool NoDynamicShadows { get; set; }

        /// <summary>
        /// A null colour becomes white. SpecularIntensity, ShadingModel and
        /// ShadowMapLog2ResolutionBias are not set here and keep their type defaults. The stream
        /// constructor instead gives pre-version-4 data a specular intensity of 1 and Phong
        /// shading.
        /// </summary>
        public LightTile(uint x, uint y, uint z,
            System.Drawing.Color? _Color = null, float _Intensity = 1.0f)
            : base(x, y, z)
        {
            this.Color = _Color.HasValue ? _Color.Value : System.Drawing.Color.White;
            this.Intensity = _Intensity;

            ShadowLevel = 0;
            DrawLightShafts = false;
            ShaftIntensity = 0.2f;
            NoDynamicShadows = false;
        }

        /// <summary>
        /// The reads must follow the exact order of Save. Each group of fields was added at a given
        /// stream version, so older streams skip the read and take a default. For example, a
        /// version 12 stream reads colour, intensity, specular, shading, shadow level and shafts,
        /// then takes ShaftIntensity 0.2, bias 0 and NoDynamicShadows false.
        /// </summary>
        public LightTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The backing vector is filled directly from three bytes, bypassing the Color setter.
            this._color = new Vector3(stream.ReadByte() / 255.0f, stream.ReadByte() / 255.0f, stream.ReadByte() / 255.0f);
            Intensity = stream.ReadSingle();
            // Specular intensity and shading model appear from version 4. Older data gets 1.0 and
            // Phong.
            if (streamVersion >= 4)
            {
                SpecularIntensity = stream.ReadSingle();
                ShadingModel = (ShadingMode)stream.ReadInt32();
            }
            else
            {
                SpecularIntensity = 1.0f;
                ShadingModel = ShadingMode.Phong;
            }
            if (streamVersion >= 12)
            {
                ShadowLevel = stream.ReadInt32();
                DrawLightShafts = stream.ReadBoolean();
            }
            else
            {
                ShadowLevel = 0;
                DrawLightShafts = false;
            }
            if (streamVersion >= 13)
            {
                ShaftIntensity = stream.ReadSingle();
            }
            else
            {
                ShaftIntensity = 0.2f;
            }
            if (streamVersion >= 28)
            {
                ShadowMapLog2ResolutionBias = stream.ReadInt32();
            }
            else
            {
                ShadowMapLog2ResolutionBias = 0;
            }
            if (streamVersion >= 63)
            {
                NoDynamicShadows = stream.ReadBoolean();
            }
            else
            {
                NoDynamicShadows = false;
            }
        }

        /// <summary>
        /// The base tile data is written first, then every light field unconditionally. A new field
        /// has to be appended at the end here and read last in the stream constructor, behind a new
        /// version check.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            stream.Write((byte)(_color.X * 255.0f));
            stream.Write((byte)(_color.Y * 255.0f));
            stream.Write((byte)(_color.Z * 255.0f));
            stream.Write(Intensity);
            stream.Write(SpecularIntensity);
            stream.Write((int)ShadingModel);
            stream.Write(ShadowLevel);
            stream.Write(DrawLightShafts);
            stream.Write(ShaftIntensity);
            stream.Write(ShadowMapLog2ResolutionBias);
            stream.Write(NoDynamicShadows);
        }
    }


    /// <summary>
    /// A light at an offset inside its cell, with constant, linear and quadratic attenuation
    /// coefficients. Its Range is derived from those three coefficients and kept in a field.
    /// </summary>
    public class PointLightTile : LightTile
    {
        public const float RANGE_CUTOFF = 0.01f;

        /// <summary>
        /// Light tiles neither block movement nor hide what lies behind them.
        /// </summary>
        public override bool IsStaticSolid
        {
            get { return false; }
        }
        public override bool IsIntransparent
        {
            get { return false; }
        }
        public override TileType Type
        {
            get { return TileType.PointLight; }
        }

        /// <summary>
        /// A copy of LocalPos as a plain Vector3. The OnUpdated handler keeps it current, and Save
        /// and CreateEntity read the copy rather than the wrapper.
        /// </summary>
        protected Vector3 _localPos;

        [Category("PointLightTile")]
        [Description("Light position relative to its cubicle")]
        public Vector3Wrapper LocalPos { get; private set; }

        /// <summary>
        /// Subscribed to LocalPos.OnUpdated in both constructors, so edits made through the wrapper
        /// reach _localPos.
        /// </summary>
        private void LocalPosUpdated()
        {
            _localPos = LocalPos.ToVector3();
        }

        /// <summary>
        /// Each attenuation setter calls UpdateRange, so Range follows any change to a coefficient.
        /// </summary>
        private float attenuationConstant;
        [Category("PointLightTile")]
        [Description("Constant light attenuation")]
        public float AttenuationConstant
        {
            get { return attenuationConstant; }
            set
            {
                attenuationConstant = value;
                UpdateRange();
            }
        }
        private float attenuationLinear;
        [Category("PointLightTile")]
        [Description("Linear light attenuation")]
        public float AttenuationLinear
        {
            get { return attenuationLinear; }
            set
            {
                attenuationLinear = value;
                UpdateRange();
            }
        }
        private float attenuationQuadratic;
        [Category("PointLightTile")]
        [Description("Quadratic light attenuation")]
        public float AttenuationQuadratic
        {
            get { return attenuationQuadratic; }
            set
            {
                attenuationQuadratic = value;
                UpdateRange();
            }
        }
        private float range;
        [Category("PointLightTile")]
        [Description("Light radius in units")]
        public float Range { get { return range; } }

        /// <summary>
        /// Solves Q·d² + L·d + (C − 100) = 0 for d, which is the distance at which C + L·d + Q·d²
        /// reaches 100. For example, with C=0, L=0, Q=1: c=−100, divisor=2, m=0, n=−400,
        /// disc=20/2=10, slope=0, so the range is max(10, −10) = 10.
        /// </summary>
        private void UpdateRange()
        {
            float c = AttenuationConstant - 100.0f;
            // When Q is 0, the quadratic-formula terms are not used, and the divisor of 1 only
            // keeps them finite.
            float divisor = AttenuationQuadratic == 0.0f ? 1.0f : 2.0f * AttenuationQuadratic;
            float m = AttenuationLinear * AttenuationLinear;
            float n = 4.0f * AttenuationQuadratic * c;
            // If m − n is negative there is no real root and the square root yields NaN. For
            // example, Q > 0, L = 0 and C > 100 gives that result.
            float disc = (float)Math.Sqrt(m - n) / divisor;
            float slope = -AttenuationLinear / divisor;
            // Takes the larger of the two roots as the radius; with Q = 0 the equation is linear,
            // so d = -c/L. Example with defaults C=0, L=1, Q=0: c=-100, so the range is 100.
            float radiusSqrt = AttenuationQuadratic == 0.0f ? -c / AttenuationLinear : Math.Max(slope + disc, slope - disc);
            // On the linear path, L = 0 divides by zero. With C below 100 this gives positive
            // infinity in float arithmetic.
            range = (float)radiusSqrt;
        }

        /// <summary>
        /// The default coefficients (0, 1, 0) give a range of 100. Each setter call recomputes the
        /// range with whatever coefficients are set so far, and the final UpdateRange uses all
        /// three.
        /// </summary>
        public PointLightTile(uint x, uint y, uint z,
            System.Drawing.Color? _Color = null, float _Intensity = 1.0f,
            Vector3? _LocalPos = null, float _Att0 = 0.0f, float _Att1 = 1.0f, float _Att2 = 0.0f)
            : base(x, y, z, _Color, _Intensity)
        {
            LocalPos = new Vector3Wrapper(_LocalPos ?? Vector3.Zero);
            this._localPos = LocalPos.ToVector3();
            // Without this subscription, edits to LocalPos would not reach _localPos, and so would
            // not be saved or passed to the entity.
            LocalPos.OnUpdated += LocalPosUpdated;
            AttenuationConstant = _Att0;
            AttenuationLinear = _Att1;
            AttenuationQuadratic = _Att2;
            UpdateRange();
        }

        /// <summary>
        /// The point-light fields have no version checks. The coefficients go straight into the
        /// backing fields, so UpdateRange does not run, and the stored range is taken as read.
        /// </summary>
        public PointLightTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            this._localPos = ValueReader.ReadVector3(stream);
            LocalPos = new Vector3Wrapper(this._localPos);
            LocalPos.OnUpdated += LocalPosUpdated;
            attenuationConstant = stream.ReadSingle();
            attenuationLinear = stream.ReadSingle();
            attenuationQuadratic = stream.ReadSingle();
            range = stream.ReadSingle();
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            // Recomputes the range first, so the value written always matches the three
            // coefficients being saved.
            UpdateRange();
            ValueWriter.Write(stream, this._localPos);
            stream.Write(AttenuationConstant);
            stream.Write(AttenuationLinear);
            stream.Write(AttenuationQuadratic);
            stream.Write(Range);
        }

        /// <summary>
        /// Builds one PointLightEntity. The three coefficients are packed into a Vector3 in the
        /// order constant, linear, quadratic.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] {
                new PointLightEntity(Position, scene, ID,
                this._color, Intensity, ShadingModel, SpecularIntensity, this._localPos,
                new Vector3(AttenuationConstant, AttenuationLinear, AttenuationQuadratic), Range,
                ShadowLevel, DrawLightShafts, ShaftIntensity,false,ShadowMapLog2ResolutionBias,NoDynamicShadows)
            });
        }
    }

    /// <summary>
    /// Spot light tile.
    /// </summary>
    public class SpotLightTile : PointLightTile
    {
        /// <summary>
        /// A point light restricted to a cone. It adds a direction and inner and outer cone angles
        /// in degrees after the point-light data.
        /// </summary>
        public override TileType Type
        {
            get { return TileType.SpotLight; }
        }

        /// <summary>
        /// A plain copy of Direction, kept current by DirectionUpdated in the same way as
        /// _localPos.
        /// </summary>
        protected Vector3 _direction;

        [Category("SpotLightTile")]
        [Description("Spot light direction")]
        public Vector3Wrapper Direction { get; private set; }
        private void DirectionUpdated()
        {
                _direction = this.Direction.ToVector3();
        }


        /// <summary>
        /// The inner cone angle in degrees.
        /// </summary>
        [Category("SpotLightTile")]
        [Description("Inner cone angle, in degrees")]
        public float InnerCone { get; set; }
        /// <summary>
        /// The outer cone angle in degrees.
        /// </summary>
        [Category("SpotLightTile")]
        [Description("Outer cone angle, in degrees")]
        public float OuterCone { get; set; }

        /// <summary>
        /// By default the light points straight down along −Y, with a 45° inner cone and a 60°
        /// outer cone.
        /// </summary>
        public SpotLightTile(uint x, uint y, uint z,
            System.Drawing.Color? _Color = null, float _Intensity = 1.0f,
            Vector3? _LocalPos = null, float _Att0 = 0.0f, float _Att1 = 1.0f, float _Att2 = 0.0f,
            Vector3? _Dir = null,
            float _InnerCone = 45.0f, float _OuterCone = 60.0f)
            : base(x, y, z, _Color, _Intensity, _LocalPos, _Att0, _Att1, _Att2)
        {
            Direction = new Vector3Wrapper(_Dir ?? new Vector3(0.0f, -1.0f, 0.0f));
            this._direction = this.Direction.ToVector3();
            this.Direction.OnUpdated += DirectionUpdated;
            InnerCone = _InnerCone;
            OuterCone = _OuterCone;
        }

        public SpotLightTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            this._direction = ValueReader.ReadVector3(stream);
            // A stored direction shorter than 0.0001 is replaced by −Z before the wrapper is
            // built.
            if (this._direction.Length() < 0.0001f) { this._direction = -Vector3.UnitZ; }
            Direction = new Vector3Wrapper(this._direction);
            this.Direction.OnUpdated += DirectionUpdated;
            InnerCone = stream.ReadSingle();
            OuterCone = stream.ReadSingle();
        }

        /// <summary>
        /// Writes the direction, then the inner cone, then the outer cone, the same order the
        /// stream constructor reads them.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            ValueWriter.Write(stream, this._direction);
            stream.Write(InnerCone);
            stream.Write(OuterCone);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Avoid numerical instability
            Vector3 direction = this._direction;
            // Edits through Direction bypass the check in the stream constructor, so a zero-length
            // direction can still reach this point and is replaced again here.
            if (direction.Length() < 0.0001f) { direction = -Vector3.UnitZ; }
            return new List<Entity>(new Entity[] {
                new SpotLightEntity(Position, scene, ID,
                this._color, Intensity, ShadingModel, SpecularIntensity, this._localPos,
                new Vector3(AttenuationConstant, AttenuationLinear, AttenuationQuadratic), Range,
                new Vector2((float)Math.PI * InnerCone / 180.0f, (float)Math.PI * OuterCone / 180.0f),
                direction,
                ShadowLevel, DrawLightShafts, ShaftIntensity, null,
                ShadowMapLog2ResolutionBias,NoDynamicShadows)
            });
        }
    }

    /// <summary>
    /// A fluid trigger tile.
    /// Generates a trigger that comes on when the amount of fluids in a selected
    /// fluid pipe reaches a certain threshold.
    /// </summary>
    public class AcidityTriggerTile : TriggerTile
    {
        /// <summary>
        /// Adds no fields of its own. Construction, stream layout and saving are all those of
        /// TriggerTile, and only Type and the entity it creates differ.
        /// </summary>
        public override TileType Type
        {
            get { return TileType.AcidityTrigger; }
        }

        public AcidityTriggerTile(uint x, uint y, uint z,
            float _Scale = 1.0f, int _Rotation = 0)
            : base(x, y, z, _Scale, _Rotation)
        {
        }

        public AcidityTriggerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
        }

        /// <summary>
        /// Passes the inherited TargetPipeID and TargetFluidCount on to the AcidityTriggerEntity.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[]
            {
                new AcidityTriggerEntity(Position, scene,
                    ID,
                    Scale, Rotation, TargetPipeID, TargetFluidCount)
            });
        }
    }

    /// <summary>
    /// Area light using light fields.
    /// </summary>
    public class AreaLightTile : PointLightTile
    {
        /// <summary>
        /// A point light with a direction, stored after the point-light data.
        /// </summary>
        public override TileType Type
        {
            get { return TileType.AreaLight; }
        }

        /// <summary>
        /// A plain copy of Direction, kept current by DirectionUpdated.
        /// </summary>
        protected Vector3 _direction;

        [Category("AreaLightTile")]
        [Description("Area light direction")]
        public Vector3Wrapper Direction { get; private set; }
        private void DirectionUpdated()
        {
            _direction = this.Direction.ToVector3();
        }
        public AreaLightTile(uint x, uint y, uint z,
            System.Drawing.Color? _Color = null, float _Intensity = 1.0f,
            Vector3? _LocalPos = null, float _Att0 = 0.0f, float _Att1 = 1.0f, float _Att2 = 0.0f,
            Vector3? _Dir = null)
            : base(x, y, z, _Color, _Intensity, _LocalPos, _Att0, _Att1, _Att2)
        {
            // With no direction given, it defaults to straight down along −Y.
            Direction = new Vector3Wrapper(_Dir ?? new Vector3(0.0f, -1.0f, 0.0f));
            this._direction = this.Direction.ToVector3();
            this.Direction.OnUpdated += DirectionUpdated;
        }

        public AreaLightTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The direction is read as stored. Unlike SpotLightTile, a zero-length vector is not
            // replaced.
            this._direction = ValueReader.ReadVector3(stream);
            Direction = new Vector3Wrapper(this._direction);
            this.Direction.OnUpdated += DirectionUpdated;
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            ValueWriter.Write(stream, this._direction);
        }

        /// <summary>
        /// Builds one AreaLightEntity from the inherited light and attenuation values plus the
        /// direction.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] {
                new AreaLightEntity(Position, scene, ID,
                this._color, Intensity, ShadingModel, SpecularIntensity, 
                this._localPos, new Vector3(AttenuationConstant, AttenuationLinear, AttenuationQuadratic), Range,
                this._direction, ShadowLevel, DrawLightShafts, ShaftIntensity)
            });
        }
    }

    /// <summary>
    /// Grass cells. They are not solid and not opaque, and they carry texture, scale, blade style
    /// and burn state.
    /// </summary>
    public class GrassTile : OrientedTile
    {
        public override bool IsStaticSolid
        {
            get { return false; }
        }
        public override bool IsIntransparent
        {
            get { return false; }
        }
        public override TileType Type
        {
            get { return TileType.Grass; }
        }

        /// <summary>
        /// Specifies the grass style.
        /// </summary>
        [Category("GrassTile")]
        [Description("Specifies the blade style, i.e. how the blades are arranged, how many ..")]
        public GrassEntity.BladeStyle BladeStyle { get; set; }

        /// <summary>
        /// Specifies the texture index.
        /// </summary>
        [Category("GrassTile")]
        [Description("Specifies which texture will be used for drawing grass")]
        public int TextureIndex { get; set; }

        [Category("GrassTile")]
        [Description("Scaling")]
        public float Scale { get; set; }

        [Category("GrassTile")]
        [Description("IMPORTANT: Parameter is ignored, grass is always burnable. If true grass can be burned by lava")]
        public bool IsBurnable { get; private set; }

        [Category("GrassTile")]
        [Description("If true grass is already burned (dark and smoking)")]
        public bool IsBurned { get; set; }

        /// <summary>
        /// TextureIndex is not set here and stays 0. Scale is 1 and the blade style is MEDIUM.
        /// </summary>
        public GrassTile(uint x, uint y, uint z, bool burnable = false, bool burned = false)
            : base(x, y, z)
        {
            Scale = 1.0f;
            BladeStyle = GrassEntity.BladeStyle.MEDIUM;
            IsBurnable = burnable;
            IsBurned = burned;
        }

        /// <summary>
        /// Texture, scale and style appear from version 7, the burnable flag from 72, and the
        /// burned flag from 123. Before version 7, TextureIndex stays 0.
        /// </summary>
        public GrassTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            if (streamVersion >= 7)
            {
                TextureIndex = stream.ReadInt32();
                Scale = stream.ReadSingle();
                BladeStyle = (GrassEntity.BladeStyle)stream.ReadInt32();
            }
            else
            {
                Scale = 1.0f;
                BladeStyle = GrassEntity.BladeStyle.MEDIUM;
            }
            if (streamVersion >= 72)
            {
                IsBurnable = stream.ReadBoolean();
            }
            else
            {
                IsBurnable = false;
            }
            if (streamVersion >= 123)
            {
                IsBurned = stream.ReadBoolean();
            }
            else
            {
                IsBurned = false;
            }
        }

        /// <summary>
        /// Always writes all five grass fields after the base data, which matches what a stream of
        /// version 123 or later reads.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(TextureIndex);
            stream.Write(Scale);
            stream.Write((int)BladeStyle);
            stream.Write(IsBurnable);
            stream.Write(IsBurned);
        }

        /// <summary>
        /// IsBurnable is not passed to the entity. It only round-trips through the stream, while
        /// IsBurned is forwarded.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[]{
                new GrassEntity(Position, scene, true,  IsBurned, TextureIndex, Scale, BladeStyle)
            });
        }
    }

    /// <summary>
    /// A FluidPoolTile that additionally stores a target ID string and a vertical-offset flag, and
    /// creates a TemperatureSensorEntity.
    /// </summary>
    public class TemperatureSensorTile : FluidPoolTile
    {
        public override TileType Type
        {
            get { return TileType.TemperatureSensor; }
        }

        [Category("TemperatureSensorTile")]
        [Description("TargetID")]
        public string TargetID { get; set; }

        /// <summary>
        /// Chooses the entity's vertical offset in CreateEntity. When set the offset is 0;
        /// otherwise it is 1 − Scale, so a Scale of 4 gives −3. New tiles start with it false.
        /// </summary>
        bool old_yoffset = false;

        public TemperatureSensorTile(uint x, uint y, uint z)
            : base(x, y, z, 4.0f)
        {
            TargetID = "";
        }

        public TemperatureSensorTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // TargetID is stored from version 23 and defaults to an empty string before that.
            if (streamVersion >= 23)
            {
                TargetID = stream.ReadString();
            }
            else
            {
                TargetID = "";
            }
            // Streams before version 33 have no flag stored and take true, which gives them an
            // offset of 0 in CreateEntity.
            if (streamVersion < 33) 
            {
                old_yoffset = true;
            }
            else
            {
                old_yoffset = stream.ReadBoolean();
            }
        }

        /// <summary>
        /// Writes TargetID and then the offset flag after the pool data, matching a stream of
        /// version 33 or later.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(TargetID);
            stream.Write(old_yoffset);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[]{
                new TemperatureSensorEntity(Position, scene, TargetID, Scale, 
                    old_yoffset ? 0: ((-Scale) + 1), null, ForceMultiplier, DampingFactor)
            });
        }
    }

    /// <summary>
    /// A block that is neither solid nor opaque. CreateEntity replaces it with eight loose fragment
    /// bodies, configured by the Frag properties.
    /// </summary>
    public class BrokenBlockTile : BlockTile
    {
        public override bool IsStaticSolid
        {
            get { return false; }
        }
        public override bool IsIntransparent
        {
            get { return false; }
        }
        public override TileType Type
        {
            get { return TileType.BrokenBlock; }
        }
        /// <summary>
        /// Always true for this tile, whatever its contents.
        /// </summary>
        public override bool MustBeExported
        {
            get { return true; }
        }

        [Category("BrokenBlockTile Fragments")]
        [Description("Specifies which texture the fragmen-blocks will be drawn with")]
        public int FragTexIndex { get { return this._fragmentTextureIndex; } set { this._fragmentTextureIndex = value; } }

        [Category("BrokenBlockTile Fragments")]
        [Description("Velocity of frozen bodies when they wake up")]
        public float FragWakeUpVelocity { get { return _fragmentWakeUpVelocity; } set { _fragmentWakeUpVelocity = value; } }

        [Category("BrokenBlockTile Fragments")]
        [Description("Spawn fragments as frozen bodies")]
        public bool FragStartFrozen { get { return this._fragmentStartFrozen; } set { this._fragmentStartFrozen = value; } }

        [Category("BrokenBlockTile Fragments")]
        [Description("Fragment scale")]
        public float FragScale { get { return this._fragmentScale; } set { this._fragmentScale = value; } }

        /// <summary>
        /// The backing fields for the Frag properties. By default the fragments use texture index
        /// −1, a wake-up velocity of 0, start frozen, and are half scale.
        /// </summary>
        int _fragmentTextureIndex = -1;
        float _fragmentWakeUpVelocity = 0.0f;
        bool _fragmentStartFrozen = true;
        float _fragmentScale = 0.5f;

        public BrokenBlockTile(uint x, uint y, uint z,
            int _TextureIndex = 0, bool _AcceptShot = false)
            : base(x, y, z)
        {
            // The texture index argument becomes the fragment texture. The other fragment settings
            // are reset to the same values as the field initializers.
            _fragmentTextureIndex = _TextureIndex;
            _fragmentWakeUpVelocity = 0.0f;
            _fragmentStartFrozen = true;
            _fragmentScale = 0.5f;
        }

        public BrokenBlockTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The fragment texture index is read unconditionally. Wake-up velocity appears from
            // version 70, the frozen flag from 71, and the scale from 77.
            _fragmentTextureIndex = stream.ReadInt32();
            if (streamVersion >= 70)
            {
                _fragmentWakeUpVelocity = stream.ReadSingle();
            }
            else
            {
                _fragmentWakeUpVelocity = 0.0f;
            }
            if (streamVersion >= 71)
            {
                _fragmentStartFrozen = stream.ReadBoolean();
            }
            else
            {
                _fragmentStartFrozen = true;
            }
            if (streamVersion >= 77)
            {
                _fragmentScale = stream.ReadSingle();
            }
            else
            {
                _fragmentScale = 0.5f;
            }
        }

        /// <summary>
        /// Writes the four fragment fields after the BlockTile data, in the order the stream
        /// constructor reads them.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(_fragmentTextureIndex);
            stream.Write(_fragmentWakeUpVelocity);
            stream.Write(_fragmentStartFrozen);
            stream.Write(_fragmentScale);
        }

        /// <summary>
        /// Places one fragment at the centre of each of the eight half-size sub-cubes, using
        /// offsets of 0.25 or 0.75 on each axis. Each fragment gets a vector whose ±1 components
        /// match its octant relative to the block centre, so the fragment at (0.75, 0.25, 0.25)
        /// gets (1, −1, −1). Every constructor receives the same list object while that list is
        /// still being filled.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            List<FreeBlockEntity> entities = new List<FreeBlockEntity>();
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.25f, 0.25f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, -1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.25f, 0.25f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, -1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.25f, 0.75f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, -1.0f, 1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.25f, 0.75f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, -1.0f, 1.0f), null, entities, false));

            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.75f, 0.25f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, 1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.75f, 0.25f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, 1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.75f, 0.75f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, 1.0f, 1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.75f, 0.75f), scene, _fragmentScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, 1.0f, 1.0f), null, entities, false));

            // The fragments are copied into a new List<Entity> because a List<FreeBlockEntity>
            // cannot be returned as a List<Entity>; generic lists are invariant.
            List<Entity> bodies = new List<Entity>();
            foreach (var entity in entities) bodies.Add(entity);

            return bodies;
        }
    }

    #endregion
}
