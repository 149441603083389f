/*
 * Interfaces for entities with a Jitter rigid body, for owned components with Initialize and
 * Update, and for creators that build entities for a scene within shape bounds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Jitter.Dynamics;

namespace ProjectFluid
{
	public interface IDynBodyEntity
	{
		RigidBody Body { get; }
	}

	public interface IEntityComponent
	{
		void Initialize();

		void Update(float deltaSecs);

		Entity Owner { get; }
	}

	public interface IEntityCreator
	{
		List<Entity> CreateEntity(FluidScene scene);

		Vector3 Position { get; }

		Vector3 ShapeMin { get; }

		Vector3 ShapeMax { get; }
	}
}
