using System;
using Microsoft.Xna.Framework;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Trampoline block: a solid block with its own bouncy body. Bodies that hit one of its faces
    /// are thrown back off that face with Bounciness times their speed into it, then scaled per
    /// axis by BounceVelocityFactor.
    /// </summary>
    public class BouncyBlockEntity : SolidBlockEntity
    {
        public readonly float Bounciness;
        public readonly Vector3 BounceVelocityFactor;

        private readonly StaticBodyComp bodyComp;

        protected override bool _isStatic { get { return false; } }

        public BouncyBlockEntity(Vector3 pos, FluidScene scene, short blockID, float bounciness, Vector3 bounceVelocityFactor)
            : base(pos, scene, blockID)
        {
            Bounciness = bounciness;
            BounceVelocityFactor = bounceVelocityFactor;
            bodyComp = new StaticBodyComp(this, Vector3.Zero,
                new BoxShape(JitterConvert.Convert(new Vector3(GameConstants.BlockSize))), GameConstants.MATERIAL_BOUNCYBLOCK_SURFACE);
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            bodyComp.Initialize();
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }

        /// <summary>
        /// Bounces the bodies that touched the block during the step. The face is the dominant
        /// axis from the block center to the body, so only speed into that face is reflected.
        /// </summary>
        public override void PostPhysics(float deltaSec)
        {
            base.PostPhysics(deltaSec);
            lock (collisionBuffer)
            {
                for (int i = 0; i < collisionCount; i++)
                {
                    RigidBody other = collisionBuffer[i].OtherBody == bodyComp.Body ? collisionBuffer[i].OwnBody : collisionBuffer[i].OtherBody;
                    if (other == null || other.IsStatic) continue;

                    Vector3 d = JitterConvert.Convert(other.Position) - Center;
                    Vector3 face;
                    if (Math.Abs(d.X) >= Math.Abs(d.Y) && Math.Abs(d.X) >= Math.Abs(d.Z)) face = new Vector3(Math.Sign(d.X), 0, 0);
                    else if (Math.Abs(d.Y) >= Math.Abs(d.Z)) face = new Vector3(0, Math.Sign(d.Y), 0);
                    else face = new Vector3(0, 0, Math.Sign(d.Z));

                    Vector3 v = JitterConvert.Convert(other.LinearVelocity);
                    float into = Vector3.Dot(v, face);
                    if (into >= 0f) continue;

                    v -= (1f + Bounciness) * into * face;
                    other.LinearVelocity = JitterConvert.Convert(v * BounceVelocityFactor);
                }
            }
        }
    }
}
