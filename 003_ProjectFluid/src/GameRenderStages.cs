/*
 * Defines one flag per render pass and many static holders that give those flags other names. Each
 * GameRenderStages bit is 1 shifted by a Renderer.ID_* pass id, so an entity asks for a pass by
 * setting that bit in ActiveRenderStages. The holder classes only pick one of these bits each, and
 * several names, across holders or within one, share a bit. Two mesh-flag holders and a draw-order
 * enum sit beside them.
 */
namespace ProjectFluid
{
    /// <summary>
    /// The render stage bits of Entity.ActiveRenderStages. Each value is 1 &lt;&lt; bucket of
    /// EntityDrawList, and the bucket is the Renderer.ID_* pass that draws it, so the other stage
    /// holders below only give these values other names.
    /// </summary>
    [System.Flags]
    public enum GameRenderStages : int
    {
        /// <summary>
        /// None sets no bit, so an entity given it, as FireEntity is through RenderStage.NONE,
        /// lands in no pass bucket. Bits stay distinct only while the Renderer.ID_* values differ,
        /// and because an int shift count is taken modulo 32, an id of 32 would give the same bit
        /// as id 0.
        /// </summary>
        None = 0,
        /// <summary> Renderer.ID_NORMAL: geometry into the G-buffer </summary>
        SolidBumpMapped = 1 << Renderer.ID_NORMAL,
        /// <summary> Renderer.ID_ALPHA_BLEND </summary>
        GeometryPrePass = 1 << Renderer.ID_ALPHA_BLEND,
        /// <summary> Renderer.ID_REFRACT </summary>
        LightBlack = 1 << Renderer.ID_REFRACT,
        /// <summary> Renderer.ID_LIGHTING: deferred lights and effect lights </summary>
        MainRT_Checker = 1 << Renderer.ID_LIGHTING,
        /// <summary> Renderer.ID_EMISSIVE </summary>
        PP_Color = 1 << Renderer.ID_EMISSIVE,
        /// <summary> Renderer.ID_ALPHA_ADD </summary>
        StandardDrawOrSrcColorScreenRT = 1 << Renderer.ID_ALPHA_ADD,
        /// <summary> Renderer.ID_REFRACT_POST </summary>
        Liquid_In_RT = 1 << Renderer.ID_REFRACT_POST,
        /// <summary> Renderer.ID_BLOOM </summary>
        PP_Glow = 1 << Renderer.ID_BLOOM,
        /// <summary> Renderer.ID_REFRACT_POST_AB </summary>
        NormalDepth = 1 << Renderer.ID_REFRACT_POST_AB,
        /// <summary> Renderer.ID_DECAL </summary>
        StandardDraw_LinearSampled = 1 << Renderer.ID_DECAL,
        /// <summary> Renderer.ID_ALPHA_BLEND_POST_FOG </summary>
        ShadowMap = 1 << Renderer.ID_ALPHA_BLEND_POST_FOG,
        /// <summary> Renderer.ID_ZPRE_NEWAGE: depth pre-pass </summary>
        Ghost = 1 << Renderer.ID_ZPRE_NEWAGE,
        /// <summary> Renderer.ID_LASER </summary>
        Custom = 1 << Renderer.ID_LASER,
    }

    /// <summary>
    /// The pass a constant selects comes from the Renderer.ID_* shift of the member it copies, not
    /// from either name.
    /// </summary>
    public static class RenderStages
    {
        /// <summary>
        /// FrameGBufferFill and Normals are the same ID_NORMAL bit, so setting either or both gives
        /// one mask; OR-ing aliases never adds a pass.
        /// </summary>
        public const int FrameGBufferFill = (int)GameRenderStages.SolidBumpMapped;
        public const int Normals = (int)GameRenderStages.SolidBumpMapped;
        public const int ZPrePass = (int)GameRenderStages.Ghost;
        public const int Lighting = (int)GameRenderStages.MainRT_Checker;
        public const int LatePreAlpha = (int)GameRenderStages.PP_Color;
        public const int PostGBuffer = (int)GameRenderStages.PP_Color;
        public const int BackFaces = (int)GameRenderStages.GeometryPrePass;
        public const int OpaqueBlend = (int)GameRenderStages.GeometryPrePass;
        public const int FrontFaces = (int)GameRenderStages.Liquid_In_RT;
        public const int STAGE_REGULAR = (int)GameRenderStages.SolidBumpMapped;
        public const int STAGE_ZPRE = (int)GameRenderStages.Ghost;
        public const int STAGE_CLIPPED = (int)GameRenderStages.GeometryPrePass;
    }

    /// <summary>
    /// Entities assign these, as in ActiveRenderStages = RenderStage.NONE. For example,
    /// RENDERSTATE_COLOR | RENDERSTATE_ZPREPARE sets the ID_NORMAL and ID_ZPRE_NEWAGE bits:
    /// geometry plus depth pre-pass.
    /// </summary>
    public static class RenderStage
    {
        public const int NONE = (int)GameRenderStages.None;
        public const int RENDERSTATE_ZPREPARE = (int)GameRenderStages.Ghost;
        public const int RENDERSTATE_COLOR = (int)GameRenderStages.SolidBumpMapped;
        public const int SHADOWMAP_GEOMETRY = (int)GameRenderStages.SolidBumpMapped;
        /// <summary>
        /// The only name here on the ID_REFRACT bit.
        /// </summary>
        public const int SHADOWMAP_REFRACTION = (int)GameRenderStages.LightBlack;
        public const int TRANSPARENCY = (int)GameRenderStages.GeometryPrePass;
        public const int DEFAULT_RENDERSTAGE = (int)GameRenderStages.SolidBumpMapped;
        /// <summary>
        /// Copies Ghost, the ID_ZPRE_NEWAGE depth pre-pass bit, not the enum member ShadowMap,
        /// which is the ID_ALPHA_BLEND_POST_FOG bit.
        /// </summary>
        public const int SHADOW_MAP = (int)GameRenderStages.Ghost;
    }

    public static class StandardRenderPipelineStages
    {
        public const int ZPre = (int)GameRenderStages.Ghost;
        public const int DistortionRelevant = (int)GameRenderStages.SolidBumpMapped;
        public const int HightQualityAlphaBlending = (int)GameRenderStages.MainRT_Checker;
        public const int Minimap = (int)GameRenderStages.PP_Color;
        public const int ShadowRelevant8bit = (int)GameRenderStages.Liquid_In_RT;
        public const int LaserRelated = (int)GameRenderStages.Custom;
    }

    public static class GestaltGraphicsExpansion
    {
        public const int RENDERSTAGE_SOLID_GEOMETRY = (int)GameRenderStages.SolidBumpMapped;
        public const int RENDERSTAGE_SOLID_ZPRE = (int)GameRenderStages.Ghost;
        public const int RENDERSTAGE_LIGHT = (int)GameRenderStages.MainRT_Checker;
        public const int RENDERSTAGE_OPAQUE_PARTICLES = (int)GameRenderStages.PP_Color;
        public const int RENDERSTAGE_BEHIND_GLASS = (int)GameRenderStages.GeometryPrePass;
        public const int RENDERSTAGE_COLOR_GLASS = (int)GameRenderStages.LightBlack;
        /// <summary>
        /// Selects the ID_ALPHA_ADD pass.
        /// </summary>
        public const int RENDERSTAGE_GUIDING_BARS = (int)GameRenderStages.StandardDrawOrSrcColorScreenRT;
    }

    public static class RenderHelper
    {
        public const int RENDER_STAGE_HDRSOLID = (int)GameRenderStages.SolidBumpMapped;
        public const int RENDER_STAGE_HDRTRANSPARENT = (int)GameRenderStages.GeometryPrePass;
        public const int RENDER_STAGE_ZPRE = (int)GameRenderStages.Ghost;
        /// <summary>
        /// The only holder constant on PP_Glow, the ID_BLOOM bit.
        /// </summary>
        public const int RENDER_STAGE_GLOWMAP = (int)GameRenderStages.PP_Glow;
    }

    public static class EntityDrawStages
    {
        public const int None = (int)GameRenderStages.None;
        public const int DrawDeferredGeometry = (int)GameRenderStages.SolidBumpMapped;
        public const int DrawDeferredForwardGeometry = (int)GameRenderStages.GeometryPrePass;
        public const int DrawRefr = (int)GameRenderStages.Liquid_In_RT;
        public const int DrawForwardRenderer = (int)GameRenderStages.StandardDrawOrSrcColorScreenRT;
        public const int DrawDeferredLighting = (int)GameRenderStages.MainRT_Checker;
        /// <summary>
        /// Selects the ID_LASER pass through Custom.
        /// </summary>
        public const int DrawAfterHud = (int)GameRenderStages.Custom;
    }

    public static class RenderStageSettings
    {
        public const int RENDER_STAGE_SOLID = (int)GameRenderStages.SolidBumpMapped;
        public const int RENDER_STAGE_SHADOWMAP = (int)GameRenderStages.Ghost;
        /// <summary>
        /// The deferred-lighting bit, the same value as DrawStage.LightingDeferred.
        /// </summary>
        public const int RENDER_STAGE_FLUIDLIGHT_OVER = (int)GameRenderStages.MainRT_Checker;
    }

    public static class DrawStage
    {
        public const int LightingDeferred = (int)GameRenderStages.MainRT_Checker;
        public const int LightShafts = (int)GameRenderStages.StandardDrawOrSrcColorScreenRT;
    }

    public static class StandardGeometryMesh
    {
        public const int DRAW_STANDARD = (int)GameRenderStages.SolidBumpMapped;
        public const int DRAW_ZBUFFER = (int)GameRenderStages.Ghost;
    }

    public static class PFConstants
    {
        public const int RENDERSTAGE_ZPRE = (int)GameRenderStages.Ghost;
        public const int RENDERSTAGE_HOVER = (int)GameRenderStages.StandardDrawOrSrcColorScreenRT;
        public const int RENDERSTAGE_FORWARD_BLEND_PRE = (int)GameRenderStages.GeometryPrePass;
    }

    public static class GameStageEnum
    {
        public const int DefaultDepth = (int)GameRenderStages.Ghost;
        public const int DefaultGBuffer = (int)GameRenderStages.SolidBumpMapped;
        public const int LightBuffer = (int)GameRenderStages.MainRT_Checker;
        public const int TranslucentForwardLit = (int)GameRenderStages.GeometryPrePass;
    }

    /// <summary>
    /// These forward RenderStages constants. Being const, they are folded in at compile time, so
    /// code in another assembly keeps the old value until it is rebuilt.
    /// </summary>
    public static class SEModelEntity
    {
        public const int STAGE_REGULAR = RenderStages.STAGE_REGULAR;
        public const int STAGE_ZPRE = RenderStages.STAGE_ZPRE;
    }

    /// <summary> Mesh flags of EffectMeshComp's meshPart argument </summary>
    public static class SMFlags
    {
        /// <summary>
        /// As a mask, zero selects no flag.
        /// </summary>
        public const int None = 0;
    }

    /// <summary> Mesh flags of EffectMeshComp's mesh argument </summary>
    public static class EMFlags
    {
        public const int None = 0;
    }

    public enum EntityDrawOrder : int
    {
        /// <summary> The first block draw order (FreeBlockEntity); entities sorted before it are no occluders </summary>
        WaterFlowGrate = 918,
    }
}
