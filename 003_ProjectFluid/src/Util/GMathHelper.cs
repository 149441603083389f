using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Angle math for the free cameras and the particle emitters. Angles are in turns (1 = 360°):
    /// X is the pitch about the X axis and Y the yaw about the Y axis, applied to Vector3.Forward
    /// as CreateRotationX(X * 2π) * CreateRotationY(Y * 2π), as the cameras build their view.
    /// </summary>
    public static class GMathHelper
    {
        public static Vector3 CalculateAnglesFromDirection(Vector3 direction)
        {
            direction.Normalize();
            float pitch = (float)Math.Asin(MathHelper.Clamp(direction.Y, -1f, 1f));
            float yaw = (float)Math.Atan2(-direction.X, -direction.Z);
            return new Vector3(pitch / MathHelper.TwoPi, yaw / MathHelper.TwoPi, 0f);
        }

        public static Vector3 CalculateDirectionFromAngles(float pitch, float yaw)
        {
            Matrix rotation = Matrix.CreateRotationX(pitch * MathHelper.TwoPi) * Matrix.CreateRotationY(yaw * MathHelper.TwoPi);
            return Vector3.TransformNormal(Vector3.Forward, rotation);
        }

        /// <summary>
        /// Signed distance of point from the plane through planePoint with the unit normal
        /// planeNormal; positive on the side the normal points to.
        /// </summary>
        public static float CalculateDistancePointPlane(Vector3 point, Vector3 planeNormal, Vector3 planePoint)
        {
            return Vector3.Dot(point - planePoint, planeNormal);
        }
    }
}
