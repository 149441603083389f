/*
 * Draws a camera-facing beam from the weapon anchor to one targeted shot entity, and plays a beam
 * sound while it is on. SetCurrentShot chooses the target and starts a short fade-in. Update
 * drives the sound and works out the anchor point on the shot. Draw eases the beam strength toward
 * a full or a dying level, then DrawSingle passes both ends, the widths and the time to the Laser
 * effect over a fixed strip of quads. Update reads the strength that the previous Draw left
 * behind, so the pitch trails the picture by one frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Sounds;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class Laser
    {
        // strength of the laser going through mixtures on index 50 (not necesarily the last mixture)
        private const float fullLaserStrength = 0.04f;

        // strength of the of laser on mixture ZERO (dying mix)
        private const float dyingLaserStrength = 0.001f;

        // laser strength Range (difference between full and dying Strength
        private const float laserStrengthRange = 0.039f;

        /// <summary>
        /// Inverse of the strength range, about 25.64, so a strength times this lands near 0 to 1
        /// (0.001 gives about 0.026, 0.04 gives about 1.026) in Update's pitch formula.
        /// </summary>
        private const float pitchRange = 1.0f / laserStrengthRange;

        /// <summary>
        /// Number of segments in which the beam is divided to determine the vertices.
        /// </summary>
        private const int COUNT_SEGMENTS = 50;

        private readonly Effect effect_;
        private readonly Texture texture_;
        private readonly VertexBuffer vb_;
        private readonly IndexBuffer ib_;
        /// <summary>
        /// The entity the beam points at; null means the laser is idle, Update mutes the sound and
        /// Draw renders nothing.
        /// </summary>
        private ShotFluidEntity shot_;
        /// <summary>
        /// The beam's start point, set only through SetWeaponAnchorPos and also sent to the shader
        /// as ANCHOR_POINT.
        /// </summary>
        private Vector3 weaponAnchorPos_;
        /// <summary>
        /// Recomputed on every Update from the shot's center, its scale and the camera; DrawSingle
        /// uses it as the far end.
        /// </summary>
        private Vector3 shotAnchorPos_;
        private float time_;

        private SoundEmitter beamSound;
        /// <summary>
        /// Far-end blend point for the shader; seeded with the shot center when a shot is accepted,
        /// then replaced by the gravy gun target point whenever the scene has one, otherwise it
        /// keeps its last value.
        /// </summary>
        private Vector3 lastGravyTargetPoint;

        private bool currentlyFiring_;
        public bool currentlyFiring { 
            get { return currentlyFiring_; } 
            private set { currentlyFiring_ = value; } }

        /// <summary>
        /// True only while the laser is marked as firing and the given shot is the current target.
        /// </summary>
        public bool currentlyFiringAt(ShotFluidEntity shot)
        {
            return currentlyFiring && shot_ == shot;
        }


        private const float STIFFNESS = 0.1f;
        /// <summary>
        /// Multiplier from SetCurrentShot, applied to the eased strength at draw time.
        /// </summary>
        private float strengthFactor = 1;

        private const float pitchMulti = 0.3f;
	    private const float interpolateSpeed = 1.0f; 

        private float START_TIME = 0.3f;
        /// <summary>
        /// Seconds of fade-in left; set to START_TIME when a shot is accepted, counted down in
        /// Update, and negative when no fade-in is running.
        /// </summary>
        private float fadeinTTL = -1;
        private float currentLaserStrength = fullLaserStrength;

        /// <summary>
        /// Builds a static strip of 50 quads whose positions stay at zero; only the texture
        /// coordinates vary, v stepping by 0.02 per segment along the beam (segment 3 spans 0.06 to
        /// 0.08) and u being 0 or 1 across it. The shape therefore comes from the effect parameters
        /// set in DrawSingle. This gives 200 vertices and 300 indices, which fit 16-bit indices.
        /// </summary>
        public Laser()
        {
            currentlyFiring = false;
            this.effect_ = GameManager.EffectManager.Get("Laser");
            this.texture_ = GameManager.TextureManager.LoadNoAsync<Texture2D>("lasertex", null);
            this.effect_.Parameters["LASERTEX"].SetValue(texture_);
            
            VertexPositionTexture[] vertices = new VertexPositionTexture[4 * COUNT_SEGMENTS];
            ushort[] indices = new ushort[6 * COUNT_SEGMENTS];
            for (int i = 0; i < COUNT_SEGMENTS; i++)
            {
                float start = (float)i / COUNT_SEGMENTS;
                float end = (float)(i + 1) / COUNT_SEGMENTS;
                vertices[i * 4] = new VertexPositionTexture(Vector3.Zero, new Vector2(0, start));
                vertices[i * 4 + 1] = new VertexPositionTexture(Vector3.Zero, new Vector2(1, start));
                vertices[i * 4 + 2] = new VertexPositionTexture(Vector3.Zero, new Vector2(1, end));
                vertices[i * 4 + 3] = new VertexPositionTexture(Vector3.Zero, new Vector2(0, end));

                // Two triangles per quad, (0,1,2) and (2,3,0), counted from the quad's first
                // vertex.
                indices[i * 6] = (ushort)(i * 4);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                indices[i * 6 + 3] = (ushort)(i * 4 + 2);
                indices[i * 6 + 4] = (ushort)(i * 4 + 3);
                indices[i * 6 + 5] = (ushort)(i * 4);
            }

            var device = GameManager.Renderer.GraphicsDevice;
            this.vb_ = new VertexBuffer(device, VertexPositionTexture.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            this.vb_.SetData(vertices);
            this.ib_ = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            this.ib_.SetData(indices);

            beamSound = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.BeamWeapon, GameManager.Scene.CurrentPlayer.Position
                , Vector3.Forward, Vector3.Up, false);

            GameManager.SoundManager.AddSound(beamSound);
            beamSound.Volume = 1.0f;
            beamSound.ForceUpdate = true;
        }

        /// <summary>
        /// Passing the same shot only updates the strength factor and does not restart the fade-in.
        /// Null clears the target. A different shot is taken only if the laser never targeted it
        /// before, or while the scene runs time in reverse; otherwise the old target stays but
        /// still gets the new strength factor.
        /// </summary>
        public void SetCurrentShot(ShotFluidEntity shot, float strength)
        {
            if (shot == shot_)
            {
                this.strengthFactor = strength;
                return;
            }

            if (shot == null)
                shot_ = null;
            else if (!shot.HasBeenTargetedByLaser || (GameManager.Scene != null && GameManager.Scene.TimeReverse))
            {
                shot_ = shot;
                this.lastGravyTargetPoint = shot_.Center;
                // Accepting a shot restarts the 0.3-second fade-in and marks the shot, so
                // returning to it later is refused unless time runs backwards.
                fadeinTTL = START_TIME;
                shot_.HasBeenTargetedByLaser = true;
            }

            

            this.strengthFactor = strength;
        }

        public bool HasCurrentShot()
        {
            return shot_ != null;
        }

        public void SetWeaponAnchorPos(Vector3 weaponAnchorPos)
        {
            weaponAnchorPos_ = weaponAnchorPos;
        }

        public void Update(float dt)
        {
            if (shot_ == null)
            {
                beamSound.Volume = 0f;
                currentlyFiring = false;
                return;
            }

            if (!beamSound.IsStarted)
            {
                beamSound.Start();
            }

            this.currentlyFiring = true;
            
            beamSound.Volume = 1.0f;
            beamSound.SetOrientation(dt, GameManager.Scene.CurrentPlayer.Position, Vector3.Forward, Vector3.Up);
            
            const float speed = 0.2f;

            // At full strength 0.04, range is 25.64*0.04-0.001, about 1.025, and offset is about
            // -0.025. At dying strength 0.001, range is about 0.025 and offset about 0.975. The
            // pitch below is 0.06 times bubbleMoveSpeed minus offset, so a dying beam sounds about
            // one unit lower.
            float range = pitchRange * currentLaserStrength - dyingLaserStrength;
            float offset = (1.0f - range);   
            var shotAcceleration = speed * shot_.bubbleMoveSpeed;
            
            beamSound.Pitch = shotAcceleration * pitchMulti - offset;
            
            if (fadeinTTL >= 0)
                fadeinTTL -= dt;

            // A point on the shot's surface facing the camera: the center plus Scale along the
            // unit direction toward the camera.
            var center = shot_.Center;
            var point = GameManager.Camera.Position - center;
            point.Normalize();
            shotAnchorPos_ = center + (shot_.Scale) * point;

            // The point is then pulled 30% of the remaining way toward the camera, reusing the 0.3
            // of pitchMulti.
            shotAnchorPos_ = shotAnchorPos_ + (GameManager.Camera.Position - shotAnchorPos_) * pitchMulti;
        }

        public void Draw(float dt)
        {
            // Nothing is drawn without a current shot.
            if (shot_ == null)
                return;

            // Strength is eased here, once per drawn frame, so its rate follows draw calls rather
            // than Update calls.
            time_ += dt;
            currentLaserStrength = interpolateLaser(dt);
            // The fourth argument, strength times the factor, becomes the half-width in
            // DrawSingle; the constant 1.2 is what the shader receives as STRENGTH.
            DrawSingle(weaponAnchorPos_, shotAnchorPos_, 1.2f, currentLaserStrength * strengthFactor);
        }

        /* interpolate Laser */
        private float interpolateLaser(float dt)
        {
	        // A shot on non-accepting ground eases the beam toward the dying strength; any other
	        // shot eases it toward full strength.
	        bool nonAccepting = shot_.IsOnNonAccepting;
            if (nonAccepting)
            {
                return interpolateLaser(currentLaserStrength, dyingLaserStrength, dt);
            }
            else
            {
                return interpolateLaser(currentLaserStrength, fullLaserStrength, dt);
            }
        }

        /// <summary>
        /// Moves the value by dt times the remaining gap, an exponential approach. From 0.04 toward
        /// 0.001 with dt 0.016, the gap of 0.039 shrinks by 0.000624, giving about 0.03938. For dt
        /// below 1 it never passes the target, and equal values come back unchanged.
        /// </summary>
        private float interpolateLaser(float currentLaserStrength, float targetLaserStrength, float dt)
        {
            // determine how far we are from the target strength
            float range = Math.Abs( currentLaserStrength - targetLaserStrength);

            // determine interpolation acceleration
            float acceleratedTime = dt * range;

            // interpolate
            if (currentLaserStrength > targetLaserStrength)
            {
                return currentLaserStrength - acceleratedTime;
            }
            else
            {
                return currentLaserStrength + acceleratedTime;
            }
        }

        /// <summary>
        /// Makes the beam face the camera: at each end the half-width vector is perpendicular to
        /// both the beam and the view ray to that end, then normalized and scaled by thickness.
        /// Both widths use the full-length beam, computed before the fade-in shortens the far end.
        /// </summary>
        private void DrawSingle(Vector3 centerA, Vector3 centerB, float strength, float thickness)
        {
            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect_);

            var cam = GameManager.Camera.Position;
            var beamDir = centerA - centerB;
            var camToA = centerA - cam;
            var halfWidthA = Vector3.Cross(camToA, beamDir);
            halfWidthA.Normalize();
            halfWidthA *= thickness;
            var camToB = centerB - cam;
            var halfWidthB = Vector3.Cross(camToB, beamDir);
            halfWidthB.Normalize();
            halfWidthB *= thickness;
            
            // While the fade-in runs, the far end grows from the weapon anchor toward the shot.
            if (fadeinTTL >= 0)
                centerB = Vector3.Lerp(centerA, centerB, 1.0f - fadeinTTL / START_TIME);

            effect_.Parameters["A_DIAG"].SetValue(halfWidthA);
            effect_.Parameters["B_DIAG"].SetValue(halfWidthB);

            effect_.Parameters["A_POS"].SetValue(centerA);
            effect_.Parameters["B_POS"].SetValue(centerB);
            effect_.Parameters["STIFFNESS"].SetValue(STIFFNESS);

            effect_.Parameters["ANCHOR_POINT"].SetValue(weaponAnchorPos_);

            if (GameManager.Scene.GravyGunTarget != null)
            {
                this.lastGravyTargetPoint = GameManager.Scene.GravyGunTargetPoint.Convert();
            }

            effect_.Parameters["B_POS_BLEND"].SetValue(lastGravyTargetPoint);
            effect_.Parameters["TIME"].SetValue(time_);
            effect_.Parameters["STRENGTH"].SetValue(strength);
            effect_.CurrentTechnique = this.effect_.Techniques["Technique_Normal"];
            // Applied after all parameters are set, so this draw uses the values above.
            effect_.CurrentTechnique.Passes[0].Apply();

            var device = GameManager.Renderer.GraphicsDevice;
            device.Indices = ib_;
            device.SetVertexBuffer(vb_);
            // Draws 100 triangles, two per segment, across all 200 vertices.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vb_.VertexCount, 0, COUNT_SEGMENTS * 2);
        }
    }
}
