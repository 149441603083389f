/*
 * Camera contract: view and projection matrices with their inverses, position and basis vectors, a
 * culling frustum, projection parameters, a call to rebuild the projection and an XZ world matrix.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public interface ICamera
	{
		Matrix View { get; }
		Matrix Projection { get; }
		Matrix ViewProjection { get; }
		Matrix ViewProjectionInverse { get; }
		Matrix ViewInverse { get; }
		Matrix ProjectionInverse { get; }
		Vector3 Position { get; }
		Vector3 LookDirection { get; }
		Vector3 Right { get; }
		Vector3 Target { get; }
		Vector3 Up { get; }
		BoundingFrustum CullFrustum { get; }
		float NearPlane { get; }
		float FieldOfView { get; }
		float FarPlane { get; }
		float Aspect { get; }
		void UpdateProjectionMatrix();

		Matrix GetCameraXZ_World();

		CameraManager.CameraStrategyType CamStrategy { get; }

	}
}
