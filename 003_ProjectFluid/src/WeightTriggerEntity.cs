/*
 * A weight trigger with an analog gauge, made of a pad mesh, a glass cover, a rotating cursor and
 * a scale mesh whose texture depends on TriggerLevel. The constructor creates a spot light, adds
 * it to the scene and keeps it as the only child entity. It also computes a rotated axis-aligned
 * box and a static physics box from the pad's scaled size. Each visualization update eases
 * DisplayState toward State at intervals, and drawing turns the cursor display state into a
 * rotation of the cursor. The observation stats write DisplayState and whether it passes the
 * trigger threshold, in the order that ReadTriggerObserveStats reads them back.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;
using ProjectFluid.Util;

namespace ProjectFluid {
public class WeightTriggerEntity: TriggerEntity {
	public const int DRAWORDER = 1099;
	public const float LIGHT_INTENSITY = 0.6f;
	public const float LIGHT_RANGE = 1f;
	public const float LIGHT_SHAFT_INTENSITY = 0.6f;
	public static Vector3 CURSOR_BASE = new Vector3(0.485f,0.18f,0.17f);
	public static Vector3 LIGHT_BASE = new Vector3(0.485f,0.22f,0.15f);
	public static Vector3 LIGHT_ATTENUATION = new Vector3(0, 1f, .2f);
	public static Vector3 LIGHT_COLOR = new Vector3(1f,1f,1f);
	public const float CURSOR_FORCE = 0.5f;
	public const float CURSOR_ANGLE_0 = 22;
	public const float CURSOR_ANGLE_3 = -22-4;
	public const float WEIGHT_TRIGGER_CONVERGE_SPEED = 0.91f;

	public readonly PointLightEntity light;

	private string scalaTex;
	
	private Entity[] childEntities;

	protected EffectMeshComp effectMesh;
	protected EffectMeshComp effectMeshGlass;
	protected EffectMeshComp effectMeshCursor;
	protected EffectMeshComp effectMeshScala;
	protected EffectMeshComp effectMeshGlas;
	protected Effect scaleEffect;

	protected Texture2D scaleColorMap;

	public class WtTrigTriggerStats: EntityDetailedStats {
		public readonly float DisplayState;
		public readonly bool Triggered;

		public override EntityType EntType { get { return EntityType.WeightTrigger; } }

		public WtTrigTriggerStats(float displayState, bool triggered) {
			DisplayState = displayState;
			Triggered = triggered;
		}
	}

	protected override EntityType _type {
		get {
			return EntityType.WeightTrigger;
		}
	}

	public float Velocity {get; private set;}

	private float displayStateUpdSecs = 0f;

	public WeightTriggerEntity(Vector3 pos, FluidScene scene, string ID, float _Scale = 1f, int _Rotation = 0, string _TargetPipeID = "", int _TriggerLevel = 3):
		base(pos, scene, ID, _Scale, _Rotation, _TargetPipeID, _TriggerLevel, GameManager.EffectManager.Get("SolidBumpEffectReloaded"))
	{
		DrawOrder = DRAWORDER;
		// Picks an odd-numbered scale texture: level 1 gives weight_scala_1, and the default level
		// 3 gives weight_scala_5.
		scalaTex = "scala/weight_scala_" + (1 + (TriggerLevel - 1) * 2);
		borderColorMapName = "weightpad";
		borderNormalMapName = "weightpad_nm";
		GameManager.TextureManager.GetSetTexture<Texture2D>(ref scaleColorMap, scalaTex);
		PrefetchTextures();
		effectMeshCursor = new EffectMeshComp(this, "analog_display_cursor", 0, 0);
		effectMesh = new EffectMeshComp(this, "weightpad_solid", 0, 0);
		effectMeshScala = new EffectMeshComp(this, "weightpad_scala", 0, 0);
		scaleEffect = GameManager.EffectManager.Get("SolidNormalEffect");
		effectMeshGlass = new EffectMeshComp(this, "weightpad_glas", 0, 0);
		glassEffect = GameManager.EffectManager.Get("SimpleGlass");
		ActiveRenderStages = GestaltGraphicsExpansion.RENDERSTAGE_SOLID_GEOMETRY
			| GestaltGraphicsExpansion.RENDERSTAGE_COLOR_GLASS
			| GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE;
		Scale = _Scale;

		// The light sits at LIGHT_BASE turned by the orientation and scaled, and it points along
		// +Y with cone angles of π/3 and 2π/3. It is added to the scene right away and also
		// returned by GetChildrenEntities.
		light = new SpotLightEntity(
			_Position: pos + Vector3.TransformNormal(LIGHT_BASE, Orientation) * _Scale,
			scene: scene,
			ID: null,
			_Color: LIGHT_COLOR,
			_Intensity: LIGHT_INTENSITY,
			_ShadingMode: ShadingMode.Gouraud,
			_SpecularIntensity: 1,
			_Range: LIGHT_RANGE,
			_LocalPos: Vector3.Zero,
			_Attenuation: LIGHT_ATTENUATION,
			_ShaftIntensity: 1,
			_Angles: new Vector2((float)Math.PI/3f, (float)Math.PI*2f/3f),
			_Direction: Vector3.UnitY,
			_ShadowLevel: 0,
			_DrawLightShafts: false
		);
		scene.AddEntity(light);

		childEntities = new Entity[] {light};

		// Setup bounding box and body
		const float DISPLAY_INWARD_OFF = -0.1f;
		const float DISPLAY_UPWARD_OFF = -0.1f;
		Vector3 size = new Vector3(0.9f, 1f, 0.18f);
		// Both corners are turned about pos and then sorted with Min and Max into an axis-aligned
		// box. At scale 1 with no rotation, displayPos is pos + (0.1, 0, 0.1) and displayPosDest
		// is pos + (0.9, 1, 0.18), so the box is 0.8 by 1 by 0.08.
		Vector3 scSz = size * Scale;
		Vector3 corner = new Vector3(DISPLAY_INWARD_OFF, 0, DISPLAY_UPWARD_OFF) * Scale;
		Vector3 displayPos = pos - corner;
		Vector3 displayPosDest = pos + scSz;
		Matrix rotMat = Matrix.CreateTranslation(-pos) * Orientation * Matrix.CreateTranslation(pos);
		displayPos = Vector3.Transform(displayPos, rotMat);
		displayPosDest = Vector3.Transform(displayPosDest, rotMat);
		boundingBox = new BoundingBox(new Vector3(Math.Min(displayPos.X, displayPosDest.X), Math.Min(displayPos.Y, displayPosDest.Y),
			Math.Min(displayPos.Z, displayPosDest.Z)),
			new Vector3(Math.Max(displayPos.X, displayPosDest.X), Math.Max(displayPos.Y, displayPosDest.Y), Math.Max(displayPos.Z, displayPosDest.Z)));
		
		// The physics box uses the absolute extents of the turned corners, which are (0.8, 1,
		// 0.08) in the example above.
		bodyComp = new StaticBodyComp(this, Vector3.Zero, new BoxShape(JitterConvert.Convert(new Vector3(
			Math.Abs(displayPosDest.X - displayPos.X), 
			Math.Abs(displayPosDest.Y - displayPos.Y),
			Math.Abs(displayPosDest.Z - displayPos.Z)
		))), GameConstants.MATERIAL_BLOCK_SURFACE);
	}

	public override Entity[] GetChildrenEntities()
	{
		return childEntities;
	}

	public override void InitializeEntity()
	{
		// The mesh components are initialized before the base trigger.
		effectMesh.Initialize();
		effectMeshCursor.Initialize();
		effectMeshScala.Initialize();
		effectMeshGlass.Initialize();
		base.InitializeEntity();
	}

	public override void UpdateVisualization(float deltaSecs)
	{
		effectMesh.Update(deltaSecs);
		effectMeshCursor.Update(deltaSecs);
		effectMeshScala.Update(deltaSecs);
		effectMeshGlass.Update(deltaSecs);
		displayStateUpdSecs += Math.Abs(deltaSecs);
		// The value updates only after more than TRIGGER_UPDATE_INTERVAL has built up, and gaps
		// under 0.001 are left alone. Each step moves by 0.91 · 0.91^(1/t) of the gap, where t is
		// the elapsed time. At t = 0.1 that is about 0.354 of the gap, and at t = 1 it is about
		// 0.828.
		if(displayStateUpdSecs > TRIGGER_UPDATE_INTERVAL) {
			if(Math.Abs(State - DisplayState) > 0.001f) {
				DisplayState = DisplayState + (State - DisplayState) * WEIGHT_TRIGGER_CONVERGE_SPEED *
					(float)Math.Pow(WEIGHT_TRIGGER_CONVERGE_SPEED, Math.Abs(1.0 / displayStateUpdSecs));
			}
			displayStateUpdSecs = 0;
		}
		base.UpdateVisualization(deltaSecs);
	}

	protected override void DrawGeometry(int stage, EffectPass pass)
	{
		// The glass stage draws only the cover, with culling off. The other active stages draw the
		// pad, the cursor and the scale.
		if(stage == GestaltGraphicsExpansion.RENDERSTAGE_COLOR_GLASS) {
			GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
			effectMeshGlass.DrawGeometry(stage, pass);
		} else {
			effectMesh.DrawGeometry(stage, pass);
			double cursorPosState = GetCursorDisplayState();
			// The angle runs linearly from 22° at a state of 0 to -26° at a state of 1, so a state
			// of 0.5 gives -2°.
			double cursorAngle = CURSOR_ANGLE_0 + (CURSOR_ANGLE_3 - CURSOR_ANGLE_0) * cursorPosState;
			Matrix cursorTf = Matrix.CreateScale(2f, 1.93f, 2f) * Matrix.CreateRotationZ((float)(cursorAngle * Math.PI / 180) );
			EffectParameters.SetupStandardEffectParameters(effect, cursorTf * this.Transform *
				Matrix.CreateTranslation(Vector3.TransformNormal(CURSOR_BASE, Orientation) * Scale));
			// The cursor's world matrix is set on the shared effect after the pad was drawn, so
			// the pass has to be applied again for the new matrix to reach the device.
			pass.Apply();
			effectMeshCursor.DrawGeometry(stage, pass);
			{
				Effect wtScaleEffect = scaleEffect;
				// The scale uses its own effect, so its first pass is applied here. The color
				// texture is bound only outside the Z pre-pass.
				wtScaleEffect.CurrentTechnique = wtScaleEffect.Techniques[stage == GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE ? "Technique_ZPre" : "Technique1"];

				if(stage != GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE) {
					wtScaleEffect.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.
						GetSetTexture<Texture2D>(ref scaleColorMap, scalaTex));
				}
				EffectParameters.SetupStandardEffectParameters(wtScaleEffect, this.Transform);
				wtScaleEffect.CurrentTechnique.Passes[0].Apply();
				effectMeshScala.DrawGeometry(stage, pass);
			}
		}
	}

	protected override void OnEndDraw(int stage)
	{
		base.OnEndDraw(stage);
	}

	public override bool DetailedStatsObserve {
		get {
			return true;
		}
	}

    public override void WriteObservStats(QUARAREN.StreamOperator stream)
    {
        stream.Write(DisplayState);
        // The threshold test uses the eased DisplayState, not State, so it can lag behind the
        // actual trigger state.
        stream.Write(DisplayState > TriggerTreshold);
    }

    public static WtTrigTriggerStats ReadTriggerObserveStats(QUARAREN.StreamOperator stream) {
        return new WtTrigTriggerStats(stream.ReadSingle(), stream.ReadBoolean());
    }
}
}
