/*
 * Runs a deferred renderer on the XNA Framework graphics API. Each DrawSortedEntityList call takes
 * a pre-sorted EntityDrawList and runs it through these steps in order: a depth prepass, the
 * G-buffer fill, lighting and SSAO, the forward stages (emissive, alpha, decal, fog, additive,
 * refraction), bloom and HDR composition, optional SMAA, and a final effect-layer blit to the back
 * buffer. Render targets are stored by name in TargetCache. SemanticTargetCache maps role names
 * such as AlbedoG, LightAccum or RefractionSource onto those textures, so passes can trade roles
 * without reallocating. Quality properties dispose the targets when they change, and the Ensure*
 * methods rebuild them at the start of the next frame. SetRenderTarget records the current target
 * size, and DrawFullscreenQuad uses it to choose the viewport and quad for every fullscreen pass.
 */
using QUARAREN;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
	/// <summary>
	/// Deferred Renderer
	/// </summary>
	public class Renderer
	{
		//###################################################################################################################################################
		//#   CONSTANTS
		//###################################################################################################################################################

		public const bool EnableZoneCullingDefault = true; // default for Renderer.EnableZoneCulling

		/// <summary>
		/// Clear colour for NormalsG under ZClearStrategy.MultipleHWClears. Each colour channel
		/// sits at the 0.5 midpoint and alpha is 0.
		/// </summary>
		public static Color ENCODED_NULL_VECTOR = new Color(0.5f, 0.5f, 0.5f, 0);
		/// <summary>
		/// Shared generator from GameManager. PostProcess draws four values from it every frame for
		/// the RANDOM shader parameter.
		/// </summary>
		protected static ThreadSafeRandom rand = GameManager.rand;

		//###################################################################################################################################################
		//#   STATIC PUBLIC INIT

		//--- Render States --------------------------------------------------------------------------------------------------------------------------------
		public const int RS_ZPRE = 1;
		/// <summary>
		/// Each RS_ value is the bit 1 &lt;&lt; ID_ of its stage, for example RS_ZPRE = 1 &lt;&lt;
		/// 0 and RS_LASER = 16384 = 1 &lt;&lt; 14. RS_ values therefore combine as flags, while ID_
		/// values index the stage lists passed to EntityDrawList.Draw and IsEmpty. The IDs run from
		/// 0 to 14 with no gaps.
		/// </summary>
		public const int ID_ZPRE = 0;

		public const int RS_ZPRE_NEWAGE = 8192;
		public const int ID_ZPRE_NEWAGE = 13;

		public const int RS_NORMAL = 2;
		public const int ID_NORMAL = 1;

		public const int RS_NORMAL_NOALBEDO = 64;
		public const int ID_NORMAL_NOALBEDO = 6;

		public const int RS_LIGHTING = 16;
		public const int ID_LIGHTING = 4;

		public const int RS_EMISSIVE = 32;
		public const int ID_EMISSIVE = 5;

		public const int RS_ALPHA_BLEND = 4;
		public const int ID_ALPHA_BLEND = 2;

		public const int RS_ALPHA_BLEND_POST_FOG = 4096;
		public const int ID_ALPHA_BLEND_POST_FOG = 12;

		public const int RS_ALPHA_ADD = 128;
		public const int ID_ALPHA_ADD = 7;

		public const int RS_REFRACT = 8;
		public const int ID_REFRACT = 3;

		public const int RS_REFRACT_POST = 256;
		public const int ID_REFRACT_POST = 8;

		public const int RS_BLOOM = 512;
		public const int ID_BLOOM = 9;

		public const int RS_REFRACT_POST_AB = 1024;
		public const int ID_REFRACT_POST_AB = 10;

		public const int RS_DECAL = 2048;
		public const int ID_DECAL = 11;

		public const int RS_LASER = 16384;
		public const int ID_LASER = 14;

		/// <summary>
		/// Counts the IDs 0 through 14. The blur code also uses it as the sample count of every
		/// Gaussian kernel it builds, so changing it changes the blur kernels too.
		/// </summary>
		public const int NUM_RENDER_STAGES = 15;

		// Stage names used by the conductive, transparent and pool blocks
		public const int RENDER_STAGE_DEFERRED = RS_ZPRE_NEWAGE;
		/// <summary>
		/// These aliases reuse existing stage bits. The deferred stage is the depth prepass drawn
		/// in DoZPrePass, conductive blocks use the G-buffer pass, and charged ones use the
		/// emissive pass.
		/// </summary>
		public const int RENDER_STAGE_CONDUCTIVE_BLOCKS = RS_NORMAL;
		public const int RENDER_STAGE_CHARGED_CONDUCTIVE_BLOCKS = RS_EMISSIVE;

		[Flags]
		public enum dbug_RenderStages
		{
			/// <summary>
			/// Each debug flag carries the same bit as its RS_ constant, so a combined value can be
			/// tested directly against stage bits.
			/// </summary>
			Border = RS_NORMAL,
			ZPre = RS_ZPRE_NEWAGE,
			Transparent = RS_ALPHA_BLEND,
			Refract = RS_REFRACT,
			Reflection = RS_REFRACT_POST
		}

		/// <summary>
		/// Selects the branch in EnableClearGBuffers that clears depth, stencil and G-buffer colour
		/// before the geometry pass.
		/// </summary>
		public enum ZClearStrategy
		{
			/// <summary>
			/// Clears with the Deferred TechniqueClear quad under DepthStencilState_ManualZ, so the
			/// shader itself writes depth.
			/// </summary>
			ClearPassManualZ,
			/// <summary>
			/// Clears AlbedoG's depth and stencil, then clears NormalsG to ENCODED_NULL_VECTOR, as
			/// separate hardware clears.
			/// </summary>
			MultipleHWClears,
			/// <summary>
			/// Does a hardware depth clear followed by a colour-only shader clear.
			/// EnableClearGBuffers reaches this case through its final else.
			/// </summary>
			ClearPass,
			/// <summary>
			/// Clears depth and stencil only, leaving G-buffer colours from the last frame.
			/// </summary>
			ZOnly,
			/// <summary>
			/// Default strategy: one hardware clear of depth, stencil and both G-buffer colours to
			/// black.
			/// </summary>
			ZOnly_BlackGBuffers
		};

		/// <summary>
		/// The order matters because the code compares with &gt;= SMAA_Low. Basic is handled by the
		/// PostFXFinal _EdgeAA technique, and the SMAA values go through ComputeSMAA.
		/// </summary>
		public enum EdgeAAMode
		{
			None,
			Basic,
			SMAA_Low,
			SMAA_Medium,
			SMAA_High,

			/// <summary>
			/// Count marker. ComputeSMAA asserts and returns null if it is ever selected.
			/// </summary>
			_MAX
		};

		//###################################################################################################################################################
		//#   PUBLIC INIT

		//======< Rendering settings >======

		public float BrightnessLevel = 1.0f;

		// Verbose rendertargets? Turn this on for debugging purposes.
		// It allows you to see the Lighting buffer, SSAO buffer, and Refraction Source buffer, but needs more targets, so is slower
		// and probably shouldn't be turned on while the game is in progress
		public bool UseVerboseTargets = false;

		// Should we do a not-albedo-writing pass in addition ot the normal pass (and default pass if we have one)?
		public bool EnableNoAlbedoPass = false;

		// should we do a Z-Prepass?
		public bool EnableZPrePass = false;

		// should we, at end of frame, always fully update stuff that doesn't need doing every frame?
		public bool alwaysUpdateEverything = true;

		/// <summary>
		/// The field defaults are overwritten by the constructor's SetMaximumSettings, which leaves
		/// lighting and SSAO at full resolution and refractions at half.
		/// </summary>
		private bool lowResLighting = true;
		private bool lowResSSAO = true;
		private bool lowResRefractions = true;
		/// <summary>
		/// Halves rendertarget sizes for lighting accumulation calculations. This is usually great. Few reasons to turn off, unless you're on PC.</summary>
		public bool LowResLighting
		{
			get
			{
				return lowResLighting;
			}
			set
			{
				// Only a real change disposes targets. DisposeTargets also marks the next frame as
				// first after reset, so the Ensure* methods rebuild everything even while LockGfx
				// is set.
				if (lowResLighting != value)
				{
					lowResLighting = value; DisposeTargets();
				}
			}
		}
		/// <summary>
		/// Chooses between the half-resolution Alpha8 SSAO targets and the full-resolution LDR
		/// ones. It also sets the SSAO blur step to 2.5 or 1 back-buffer texels.
		/// </summary>
		public bool LowResSSAO
		{
			get
			{
				return lowResSSAO;
			}
			set
			{
				if (lowResSSAO != value)
				{
					lowResSSAO = value; DisposeTargets();
				}
			}
		}
		/// <summary>
		/// Chooses between half- and full-resolution targets for the RefractionSource role. When
		/// true and GameManager.PCQualityLevel is 4, DrawRtRefract uses a manual 2x2 downscale.
		/// </summary>
		public bool LowResRefractions
		{
			get
			{
				return lowResRefractions;
			}
			set
			{
				if (lowResRefractions != value)
				{
					lowResRefractions = value; DisposeTargets();
				}
			}
		}

		/// <summary>
		/// When true, DrawSortedEntityList skips the Ensure* calls except on the first frame after
		/// a reset or a DisposeTargets.
		/// </summary>
		public bool LockGfx = false;

		// Experimental early-z culling with stencil
		public bool EnableZoneCulling = EnableZoneCullingDefault;

		// If true, the lit result is written into the refraction source target, which then takes the place of the albedo target
		public bool UseManualLightMerge = false;

		/// <summary>How should we clear the z-buffer?</summary>
		public ZClearStrategy ClearStrategy = ZClearStrategy.ZOnly_BlackGBuffers;

		/// <summary>Renderer-local scene resolution scale factor.</summary>
		public float ResolutionScale
		{
			// Written only by the constructor and SetResolutionScale, both of which recompute
			// fullRTWidth and fullRTHeight from it.
			get; private set;
		}

		/// <summary>Edge antialiasing mode</summary>
		public EdgeAAMode EdgeAA = EdgeAAMode.None;

		bool _solidEdgeBlur = false;
		/// <summary>
		/// Reads false for scene index 59 whatever value was stored. Changing it does not dispose
		/// targets, and EnsureStandardTargets creates NormalsGLDR only while this reads true.
		/// </summary>
		public bool SolidEdgeBlur
		{
			get
			{
				if (GameManager.Scene.Index == 59u)
					return false;
				else
					return _solidEdgeBlur;
			}
			set
			{
				_solidEdgeBlur = value;
			}
		}


		//======< Tone Scene >======

		// If true the scene is post processed otherwise just tone mapped
		bool postProcessingEnabled = true;
		/// <summary>Changing this disposes the render targets.</summary>
		public bool PostProcessingEnabled
		{
			get
			{
				return postProcessingEnabled;
			}
			set
			{
				if (postProcessingEnabled != value)
				{
					postProcessingEnabled = value; DisposeTargets();
				}
			}
		}

		/// <summary>0=LDR, 1=HDR w/o Bloom. 2=HDR</summary>
		int hdrQualityLevel = 2;
		/// <summary>
		/// HDRQualityLevel 2 switches the G-buffers and temp targets to HdrBlendable. Levels above
		/// 0 add the luminance targets when bloom is above 1.
		/// </summary>
		public readonly int HDRMaximumQualityLevel = 2; // 0-2
		/// <summary>
		/// Setting a different level disposes all targets, because surface formats depend on it.
		/// </summary>
		public int HDRQualityLevel
		{
			get
			{
				return hdrQualityLevel;
			}
			set
			{
				if (hdrQualityLevel != value)
				{
					hdrQualityLevel = value; DisposeTargets();
				}
			}
		}

		/// <summary>
		/// 0 means no bloom. 1 adds one blurred half-resolution level, 2 adds a quarter-resolution
		/// level and luminance adaptation, and 3 adds the sticky ghost buffer. As a plain field it
		/// disposes nothing, and missing targets appear the next time EnsurePostProcessingTargets
		/// runs.
		/// </summary>
		public int BloomQualityLevel = 2;
		public readonly int BloomMaximumQualityLevel = 3; // 0-3

		/// <summary>
		/// Reads and writes the PostFX parameter directly, so it is usable only once the
		/// constructor has loaded PostFX. PostFX is a clone, so the value belongs to this renderer.
		/// </summary>
		public float BloomStrength
		{
			get
			{
				return PostFX.Parameters["BLOOM_STRENGTH"].GetValueSingle();
			}
			set
			{
				PostFX.Parameters["BLOOM_STRENGTH"].SetValue(value);
			}
		}
		/// <summary>
		/// Stored in the BLOOM_TRESHOLD parameter of PostFX, spelled the same way as the property.
		/// </summary>
		public float BloomTreshold
		{
			get
			{
				return PostFX.Parameters["BLOOM_TRESHOLD"].GetValueSingle();
			}
			set
			{
				PostFX.Parameters["BLOOM_TRESHOLD"].SetValue(value);
			}
		}

		/// <summary>
		/// Base of the per-frame ghost blend factor in PostProcess, raised to the frame time. A
		/// worked value is given there.
		/// </summary>
		public float BloomStickyFactor = 0.01f;


		//======< SSAO >======

		public float SSAODistanceScale
		{
			// SSAOFX is taken from EffectManager without cloning, unlike PostFX, so these
			// parameters live on that instance.
			get
			{
				return SSAOFX.Parameters["SSAO_DISTANCE_SCALE"].GetValueSingle();
			}
			set
			{
				SSAOFX.Parameters["SSAO_DISTANCE_SCALE"].SetValue(value);
			}
		}
		public float SSAOSampleRadius
		{
			get
			{
				return SSAOFX.Parameters["SSAO_SAMPLE_RADIUS"].GetValueSingle();
			}
			set
			{
				SSAOFX.Parameters["SSAO_SAMPLE_RADIUS"].SetValue(value);
			}
		}
		/// <summary>0=Off, 1=+Low Preset, 2=+Blur</summary>
		public int SSAOQualityLevel = 2;
		/// <summary>
		/// SSAOQualityLevel 0 skips SSAO, 1 applies the raw term, and 2 adds a separable blur:
		/// horizontal in PostProcessSSAO, vertical fused into PostProcessSSAOApply.
		/// </summary>
		public readonly int SSAOMaximumQualityLevel = 2; // 0-2
		/// <summary>
		/// Offset and intensity feed the GraviTiltFX distortion drawn by RenderGraviTiltOverlay
		/// when EnableGravTiltOverlay is set.
		/// </summary>
		public Vector2 GraviTiltWebbleOffset
		{
			get
			{
				return GraviTiltFX.Parameters["WEBBLE_OFFSET"].GetValueVector2();
			}
			set
			{
				GraviTiltFX.Parameters["WEBBLE_OFFSET"].SetValue(value);
			}
		}
		public Vector2 GraviTiltWebbleIntensity
		{
			get
			{
				return GraviTiltFX.Parameters["WEBBLE_INTENSITY"].GetValueVector2();
			}
			set
			{
				GraviTiltFX.Parameters["WEBBLE_INTENSITY"].SetValue(value);
			}
		}
		/// <summary>
		/// Feeds HeatFX for RenderHeatOverlay. Both overlays sample the same distortion texture
		/// bound in the constructor.
		/// </summary>
		public Vector2 HeatOffset
		{
			get
			{
				return HeatFX.Parameters["HEAT_OFFSET"].GetValueVector2();
			}
			set
			{
				HeatFX.Parameters["HEAT_OFFSET"].SetValue(value);
			}
		}
		public Vector4 HeatCornerIntensity
		{
			// render a heat distort on corners of the screen.
			// X is Bottom-left, Y is bottom-right, Z is top-left, and W is top-right
			get
			{
				return HeatFX.Parameters["HEAT_CORNER_INTENSITY"].GetValueVector4();
			}
			set
			{
				HeatFX.Parameters["HEAT_CORNER_INTENSITY"].SetValue(value);
			}
		}

		/// <summary>
		/// Pushed into HDR_MIDDLE_GRAY once by the constructor. Reassigning this field alone does
		/// not update the shader.
		/// </summary>
		public float HDRMiddleGrayDefault = 0.8f;
		public float HDRMiddleGray
		{
			get
			{
				return PostFX.Parameters["HDR_MIDDLE_GRAY"].GetValueSingle();
			}
			set
			{
				PostFX.Parameters["HDR_MIDDLE_GRAY"].SetValue(value);
			}
		}
		public float HDRMaxLuminanceDefault = 1.1f;
		/// <summary>
		/// Squared before upload in PostProcess. At HDR level 2 it is first scaled by
		/// HDRHighLuminanceScale: 1.1 * 1.65 = 1.815, uploaded as about 3.294. At level 1 the
		/// upload is 1.21.
		/// </summary>
		public float HDRMaxLuminance = 1.1f; 
		public float HDRHighLuminanceScale = 1.65f; // luminance scale for over-blown pixels to allow in bloom extraction step
		/// <summary>
		/// Adaptation rate read by TechniqueAdaptLuminance when ComputeLuminance blends the new
		/// luminance with last frame's value.
		/// </summary>
		public float HDRAdaptionSpeed
		{
			get
			{
				return PostFX.Parameters["HDR_ADAPTION_SPEED"].GetValueSingle();
			}
			set
			{
				PostFX.Parameters["HDR_ADAPTION_SPEED"].SetValue(value);
			}
		}

		/// <summary>Apply maximum visuals settings (subject to hardware constraints)</summary>
		public void SetMaximumSettings()
		{
			// Each property assignment disposes targets only if its value changes. Bloom and SSAO
			// levels are plain fields and dispose nothing. At construction the caches are still
			// empty, so the disposals cost nothing.
			PostProcessingEnabled = true;
			BloomQualityLevel = BloomMaximumQualityLevel;
			SSAOQualityLevel = SSAOMaximumQualityLevel;
			HDRQualityLevel = HDRMaximumQualityLevel;
			LowResRefractions = true;
			LowResLighting = false;

			LowResSSAO = false;
		}
		/// <summary>Apply minimum visuals settings (lowest possible)</summary>
		public void SetMinimumSettings()
		{
			// Lighting stays at full resolution here as in the maximum preset. Only SSAO drops to
			// half resolution, and post processing is switched off.
			PostProcessingEnabled = false;
			BloomQualityLevel = 0;
			SSAOQualityLevel = 0;
			HDRQualityLevel = 0;
			LowResRefractions = true;
			LowResLighting = false;
			LowResSSAO = true;
		}


		//======< Gravity Tilt visual >======

		public bool EnableGravTiltOverlay = false;

		//======< Heat visual >======

		public bool EnableHeatOverlay = false;

		//======< Scattering Fog >======
		public bool EnableFog = false;
		/// <summary>
		/// Packed with 1 / FogDistance into FOG_COLOR_DISTANCE. With the default FogDistance of 0,
		/// that float division yields positive infinity.
		/// </summary>
		public Vector3 FogColor = new Vector3(0.3f, 0.3f, 0.3f);
		public float FogDistance = 0f;

		//--- Volumetric Vertical Fog ---

		public bool EnableVolumetricFog = false;
		/// <summary>
		/// Density and offset feed HEIGHT_FOG_PARAMS in SetFogParameters. The offset is subtracted
		/// from the camera height, and density divides it.
		/// </summary>
		public float VolumetricFogDensity = 40f;
		public float VolumetricFogOffset = 4f;

		//--- Color tilt approaching Bloom ---

		bool fogColorTilt = false;
		/// <summary>
		/// Changing it disposes targets because QuadC is created with PreserveContents only while
		/// this is true. The colour-tilt fog techniques also bind QuadC as BLOOM1TEX.
		/// </summary>
		public bool FogColorTilt
		{
			get
			{
				return fogColorTilt;
			}
			set
			{
				if (fogColorTilt != value)
				{
					fogColorTilt = value; DisposeTargets();
				}
			}
		}

		//######################################################################################################
		//#   CONSTRUCTOR

		public Renderer(GraphicsDevice _GraphicsDevice, EffectManager _EffectManager, ContentManager _Content, ProjFluidLogger _Logger, ICamera _Cam, float size)
		{
			// Logger must be set before GetHWCaps, which logs when Rgba64 targets are unsupported.
			this.Logger = _Logger;
			GraphicsDevice = _GraphicsDevice;
			EffectManager = _EffectManager;
			Content = _Content;
			Cam = _Cam;

			ResolutionScale = size;

			// Device events hook into Reset. DeviceReset passes false because the device has
			// already been reset by then.
			GraphicsDevice.DeviceLost += GraphicsDeviceOnDeviceLost;
			GraphicsDevice.DeviceReset += GraphicsDeviceOnDeviceReset;

			// Stencil clears and zone culling depend on this flag. Only Depth24Stencil8 counts as
			// having a stencil buffer.
			hasStencilBuffer = GraphicsDevice.PresentationParameters.DepthStencilFormat == DepthFormat.Depth24Stencil8;

			LastDrawCallCount = LastDrawJobCount = 0;
			FrameIndex = 0;
			// Sets CanDoRGBA64 before any target exists, because EnsureStandardTargets chooses
			// G-buffer formats from it.
			GetHWCaps();

			BasicEffect = new BasicEffect(GraphicsDevice);
			TargetCache = new Dictionary<string, RenderTarget2D>();
			SemanticTargetCache = new Dictionary<string, RenderTarget2D>();

			Billboard = new Billboard(GraphicsDevice);
			PostEffectLayerManager = new PostEffectLayerManager();

			Lighting = new DeferredLighting(this);
			StaticShadowMapper = new ShadowMapper(this, false, SurfaceFormat.HalfVector2);

			// CreateStateObjects reads EnableZoneCulling, which at this point still holds
			// EnableZoneCullingDefault. The stencil states exist only if it is true here.
			CreateStateObjects();

			// PostFX and PostFXFinal are cloned, so technique and parameter changes made each
			// frame stay on this renderer's copies. The other effects are used as EffectManager
			// returns them.
			PostFX = EffectManager.Get("PostFX").Clone();
			PostFXFinal = EffectManager.Get("PostFXFinal").Clone();
			Deferred = EffectManager.Get("Deferred");
			SSAOFX = EffectManager.Get("SSAO");
			GraviTiltFX = EffectManager.Get("GraviTiltOverlay");
			EdgeBlur = EffectManager.Get("EdgeBlur");
			ZPre = EffectManager.Get("ZPrepass");
			Fog = EffectManager.Get("Fog");
			HeatFX = EffectManager.Get("HeatFX");

			// Loaded synchronously. One distortion texture is bound to both the gravity-tilt and
			// heat effects.
			SSAOFX.Parameters["RANDNORTEX"].SetValue(GameManager.TextureManager.LoadNoAsync<Texture2D>("random_normals", null));
			Texture2D distortion_a = GameManager.TextureManager.LoadNoAsync<Texture2D>("distortion_c", null);
			GraviTiltFX.Parameters["WEBBLETEX"].SetValue(distortion_a);
			HeatFX.Parameters["WEBBLETEX"].SetValue(distortion_a);

			SetMaximumSettings();
			// Ensures the first frame creates targets and semantics even if LockGfx is already
			// set.
			firstFrameAfterReset = true;

			HDRMiddleGray = HDRMiddleGrayDefault;

			// Figure out resolution sizes for various render targets
			PresentationParameters PP = GraphicsDevice.PresentationParameters;

			// ReSharper disable PossibleLossOfFraction
			fullRTWidth = (int)(PP.BackBufferWidth * ResolutionScale) & -2;
			// Masking with -2 clears the lowest bit, rounding both dimensions down to even. For
			// example, 1366 * 0.5 = 683 becomes 682.
			fullRTHeight = (int)(PP.BackBufferHeight * ResolutionScale) & -2;
			// ReSharper restore PossibleLossOfFraction

			fullBBWidth = PP.BackBufferWidth;
			// Unscaled back-buffer size. DrawFullscreenQuad uses it for realSize passes, and
			// Reset() reuses it.
			fullBBHeight = PP.BackBufferHeight;

			Debug.Assert(EnableZoneCulling == false || hasStencilBuffer);

			// FSQuad, FSQuad2 and FSQuad4 are chosen by DrawFullscreenQuad according to the target
			// width relative to the back buffer.
			SetupFSQuads();
		}

		private void SetupFSQuads()
		{
			FSQuad = new FullscreenQuad(GraphicsDevice, 1);
			FSQuad2 = new FullscreenQuad(GraphicsDevice, 2);
			FSQuad4 = new FullscreenQuad(GraphicsDevice, 4);
		}

		private void GraphicsDeviceOnDeviceReset(object sender, EventArgs eventArgs)
		{
			// Rebuilds caches and samplers without calling GraphicsDevice.Reset again.
			Console.WriteLine("device reset");
			Reset(false);
			
		}

		private void GraphicsDeviceOnDeviceLost(object sender, EventArgs eventArgs)
		{
			Console.WriteLine("device lost");
		}

		public void SaveScreenshot()
		{
			// The capture matches the current back-buffer size, not the scaled render resolution.
			int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
			int height = GraphicsDevice.PresentationParameters.BackBufferHeight;

			using (Texture2D capture = new Texture2D(GraphicsDevice, width, height, false, SurfaceFormat.Color))
			{
				// Builds the file name from the current time in the "F" full date/time format,
				// with spaces and colons replaced by underscores. The file is written to the
				// working directory.
				string filename = "screenshot_" + string.Format("{0:F}", DateTime.Now).Replace(" ", "_").Replace(":", "_") + ".png";

				using (Stream stream = File.OpenWrite(filename))
				{
					Color[] oldData = new Color[width * height];
					GraphicsDevice.GetBackBufferData(oldData);
					// Forces alpha to 255 so the PNG is opaque, whatever alpha the scene left in
					// the back buffer.
					for (int i = 0; i < oldData.Length; ++i)
						oldData[i].A = 255; // fix alpha byte for sure
					capture.SetData(oldData);

					capture.SaveAsPng(stream, width, height);
				}
			}
		}

		/// <summary>
		/// FrameIndex at the most recent Reset, so callers can detect that targets were rebuilt
		/// since a given frame.
		/// </summary>
		public int LastResetFrameIndex
		{
			get
			{
				return _lastResetFrameIndex;
			}
		}

		/// <summary>Renders the sorted entity list through all deferred stages and post processing.</summary>
		public void DrawSortedEntityList(float elapsedSeconds, EntityDrawList _sorted, SceneZone[] zones = null)
		{
			// Counters grow through PushDrawCall, PushLightPass and PushInstancedDrawCalls during
			// the frame, and are copied into the Last* properties at the end.
			instancedDrawCallCounter = drawCallCounter = lightPassCounter = 0;
			sorted = _sorted;

			// With LockGfx set, targets are only ensured on the first frame after a reset or after
			// DisposeTargets, which marks the next frame as such a first frame.
			if (!LockGfx || firstFrameAfterReset)
			{
				EnsureStandardTargets();
			}
			if (PostProcessingEnabled)
			{
				// With alwaysUpdateEverything false, luminance updates on odd frames and bloom
				// ghosts on frames where FrameIndex % 3 == 2, that is frames 2, 5, 8 and so on.
				updateLuminanceThisFrame = alwaysUpdateEverything || (FrameIndex % 2) == 1;
				updateGhostsThisFrame = alwaysUpdateEverything || (FrameIndex % 3) == 2;

				if (!LockGfx || firstFrameAfterReset)
				{
					EnsurePostProcessingTargets();
				}
			}
			if (!LockGfx || firstFrameAfterReset)
			{
				// Rebuilds the roles from scratch when it runs. Role swaps made during a frame
				// (AlbedoG with RefractionSource, DepthG, the LDR refraction source) therefore
				// start from the defaults again.
				EnsureTargetSemantics(true); // executes even if no post processing
			}

			PostEffectLayerManager.Update(elapsedSeconds);

			// The prepass writes depth into DepthGResolved and must run before the G-buffer clear,
			// which rebinds the render targets.
			DoZPrePass(sorted, zones);
			EnableClearGBuffers();

			if (GraphicsDevice.SamplerStates[0] == null)
				ResetSamplers(); // probably unnecessary

			// Draws zone stencil and the ID_NORMAL stage, then points the DepthG role at the
			// prepass target for every later pass.
			RenderToGBuffers(sorted, zones);
			// Runs after the G-buffer fill and before SSAO, because PostProcessSSAO reads
			// NormalsGLDR instead of NormalsG while SolidEdgeBlur is on.
			if (SolidEdgeBlur) ComputeEdgeBlur();

			// May be replaced through the ref parameter of ComputeLightingAndSSAO when manual
			// light merging swaps roles.
			RenderTarget2D primary = (RenderTarget2D) (SemanticTargetCache["AlbedoG"]);
			// Debug
			if (UseVerboseTargets)
			{
				// Copies the unlit albedo before lighting modifies it, so the verbose copy shows
				// the raw G-buffer.
				SetRenderTarget((RenderTarget2D) (SemanticTargetCache["AlbedoGCopy"]));
				DrawFullscreenQuad("TechniqueBlit", primary, false);
			}

			// After this call primary holds the lit scene, and the forward stages below draw into
			// the still-bound target.
			ComputeLightingAndSSAO(ref primary);


			//-----------------< Post-Compose Stage >-----------------

			// Render stuff that happens after lighting but before refraction

			// Some state tracking so we don't do redundant sets
			bool is_ab = false; // is alpha blending on currently?
			bool is_dr = false; // is depth read on currently?

			// The order is emissive, then alpha blend, then decal before fog, and after fog the
			// post-fog blends and additive. is_ab and is_dr carry the current blend and depth
			// state between calls to skip redundant sets.
			DrawRtEmissive(ref is_ab, ref is_dr, sorted);
			DrawRtAlphaBlend(ref is_ab, ref is_dr, sorted);
			DrawRtDecal(ref is_ab, ref is_dr, sorted);

			// The fog blend state is set only when alpha blending is not already active. ApplyFog
			// returns false without drawing when both fog kinds are off.
			bool fogged = ApplyFog(!is_ab);
			if (fogged)
			{
				// go back to worrying about blend state and depth read
				is_ab = true;
				// The fog quad was drawn without keepDepth, so DrawFullscreenQuad left the depth
				// state at None. The blend state stays alpha, either set by fog or left by an
				// earlier stage.
				is_dr = false;
			}

			// Render stuff that happens after fog
			DrawRtAlphaBlendPostFog(ref is_ab, ref is_dr, sorted);
			// AlphaAdd leaves the tracking flags unchanged, since nothing after it reads them.
			DrawRtAlphaAdd(ref is_ab, ref is_dr, sorted);

			// reset blend state
			GraphicsDevice.BlendState = BlendState.Opaque;

			// Last-pass stuff: do the refract
			DrawRtRefract(sorted, primary);

			//-----------------< POST PROCESSING >-----------------

			// Gather effect layer strengths
			float blur_strength = PostEffectLayerManager.Get(EffectLayer.Blur);
			// Layer strengths are accumulated by PostEffectLayerManager during the frame, and its
			// Reset at the end of this method clears them for the next frame.
			float desat_strength = PostEffectLayerManager.Get(EffectLayer.Desaturation);
			float sharpen_strength = PostEffectLayerManager.Get(EffectLayer.Sharpening);
			float radial_blur_strength = PostEffectLayerManager.Get(EffectLayer.RadialBlur);

			// Strengths at or below 0.0001 count as off, so their technique suffixes are left out
			// of the name.
			bool b_blur = (blur_strength > 0.0001f);
			bool b_desat = (desat_strength > 0.0001f);
			bool b_sharpen = (sharpen_strength > 0.0001f);
			bool b_rad_blur = (radial_blur_strength > 0.0001f);

			// True only if post processing is enabled and at least one effect layer or Basic edge
			// AA needs the final effect pass.
			bool postprocess_on = PostProcessingEnabled && (b_blur || b_desat || b_sharpen || EdgeAA == EdgeAAMode.Basic || b_rad_blur);

			// Refractory stuff: if refraction or post processing is on, the refraction source becomes the LDR target
			bool draw_refract_post = !sorted.IsEmpty(ID_REFRACT_POST) || !sorted.IsEmpty(ID_REFRACT_POST_AB);
			if (PostProcessingEnabled)
			{
				RenderTarget2D refract = null;
				// PostProcess then composes into RefractionSourceLDR instead of the back buffer.
				// The RefractionSource role is aliased to it so DrawRtRefractPost and the final
				// pass read the composed image.
				if (draw_refract_post || postprocess_on || AdjustBrightness)
				{
					refract = (RenderTarget2D)(SemanticTargetCache["RefractionSourceLDR"]);
					SemanticTargetCache["RefractionSource"] = SemanticTargetCache["RefractionSourceLDR"]; // make sure we don't confuse PostProcess about this maneuver
				}

				// With refract null, SetRenderTarget(null) sends the composition straight to the
				// back buffer.
				PostProcess(elapsedSeconds, refract);
			}

			// Returns AlbedoG when refraction-post objects were drawn over the composed image, and
			// RefractionSource otherwise.
			RenderTarget2D final = DrawRtRefractPost(sorted);

			//-----------------< Back buffer anti-aliasing, filtering, HDR->LDR, etc. >-----------------

			// transfer to back buffer
			RenderTarget2D ConposedTexture = null;

			// True whenever the image still sits in a render target and must be blitted into the
			// back buffer. It is false only when PostProcess already composed into the back buffer
			// with no later stage.
			bool BACK_BUFFER_DIRTY = (draw_refract_post || postprocess_on || !PostProcessingEnabled || AdjustBrightness);
			// SMAA runs for the SMAA modes unless sharpening is active. When the back buffer is
			// already final it writes there and returns null, otherwise it writes TempFull_LDR1,
			// which becomes the image used for the rest of this method.
			if ((int) (EdgeAA) >= (int) (EdgeAAMode.SMAA_Low) && !b_sharpen)
				final = ComputeSMAA(final, !BACK_BUFFER_DIRTY /* into backbuffer?*/);

			if (BACK_BUFFER_DIRTY)
			{
				// The name grows by suffix in a fixed order. For example, blur, desaturation and
				// Basic AA give "TechniqueEffectLayer_Blur_Desaturate_EdgeAA", so PostFXFinal must
				// define every combination that can occur.
				string final_technique = "TechniqueBlit";

				/* render target */
				RenderTarget2D blur_target = null;
				if (postprocess_on || AdjustBrightness)
				{
					final_technique = "TechniqueEffectLayer";

					// Apply blur early so we don't do much work on the desaturated image
					if (b_blur)
					{
						// The blurred copy is made from the undesaturated image and mixed in by
						// the final shader through BLURTEX.
						blur_target = ComputeBlur(final);

						final_technique += "_Blur";
						// Blur, desaturation and radial blur strengths are clamped to the range 0
						// to 1.
						blur_strength = Math.Max(0, Math.Min(1, blur_strength));
						PostFXFinal.Parameters["BLUR_STRENGTH"].SetValue(blur_strength);
					}

					if (b_desat)
					{
						final_technique += "_Desaturate";
						desat_strength = Math.Max(0, Math.Min(1, desat_strength));
						PostFXFinal.Parameters["DESATURATE_STRENGTH"].SetValue(desat_strength);
					}

					if (b_sharpen)
					{
						final_technique += "_Sharpen";
						// Clamped to 0.5 and then multiplied by 20, so 0.3 uploads 6 and any value
						// of 0.5 or more uploads 10. Sharpening takes precedence over Basic edge
						// AA.
						sharpen_strength = Math.Max(0, Math.Min(0.5f, sharpen_strength));
						PostFXFinal.Parameters["SHARPEN_STRENGTH"].SetValue(sharpen_strength * 20);
					}
					else if (EdgeAA == EdgeAAMode.Basic)
					{
						// Basic edge AA detects edges from depth, so the DepthG role set in
						// RenderToGBuffers is bound here.
						PostFXFinal.Parameters["DEPTHG_TEX"].SetValue((RenderTarget2D)(SemanticTargetCache["DepthG"]));
						final_technique += "_EdgeAA";
					}

					if (b_rad_blur)
					{
						final_technique += "_RadialBlur";
						radial_blur_strength = Math.Max(0, Math.Min(1, radial_blur_strength));
						PostFXFinal.Parameters["RADIAL_BLUR_STRENGTH"].SetValue(radial_blur_strength);
					}

					if (AdjustBrightness)
					{
						// Only set when AdjustBrightness is true. Otherwise the technique was
						// chosen without brightness scaling.
						PostFXFinal.Parameters["BRIGHTNESS_SCALE"].SetValue(BrightnessLevel);
					}
				}

				// ConposedTexture stays null, so this binds the back buffer. The draw below uses
				// realSize, so the quad covers the full back buffer.
				SetRenderTarget(ConposedTexture);
				if (blur_target != null)
				{
					PostFXFinal.Parameters["BLURTEX"].SetValue(blur_target);
				}

				Viewport vp = GraphicsDevice.Viewport;
				PostFXFinal.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));
				// Records the image actually shown, so other code can look up the frame's final
				// texture through the Final role.
				SemanticTargetCache["Final"] = final;

				PostFXFinal.CurrentTechnique = PostFXFinal.Techniques[final_technique];
				PostFXFinal.Parameters["SCREENTEX"].SetValue(final);
				PostFXFinal.CurrentTechnique.Passes[0].Apply();
				// Passes[0] is applied twice, once here and again inside DrawFullscreenQuad after
				// the viewport parameters are set.
				DrawFullscreenQuad(PostFXFinal, false, false, false, false, true);
			}

			// Overlays sample the final texture and alpha-blend over whatever target is currently
			// bound, which is the back buffer after the composition above.
			if (EnableGravTiltOverlay)
			{
				RenderGraviTiltOverlay(final);
			}
			if (EnableHeatOverlay)
			{
				RenderHeatOverlay(final, desat_strength);
			}

			// Stores the counts gathered during this frame for DrawStatsDescriptionString and
			// other readers.
			LastDrawJobCount = sorted.TotalDrawCalls;
			LastDrawCallCount = drawCallCounter;
			LastLightPassCount = lightPassCounter;
			LastInstancedDrawCallCount = instancedDrawCallCounter;

			// Advancing FrameIndex drives the luminance and ghost update parity on the next frame.
			FrameIndex++;

			PostEffectLayerManager.Reset();

			// From here on LockGfx keeps skipping target creation until the next reset or
			// disposal.
			firstFrameAfterReset = false;
		}

		/// <summary>
		/// Called once per draw by DrawFullscreenQuad and by outside drawing code, and reset to
		/// zero at the start of each frame.
		/// </summary>
		public void PushDrawCall()
		{
			drawCallCounter++;
		}
		public void PushLightPass()
		{
			lightPassCounter++;
		}
		/// <summary>
		/// Counts one hardware draw call plus num instances, so the stats show both totals.
		/// </summary>
		public void PushInstancedDrawCalls(int num)
		{
			instancedDrawCallCounter += num;
			PushDrawCall();
		}

		/// <summary>
		/// Recomputes the scaled and unscaled sizes, then drops every target so the next frame
		/// rebuilds them.
		/// </summary>
		public void SetResolutionScale(float res)
		{
			ResolutionScale = res;

			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			fullRTWidth = (int)(PP.BackBufferWidth * ResolutionScale) & -2;
			fullRTHeight = (int)(PP.BackBufferHeight * ResolutionScale) & -2;
			fullBBWidth = PP.BackBufferWidth;
			fullBBHeight = PP.BackBufferHeight;

			DisposeTargets();
		}

		/// <summary>
		/// Resets with the stored back-buffer size, for example after a device reset from outside.
		/// </summary>
		public void Reset(bool callDeviceReset = true)
		{
			Reset(fullBBWidth, fullBBHeight, callDeviceReset);
		}

		/// <summary>
		/// Writes the new size into PresentationParameters first, so the later GraphicsDevice.Reset
		/// and CreateTarget both see it.
		/// </summary>
		public void Reset(int Width, int Height, bool callDeviceReset = true)
		{
			GraphicsDevice.PresentationParameters.BackBufferWidth = Width;
			GraphicsDevice.PresentationParameters.BackBufferHeight = Height;

			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			fullRTWidth = (int)(PP.BackBufferWidth * ResolutionScale) & -2;
			fullRTHeight = (int)(PP.BackBufferHeight * ResolutionScale) & -2;
			fullBBWidth = PP.BackBufferWidth;
			fullBBHeight = PP.BackBufferHeight;

			if (callDeviceReset)
			{
				// Skipped when called from the DeviceReset handler, where the device has already
				// been reset.
				GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);
			}

			GraphicsDevice.Viewport = new Viewport(0, 0, Width, Height);

			// Only references are dropped here, without Dispose. Targets are recreated on the next
			// frame because firstFrameAfterReset is set below.
			TargetCache.Clear();
			SemanticTargetCache.Clear();
			BloomStickTarget = null;
			targets = null;

			// SMAA is released and later reloaded by ComputeSMAA at the new back-buffer size.
			UnloadSMAAData();
			ResetVertexSamplers();
			ResetSamplers();
			// Gaussian offsets depend on the viewport size, so they are cleared and rebuilt lazily
			// by UpdateGaussCoeffs.
			ResetGaussCoeffs();
			SetupFSQuads();

			firstFrameAfterReset = true;
			_lastResetFrameIndex = FrameIndex;
		}

		/// <summary>
		/// Combines light accumulation and SSAO into the primary image. Which path runs depends on
		/// UseManualLightMerge, and the SSAO step depends on quality settings.
		/// </summary>
		protected void ComputeLightingAndSSAO(ref RenderTarget2D primary)
		{
			if (UseManualLightMerge)
			{
				// The lit result is written into the RefractionSource target rather than into
				// albedo, so both inputs stay readable during the merge.
				primary = SemanticTargetCache["RefractionSource"];
				Lighting.AccumulateDeferredLighting(sorted);
				Lighting.ApplyDeferredLightingAndSSAO(primary, null);

				// the lit image now takes the role of the albedo buffer
				SemanticTargetCache["RefractionSource"] = SemanticTargetCache["AlbedoG"];
				// Swaps role names only. RefractionSource now names the old albedo texture, and
				// primary, passed back by ref, names the lit image.
				SemanticTargetCache["AlbedoG"] = primary;
			}
			else
			{
				// SSAO runs only with post processing on and a quality level above 0. It is
				// computed before lighting so the apply pass can combine both.
				bool ssao_on = PostProcessingEnabled && SSAOQualityLevel > 0;
				if (ssao_on)
				{
					PostProcessSSAO();
				}

				// At full-resolution lighting the SSAO apply pass also multiplies in LightAccum,
				// so ApplyDeferredLighting is told it still has to merge only when no merge
				// happened.
				bool merge_lighting = ssao_on && !LowResLighting;
				Lighting.AccumulateDeferredLighting(sorted);

				if (ssao_on)
				{
					PostProcessSSAOApply(primary, merge_lighting ? SemanticTargetCache["LightAccum"] : null);
				}

				// With SSAO on, no target is passed, since PostProcessSSAOApply has already bound
				// primary.
				Lighting.ApplyDeferredLighting(ssao_on ? null : primary, !merge_lighting, true);
			}
		}

		/// <summary>
		/// Emissive objects write depth (Default state) with alpha blending. is_dr stays false
		/// because the depth state is not read-only.
		/// </summary>
		protected void DrawRtEmissive(ref bool is_ab, ref bool is_dr, EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_EMISSIVE))
			{
				GraphicsDevice.DepthStencilState = DepthStencilState.Default;
				GraphicsDevice.BlendState = BlendState_AlphaBlend;
				sorted.Draw(ID_EMISSIVE);
				is_ab = true;
			}
		}

		/// <summary>
		/// Alpha-blended objects test depth without writing it. The blend state is set only if
		/// emissive did not already set it.
		/// </summary>
		protected void DrawRtAlphaBlend(ref bool is_ab, ref bool is_dr, EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_ALPHA_BLEND))
			{
				GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
				if (!is_ab)
					GraphicsDevice.BlendState = BlendState_AlphaBlend;
				sorted.Draw(ID_ALPHA_BLEND);
				is_ab = true;
				is_dr = true;
			}
		}

		/// <summary>
		/// Decals use BlendState_Decal, which multiplies the destination by the source colour.
		/// is_ab becomes false because alpha blending is no longer active.
		/// </summary>
		protected void DrawRtDecal(ref bool is_ab, ref bool is_dr, EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_DECAL))
			{
				if (!is_dr)
					GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
				GraphicsDevice.BlendState = BlendState_Decal;
				sorted.Draw(ID_DECAL);
				is_ab = false;
				is_dr = true;
			}
		}

		/// <summary>
		/// Same state handling as DrawRtAlphaBlend, but for objects drawn after the fog quad so
		/// they are not fogged.
		/// </summary>
		protected void DrawRtAlphaBlendPostFog(ref bool is_ab, ref bool is_dr, EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_ALPHA_BLEND_POST_FOG))
			{
				if (!is_dr)
					GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
				if (!is_ab)
					GraphicsDevice.BlendState = BlendState_AlphaBlend;
				sorted.Draw(ID_ALPHA_BLEND_POST_FOG);
				is_dr = true;
				is_ab = true;
			}
		}

		/// <summary>
		/// Additive objects go last with depth read. They leave the tracking flags alone because no
		/// later stage reads them.
		/// </summary>
		protected void DrawRtAlphaAdd(ref bool is_ab, ref bool is_dr, EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_ALPHA_ADD))
			{
				if (!is_dr)
					GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
				GraphicsDevice.BlendState = BlendState.Additive;
				sorted.Draw(ID_ALPHA_ADD);
			}
		}

		/// <summary>
		/// Copies the current scene into RefractionSource, then draws refractive objects into
		/// primary so they can sample what lies behind them.
		/// </summary>
		protected void DrawRtRefract(EntityDrawList sorted, RenderTarget2D primary)
		{
			if (!sorted.IsEmpty(ID_REFRACT))
			{
				SetRenderTarget(SemanticTargetCache["RefractionSource"]);
				// Downscales manually when refractions are half resolution and
				// GameManager.PCQualityLevel equals 4. Otherwise it does a plain blit into the
				// target's size.
				DrawFullscreenQuad((LowResRefractions && GameManager.PCQualityLevel == 4) ? "TechniqueDownscale2x2_Manual" : "TechniqueBlit", primary, false);

				if (UseVerboseTargets)
				{
					SetRenderTarget(SemanticTargetCache["RefractionSourceCopy"]);
					DrawFullscreenQuad("TechniqueBlit", primary, false);
				}

				// Rebinding primary is needed because the copy above left RefractionSource bound.
				SetRenderTarget(primary);
				GraphicsDevice.DepthStencilState = DepthStencilState.Default;
				GraphicsDevice.BlendState = BlendState_AlphaBlend;
				sorted.Draw(ID_REFRACT);
			}
		}

		/// <summary>
		/// Draws the post-refraction stages and returns the texture that then holds the scene.
		/// </summary>
		protected RenderTarget2D DrawRtRefractPost(EntityDrawList sorted)
		{
			if (!sorted.IsEmpty(ID_REFRACT_POST) || !sorted.IsEmpty(ID_REFRACT_POST_AB))
			{
				if (PostProcessingEnabled)
				{
					// With post processing, RefractionSource is now the LDR composed image, which
					// is copied back into AlbedoG so these objects draw over the post-processed
					// scene.
					SetRenderTarget(SemanticTargetCache["AlbedoG"]);
					DrawFullscreenQuad("TechniqueBlit", SemanticTargetCache["RefractionSource"], false);
				}

				GraphicsDevice.DepthStencilState = DepthStencilState.Default;
				// Opaque refract-post objects write depth. The alpha-blended ones and lasers that
				// follow only read depth.
				sorted.Draw(ID_REFRACT_POST);

				GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
				GraphicsDevice.BlendState = BlendState_AlphaBlend;
				sorted.Draw(ID_REFRACT_POST_AB);
				// Lasers are drawn only inside this branch, so they appear only when a
				// refract-post stage has entries.
				sorted.Draw(ID_LASER);
				GraphicsDevice.BlendState = BlendState.Opaque;
			}

			// Matches the branch above: AlbedoG after refract-post drawing, RefractionSource
			// otherwise.
			return (!sorted.IsEmpty(ID_REFRACT_POST) || !sorted.IsEmpty(ID_REFRACT_POST_AB)) ? SemanticTargetCache["AlbedoG"] : SemanticTargetCache["RefractionSource"];
		}

		/// <summary>
		/// Produces a separable Gaussian blur at half resolution and returns TempHalf_0. Any bloom
		/// data it held is overwritten, which here happens after PostProcess has already composed
		/// from it.
		/// </summary>
		public RenderTarget2D ComputeBlur(RenderTarget2D input)
		{
			// TempHalf_0 and TempHalf_1 are shared with bloom, and in the minimal layout with
			// LightAccum and RefractionSource too.
			RenderTarget2D blur0 = SemanticTargetCache["TempHalf_0"];
			RenderTarget2D blur1 = SemanticTargetCache["TempHalf_1"];

			// The coefficients are otherwise only made by the bloom pass, which may be off.
			if (coeffs_gauss_blur_x1 == null)
				UpdateGaussCoeffs();

			// The first blit downsizes the input into the half-resolution target before the blur
			// passes run.
			SetRenderTarget(blur0);
			DrawFullscreenQuad("TechniqueBlit", input, false);

			PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_x1);

			SetRenderTarget(blur1);
			DrawFullscreenQuad("TechniqueGaussianBlur1D", blur0, true);

			PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_y1);

			SetRenderTarget(blur0);
			DrawFullscreenQuad("TechniqueGaussianBlur1D", blur1, true);

			// Callers must use the result before anything else writes TempHalf_0.
			return blur0;
		}

		/// <summary>
		/// Blurs input in place through a temporary target of the same size and format, allocated
		/// and disposed on every call.
		/// </summary>
		public void ComputeInPlaceBlur_Slow(RenderTarget2D input, float sampleWidth)
		{
			// The step is sampleWidth texels in UV units. For example, 3 on a 512x256 target gives
			// about (0.00586, 0.0117).
			Vector2 delta = new Vector2(sampleWidth / input.Width, sampleWidth / input.Height);

			Vector3[] coeffs_gauss_blur_x1 = GetGaussParams(new Vector2(delta.X, 0), Renderer.NUM_RENDER_STAGES);
			Vector3[] coeffs_gauss_blur_y1 = GetGaussParams(new Vector2(0, delta.Y), Renderer.NUM_RENDER_STAGES);

			string technique = "TechniqueGaussianBlur1D";
			// Floating-point inputs use the _ManualLinear variant of the blur technique, selected
			// by IsFPFormat.
			if (IsFPFormat(input.Format))
			{
				technique += "_ManualLinear";
			}

			// The scratch target copies input's size and format and has no depth buffer.
			RenderTarget2D scratch = new RenderTarget2D(GraphicsDevice, input.Width, input.Height, false, input.Format, DepthFormat.None);

			PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_x1);
			SetRenderTarget(scratch);
			DrawFullscreenQuad(technique, input, false);

			PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_y1);
			SetRenderTarget(input);
			DrawFullscreenQuad(technique, scratch, true);

			scratch.Dispose();
		}
		/// <summary>
		/// Repeats the horizontal and vertical blur pair `times` times. A caller-supplied scratchRT
		/// is reused and stays owned by the caller.
		/// </summary>
		public void ComputeInPlaceBlur_Slow_Times(RenderTarget2D input, float sampleWidth, int times, RenderTarget2D scratchRT = null)
		{
			Vector2 delta = new Vector2(sampleWidth / input.Width, sampleWidth / input.Height);

			Vector3[] coeffs_gauss_blur_x1 = GetGaussParams(new Vector2(delta.X, 0), Renderer.NUM_RENDER_STAGES);
			Vector3[] coeffs_gauss_blur_y1 = GetGaussParams(new Vector2(0, delta.Y), Renderer.NUM_RENDER_STAGES);

			string technique = "TechniqueGaussianBlur1D";
			if (IsFPFormat(input.Format))
			{
				technique += "_ManualLinear";
			}

			// A supplied scratchRT must match input's size for the passes to line up. If none is
			// supplied, one is allocated.
			RenderTarget2D scratch = scratchRT ?? new RenderTarget2D(GraphicsDevice, input.Width, input.Height, false, input.Format, DepthFormat.None);

			for (int i = 0; i < times; ++i)
			{
				PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_x1);
				SetRenderTarget(scratch);
				DrawFullscreenQuad(technique, input, false);

				PostFX.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_blur_y1);
				SetRenderTarget(input);
				DrawFullscreenQuad(technique, scratch, true);
			}

			// Only the scratch target allocated here is disposed.
			if (scratchRT == null)
			{
				scratch.Dispose();
			}
		}
		/// <summary>
		/// Normal density at pos. With rho = 3 it gives about 0.1330 at 0 and 0.0807 at 3.
		/// </summary>
		protected static float GaussCoeff(float pos, float rho, float mean = 0)
		{
			return (float)(Math.Exp(-((pos - mean) * (pos - mean)) / (rho * rho * 2)) / (rho * Math.Sqrt(2 * Math.PI)));
		}
		/// <summary>
		/// Builds one (offset, offset, weight) entry per sample. The offsets scale u by the two
		/// components of delta_uv, and the weight is GaussCoeff(u).
		/// </summary>
		protected static Vector3[] GetGaussParams(Vector2 delta_uv, int sample_count = 15, float rho = 3.0f)
		{
			Vector3[] paras = new Vector3[sample_count];
			for (int i = 0; i < sample_count; i++)
			{
				// With 15 samples, u runs from -7.5 to 6.5 in steps of 1. The weight at u = -7.5
				// with rho 3 is about 0.0058.
				float u = i - (sample_count / 2.0f);
				paras[i].Y = u * delta_uv.X;
				paras[i].X = u * delta_uv.Y;
				paras[i].Z = GaussCoeff(u, rho, 0);
			}
			return paras;
		}
		/// <summary>
		/// Builds bloom kernels at steps of 2 and 4 viewport pixels and the ComputeBlur kernel at
		/// 2.5 pixels. All are cached until ResetGaussCoeffs.
		/// </summary>
		protected void UpdateGaussCoeffs()
		{
			// Reads the viewport at call time, so the offsets follow whichever target was last
			// bound. A 960-wide viewport gives a step of about 0.00208 UV.
			Vector2 delta_uv = new Vector2(2.0f / GraphicsDevice.Viewport.Width, 2.0f / GraphicsDevice.Viewport.Height);

			this.coeffs_gauss_x1 = GetGaussParams(new Vector2(delta_uv.X, 0), Renderer.NUM_RENDER_STAGES);
			this.coeffs_gauss_y1 = GetGaussParams(new Vector2(0, delta_uv.Y), Renderer.NUM_RENDER_STAGES);

			this.coeffs_gauss_x2 = GetGaussParams(new Vector2(delta_uv.X * 2, 0), Renderer.NUM_RENDER_STAGES);
			this.coeffs_gauss_y2 = GetGaussParams(new Vector2(0, delta_uv.Y * 2), Renderer.NUM_RENDER_STAGES);


			delta_uv = new Vector2(2.5f / GraphicsDevice.Viewport.Width, 2.5f / GraphicsDevice.Viewport.Height);

			this.coeffs_gauss_blur_x1 = GetGaussParams(new Vector2(delta_uv.X, 0), Renderer.NUM_RENDER_STAGES);
			this.coeffs_gauss_blur_y1 = GetGaussParams(new Vector2(0, delta_uv.Y), Renderer.NUM_RENDER_STAGES);
		}
		/// <summary>
		/// Nulling the arrays makes PostProcess and ComputeBlur rebuild them on their next use.
		/// </summary>
		protected void ResetGaussCoeffs()
		{
			this.coeffs_gauss_x1 = null;
			this.coeffs_gauss_y1 = null;
			this.coeffs_gauss_x2 = null;
			this.coeffs_gauss_y2 = null;

			this.coeffs_gauss_blur_x1 = null;
			this.coeffs_gauss_blur_y1 = null;
		}

		/// <summary>
		/// x1/y1 blur bloom level 0, x2/y2 blur the quarter-resolution level, and blur_x1/blur_y1
		/// serve ComputeBlur.
		/// </summary>
		protected Vector3[] coeffs_gauss_x1;
		protected Vector3[] coeffs_gauss_x2;
		protected Vector3[] coeffs_gauss_y1;
		protected Vector3[] coeffs_gauss_y2;
		protected Vector3[] coeffs_gauss_blur_x1;
		protected Vector3[] coeffs_gauss_blur_y1;

		/// <summary>
		/// Inverse of CompressLuminance, computing 2^(3f) - 1. For example, 1 maps to 7 and 1/3
		/// maps to 1.
		/// </summary>
		public float UncompressLuminance(float f)
		{
			return (float)Math.Exp(f * 3 * Math.Log(2)) - 1.0f;
		}
		/// <summary>
		/// Computes log2(f + 1) / 3, mapping 0 to 7 onto 0 to 1. For example, 7 maps to 1 and 1
		/// maps to 1/3.
		/// </summary>
		public float CompressLuminance(float f)
		{
			return (float)(Math.Log(f + 1) / (3 * Math.Log(2)));
		}

		/// <summary>Called when switching levels</summary>
		public void ResetHDRLuminance()
		{
			// Disposes both adaptation buffers. EnsurePostProcessingTargets recreates them cleared
			// to white, so adaptation restarts from that value.
			if (TargetCache.ContainsKey("LumDown3b"))
			{
				RenderTarget2D h = TargetCache["LumDown3b"];
				h.Dispose();
				TargetCache.Remove("LumDown3b");
			}
			if (TargetCache.ContainsKey("LumDown3c"))
			{
				RenderTarget2D h = TargetCache["LumDown3c"];
				h.Dispose();
				TargetCache.Remove("LumDown3c");
			}
		}
		protected void ComputeLuminance()
		{
			// First downscale
			RenderTarget2D lum5x = SemanticTargetCache["LumDown1"];
			// The chain reduces QuadA, the blurred quarter-resolution bloom level, through
			// LumDown1 and LumDown2 down to the 1x1 RawLuminance.
			this.SetRenderTarget(lum5x);
			this.DrawFullscreenQuad("TechniqueFirst_Downscale_For_Luminance",
				(Texture2D)SemanticTargetCache["QuadA"], true);

			// Second downscale
			RenderTarget2D lum4x = SemanticTargetCache["LumDown2"];
			this.SetRenderTarget(lum4x);
			this.DrawFullscreenQuad("TechniqueSecond_Downscale_For_Luminance", lum5x, true);


			// RawLuminance is the 1x1 LumDown3a, which holds this frame's measured value.
			RenderTarget2D lum1x = SemanticTargetCache["RawLuminance"];
			this.SetRenderTarget(lum1x);
			this.DrawFullscreenQuad("TechniqueFinal_Downscale_For_Luminance", lum4x, true);
			 
			// Apply

			RenderTarget2D lumcurrent = SemanticTargetCache["AdaptedLuminance"] = SemanticTargetCache[currentLumSelector ? "LumDown3b" : "LumDown3c"];
			this.SetRenderTarget(lumcurrent); currentLumSelector = !currentLumSelector;
			PostFX.Parameters["LUMTEX"].SetValue(lum1x);
			PostFX.Parameters["OLDLUMTEX"].SetValue(SemanticTargetCache[currentLumSelector ? "LumDown3b" : "LumDown3c"]);
			// A null source keeps PostFX's previous SCREENTEX. The technique reads LUMTEX and
			// OLDLUMTEX instead.
			this.DrawFullscreenQuad("TechniqueAdaptLuminance", null, true);
		}

		/// <summary>
		/// Reads one float back from the GPU. AdaptedLuminance is the buffer most recently written.
		/// </summary>
		protected float FetchAdaptedHDRLuminance()
		{
			RenderTarget2D rt = SemanticTargetCache["AdaptedLuminance"];
			float[] v = new float[1];
			rt.GetData(v);
			return v[0];
		}
		/// <summary>
		/// The selector now points at the buffer not written last, which holds the previous adapted
		/// value.
		/// </summary>
		protected float FetchOldAdaptedHDRLuminance()
		{
			RenderTarget2D rt = SemanticTargetCache[currentLumSelector ? "LumDown3b" : "LumDown3c"];
			float[] v = new float[1];
			rt.GetData(v);
			return v[0];
		}
		/// <summary>
		/// Returns the raw measured luminance decompressed, so a stored 1 reads back as 7.
		/// </summary>
		protected float FetchHDRLuminance()
		{
			RenderTarget2D rt = SemanticTargetCache["RawLuminance"];
			float[] v = new float[1];
			rt.GetData(v);
			return UncompressLuminance(v[0]);
		}

		//---------------------------------------------
		// SMAA STUFF
		//---------------------------------------------

		private SMAA smaa;

		/// <summary>
		/// Creates SMAA at the full back-buffer size with the ULTRA preset. ComputeSMAA switches
		/// presets later without reloading.
		/// </summary>
		protected void LoadSMAAData()
		{
			Debug.Assert(EdgeAA >= Renderer.EdgeAAMode.SMAA_Low);

			smaa = new SMAA(GraphicsDevice, fullBBWidth, fullBBHeight, SMAA.Preset.ULTRA, EffectManager.Content, null, null, @"shaders/SMAA_", @"lut/");
			if (!TargetCache.ContainsKey("TempFull_LDR1")) // may be missing when low res SSAO is on
				TargetCache["TempFull_LDR1"] = CreateTarget(1);
		}
		/// <summary>
		/// The SMAA object is recreated by ComputeSMAA on its next use.
		/// </summary>
		protected void UnloadSMAAData()
		{
			if (smaa != null)
			{
				smaa.Dispose();
				smaa = null;
			}
		}

		/// <summary>If into_backbuffer is false, output ldr into TempFull_LDR1.
		/// If into_backbuffer is true, put it into backbuffer which is highest precision.</summary>
		private RenderTarget2D ComputeSMAA(RenderTarget2D src, bool into_backbuffer = false)
		{
			// Loaded lazily, so switching EdgeAA to an SMAA mode allocates on the first frame that
			// uses it.
			if (smaa == null) LoadSMAAData();

			// SMAA_High maps to the ULTRA preset. Basic and other values assert, since the caller
			// only enters for SMAA modes.
			SMAA.Preset p = SMAA.Preset.LOW;
			switch (EdgeAA)
			{
				case EdgeAAMode.Basic:
					Debug.Assert(false);
					break;
				case EdgeAAMode.SMAA_Low:
					p = SMAA.Preset.LOW;
					break;
				case EdgeAAMode.SMAA_Medium:
					p = SMAA.Preset.MEDIUM;
					break;
				case EdgeAAMode.SMAA_High:
					p = SMAA.Preset.ULTRA;
					break;
				default:
					Debug.Assert(false); // should NEVER be here
					return null;
			}

			smaa.SetPreset(p);
			// A null destination sends the output to the back buffer. The method then returns
			// null, which the caller keeps as its final image.
			RenderTarget2D dest = into_backbuffer ? null : TargetCache["TempFull_LDR1"]; // no depth
			smaa.Go(src, src, dest,
				SMAA.Input.LUMA
				);

			return dest;
		}

		//-------------------------------
		//---POST-PROCESSING---
		protected void PostProcess(float timeElapsed, RenderTarget2D finalTarget)
		{
			// Setup
			GraphicsDevice.BlendState = BlendState.Opaque;
			// Composes AlbedoG with bloom and HDR tone mapping into finalTarget, or into the back
			// buffer when finalTarget is null. Depth is off and blending opaque for every pass
			// here.
			GraphicsDevice.DepthStencilState = DepthStencilState.None;

			Effect pfx = PostFX; // quick ref

			RenderTarget2D albedoG = SemanticTargetCache["AlbedoG"];

			//-------------------------------
			//----General Parameters----
			pfx.Parameters["RANDOM"].SetValue(new Vector4(
				(float)rand.NextDouble(), (float)rand.NextDouble(),
				(float)rand.NextDouble(), (float)rand.NextDouble()));
			// TIME_DELTA is the frame time passed in, which the shader uses for luminance
			// adaptation.
			PostFX.Parameters["TIME_DELTA"].SetValue(timeElapsed);


			// The name grows by suffix. For example, bloom 3 with HDR gives
			// "TechniqueCompose_Bloom3_HDR".
			string technique = "TechniqueCompose";

			if (BloomQualityLevel > 0)
			{
				//-------------------------------
				//GENERATION STEP
				//-------------------------------
				//---Bloom---
				//Extract Bloom Source
				//Downscale Bloom Source
				//Gaussian Blur X&Y

				RenderTarget2D target0 = SemanticTargetCache["TempHalf_0"];
				RenderTarget2D target1 = SemanticTargetCache["TempHalf_1"];

				// Coefficients are built from the viewport still bound from earlier passes.
				if (coeffs_gauss_x1 == null)
				{
					UpdateGaussCoeffs();
				}

				SetRenderTarget(target0);
				if (HDRQualityLevel > 1) PostFX.Parameters["LUMTEX"].SetValue(SemanticTargetCache["AdaptedLuminance"]);
				// For example, HDR level 2 on a luminance-update frame selects
				// "TechniqueDownscale2x2_WithBrightpass_KeepLum_HDR".
				DrawFullscreenQuad(
					"TechniqueDownscale2x2_WithBrightpass" + ((HDRQualityLevel > 0 && updateLuminanceThisFrame) ? "_KeepLum" : "")
					+ (HDRQualityLevel > 1 ? "_HDR" : ""),
					albedoG, false);

				// Objects in the bloom stage are added into the bright-pass result before
				// blurring, so they glow without appearing in the scene.
				if (!sorted.IsEmpty(ID_BLOOM))
				{
					GraphicsDevice.BlendState = BlendState_BloomDraw;
					sorted.Draw(ID_BLOOM);
				}

				pfx.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_x1);
				SetRenderTarget(target1);
				// State is kept only when no bloom objects were drawn. Otherwise the quad resets
				// the additive BloomDraw blend to opaque.
				DrawFullscreenQuad("TechniqueGaussianBlur1D", target0, sorted.IsEmpty(ID_BLOOM));

				pfx.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_y1);
				SetRenderTarget(target0);
				DrawFullscreenQuad("TechniqueGaussianBlur1D", target1, true);

				RenderTarget2D target2, target3;

				// The second level works at quarter resolution in QuadA, using QuadB as the
				// intermediate.
				if (BloomQualityLevel > 1)
				{
					//---Bloom 1---
					//Downscale Bloom 0
					//Gaussian Blur X&Y

					target2 = (RenderTarget2D)(SemanticTargetCache["QuadA"]);
					target3 = (RenderTarget2D)(SemanticTargetCache["QuadB"]);

					SetRenderTarget(target2);
					DrawFullscreenQuad("TechniqueDownscale2x2", target0, true);

					pfx.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_x2);
					SetRenderTarget(target3);
					DrawFullscreenQuad("TechniqueGaussianBlur1D", target2, true);

					pfx.Parameters["GAUSS_COEFFS"].SetValue(coeffs_gauss_y2);
					SetRenderTarget(target2);
					DrawFullscreenQuad("TechniqueGaussianBlur1D", target3, true);

					// Luminance is measured from QuadA after its blur, so it requires bloom level
					// 2 or higher.
					if (HDRQualityLevel > 0 && updateLuminanceThisFrame)
					{
						ComputeLuminance();
					}
				}
			}


			if (BloomQualityLevel > 0)
			{
				//Bloom Stickiness
				if (BloomQualityLevel > 2)
				{
					// On the first frame QuadC is only bound as the ghost source. Blending starts
					// on the next frame.
					if (BloomStickTarget == null)
					{
						BloomStickTarget = (RenderTarget2D)SemanticTargetCache["QuadC"];
						pfx.Parameters["BLOOM2TEX"].SetValue(BloomStickTarget);
					}
					else
					{
						// Ghosts ping-pong between QuadC and QuadD. The newly blended buffer
						// becomes BloomStickTarget, while BLOOM2TEX still points at the previous
						// one this frame.
						RenderTarget2D targetBloomSticky = BloomStickTarget == (RenderTarget2D)SemanticTargetCache["QuadC"] ? (RenderTarget2D)SemanticTargetCache["QuadD"] : (RenderTarget2D)SemanticTargetCache["QuadC"];

						pfx.Parameters["BLOOM2TEX"].SetValue(BloomStickTarget);
						if (updateGhostsThisFrame)
						{
							SetRenderTarget(targetBloomSticky);
							// The factor is BloomStickyFactor^dt, floored at BloomStickyFactor *
							// 0.01. With 0.01 and dt = 1/60 it is about 0.926; with dt = 1 it is
							// 0.01; the floor is 0.0001.
							pfx.Parameters["BLOOM_BLEND_FACTOR"].SetValue(Math.Max(BloomStickyFactor * 0.01f, (float)Math.Pow(BloomStickyFactor, timeElapsed)));
							DrawFullscreenQuad("TechniqueBlendBloom_Manually", (RenderTarget2D)SemanticTargetCache["QuadA"], true);
							BloomStickTarget = targetBloomSticky;
						}
					}
				}

				//-------------------------------
				//COMPOSITION STEP
				//-------------------------------

				SetRenderTarget(finalTarget);
				{
					// Bloom level 0 always comes from TempHalf_0. Level 1 from QuadA is bound only
					// for bloom levels above 1.
					RenderTarget2D targetBloom_0 = SemanticTargetCache["TempHalf_0"];
					pfx.Parameters["BLOOM0TEX"].SetValue(targetBloom_0);
					if (BloomQualityLevel == 1)
					{
						technique = "TechniqueCompose_Bloom1";
					}
					else if (BloomQualityLevel > 1)
					{
						RenderTarget2D targetBloom_1 = (RenderTarget2D)SemanticTargetCache["QuadA"];

						pfx.Parameters["BLOOM1TEX"].SetValue(targetBloom_1);

						if (BloomQualityLevel == 2)
						{
							technique = "TechniqueCompose_Bloom2";
						}
						else if (BloomQualityLevel > 2)
						{
							technique = "TechniqueCompose_Bloom3";
						}
					}
				}
			}
			else
			{
				// Without bloom, the plain TechniqueCompose name is kept and only the target is
				// bound.
				SetRenderTarget(finalTarget);
			}

			if (HDRQualityLevel > 0)
			{
				// HDR Levels
				// 0 - None
				// 1 - HDR only
				// 2 - HDR + luminance-local brightpass

				float bloom_max_lum = HDRMaxLuminance;
				// HDR level 2 allows brighter pixels before clamping, by scaling the maximum
				// luminance.
				if (HDRQualityLevel > 1) bloom_max_lum *= HDRHighLuminanceScale;
				pfx.Parameters["HDR_MAX_LUMINANCE_SQR"].SetValue(bloom_max_lum * bloom_max_lum);
				pfx.Parameters["LUMTEX"].SetValue(SemanticTargetCache["AdaptedLuminance"]);
				technique += "_HDR";
			}

			// State is not kept, so the compose pass runs with opaque blend, no depth and no
			// culling.
			DrawFullscreenQuad(technique, albedoG, false);
		}

		protected void PostProcessSSAO()
		{
			// Setup
			RenderTarget2D SSAOTexture = (RenderTarget2D)SemanticTargetCache["SSAO"];
			// Low-resolution SSAO uses the Alpha8 half targets, and full resolution uses LDR full
			// targets, as chosen in InitTargetSemantics.
			RenderTarget2D SSAOBlurred = (RenderTarget2D)SemanticTargetCache["SSAOBlurred"];
			SetRenderTarget(SSAOTexture);
			// When SolidEdgeBlur is on, SSAO reads the edge-blurred normals ComputeEdgeBlur wrote
			// into NormalsGLDR.
			SSAOFX.Parameters["NORMALSG_TEX"].SetValue(SolidEdgeBlur ? (RenderTarget2D)(SemanticTargetCache["NormalsGLDR"]) : (RenderTarget2D)(SemanticTargetCache["NormalsG"]));
			SSAOFX.Parameters["DEPTHG_TEX"].SetValue((RenderTarget2D)SemanticTargetCache["DepthG"]);

			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			SSAOFX.Parameters["VIEWPORT_SIZE"].SetValue(new Vector2(PP.BackBufferWidth, PP.BackBufferHeight));
			Viewport vp = GraphicsDevice.Viewport;
			SSAOFX.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));
			SSAOFX.Parameters["P"].SetValue(Cam.Projection);

			Vector4 frustumCorner = Vector4.Zero;
			// Corner of the far plane in view space, with FieldOfView treated as degrees. For 60
			// degrees, far 100 and aspect 16/9: Y is about 57.7, X about 102.6, Z 100, W 0.01.
			frustumCorner.Y = (float)Math.Tan(MathHelper.ToRadians(Cam.FieldOfView) / 2f) * Cam.FarPlane;
			frustumCorner.X = frustumCorner.Y * Cam.Aspect;
			frustumCorner.Z = Cam.FarPlane;
			frustumCorner.W = 1 / Cam.FarPlane;
			SSAOFX.Parameters["SSAO_CORNER_FRUSTUM"].SetValue(frustumCorner);

			SSAOFX.CurrentTechnique = SSAOFX.Techniques["TechniqueSSAO"];
			DrawFullscreenQuad(SSAOFX, false, false, false, false, false);

			// At quality 2 the horizontal blur pass writes SSAOBlurred. The vertical pass happens
			// in PostProcessSSAOApply.
			if (SSAOQualityLevel > 1)
			{
				SSAOFX.CurrentTechnique = SSAOFX.Techniques["TechniqueSSAOBlur" + (LowResSSAO ? "" : "_Full")];
				// The step is 2.5 back-buffer texels at low resolution and 1 at full. On a
				// 1920-wide back buffer that is about 0.0013 or 0.00052 UV.
				SSAOFX.Parameters["SSAO_BLUR_DIRECTION"].SetValue(new Vector2(
					(LowResSSAO ? 2.5f : 1) / PP.BackBufferWidth, 0));

				SetRenderTarget(SSAOBlurred);
				SSAOFX.Parameters["SSAO0TEX"].SetValue(SSAOTexture);

				vp = GraphicsDevice.Viewport;
				SSAOFX.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));

				// keepVB is true here, so FSQuad.Setup is skipped because the first SSAO draw
				// already bound the quad.
				DrawFullscreenQuad(SSAOFX, false, false, false, true, false);
			}
		}

		/// <summary>
		/// Multiplies SSAO into result, or into the current target when result is null, and
		/// optionally folds in the light accumulation buffer.
		/// </summary>
		protected void PostProcessSSAOApply(RenderTarget2D result,
			RenderTarget2D applyLighting = null
		)
		{
			RenderTarget2D SSAOTexture = (RenderTarget2D) SemanticTargetCache["SSAO"];
			RenderTarget2D SSAOBlurred = (RenderTarget2D) SemanticTargetCache["SSAOBlurred"];

			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			if (result != null) SetRenderTarget(result);

			Viewport vp = GraphicsDevice.Viewport;
			SSAOFX.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));

			// For example, low-resolution SSAO with lighting gives the suffix "_Lighting", so
			// quality 2 selects "TechniqueSSAOBlur_Lighting".
			string d_tech = (LowResSSAO ? "" : "_Full") + (applyLighting != null ? "_Lighting" : "");
			if (SSAOQualityLevel == 1)
			{
				SSAOFX.Parameters["SSAO0TEX"].SetValue(SSAOTexture);
				SSAOFX.CurrentTechnique = SSAOFX.Techniques["TechniqueSSAOApply" + d_tech];
			}
			else
			{
				SSAOFX.CurrentTechnique = SSAOFX.Techniques["TechniqueSSAOBlur" + d_tech];
				SSAOFX.Parameters["SSAO_BLUR_DIRECTION"].SetValue(new Vector2(0,
					(LowResSSAO ? 2.5f : 1) / PP.BackBufferHeight));

				SSAOFX.Parameters["SSAO0TEX"].SetValue(SSAOBlurred);
			}

			if (applyLighting != null)
				SSAOFX.Parameters["LIGHTTEX"].SetValue(applyLighting);

			// BlendState_SSAOApply makes the output destination times source colour, so SSAO only
			// darkens. Alpha takes the source value.
			GraphicsDevice.BlendState = BlendState_SSAOApply;
			DrawFullscreenQuad(SSAOFX, false, true, false, false, false);
			// Blend is restored to opaque because callers draw lighting next without setting it.
			GraphicsDevice.BlendState = BlendState.Opaque;
		}


		//-------------------------------
		//---GravTilt Overlay---
		protected void RenderGraviTiltOverlay(Texture2D source)
		{
			//Setup

			Viewport vp = GraphicsDevice.Viewport;
			// Alpha-blends a distortion of the final image over the current target at full
			// back-buffer size.
			GraviTiltFX.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));
			GraviTiltFX.Parameters["SCREENTEX"].SetValue(source);
			GraviTiltFX.CurrentTechnique.Passes[0].Apply();

			// keepBlend is passed to the draw below, so this alpha blend state survives
			// DrawFullscreenQuad.
			GraphicsDevice.BlendState = BlendState_AlphaBlend;

			DrawFullscreenQuad(GraviTiltFX, false, true, false, false, true);
		}
		//-------------------------------
		//---Heat Overlay---
		protected void RenderHeatOverlay(Texture2D source, float desat)
		{
			//Setup

			Viewport vp = GraphicsDevice.Viewport;
			// Same pattern as the gravity-tilt overlay. The heat shader also receives the frame's
			// desaturation strength.
			HeatFX.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));
			HeatFX.Parameters["SCREENTEX"].SetValue(source);
			HeatFX.Parameters["DESATURATE_STRENGTH"].SetValue(desat);
			HeatFX.CurrentTechnique.Passes[0].Apply();

			GraphicsDevice.BlendState = BlendState_AlphaBlend;

			DrawFullscreenQuad(HeatFX, false, true, false, false, true);
		}

		//-------------------------
		// SOLIDEDGEBLUR SPECIAL CASE
		//-------------------------
		protected void ComputeEdgeBlur()
		{
			// Two passes. The first builds an edge mask from albedo, normals and depth. The second
			// blurs across those edges into NormalsGLDR, which SSAO then reads.
			RenderTarget2D normalsG = (RenderTarget2D)SemanticTargetCache["NormalsG"];
			RenderTarget2D albedoG = (RenderTarget2D)(SemanticTargetCache["AlbedoG"]);
			RenderTarget2D depthG = (RenderTarget2D)(SemanticTargetCache["DepthG"]);
			RenderTarget2D target = GameManager.TargetsDraw ? (RenderTarget2D)(SemanticTargetCache["TempHalf_2"]) : (RenderTarget2D)(SemanticTargetCache["TempHalf_0"]); // shh, this is a hack to alleviate a problem the targets scene has

			// The mask is written at half resolution into TempHalf_0, or into TempHalf_2 when
			// GameManager.TargetsDraw is set.
			SetRenderTarget(target);
			EdgeBlur.CurrentTechnique = EdgeBlur.Techniques["TechniqueEffectLayer_EdgeBlur_MakeMask"];
			EdgeBlur.Parameters["ALBEDOG_TEX"].SetValue(albedoG);
			EdgeBlur.Parameters["NORMALSG_TEX"].SetValue(normalsG);
			EdgeBlur.Parameters["DEPTHG_TEX"].SetValue(depthG);

			Viewport mainVp = GraphicsDevice.Viewport; // shouldnt be necessary, but is, to prevent artifacts
			EdgeBlur.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / mainVp.Width, 1f / mainVp.Height)); //tl, br offsets

			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			DrawFullscreenQuad(EdgeBlur, false, false, false, false, false);

			// NormalsGLDR exists only if SolidEdgeBlur was true when EnsureStandardTargets last
			// ran.
			SetRenderTarget(normalsG = (RenderTarget2D)(SemanticTargetCache["NormalsGLDR"]));

			mainVp = GraphicsDevice.Viewport;
			EdgeBlur.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / mainVp.Width, 1f / mainVp.Height)); //tl, br offsets
			EdgeBlur.CurrentTechnique = EdgeBlur.Techniques["TechniqueEffectLayer_EdgeBlur"];
			EdgeBlur.Parameters["MASK_TEX"].SetValue(target);

			DrawFullscreenQuad(EdgeBlur, false, false, false, false, false);
		}

		//---------------------
		//Fog Rendering
		//---------------------

		public void SetFogParameters(Effect effect, bool setDepthInfo = false)
		{
			// Shared by ApplyFog and outside effects. Nothing is set when both fog kinds are off.
			if (!EnableFog && !EnableVolumetricFog)
				return;

			ICamera cam = GameManager.Camera;

			effect.Parameters["FOG_COLOR_DISTANCE"].SetValue(new Vector4(FogColor, 1f / FogDistance));
			Viewport vp = GraphicsDevice.Viewport;
			{
				// INV_VIEWPORT_SIZE is set only when the effect declares it. Other parameters are
				// assumed to exist.
				var p = effect.Parameters["INV_VIEWPORT_SIZE"];
				if (p != null)
					p.SetValue(new Vector2(1f / vp.Width, 1f / vp.Height));
			}
			if (setDepthInfo)
			{
				effect.Parameters["DEPTHG_TEX"].SetValue((RenderTarget2D)(SemanticTargetCache["DepthG"]));

				// Packs near, far, near minus far, and 1/far for depth reconstruction in the fog
				// shader.
				effect.Parameters["Z_PLANES"].SetValue(new Vector4(cam.NearPlane, cam.FarPlane, cam.NearPlane - cam.FarPlane, 1 / cam.FarPlane));
			}
			if (EnableVolumetricFog)
			{
				// Volumetric fog needs the camera matrices, set by EffectParameters without a
				// world matrix.
				EffectParameters.SetupStandardEffectParameters_NoWorld(effect);

				// Camera height above the fog offset, clamped to at least 0.01. With Y 10, offset
				// 4 and density 40, the second component is exp(0.15), about 1.162.
				float camera_fog_y = Math.Max(0.01f, cam.Position.Y - VolumetricFogOffset);

				if (effect.Parameters["HEIGHT_FOG_PARAMS"] != null)
					effect.Parameters["HEIGHT_FOG_PARAMS"].SetValue(new Vector3(VolumetricFogDensity, (float)Math.Exp(camera_fog_y / VolumetricFogDensity), VolumetricFogOffset));

				// QuadC exists only at bloom level 3, so colour tilt reads the sticky bloom
				// ghosts.
				if (FogColorTilt)
					effect.Parameters["BLOOM1TEX"].SetValue((RenderTarget2D)(SemanticTargetCache["QuadC"]));
			}
		}

		protected bool ApplyFog(bool changeBlendState = true)
		{
			// Draws the fog quad and returns true, or returns false without touching state when no
			// fog is enabled.
			if (!EnableFog && !EnableVolumetricFog)
				return false;

			//Setup
			SetFogParameters(Fog, true);

			// Plain fog alone uses _Fog, volumetric alone uses _HeightFog, and both use _BothFog.
			// The last two get _ColorTilt when FogColorTilt is set.
			if (EnableFog && !EnableVolumetricFog)
			{
				Fog.CurrentTechnique = Fog.Techniques["TechniqueEffectLayer_Fog"];
			}
			else if (EnableVolumetricFog && !EnableFog)
			{
				Fog.CurrentTechnique = Fog.Techniques["TechniqueEffectLayer_HeightFog" + (FogColorTilt ? "_ColorTilt" : "")];
			}
			else
			{
				Fog.CurrentTechnique = Fog.Techniques["TechniqueEffectLayer_BothFog" + (FogColorTilt ? "_ColorTilt" : "")];
			}

			Fog.CurrentTechnique.Passes[0].Apply();

			if (changeBlendState)
				GraphicsDevice.BlendState = BlendState_AlphaBlend;
			// Blend is kept so the fog quad blends over the scene, while depth is reset to None.
			DrawFullscreenQuad(Fog, false, true, false, false, false);
			return true;
		}

		//######################################################################################################
		//#   INFO

		public bool AdjustBrightness
		{
			// True when the level differs from 1 by at least 0.02, so 0.99 leaves brightness alone
			// and 0.97 turns it on.
			get
			{
				return Math.Abs(BrightnessLevel - 1.0f) >= 0.02f;
			}
		}

		/// <param name="part">Divisor of the back buffer size</param>
		/// <param name="minSize">Minimum width and height</param>
		protected RenderTarget2D CreateTarget(
			int part = 1, SurfaceFormat? format = null, bool needZ = false, bool preserve = false, bool square = false,
			int minSize = 8
		)
		{
			// The int overload divides the unscaled back buffer, ignoring ResolutionScale. Integer
			// literal arguments, as in CreateTarget(2), resolve to it.
			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			if (!format.HasValue)
				format = GraphicsDevice.DisplayMode.Format;
			// For a 1920x1080 back buffer, part 16 gives 120x66 (67 rounded down to even). Part
			// 256 gives 6, raised to the minimum of 8.
			int width = Math.Max(minSize, (PP.BackBufferWidth / part) & -2);
			// With square set, height copies the width, so LumDown2 becomes 8x8 at 1080p.
			int height = Math.Max(minSize, square ? width : (PP.BackBufferHeight / part) & -2);

			return new RenderTarget2D(GraphicsDevice,
			   width,
			   height, false, format.Value,
			   needZ ? PP.DepthStencilFormat : DepthFormat.None, 0,
			   preserve ? RenderTargetUsage.PreserveContents : RenderTargetUsage.PlatformContents);
		}
		/// <param name="part">Divisor of the scaled back buffer size (ex. 2 is half size)</param>
		protected RenderTarget2D CreateTarget(float part = 1, SurfaceFormat? format = null, bool needZ = false, bool preserve = false, int samples = 0)
		{
			// The float overload scales by ResolutionScale and has no minimum size. Calls such as
			// CreateTarget(2f, ...) resolve to it.
			PresentationParameters PP = GraphicsDevice.PresentationParameters;
			if (!format.HasValue)
				format = GraphicsDevice.DisplayMode.Format;

			// With scale 0.75 and part 2 at 1920x1080, the result is 720x404 (405 rounded down).
			return new RenderTarget2D(GraphicsDevice,
			   (int)(ResolutionScale * PP.BackBufferWidth / part) & -2,
			   (int)(ResolutionScale * PP.BackBufferHeight / part) & -2, false, format.Value,
			   needZ ? PP.DepthStencilFormat : DepthFormat.None, samples,
			   preserve ? RenderTargetUsage.PreserveContents : RenderTargetUsage.PlatformContents);
		}

		/// <summary>
		/// Disposes every target owned by TargetCache. SemanticTargetCache holds only references to
		/// them, so it is just cleared.
		/// </summary>
		public void DisposeTargets()
		{
			foreach (RenderTarget2D target in TargetCache.Values)
			{
				target.Dispose();
			}

			TargetCache.Clear();
			SemanticTargetCache.Clear();
			BloomStickTarget = null;
			// Forces the next frame to recreate targets and semantics, even with LockGfx set.
			firstFrameAfterReset = true;
		}

		protected void EnsureStandardTargets()
		{
			// Only HDR level 2 uses HdrBlendable. Lower levels use Rgba64 when the adapter
			// supports it and Color otherwise.
			bool support_hdr = (HDRQualityLevel > 1);
			bool is_new = false;

			//-----------------
			//---G buffer-----
			//-----------------

			if (!TargetCache.ContainsKey("AlbedoG"))
			{
				// AlbedoG owns the depth-stencil buffer used by the G-buffer pass and preserves
				// its contents across rebinds.
				TargetCache["AlbedoG"] = CreateTarget(1, support_hdr ? SurfaceFormat.HdrBlendable : (CanDoRGBA64 ? SurfaceFormat.Rgba64 : SurfaceFormat.Color), true, true, false);
				// is_new triggers a rebuild of the G-buffer binding array, which refers to the
				// current AlbedoG and NormalsG objects.
				is_new = true;
			}
			if (!TargetCache.ContainsKey("NormalsG"))
			{
				TargetCache["NormalsG"] = CreateTarget(1, support_hdr ? SurfaceFormat.HdrBlendable : (CanDoRGBA64 ? SurfaceFormat.Rgba64 : SurfaceFormat.Color), false, true, false);
				is_new = true;
			}
			if (SolidEdgeBlur && !TargetCache.ContainsKey("NormalsGLDR"))
			{
				TargetCache["NormalsGLDR"] = CreateTarget(1, SurfaceFormat.Color);
			}

			if (!TargetCache.ContainsKey("DepthGResolved"))
			{
				// The prepass target has its own depth buffer. DoZPrePass clears it to white and
				// the DepthG role points at it afterwards.
				TargetCache["DepthGResolved"] = CreateTarget(1, SurfaceFormat.HalfSingle, true, false);
			}
			//-------------------------
			//----Temporary Buffers----
			//-------------------------

			if (!TargetCache.ContainsKey("TempFull_0"))
			{
				TargetCache["TempFull_0"] = CreateTarget(1, support_hdr ? SurfaceFormat.HdrBlendable : (CanDoRGBA64 ? SurfaceFormat.Rgba64 : SurfaceFormat.Color));
			}
			if (!TargetCache.ContainsKey("TempFull_1"))
			{
				TargetCache["TempFull_1"] = CreateTarget(1, support_hdr ? SurfaceFormat.HdrBlendable : (CanDoRGBA64 ? SurfaceFormat.Rgba64 : SurfaceFormat.Color));
			}

			if (!TargetCache.ContainsKey("TempFull_LDR0"))
			{
				TargetCache["TempFull_LDR0"] = CreateTarget(1);
			}

			// TempFull_LDR1 is needed for SMAA output and for the full-resolution SSAO role.
			if ((int)EdgeAA >= (int)Renderer.EdgeAAMode.SMAA_Low || !lowResSSAO)
			{
				if (!TargetCache.ContainsKey("TempFull_LDR1"))
				{
					TargetCache["TempFull_LDR1"] = CreateTarget(1);
				}
			}

			if (UseVerboseTargets)
			{
				if (!TargetCache.ContainsKey("TempFull_LDR2"))
				{
					TargetCache["TempFull_LDR2"] = CreateTarget(1);
				}

				if (!TargetCache.ContainsKey("TempFull_LDR3"))
				{
					TargetCache["TempFull_LDR3"] = CreateTarget(1);
				}
			}

			//half resolution alpha channel render targets
			if (!TargetCache.ContainsKey("TempHalf_0_a8"))
			{
				// These use the float overload, so unlike the other half targets they follow
				// ResolutionScale.
				TargetCache["TempHalf_0_a8"] = CreateTarget(2f, SurfaceFormat.Alpha8, false);
			}
			if (!TargetCache.ContainsKey("TempHalf_1_a8"))
			{
				TargetCache["TempHalf_1_a8"] = CreateTarget(2f, SurfaceFormat.Alpha8, false);
			}

			if (is_new)
			{
				// Binding order sets Albedo to slot 0 and normals to slot 1. SetRenderTargets
				// takes its size from slot 0.
				targets = new RenderTargetBinding[]
				{
				new RenderTargetBinding(TargetCache["AlbedoG"]),
				new RenderTargetBinding(TargetCache["NormalsG"]) };
			}
		}
		protected void EnsurePostProcessingTargets()
		{
			PresentationParameters PP = GraphicsDevice.PresentationParameters;

			//-------------------------
			//----Post Process Up To Combine----
			//-------------------------
			if (SolidEdgeBlur && !TargetCache.ContainsKey("TempHalf_2") && GameManager.TargetsDraw)
			{
				// The edge-blur mask target is needed only when GameManager.TargetsDraw redirects
				// the mask there.
				TargetCache["TempHalf_2"] = CreateTarget(2);
			}

			// Both half targets are always created while post processing is enabled, since bloom,
			// ComputeBlur and the minimal roles all use them.
			if (!TargetCache.ContainsKey("TempHalf_0"))
			{
				TargetCache["TempHalf_0"] = CreateTarget(2);
			}
			if (!TargetCache.ContainsKey("TempHalf_1"))
			{
				TargetCache["TempHalf_1"] = CreateTarget(2);
			}

			// Only the bloom level gates the targets below. The SSAO check in this condition has
			// no further effect inside it.
			if (BloomQualityLevel > 0 || SSAOQualityLevel > 0)
			{
				// Post bloom gen
				if (BloomQualityLevel > 1)
				{
					if (!TargetCache.ContainsKey("QuadA"))
					{
						TargetCache["QuadA"] = CreateTarget(4);
					}
					if (!TargetCache.ContainsKey("QuadB"))
					{
						TargetCache["QuadB"] = CreateTarget(4);
					}

					if (BloomQualityLevel > 2)
					{
						if (!TargetCache.ContainsKey("QuadC"))
						{
							// Created with PreserveContents only while FogColorTilt is set,
							// because the fog pass reads it after other targets were bound.
							TargetCache["QuadC"] = CreateTarget(4, SurfaceFormat.HalfVector4, false, FogColorTilt);
						}
						if (!TargetCache.ContainsKey("QuadD"))
						{
							TargetCache["QuadD"] = CreateTarget(4, SurfaceFormat.HalfVector4, false);
						}
					}

					if (HDRQualityLevel > 0)
					{
						if (!TargetCache.ContainsKey("LumDown1"))
						{
							// LumDown1 is 1/16 of the back buffer and LumDown2 is 1/256, clamped
							// to a square of at least 8.
							TargetCache["LumDown1"] = CreateTarget(16, SurfaceFormat.Color, false);
						}
						if (!TargetCache.ContainsKey("LumDown2"))
						{
							TargetCache["LumDown2"] = CreateTarget(256, SurfaceFormat.Color, false, false, true);
						}
						if (!TargetCache.ContainsKey("LumDown3a"))
						{
							// The raw value is rewritten each luminance update, so its contents
							// need not survive rebinds.
							TargetCache["LumDown3a"] = new RenderTarget2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.PlatformContents);
						}
						if (!TargetCache.ContainsKey("LumDown3b"))
						{
							TargetCache["LumDown3b"] = new RenderTarget2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
							// Both adaptation buffers start white and preserve contents, since
							// each carries last frame's value. SetRenderTarget here leaves the
							// target bound until the next pass rebinds.
							SetRenderTarget((RenderTarget2D)TargetCache["LumDown3b"]); GraphicsDevice.Clear(Color.White);
						}
						if (!TargetCache.ContainsKey("LumDown3c"))
						{
							TargetCache["LumDown3c"] = new RenderTarget2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Single, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
							SetRenderTarget((RenderTarget2D)TargetCache["LumDown3c"]); GraphicsDevice.Clear(Color.White);
						}
					}
				}
			}
		}

		// target semantics is a dictionary that connects a role name to a specific name of a target (laziness)
		// lets you simply treat one target as another. This is probably unnecessary.
		protected void EnsureTargetSemantics(bool fromScratch = false)
		{
			// fromScratch clears every role first. Without it, existing roles stay and only
			// missing names are added.
			if (fromScratch)
				InitTargetSemantics();

			// manual
			if (TargetCache.ContainsKey("LumDown3a"))
			{
				SemanticTargetCache["RawLuminance"] = TargetCache["LumDown3a"];
				// Points at the buffer last written by ComputeLuminance, which flips
				// currentLumSelector after writing.
				SemanticTargetCache["AdaptedLuminance"] = TargetCache[currentLumSelector ? "LumDown3c" : "LumDown3b"];
			}

			// the rest auto
			foreach (KeyValuePair<string, RenderTarget2D> entry in TargetCache)
			{
				// Every other target is reachable under its own name. Roles already set above are
				// never overwritten.
				if (!SemanticTargetCache.ContainsKey(entry.Key))
				{
					SemanticTargetCache[entry.Key] = entry.Value;
				}
			}
		}
		/// <summary>
		/// Assigns the roles LightAccum, RefractionSource, SSAO, SSAOBlurred and
		/// RefractionSourceLDR. It reads TempHalf_0 and TempHalf_1, so EnsurePostProcessingTargets
		/// must have created them.
		/// </summary>
		protected void InitTargetSemantics()
		{
			SemanticTargetCache.Clear();

			if (UseVerboseTargets)
			{
				// Verbose mode gives lighting and refraction their own targets so each can be
				// inspected, creating them on demand in matching formats.
				if (LowResLighting)
				{
					if (!TargetCache.ContainsKey("TempHalf_2"))
						TargetCache["TempHalf_2"] = CreateTarget(2, TargetCache["TempHalf_0"].Format, false);
					SemanticTargetCache["LightAccum"] = TargetCache["TempHalf_2"];
				}
				else
				{
					if (!TargetCache.ContainsKey("TempFull_2"))
						TargetCache["TempFull_2"] = CreateTarget(1, TargetCache["TempFull_0"].Format, false);
					SemanticTargetCache["LightAccum"] = TargetCache["TempFull_2"];
				}

				if (LowResRefractions)
				{
					if (!TargetCache.ContainsKey("TempHalf_3"))
						TargetCache["TempHalf_3"] = CreateTarget(2, TargetCache["TempHalf_1"].Format, false);
					SemanticTargetCache["RefractionSource"] = TargetCache["TempHalf_3"];
				}
				else
				{
					if (!TargetCache.ContainsKey("TempFull_3"))
						TargetCache["TempFull_3"] = CreateTarget(1, TargetCache["TempFull_1"].Format, false);
					SemanticTargetCache["RefractionSource"] = TargetCache["TempFull_3"];
				}

				if (LowResSSAO)
				{
					SemanticTargetCache["SSAO"] = TargetCache["TempHalf_0_a8"];
					SemanticTargetCache["SSAOBlurred"] = TargetCache["TempHalf_1_a8"];
				}
				else
				{
					SemanticTargetCache["SSAO"] = TargetCache["TempFull_LDR2"];
					SemanticTargetCache["SSAOBlurred"] = TargetCache["TempFull_LDR3"];
				}

				// These two copies are kept in TargetCache, so DisposeTargets reaches them.
				if (!TargetCache.ContainsKey("RefractionSourceCopy"))
					TargetCache["RefractionSourceCopy"] = CreateTarget(1, TargetCache["AlbedoG"].Format, false);
				if (!TargetCache.ContainsKey("AlbedoGCopy"))
					TargetCache["AlbedoGCopy"] = CreateTarget(1, TargetCache["AlbedoG"].Format, false);
				SemanticTargetCache["RefractionSourceCopy"] = TargetCache["RefractionSourceCopy"];
				SemanticTargetCache["AlbedoGCopy"] = TargetCache["AlbedoGCopy"];
			}
			else // necessary minimal targets
			{
				// The minimal layout shares textures. LightAccum shares with bloom level 0 and
				// RefractionSource with the bloom blur intermediate, so each role must be finished
				// before the other reuses the texture within a frame.
				SemanticTargetCache["LightAccum"] = (LowResLighting) ? (RenderTarget2D)(TargetCache["TempHalf_0"]) : (RenderTarget2D)(TargetCache["TempFull_0"]);
				SemanticTargetCache["RefractionSource"] = (LowResRefractions) ? (RenderTarget2D)(TargetCache["TempHalf_1"]) : (RenderTarget2D)(TargetCache["TempFull_1"]);
				if (LowResSSAO)
				{
					SemanticTargetCache["SSAO"] = TargetCache["TempHalf_0_a8"];
					SemanticTargetCache["SSAOBlurred"] = TargetCache["TempHalf_1_a8"];
				}
				else
				{
					// At full-resolution SSAO, SSAOBlurred shares TempFull_LDR0 with
					// RefractionSourceLDR.
					SemanticTargetCache["SSAO"] = (RenderTarget2D)(TargetCache["TempFull_LDR1"]);
					SemanticTargetCache["SSAOBlurred"] = (RenderTarget2D)(TargetCache["TempFull_LDR0"]);
				}
			}

			// Always TempFull_LDR0. DrawSortedEntityList aliases RefractionSource to it before
			// post processing.
			SemanticTargetCache["RefractionSourceLDR"] = TargetCache["TempFull_LDR0"]; // no exceptions -- used when we dont shoot thru hdr, for AA, a few other cases
		}

		// create/load/etc graphic adapter-specific resources here (right now it just tells you if you can use 64-bit targets)
		protected void GetHWCaps()
		{
			SurfaceFormat fmt; DepthFormat depth; int multiSampleCount;

			// Asks the adapter for the closest supported format. Rgba64 counts as supported only
			// if it is returned unchanged.
			GraphicsDevice.Adapter.QueryRenderTargetFormat(GraphicsProfile.HiDef, SurfaceFormat.Rgba64, DepthFormat.None, 1, out fmt, out depth, out multiSampleCount);

			CanDoRGBA64 = fmt == SurfaceFormat.Rgba64;
			if (!CanDoRGBA64)
			{
				Logger.LogWarning("Renderer", "GetHWCaps", "RGBA64 RT not supported, some effects will be disabled and some others will look ugly", 0);
			}
		}

		//------------------------------
		//----PROTECTED INIT------------
		//------------------------------

		public FullscreenQuad FSQuad
		{
			get; protected set;
		}
		public FullscreenQuad FSQuad2
		{
			get; protected set;
		}
		public FullscreenQuad FSQuad4
		{
			get; protected set;
		}
		public Billboard Billboard
		{
			get; protected set;
		}
		public BasicEffect BasicEffect
		{
			get; protected set;
		}
		/// <summary>
		/// G-buffer binding rebuilt by EnsureStandardTargets whenever AlbedoG or NormalsG is
		/// recreated, and set to null by Reset.
		/// </summary>
		protected RenderTargetBinding[] targets;
		/// <summary>
		/// The current sticky-bloom buffer, either QuadC or QuadD. It is set to null on reset and
		/// disposal so PostProcess restarts the ping-pong.
		/// </summary>
		protected RenderTarget2D BloomStickTarget;
		protected SpriteBatch PPSpriteBatch;
		protected ICamera Cam;
		/// <summary>
		/// Counts completed frames and drives the luminance and ghost parity.
		/// </summary>
		public int FrameIndex;


		//------------------------------
		//----TARGET SWITCH CACHE-------
		//------------------------------

		public Dictionary<string, RenderTarget2D> TargetCache
		{
			// Owns every render target by name. DisposeTargets disposes exactly these.
			get; protected set;
		}
		/// <summary>
		/// This is a lookup table to allow what roles targets play to be swapped around flexibly without doing any actual resource changes.
		/// </summary>
		public Dictionary<string, RenderTarget2D> SemanticTargetCache
		{
			// Holds references only. Roles can alias the same texture and are rebuilt by
			// InitTargetSemantics.
			get; protected set;
		}

		//------------------------------
		//-----EXTERNAL DEPENDENCIES----
		//------------------------------

		public readonly GraphicsDevice GraphicsDevice;

		/// <summary>
		/// PostFX and PostFXFinal are per-renderer clones. The rest are the instances EffectManager
		/// returned.
		/// </summary>
		public readonly Effect PostFX;
		public readonly Effect Deferred;
		public readonly Effect SSAOFX;
		public readonly Effect PostFXFinal;

		public readonly Effect Fog;
		public readonly Effect EdgeBlur;
		public readonly Effect ZPre;
		public readonly Effect GraviTiltFX;
		public readonly Effect HeatFX;

		public readonly EffectManager EffectManager;
		public readonly ContentManager Content;
		public readonly ProjFluidLogger Logger;

		public readonly PostEffectLayerManager PostEffectLayerManager;

		public readonly DeferredLighting Lighting;

		public readonly ShadowMapper StaticShadowMapper;

		/// <summary>
		/// Decides whether stencil is included in every clear. Zone culling requires it, as
		/// asserted in the constructor.
		/// </summary>
		private readonly bool hasStencilBuffer;
		private int _lastResetFrameIndex;

		/// <summary>
		/// Set by the constructor, Reset and DisposeTargets, and cleared at the end of each frame.
		/// </summary>
		protected bool firstFrameAfterReset = false;

		public bool CanDoRGBA64
		{
			get; protected set;
		}



		//######################################################################################################
		//#   STATS & PRIVATE

		protected int instancedDrawCallCounter;
		/// <summary>
		/// Per-frame counters, reset at the start of DrawSortedEntityList and published through the
		/// Last* properties at its end.
		/// </summary>
		protected int drawCallCounter;
		protected int lightPassCounter;
		/// <summary>
		/// Chooses which of LumDown3b and LumDown3c receives the next adapted luminance. It flips
		/// each time ComputeLuminance runs.
		/// </summary>
		protected bool currentLumSelector;

		public string PostProcessingDescriptionString
		{
			get
			{
				// At maximum settings it reads "PostProcessing On [ SSAO: 2/2, HDR: 2/2, Bloom:
				// 3/3]".
				if (!PostProcessingEnabled) return "PostProcessing Off";

				string s = "PostProcessing On [ ";
				s += "SSAO: " + SSAOQualityLevel + "/" + SSAOMaximumQualityLevel
					+ ", HDR: " + HDRQualityLevel + "/" + HDRMaximumQualityLevel
					+ ", Bloom: " + BloomQualityLevel + "/" + BloomMaximumQualityLevel;
				return s + "]";
			}
		}

		public string DrawStatsDescriptionString
		{
			get
			{
				// Format is draw calls, then instanced draws, then light passes, for example
				// "42:120:7".
				return LastDrawCallCount + ":" + LastInstancedDrawCallCount + ":" + LastLightPassCount;
			}
		}




		/// <summary>
		/// The list for the current frame, kept so PostProcess and Lighting can draw stages without
		/// receiving it as a parameter.
		/// </summary>
		protected EntityDrawList sorted;

		//######################################################################################################
		//#   RUNTIME PROCESS COMMON

		protected bool updateLuminanceThisFrame, updateGhostsThisFrame;

		//Does a z-Prepass using the EntityDrawList
		private VertexBuffer zone_cube_verts;
		/// <summary>
		/// Cube geometry created lazily on the first DrawZones call and reused for every zone.
		/// </summary>
		private IndexBuffer zone_cube_indices;

		/// <summary>
		/// Marks each zone's box in the stencil buffer with value 1, without writing depth or
		/// colour. Later passes using DepthStencilState_CheckStencil then only draw inside zones.
		/// </summary>
		protected void DrawZones(SceneZone[] zones)
		{
			Debug.Assert(zones != null && zones.Length > 0);

			if (zone_cube_verts == null)
			{
				// GeoUtils supplies the cube geometry the first time zones are drawn.
				GeoUtils.CreateCube(out zone_cube_verts, out zone_cube_indices);
			}

			GraphicsDevice.SetVertexBuffer(zone_cube_verts); GraphicsDevice.Indices = zone_cube_indices;

			Effect e = ZPre;
			GraphicsDevice.DepthStencilState = DepthStencilState_FillStencil;
			GraphicsDevice.BlendState = BlendState.Opaque;

			Matrix vp = GameManager.Camera.ViewProjection;

			for (int i = 0; i < zones.Length; ++i)
			{
				SceneZone zone = zones[i];
				// The cube from GeoUtils is scaled by the zone's DimF and then moved to its MinF.
				Matrix meshMat = Matrix.CreateScale(zone.DimF) * Matrix.CreateTranslation(zone.MinF);

				e.Parameters["WVP"].SetValue(meshMat * vp); e.CurrentTechnique.Passes[0].Apply();

				// Culling is off so a box marks the stencil even when the camera is inside it.
				GraphicsDevice.RasterizerState = RasterizerState.CullNone;
				GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, zone_cube_verts.VertexCount, 0, zone_cube_indices.IndexCount / 3);
			}
		}

		/// <summary>
		/// Fills DepthGResolved with depth from the ID_ZPRE_NEWAGE stage before the G-buffer pass.
		/// </summary>
		protected void DoZPrePass(EntityDrawList sorted, SceneZone[] zones)
		{
			SetRenderTarget((RenderTarget2D)SemanticTargetCache["DepthGResolved"]);
			// Colour is cleared to white, depth to 1 and stencil to 0, the last only when a
			// stencil buffer exists.
			GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | (hasStencilBuffer ? ClearOptions.Stencil : 0), Color.White, 1, 0);

			// if zone culling is enabled, now draw the zones
			if (EnableZoneCulling && zones != null)
				DrawZones(zones);

			GraphicsDevice.BlendState = BlendState.Opaque;
			// Stencil testing applies only when zone culling is on and zones were passed, so
			// unmarked pixels receive no prepass depth.
			SetupGeoDrawDepthSettings(zones != null); // set default alpha blending/depth settings before main pass

			// ZInit into resolved z
			sorted.Draw(ID_ZPRE_NEWAGE);
		}

		/// <summary>
		/// Binds AlbedoG and NormalsG together. Requires EnsureStandardTargets to have built the
		/// binding.
		/// </summary>
		protected void EnableGBuffers()
		{
			Debug.Assert(targets != null);
			SetRenderTargets(targets);
		}
		/// <summary>
		/// Binds the G-buffers and clears them by ClearStrategy. The clears also reset stencil on
		/// AlbedoG's depth buffer, so zones are drawn again in RenderToGBuffers.
		/// </summary>
		protected void EnableClearGBuffers()
		{
			if (ClearStrategy == ZClearStrategy.ClearPassManualZ)
			{
				EnableGBuffers();
				Deferred.CurrentTechnique = Deferred.Techniques["TechniqueClear"]; Deferred.CurrentTechnique.Passes[0].Apply();
				GraphicsDevice.DepthStencilState = DepthStencilState_ManualZ;
				// ManualZ always passes and writes depth, so the clear shader sets depth for every
				// pixel.
				DrawFullscreenQuad(Deferred, true, false, false, false, false); // keep depth
			}
			else if (ClearStrategy == ZClearStrategy.MultipleHWClears)
			{
				// Only depth and stencil are cleared on AlbedoG's buffer. Its colour keeps last
				// frame's contents.
				SetRenderTarget((RenderTarget2D)SemanticTargetCache["AlbedoG"]);
				GraphicsDevice.Clear(ClearOptions.DepthBuffer | (hasStencilBuffer ? ClearOptions.Stencil : 0), Color.Black, 1, 0);

				SetRenderTarget((RenderTarget2D)SemanticTargetCache["NormalsG"]);
				GraphicsDevice.Clear(ClearOptions.Target, ENCODED_NULL_VECTOR, 1, 0);

				EnableGBuffers();
			}
			else if (ClearStrategy == ZClearStrategy.ZOnly_BlackGBuffers)
			{
				EnableGBuffers();
				GraphicsDevice.Clear(ClearOptions.DepthBuffer | (hasStencilBuffer ? ClearOptions.Stencil : 0) | ClearOptions.Target, Color.Black, 1, 0);
			}
			else if (ClearStrategy == ZClearStrategy.ZOnly)
			{
				EnableGBuffers();
				GraphicsDevice.Clear(ClearOptions.DepthBuffer | (hasStencilBuffer ? ClearOptions.Stencil : 0), Color.Black, 1, 0);
			}
			else
			{
				EnableGBuffers();
				GraphicsDevice.Clear(ClearOptions.DepthBuffer | (hasStencilBuffer ? ClearOptions.Stencil : 0), Color.Black, 1, 0);
				//clear to default values

				Deferred.CurrentTechnique = Deferred.Techniques["TechniqueClear_ColorOnly"]; Deferred.CurrentTechnique.Passes[0].Apply();
				GraphicsDevice.DepthStencilState = DepthStencilState.None; // clear entire screen
				DrawFullscreenQuad(Deferred, true, false, false, false, false); // keep depth
			}
		}

		/// <summary>
		/// With zone culling, geometry draws only where the stencil equals 1. Otherwise the default
		/// depth test is used.
		/// </summary>
		private void SetupGeoDrawDepthSettings(bool hasZones)
		{
			if (EnableZoneCulling && hasZones)
			{
				GraphicsDevice.DepthStencilState = DepthStencilState_CheckStencil; GraphicsDevice.ReferenceStencil = 1;
			}
			else
			{
				GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			}
		}

		/// <summary>
		/// Draws the G-buffer stages into the targets bound by EnableClearGBuffers.
		/// </summary>
		protected void RenderToGBuffers(EntityDrawList sorted, SceneZone[] zones = null)
		{
			if (EnableZoneCulling && zones != null)
				DrawZones(zones);

			SetupGeoDrawDepthSettings(zones != null);
			GraphicsDevice.BlendState = BlendState.Opaque;

			// single-pass
			sorted.Draw(ID_NORMAL);

			// additional no-albedo pass

			if (EnableNoAlbedoPass && !sorted.IsEmpty(ID_NORMAL_NOALBEDO))
			{
				// The no-albedo pass rebinds three targets, putting the scratch albedo role first,
				// so SetRenderTargets takes its size from it.
				RenderTargetBinding[] targets = new RenderTargetBinding[3] {
					new RenderTargetBinding((RenderTarget2D)SemanticTargetCache["ScratchAlbedoG"]),
					new RenderTargetBinding((RenderTarget2D)(SemanticTargetCache["NormalsG"])),
					new RenderTargetBinding((RenderTarget2D)(SemanticTargetCache["DepthG"]))
				};
				SetRenderTargets(targets);
				sorted.Draw(ID_NORMAL_NOALBEDO);
			}

			// DepthG is assigned here every frame because the semantics setup does not create it.
			// SSAO, fog, edge blur and Basic edge AA read this prepass depth through it.
			SemanticTargetCache["DepthG"] = (RenderTarget2D)(SemanticTargetCache["DepthGResolved"]);
		}

		public void FixNullSamplerBug()
		{
		}

		//-----------
		// setup

		public int currentRTWidth
		{
			// Size of the last bound target, read by DrawFullscreenQuad to pick its viewport and
			// quad.
			get;
			private set;
		}
		public int currentRTHeight
		{
			get;
			private set;
		}
		/// <summary>
		/// Back-buffer size scaled by ResolutionScale and rounded down to even. It is used as the
		/// current size when the back buffer is bound.
		/// </summary>
		public int fullRTWidth
		{ get; private set; }
		public int fullRTHeight
		{
			get;
			private set;
		}

		/// <summary>
		/// Unscaled back-buffer size, used by realSize quads and by Reset().
		/// </summary>
		public int fullBBWidth { get; private set; }
		public int fullBBHeight
		{
			get;
			private set;
		}

		// whenever we do a render-to-target in preparation for a texturing operation in some shader or something - we should setup the sampler/vertex sampler state correctly.
		// after that there SHOULD NOT be a setsamplerstate until reinit, or that state may be.. not set.
		public void SetRenderTarget(RenderTarget2D rt)
		{
			// Binding null records the scaled size fullRTWidth x fullRTHeight, not the real
			// back-buffer size.
			if (rt == null) { currentRTWidth = fullRTWidth; currentRTHeight = fullRTHeight; }
			else { currentRTWidth = rt.Width; currentRTHeight = rt.Height; }
			GraphicsDevice.SetRenderTarget(rt);
		}
		public void SetRenderTargets(RenderTargetBinding[] rt)
		{
			Debug.Assert(rt != null);
			// Size comes from the first binding only, even when later targets differ.
			currentRTWidth = ((Texture2D)rt[0].RenderTarget).Width; currentRTHeight = ((Texture2D)rt[0].RenderTarget).Height;
			GraphicsDevice.SetRenderTargets(rt);

			// nonstandard method, the targets dont have to be same size, but we take the first as the true size. usually doing postprocessing so w/e
		}

		/// <summary>
		/// Draws one fullscreen quad with the effect's current technique, sized to the current
		/// target or, with realSize, to the back buffer. Each keep flag leaves that device state
		/// untouched.
		/// </summary>
		public void DrawFullscreenQuad(Effect effect, bool keepDepth = false, bool keepBlend = false, bool keepCull = false, bool keepVB = false,
			bool realSize = false)
		{
			int w = (realSize) ? fullBBWidth : currentRTWidth, h = (realSize) ? fullBBHeight : currentRTHeight;
			FullscreenQuad quad;
			// For a 1920 back buffer: width 1920 uses FSQuad, 960 uses FSQuad2, and anything else,
			// such as 480, uses FSQuad4.
			if (w == GraphicsDevice.PresentationParameters.BackBufferWidth) quad = FSQuad;
			else if (w == GraphicsDevice.PresentationParameters.BackBufferWidth / 2) quad = FSQuad2;
			else quad = FSQuad4;

			Viewport m_vp = GraphicsDevice.Viewport;

			// The viewport is replaced and not restored. Later passes depend on it being set again
			// by this method.
			GraphicsDevice.Viewport = new Viewport(0, 0, w, h);

			if (!keepDepth) GraphicsDevice.DepthStencilState = DepthStencilState.None; //set depth/stencil??
			if (!keepCull) GraphicsDevice.RasterizerState = RasterizerState.CullNone; //set culling/rasterizer??
			if (!keepBlend) GraphicsDevice.BlendState = BlendState.Opaque;

			if (!keepVB)
				FSQuad.Setup();

			// Every effect drawn here must declare VIEWPORT_SIZE and INV_VIEWPORT_SIZE, which are
			// overwritten with the chosen size.
			effect.Parameters["VIEWPORT_SIZE"].SetValue(new Vector2(w, h));
			effect.Parameters["INV_VIEWPORT_SIZE"].SetValue(new Vector2(1f / w, 1f / h));
			EffectPass pass = effect.CurrentTechnique.Passes[0];
			pass.Apply();

			quad.Draw();

			// Every fullscreen pass counts as one draw call in the frame statistics.
			PushDrawCall();
		}

		/// <summary>
		/// Runs a named PostFX technique. A null s0 leaves the previous SCREENTEX and its size in
		/// place.
		/// </summary>
		public void DrawFullscreenQuad(string technique, Texture2D s0, bool keepState = false)
		{
			PostFX.CurrentTechnique = PostFX.Techniques[technique];

			if (s0 != null)
			{
				PostFX.Parameters["SCREENTEX"].SetValue(s0);
				PostFX.Parameters["SCREENTEX_SIZE_INV"].SetValue(new Vector2(1f / s0.Width, 1f / s0.Height));
			}

			// keepState applies to depth, blend, cull and quad setup together. True lets chained
			// blur passes skip redundant state changes.
			DrawFullscreenQuad(PostFX, keepState, keepState, keepState, keepState, false);
		}

		/// <summary>
		/// Render targets need 'old' samplerstates -> called from reset only
		/// </summary>
		protected void ResetVertexSamplers()
		{
			// Unbinds vertex textures 0 to 3 and sets point-wrap sampling. Any exception is
			// swallowed, leaving later slots unchanged.
			try
			{
				for (int i = 0; i < 4; ++i)
				{
					GraphicsDevice.VertexTextures[i] = null;
					GraphicsDevice.VertexSamplerStates[i] = SamplerState.PointWrap;
				}
			}
			catch
			{
				// 360 somehow fails
			}
		}

		/// <summary>
		/// Does the same for all 16 pixel texture slots. DrawSortedEntityList also calls this when
		/// sampler slot 0 is null.
		/// </summary>
		protected void ResetSamplers()
		{
			try
			{
				for (int i = 0; i < 16; ++i)
				{
					GraphicsDevice.Textures[i] = null;
					GraphicsDevice.SamplerStates[i] = SamplerState.PointWrap;
				}
			}
			catch
			{
				// 360 somehow fails
			}
		}



		/// <summary>
		/// Builds the fixed blend and depth-stencil states the passes use. The stencil variants
		/// depend on EnableZoneCulling at the time this runs.
		/// </summary>
		protected void CreateStateObjects()
		{
			//zbuffer stencil mask write, no color output
			BlendState_ZPre = new BlendState();
			BlendState_ZPre.ColorWriteChannels = ColorWriteChannels.None;

			// Colour adds source and destination, while alpha keeps the destination value.
			BlendState_BloomDraw = new BlendState();
			BlendState_BloomDraw.ColorSourceBlend = Blend.One;
			BlendState_BloomDraw.ColorDestinationBlend = Blend.One;
			BlendState_BloomDraw.AlphaDestinationBlend = Blend.One;
			BlendState_BloomDraw.AlphaSourceBlend = Blend.Zero;

			BlendState_AlphaBlend = new BlendState();
			BlendState_AlphaBlend.ColorSourceBlend = Blend.SourceAlpha;
			BlendState_AlphaBlend.ColorDestinationBlend = Blend.InverseSourceAlpha;

			// The result is destination times source colour, so a white decal leaves the scene
			// unchanged.
			BlendState_Decal = new BlendState();
			BlendState_Decal.ColorSourceBlend = Blend.Zero; //(a*s + b*d)
			BlendState_Decal.ColorDestinationBlend = Blend.SourceColor;

			//additive stage 1, lights
			BlendState_AccumulateLights = new BlendState();
			// Pure additive on colour and alpha, used to accumulate lights.
			BlendState_AccumulateLights.ColorSourceBlend = Blend.One;
			BlendState_AccumulateLights.AlphaSourceBlend = Blend.One;
			BlendState_AccumulateLights.ColorDestinationBlend = Blend.One;
			BlendState_AccumulateLights.AlphaDestinationBlend = Blend.One;


			//apply SSAO and final lighting to light accumulation
			BlendState_SSAOApply = new BlendState();
			// Colour becomes destination times source. Alpha is replaced by the source.
			BlendState_SSAOApply.ColorDestinationBlend = Blend.SourceColor;
			BlendState_SSAOApply.ColorSourceBlend = Blend.Zero;
			BlendState_SSAOApply.AlphaSourceBlend = Blend.One;
			BlendState_SSAOApply.AlphaDestinationBlend = Blend.Zero;


			// Multiplies colour by the light term and keeps destination alpha.
			BlendState_ApplyLightsDiffuse = new BlendState();
			BlendState_ApplyLightsDiffuse.ColorSourceBlend = Blend.Zero;
			BlendState_ApplyLightsDiffuse.ColorDestinationBlend = Blend.SourceColor;
			BlendState_ApplyLightsDiffuse.AlphaSourceBlend = Blend.Zero;
			BlendState_ApplyLightsDiffuse.AlphaDestinationBlend = Blend.One;

			// Adds specular colour.
			BlendState_ApplyLightsSpecularSeparate = new BlendState();
			BlendState_ApplyLightsSpecularSeparate.ColorSourceBlend = Blend.One;
			BlendState_ApplyLightsSpecularSeparate.ColorDestinationBlend = Blend.One;

			BlendState_ApplyLightsSpecular = new BlendState();
			BlendState_ApplyLightsSpecular.ColorDestinationBlend = Blend.One;
			// Adds source colour weighted by destination alpha.
			BlendState_ApplyLightsSpecular.ColorSourceBlend = Blend.DestinationAlpha;

			// Always passes the depth test and writes, so fullscreen clears can set depth from the
			// shader.
			DepthStencilState_ManualZ = new DepthStencilState();
			DepthStencilState_ManualZ.DepthBufferEnable = true;
			DepthStencilState_ManualZ.DepthBufferWriteEnable = true;
			DepthStencilState_ManualZ.DepthBufferFunction = CompareFunction.Always;

			// Standard less-or-equal depth test with writes, for prepass geometry.
			DepthStencilState_ZPre = new DepthStencilState();
			DepthStencilState_ZPre.DepthBufferWriteEnable = true;
			DepthStencilState_ZPre.DepthBufferEnable = true;
			DepthStencilState_ZPre.DepthBufferFunction = CompareFunction.LessEqual;

			// These stencil states are built only when EnableZoneCulling is true at construction.
			// Turning it on later leaves DepthStencilState_FillStencil and
			// DepthStencilState_CheckStencil null.
			if (EnableZoneCulling)
			{ 
				DepthStencilState_FillStencil = new DepthStencilState();
				DepthStencilState_FillStencil.StencilEnable = true; DepthStencilState_FillStencil.StencilFunction = CompareFunction.Always; DepthStencilState_FillStencil.ReferenceStencil = 1; DepthStencilState_FillStencil.DepthBufferEnable = false; DepthStencilState_FillStencil.DepthBufferWriteEnable = false; DepthStencilState_FillStencil.StencilPass = StencilOperation.Replace;

				DepthStencilState_CheckStencil = new DepthStencilState();
				DepthStencilState_CheckStencil.StencilEnable = true; DepthStencilState_CheckStencil.StencilFunction = CompareFunction.Equal; DepthStencilState_CheckStencil.StencilPass = StencilOperation.Keep; DepthStencilState_CheckStencil.ReferenceStencil = 1;

				DepthStencilState_ManualZ.StencilEnable = true; DepthStencilState_ManualZ.StencilFunction = CompareFunction.Equal; DepthStencilState_ManualZ.ReferenceStencil = 1;
				DepthStencilState_ZPre.StencilEnable = true; DepthStencilState_ZPre.StencilFunction = CompareFunction.Equal; DepthStencilState_ZPre.ReferenceStencil = 1;
			}
		}

		/// <summary>
		/// Null unless zone culling was enabled when CreateStateObjects ran.
		/// </summary>
		public DepthStencilState DepthStencilState_CheckStencil
		{
			get;
			protected set;
		}
		public DepthStencilState DepthStencilState_FillStencil
		{
			get;
			protected set;
		}
		public DepthStencilState DepthStencilState_ZPre
		{
			get;
			protected set;
		}
		public DepthStencilState DepthStencilState_ManualZ
		{
			get;
			protected set;
		}

		public BlendState BlendState_ApplyLightsDiffuse
		{
			get;
			protected set;
		}
		public BlendState BlendState_ApplyLightsSpecular
		{
			get;
			protected set;
		}
		public BlendState BlendState_ApplyLightsSpecularSeparate
		{
			get;
			protected set;
		}
		public BlendState BlendState_AccumulateLights
		{
			get;
			protected set;
		}
		public BlendState BlendState_AlphaBlend
		{
			get;
			protected set;
		}
		public BlendState BlendState_BloomDraw
		{
			get;
			protected set;
		}
		public BlendState BlendState_SSAOApply
		{
			get; protected set;
		}
		public BlendState BlendState_ZPre
		{
			get;
			protected set;
		}
		/// <summary>Decal blend state, ONLY use in RS_DECAL</summary>
		public BlendState BlendState_Decal
		{
			get;
			protected set;
		}

		/// <summary>
		/// The Last* properties are set at the end of each DrawSortedEntityList. LastDrawJobCount
		/// comes from the list, the others from the Push* counters.
		/// </summary>
		public int LastDrawJobCount
		{
			get; protected set;
		}
		public int LastDrawCallCount
		{
			get; protected set;
		}
		public int LastLightPassCount
		{
			get; protected set;
		}
		public int LastInstancedDrawCallCount
		{
			get; protected set;
		}

		/// <summary>
		/// True for the half and full floating-point formats and HdrBlendable. The in-place blurs
		/// pick their _ManualLinear technique from this.
		/// </summary>
		public static bool IsFPFormat(SurfaceFormat f)
		{
			return f == SurfaceFormat.HdrBlendable || f == SurfaceFormat.HalfVector2 || f == SurfaceFormat.HalfVector4 || f == SurfaceFormat.Vector2 || f == SurfaceFormat.Vector4 || f == SurfaceFormat.HalfSingle || f == SurfaceFormat.Single;
		}
	}
}
