/*
 * Hangs a point light from a virtual cable and swings it. InitializeEntity resolves the light by
 * TargetID, moves the anchor over the light on X and Z, and records the cable length as the
 * anchor's height above the light. Each visualization update moves the light sideways along a
 * random direction by a sine of elapsed time and lowers it as it moves out. It then pushes that
 * position to the light, aims the anchor's orientation (and a spot light's direction) along the
 * cable, and scales the swing amplitude. Drawing uses a spot-anchor mesh for the solid stages and
 * camera-facing quads for the cable and the bulb.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid {
public class LightAnchorEntity: OrientedEntity {
	public const int DRAWORDER = 919;
	public const float LIGHT_ANCHOR_SCALE = 0.42f;
	public const float CABLE_BILLBOARD_WIDTH = 0.006f;
	public const float BULB_BILLBOARD_WIDTH = 0.050f;

	public readonly string TargetID;

	private BoundingBox boundingBox;
	private Matrix transform;
	public Vector3 ModelOffset;
	private Texture2D metalColorMap;
	private Texture2D metalNormalMap;
	private Texture2D cableMap;
	private Texture2D bulbMap;
	private EffectMeshComp meshComp;
	private Effect billboardEffect;
	private float absTime;

	protected override EntityType _type{get {return EntityType.LightAnchor;}}
	protected override bool _needUpdate{get{return true;}}
	protected override bool _isStatic{get{return false;}}
	protected override bool _causesCollisions{get{return false;}}
	protected override bool _isCollidableBodyParent{get{return false;}}

	public override BoundingBox BoundingBox{get{return boundingBox;}}

	public float DisturbanceSpeed {get;private set;}
	public float DisturbanceAmount {get;private set;}
	public float DisturbanceGeometricChange {get;private set;}
	public Vector2 DisturbanceDirection {get;private set;}
	public PointLightEntity Target {get;private set;}
	public bool IsSpot {get;private set;}

	public override Matrix Transform {
		get {
			// The model is scaled, shifted by ModelOffset and rotated. It is then moved to the
			// light's current position rather than to the anchor's Position. The getter also
			// stores the result in the transform field.
			transform = Matrix.CreateScale(Scale)
				* Matrix.CreateTranslation(ModelOffset) * orient;
			Vector3 targetPos = TargetPos;
			transform.M41 += targetPos.X;
			transform.M42 += targetPos.Y;
			transform.M43 += targetPos.Z;
			return transform;
		}
	}

	public Vector3 TargetPos {get {
		return Target.Position + Target.LocalPos;
	}}

	private static VertexPositionTexture[] verts;

	public float CableLength			{get; private set;}
	public float CableLengthSqr			{get; private set;}
	public Vector3 BaseTargetPos		{get; private set;}

	/// <param name="_DisturbanceGeometricChange">
		/// Geometric change factor.
		/// </param>
	public LightAnchorEntity(Vector3 pos, FluidScene scene, string _TargetID, float _DisturbanceSpeed = 0.1f, float _DisturbanceAmount = 0.2f, float _DisturbanceGeometricChange = 1): 
	base(pos + new Vector3(GameConstants.BlockSize),
		scene, GameManager.EffectManager.Get("SolidBumpEffectReloaded"), 1, null)
	{
		// This box covers one block from pos. InitializeEntity replaces it once the target light
		// has been resolved.
		boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize));
		DisturbanceSpeed = _DisturbanceSpeed;
		DisturbanceAmount = _DisturbanceAmount;
		DisturbanceGeometricChange = _DisturbanceGeometricChange;
		TargetID = _TargetID;
		metalColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("textures/metal-plate-008");
		metalNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("textures/metal-plate-008_NM");
		cableMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("pointbb");
		bulbMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("bulb");
		billboardEffect = GameManager.EffectManager.Get("Billboard");
		Scale = LIGHT_ANCHOR_SCALE;
		ActiveRenderStages = GestaltGraphicsExpansion.RENDERSTAGE_SOLID_GEOMETRY
			| GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE
			| GestaltGraphicsExpansion.RENDERSTAGE_OPAQUE_PARTICLES
			| GestaltGraphicsExpansion.RENDERSTAGE_LIGHT;

		DisturbanceDirection = GeoUtils.RandomVec2();

		// One quad array is shared by all instances. Only its texture coordinates are fixed here,
		// and DrawGeometry rewrites the positions before every draw.
		if(verts == null) {
			verts = new VertexPositionTexture[4];
			verts[0].TextureCoordinate = new Vector2(0, 0);
			verts[1].TextureCoordinate = new Vector2(1, 0);
			verts[2].TextureCoordinate = new Vector2(1, 1);
			verts[3].TextureCoordinate = new Vector2(0, 1);
		}

		// With the scale of 0.42, the offset is (-0.21, -0.105, -0.21).
		ModelOffset = new Vector3(-0.5f, -0.25f, -0.5f) * Scale;
	}

	public override void InitializeEntity() {
		base.InitializeEntity();
		// If the ID is missing, or no PointLightEntity matches it, Target stays null.
		// UpdateVisualization then stops after the mesh update, and OnBeginDraw returns null.
		if(TargetID == null || TargetID == "") {
			GameManager.Logger.LogWarning("lightanchor", "initializeentity","no target id specified");
			return;
		}
		Entity resolvedEnt;
		if(scene.TryGetFirstEntityWithId(TargetID, out resolvedEnt)) {
			Target = resolvedEnt as PointLightEntity;
		}
		if(Target == null) {
			GameManager.Logger.LogWarning("lightanchor", "initializeentity", "failed to resolve target light");
			return;
		}
		IsSpot = (Target as SpotLightEntity) != null;
		if (IsSpot) {
			meshComp = new EffectMeshComp(this, "spot_anchor", 0, 0);
			meshComp.Initialize();
		}
		Vector3 targetPos = TargetPos;
		// The anchor keeps its own height but moves directly over or under the light.
		Position = new Vector3(targetPos.X, Position.Y, targetPos.Z);
		BaseTargetPos = targetPos;
		// Setup collidable
		Vector3 corner = new Vector3(0.5f,0f,0.5f) * Scale;
		// The box runs from the light, less the corner, to the anchor, plus the corner. With the
		// scale of 0.42 the corner is (0.21, 0, 0.21), so the box is 0.42 wide around the cable.
		boundingBox = new BoundingBox(targetPos - corner, this.Position + corner);
		// Calculate influence variables
		CableLength = this.Position.Y - targetPos.Y;
		CableLengthSqr = CableLength * CableLength;
		// Commit update
		UpdateEntityOctreeEntries();
	}

	public override void UpdateVisualization(float deltaSecs) {
		base.UpdateVisualization(deltaSecs);
		absTime += deltaSecs;
		if(meshComp != null)
			meshComp.Update(deltaSecs);

		if(Target == null)
			return;

		// The sideways offset swings between plus and minus DisturbanceAmount along
		// DisturbanceDirection. One cycle takes 2π/DisturbanceSpeed seconds, so about 62.8 s at
		// the default speed of 0.1.
		Vector2 perturbato_ = DisturbanceDirection * DisturbanceAmount * (float)Math.Sin(absTime * DisturbanceSpeed);

		// Write information to controlled light
		Vector3 target = BaseTargetPos +
			new Vector3(perturbato_.X, CableLength - (float)Math.Sqrt((perturbato_.X*perturbato_.X+perturbato_.Y*perturbato_.Y+CableLengthSqr)), perturbato_.Y);
		// The light is lowered by sqrt(p² + L²) - L, where p is the sideways offset and L is the
		// cable length. With L = 1 and p = (0.2, 0), the light moves 0.2 on X and about 0.0198
		// down from BaseTargetPos.
		Target.SetGlobalPos(target);

		// Update visualization
		Vector3 direction = target - this.Position;
		// Down is set to the unit vector from the anchor to the light, so Up points back toward
		// the anchor. Forward is rebuilt from the existing Right so the basis follows the cable.
		direction.Normalize();
		this.orient.Down = direction;
		this.orient.Forward = Vector3.Cross(direction, this.orient.Right);

		if (IsSpot) {
			SpotLightEntity spot = Target as SpotLightEntity;
			spot.Direction = direction;
		}

		// The amplitude decays geometrically per second. The default factor of 1 leaves it
		// unchanged, and a factor below 1 makes it fade.
		DisturbanceAmount *= (float)Math.Pow(DisturbanceGeometricChange, deltaSecs);
	}

	protected override Effect OnBeginDraw(int stage)
	{
		if(Target == null)
			return null;
		Effect eff = effect;
		if(stage == GestaltGraphicsExpansion.RENDERSTAGE_GUIDING_BARS) {
			return null;
		} else if(stage == GestaltGraphicsExpansion.RENDERSTAGE_SOLID_GEOMETRY) {
			// The technique name comes from the block quality level, with "_TanIn" added when
			// tangents are included in the vertex buffer.
			String tech = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
			eff.CurrentTechnique = eff.Techniques[tech +
				(GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];
			eff.Parameters["COLORTEX"].SetValue(metalColorMap);
			eff.Parameters["NORMALSTEX"].SetValue(metalNormalMap);
		} else if(stage == GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE) {
			eff.CurrentTechnique = eff.Techniques["Technique_ZPre"];
		} else if(stage == GestaltGraphicsExpansion.RENDERSTAGE_LIGHT) {
			// The cable and bulb quads are built in world space, so they use the billboard effect
			// without a world matrix. The cable is drawn black, and the bulb uses the light's
			// color.
			eff = billboardEffect;
			eff.Parameters["BILLBOARDTEX"].SetValue(cableMap);
			eff.Parameters["COLOR"].SetValue(Vector3.Zero);
			EffectParameters.SetupStandardEffectParameters_NoWorld(eff);
			return eff;
		} else if(stage == GestaltGraphicsExpansion.RENDERSTAGE_OPAQUE_PARTICLES) {
			eff = billboardEffect;
			eff.Parameters["BILLBOARDTEX"].SetValue(bulbMap);
			eff.Parameters["COLOR"].SetValue(Target.Color);
			EffectParameters.SetupStandardEffectParameters_NoWorld(eff);
			return eff;
		}
		EffectParameters.SetupStandardEffectParameters(eff, this.Transform);
		return eff;
	}

	protected override void DrawGeometry(int stage, EffectPass pass)
	{
		GraphicsDevice device = GameManager.Renderer.GraphicsDevice;
		if (
			stage == GestaltGraphicsExpansion.RENDERSTAGE_SOLID_GEOMETRY || 
			stage == GestaltGraphicsExpansion.RENDERSTAGE_SOLID_ZPRE ) {
			if (meshComp != null) {
				device.RasterizerState = RasterizerState.CullNone;
				meshComp.DrawGeometry(stage, pass);
			}
		} else {
			Vector3 targetPos = TargetPos;
			Vector3 spotPos = Position;
			if(stage == GestaltGraphicsExpansion.RENDERSTAGE_LIGHT) {
				// Up points toward the anchor, so the cable starts 0.05 from the light's centre.
				// That point lies inside the bulb quad, which reaches 0.06. The quad is 0.012 wide
				// along the camera's right vector.
				targetPos += orient.Up * BULB_BILLBOARD_WIDTH;
				Vector3 rightRay = CameraStrategy.Right;
				verts[0].Position = targetPos - rightRay * CABLE_BILLBOARD_WIDTH;
				verts[1].Position = targetPos + rightRay * CABLE_BILLBOARD_WIDTH;
				verts[2].Position = spotPos + rightRay * CABLE_BILLBOARD_WIDTH;
				verts[3].Position = spotPos - rightRay * CABLE_BILLBOARD_WIDTH;
				device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts, 0, 4, ArbitraryQuad.indices, 0, 2);
			} else if(stage == GestaltGraphicsExpansion.RENDERSTAGE_OPAQUE_PARTICLES) {
				Vector3 up = orient.Up * BULB_BILLBOARD_WIDTH * 1.2f;
				Vector3 rightRay = CameraStrategy.Right;
				// The bulb quad is centered on the light and measures 0.1 wide by 0.12 tall.
				verts[0].Position = targetPos - up - rightRay * BULB_BILLBOARD_WIDTH;
				verts[1].Position = targetPos - up + rightRay * BULB_BILLBOARD_WIDTH;
				verts[2].Position = targetPos + up + rightRay * BULB_BILLBOARD_WIDTH;
				verts[3].Position = targetPos + up - rightRay * BULB_BILLBOARD_WIDTH;
				device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts, 0, 4, ArbitraryQuad.indices, 0, 2);
			}
		}
	}
}
}
