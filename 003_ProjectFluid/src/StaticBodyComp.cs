/*
 * Keeps one static Jitter rigid body for an oriented owner, placed at the owner's center plus an
 * offset in the scene's physics system. Callers only set request flags, and PrePhysics acts on
 * them. It creates the body when enabled and missing, removes it when disabled, rebuilds it on a
 * reset request, or puts the stored shape and material onto the existing body. Both flags start
 * set, so the first enabled PrePhysics builds the body.
 */
using System;
using System.Text;
using ProjectFluid.Util;
using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Provides a static rigid body into a scene
    /// </summary>
    public class StaticBodyComp : IEntityComponent
    {
        Vector3 relativePos;
        Shape collShape;
        Material collShapeMat;

        bool requestEnable;
        /// <summary>
        /// Starts true so the first enabled PrePhysics builds a body even without a request.
        /// </summary>
        bool resetBodyRequested = true;
        bool updateCollSkinRequested = true;

        RigidBody _Body;
        public RigidBody Body
        {
            get { return _Body; }
            private set { _Body = value; }
        }
        public Entity Owner
        {
            get { return OrientedOwner; }
        }
        OrientedEntity _OrientedOwner;
        public OrientedEntity OrientedOwner
        {
            get
            {
                return _OrientedOwner;
            }
            private set
            {
                _OrientedOwner = value;
            }
        }

        public StaticBodyComp(OrientedEntity _Owner, Vector3 relativePos, Shape collShape, Material collShapeMat)
        {
            this.OrientedOwner = _Owner;
            this.relativePos = relativePos;
            this.collShape = collShape;
            this.collShapeMat = collShapeMat;
            requestEnable = true;
        }

        public void Initialize()
        { }

        public void Update(float deltaSecs)
        {
        }

        public void PrePhysics(float deltaSec)
        {
            // A missing body while enabled counts as a reset request.
            if (requestEnable && Body == null)
            {
                resetBodyRequested = true;
            }
            else if (!requestEnable && Body != null)
            {
                if (Body != null)
                {
                    GameManager.Scene.PhysicsSystem.RemoveBody(Body);
                }
                Body = null;
                return;
            }
            else if (!requestEnable && Body == null)
            {
                return;
            }

            // Only the enabled case gets here. A reset wins over a skin update and clears both
            // flags, since a new body already uses the current shape and material.
            if (resetBodyRequested || (updateCollSkinRequested && Body == null))
            {
                ResetBody();
                resetBodyRequested = false;
                updateCollSkinRequested = false;
            }
            else if (updateCollSkinRequested)
            {
                UpdateCollSkin();
                updateCollSkinRequested = false;
            }
        }

        public void RequestEnabledStatusChange(bool b)
        {
            requestEnable = b;
        }

        public void RequestResetBody()
        {
            resetBodyRequested = true;
        }

        private void ResetBody()
        {
            if (Body != null)
            {
                GameManager.Scene.PhysicsSystem.RemoveBody(Body);
            }
            // The cast throws if the owner does not implement ICollidableBodyParent.
            Body = new RigidBody(collShape, collShapeMat, (ICollidableBodyParent)Owner);
            // Position is taken only here, so later moves of the owner do not move the body until
            // a reset is requested.
            Body.Position = JitterConvert.Convert(Owner.Center + relativePos);
            Body.IsStatic = true;
            GameManager.Scene.PhysicsSystem.AddBody(Body);
        }

        public void RequestUpdateCollSkin()
        {
            updateCollSkinRequested = true;
        }

        private void UpdateCollSkin()
        {
            if (Body == null)
            {
                ResetBody();
            }
            else
            {
                // Changes shape and material in place without removing the body from the physics
                // system.
                Body.Shape = collShape;
                Body.Material = collShapeMat;
            }
        }
    }
}
