/*
 * Defines a flat, scaled field that kills players touching it and draws a plane behind glass,
 * which samples the refraction source texture through a scrolling UV offset. The constructor turns
 * the field's size by the direction matrix and uses the result for both the axis-aligned bounding
 * box and a static Jitter box body. InitializeEntity builds the shared static plane mesh once and
 * initializes the body. PrePhysics and UpdateVisualization pass each frame on to the body
 * component, and UpdateVisualization also advances the scroll offset. UpdateState checks the
 * frame's collisions for player bodies.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;
using ProjectFluid.Util;

namespace ProjectFluid {
public class EnergyFieldEntity: OrientedEntity {
	public const int DRAWORDER = 1001;

	private readonly BoundingBox boundingBox;

	public readonly float ScaleX;
	public readonly float ScaleY;
	public readonly Direction Dir;

	private StaticBodyComp bodyComp;

	private float moveSpeed;
	private Vector2 distortionDirection;
	public Vector2 UVOffset {get;private set;}
	private float absTime;
	private static VertexBuffer verts;
	private static IndexBuffer indices;

	protected override EntityType _type{get{return EntityType.None;}}
	protected override bool _needUpdate{get{return true;}}
	protected override bool _isStatic{get{return false;}}
	protected override bool _isCollidableBodyParent{get{return false;}}

	/// <summary>
	/// Scales the plane by ScaleX along X and ScaleY along Z before rotating it, then writes the
	/// position straight into the translation row. The result is scale, then orientation, then
	/// translation.
	/// </summary>
	public override Matrix Transform {
		get {
			Matrix t = Matrix.Identity;
			t.M11 = ScaleX;
			t.M33 = ScaleY;
			t *= Orientation;
			Vector3 pos = this.Position;
			t.M41 = pos.X;
			t.M42 = pos.Y;
			t.M43 = pos.Z;
			return t;
		}
	}

	public override BoundingBox BoundingBox {
		get {
			return boundingBox;
		}
	}

	protected override bool _causesCollisions{get{return true;}}

	public float EffectMovementSpeed {
		get {
			return moveSpeed;
		}
		set {
			moveSpeed = value;
		}
	}

	public EnergyFieldEntity(Vector3 pos, FluidScene scene, float _ScaleX, float _ScaleY, Direction _Dir = Direction.UP):
	base(pos, scene, GameManager.EffectManager.Get("EnergyField"), 1, null) {
		
		Vector3 size = new Vector3(_ScaleX, .4f, _ScaleY);
		Orientation = GeoUtils.DirectionMatrix(_Dir);
		// Turning the size can make some of its components negative. That is why the bounding box
		// below takes Min and Max of pos and pos + size: a turned size of (-2, .4, 3) gives a box
		// from pos.X - 2 to pos.X on X.
		size = Vector3.TransformNormal(size, Orientation);

		moveSpeed = .2f;
		boundingBox = new BoundingBox(Vector3.Min(pos, pos + size), Vector3.Max(pos, pos + size));
		ActiveRenderStages = GestaltGraphicsExpansion.RENDERSTAGE_BEHIND_GLASS;
		distortionDirection = GeoUtils.RandomVec2();
		bodyComp = new StaticBodyComp(this, pos, new BoxShape(JitterConvert.Convert(size)), GameConstants.MATERIAL_BLOCK_SURFACE);
		Dir = _Dir;
		ScaleX = _ScaleX;
		ScaleY = _ScaleY;
	}

	protected override void DrawGeometry(int stage, EffectPass pass)
	{
		GraphicsDevice device = GameManager.GraphicsDevice;
		device.SetVertexBuffer(verts);
		device.Indices = indices;
		// Draws the whole shared plane as a triangle list, with one triangle for every three
		// indices.
		device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, verts.VertexCount, 0, indices.IndexCount / 3);
		GameManager.Renderer.PushDrawCall();
	}

	public override void PrePhysics(float deltaSec)
	{
		base.PrePhysics(deltaSec);
		bodyComp.PrePhysics(deltaSec);
	}

	protected override Effect OnBeginDraw(int stage)
	{
		Effect eff = effect;
		if(stage == GestaltGraphicsExpansion.RENDERSTAGE_BEHIND_GLASS) {
			RenderTarget2D sceneTex = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
			eff.Parameters["SCENETEX"].SetValue(sceneTex);
			eff.Parameters["UV_OFFSET"].SetValue(UVOffset);
		}
		EffectParameters.SetupStandardEffectParameters(eff, this.Transform);
		return eff;
	}

	public override void UpdateState(float deltaSec)
	{
		base.UpdateState(deltaSec);
		for(int i = 0, cnt = CollisionCount; i < cnt; i++) {
			EntityCollision col = Collisions[i];
			// Bit 4 of the other body's parent tag marks a player, and the cast relies on every
			// such parent being a PlayerEntity. Each matching collision logs a message and,
			// outside god mode, calls Die, so several contacts in one frame lead to several calls.
			if((col.OtherBody.Parent.CollidableBodyTag & 4) != 0) {
				PlayerEntity player = (PlayerEntity)col.OtherBody.Parent;
				GameManager.Logger.LogInformation("kill player in energy field");
				if(!GameManager.SystemSettings.GodMode) {
						player.HealthController.Die();
					}
			}
		}
	}

	public override void InitializeEntity()
	{
		base.InitializeEntity();
		// verts and indices are static and shared by every instance, so only the first instance to
		// initialize builds them.
		if(verts == null) {
			CreateMesh();
		}
		bodyComp.Initialize();
	}

	public override void UpdateVisualization(float deltaSec)
	{
		base.UpdateVisualization(deltaSec);
		absTime += deltaSec;
		// The offset grows linearly with time. With the default speed of 0.2 and a direction of
		// (1, 0), the offset after 5 seconds is (1, 0).
		UVOffset = absTime * distortionDirection * moveSpeed;
		bodyComp.Update(deltaSec);
	}

	protected static void CreateMesh() {
		GeoUtils.CreatePlane(out verts, out indices);
	}
}
}
