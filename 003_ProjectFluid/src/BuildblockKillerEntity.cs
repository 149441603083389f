/*
 * Kills magic build blocks in a box region when they reach a selected state. On each state update
 * it collects MagicBuildBlock entities within a radius of its center into a shared list. Before
 * physics it kills each block whose bounding box intersects its own box and whose state is
 * DynamicFragmentedFree or DynamicFragmentedBonded, when the tile's KillWhenDynFree or
 * KillWhenDynBond flag allows it. UpdateState and PrePhysics both lock that list. The entity
 * reports EntityType.Centering, needs updates and causes no collisions.
 */
using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace ProjectFluid
{
	/// <summary>
	/// This entities checks a volume for magic buildblocks. If 
	/// the blocks are in the given state they get killed.
	/// </summary>
	public class BuildblockKillerEntity : OrientedEntity
	{

		protected override EntityType _type
		{
			get { return EntityType.Centering; }
		}

		protected override bool _isCollidableBodyParent
		{
			get { return false; }
		}

		protected override bool _isStatic
		{
			get { return false; }
		}

		protected override bool _causesCollisions
		{
			get { return false; }
		}

		protected override bool _needUpdate
		{
			get { return true; }
		}

		private const float BOUNCY_PUSH_ACC = 4.5f;
		private const float BOUNCY_PUSH_Round_ACC = 2.4f;

		private const float NERVOSITY_TIME = 1.0f;
		float areaSize;
		BoundingBox boundingBox;

		/// <summary>
		/// Written by UpdateState and read by PrePhysics, both under a lock on this list.
		/// </summary>
		readonly List<Entity> entsInRange = new List<Entity>();

		public override BoundingBox BoundingBox
		{
			get { return boundingBox; }
		}

		Vector3 _center;
		public override Vector3 Center
		{
			get
			{
				return _center;
			}
		}

		BuildblockKillerTile entityParameters;

		public BuildblockKillerEntity(Vector3 pos, FluidScene scene, BuildblockKillerTile entityParameters)
			: base(pos, scene)
		{
			// Adds half a block size on every axis, placing the center in the middle of the block
			// at pos.
			_center = pos + new Vector3(GameConstants.HalfBlockSize * 1);
			this.entityParameters = entityParameters;
			// The length of the area diagonal is the search radius, so the sphere query covers the
			// whole box before the exact box test.
			areaSize = entityParameters.AreaSize.ToVector3().Length();
			// The box runs from the center to center + AreaSize, so it extends only along the
			// positive axes and does not surround the center.
			boundingBox = new BoundingBox(_center, _center + entityParameters.AreaSize.ToVector3());
		}

		public override void InitializeEntity()
		{
			base.InitializeEntity();

			// Drops any entities kept from an earlier run before the first query.
			entsInRange.Clear();
		}

		public override void InitializePhysics()
		{
			base.InitializePhysics();
		}

		public override void DisposeEntity()
		{
			base.DisposeEntity();
		}

		public override void UpdateVisualization(float deltaSecs)
		{
			base.UpdateVisualization(deltaSecs);
		}



		/// <summary>
		/// fill with frequently updated common state vaiables
		/// </summary>
		public override void UpdateState(float deltaSec)
		{
			base.UpdateState(deltaSec);

			lock (entsInRange)
			{
				// The query fills the list passed in; the lock keeps PrePhysics from iterating it
				// while it is refilled.
				GameManager.Scene.GetDynamicEntitiesInRadius(entsInRange, this.Center, areaSize, EntityType.MagicBuildBlock);
			}
		}

		public override void PrePhysics(float deltaSec)
		{
			base.PrePhysics(deltaSec);

			lock (entsInRange)
			{

				for (int i = 0; i < entsInRange.Count; i++)
				{
					var ent = entsInRange[i];

					// The list is typed as Entity, so the type check guards the cast below; the
					// box test is what decides which nearby blocks count.
					if (ent is MagicBuildBlockEntity && this.boundingBox.Intersects(ent.BoundingBox))
					{
						var mbb = ent as MagicBuildBlockEntity;
						// A block dies only in a state whose matching tile flag is set; blocks in
						// any other state are left alone.
						if (
							(mbb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedFree && entityParameters.KillWhenDynFree)
						 || (mbb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedBonded && entityParameters.KillWhenDynBond)
						)
						{
							mbb.Kill();
						}
					}

				}
			}
		}




	}
}
