/*
 * Fades a textured spot light in and out through a four-state cycle and returns that light as its
 * only child entity. Run starts a fade from the current brightness, so a reversal in mid-fade
 * continues smoothly rather than jumping. UpdateVisualization counts the fade timer and, when
 * StayOn is false, the running timer down. It then moves the state on and rescales the light
 * through ApplyFade on every frame. The brightness at fade 1 comes from fullIntensity and
 * fullShaftIntensity, which Run may capture from the light itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Slide projector: a spot light that projects the image ImageTable[ImageID]. Run fades it on
    /// or off over the given time; unless StayOn is set it switches itself off again after
    /// RunningTime. The menu and the credits show their slides through it.
    /// </summary>
    public class ProjectorEntity : OrientedEntity
    {
        public const int DRAWORDER = 919;
        /// <summary>
        /// Sizes ImageTable, so valid image IDs run from 0 to 39.
        /// </summary>
        public const int IMAGE_COUNT = 40;
        public const float LIGHT_INTENSITY = 1.0f;
        public const float LIGHT_SPECULAR_INTENSITY = 0.3f;
        public const float LIGHT_SHAFT_INTENSITY = 0.1f;
        public const float LIGHT_RANGE = 12.0f;
        public static readonly Vector3 LIGHT_COLOR = new Vector3(1.0f, 0.95f, 0.85f);
        public static readonly Vector3 LIGHT_ATTENUATION = new Vector3(0f, 0.15f, 0.02f);
        /// <summary> Inner and outer cone angle of the projection </summary>
        public static readonly Vector2 LIGHT_ANGLES = new Vector2(MathHelper.ToRadians(18f), MathHelper.ToRadians(22f));
        /// <summary>
        /// Offset from pos at which the child spot light is placed.
        /// </summary>
        public static readonly Vector3 LIGHT_OFFSET = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Cycles Off → TurningOn → On → TurningOff → Off; Run can also turn a fading projector
        /// around in either direction.
        /// </summary>
        public enum ProjectorState { Off, TurningOn, On, TurningOff }

        /// <summary> Texture of every image ID </summary>
        public static readonly string[] ImageTable = CreateImageTable();
        /// <summary> Images shown in the menu and the credits, loaded ahead at the splash </summary>
        public static readonly int[] HotImageIDs = new int[] { 0, 1, 2, 3, 4, 5, 15, 36 };

        /// <summary>
        /// The only child entity; ApplyFade rewrites its Intensity and ShaftIntensity on every
        /// visual update.
        /// </summary>
        public readonly SpotLightEntity light;
        public readonly bool StayOn;
        /// <summary>
        /// Seconds spent in On before the projector fades itself out; read only when StayOn is
        /// false.
        /// </summary>
        public readonly float RunningTime;

        public ProjectorState State { get; private set; }
        public int ImageID { get; private set; }

        private readonly BoundingBox boundingBox;
        private readonly Entity[] children;
        /// <summary>
        /// Light intensity at fade 1; Run may replace it with the intensity the light has when it
        /// is switched on.
        /// </summary>
        private float fullIntensity = LIGHT_INTENSITY;
        private float fullShaftIntensity;
        /// <summary>
        /// Length of the latest Run fade; the automatic switch-off reuses it, so with the default
        /// of 0 that switch-off is instant.
        /// </summary>
        private float transitionTime;
        /// <summary>
        /// Seconds left in the current fade; CurrentFade divides it by transitionTime.
        /// </summary>
        private float transitionTTL;
        /// <summary>
        /// Seconds left in On before the automatic fade-out; it restarts each time On is reached.
        /// </summary>
        private float runningTTL;

        protected override EntityType _type { get { return EntityType.Projector; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        private static string[] CreateImageTable()
        {
            string[] table = new string[IMAGE_COUNT];
            for (int i = 0; i < IMAGE_COUNT; i++)
            {
                // Format "00" pads to two digits: id 7 gives "projector/image_07", id 12 gives
                // "projector/image_12".
                table[i] = "projector/image_" + i.ToString("00");
            }
            return table;
        }

        public ProjectorEntity(Vector3 pos, FluidScene scene, string id, float rotationY, bool initiallyOn, bool stayOn, float runningTime,
            int imageID, short blockID, float fixedRangeCutOff, bool enableShadow, float shaftIntensityScale)
            : base(pos, scene, null, 1.0f, Matrix.CreateRotationY(rotationY), -1, blockID, id)
        {
            DrawOrder = DRAWORDER;
            StayOn = stayOn;
            RunningTime = runningTime;
            // One block-sized cube starting at pos; it does not depend on the light's range.
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize));

            fullShaftIntensity = LIGHT_SHAFT_INTENSITY * shaftIntensityScale;
            // A positive fixedRangeCutOff replaces LIGHT_RANGE. The spot points along the entity's
            // rotated forward axis, and shadows are passed as 5 when enabled and 0 otherwise.
            light = new SpotLightEntity(pos + LIGHT_OFFSET, scene, null, LIGHT_COLOR, LIGHT_INTENSITY, ShadingMode.Phong, LIGHT_SPECULAR_INTENSITY,
                Vector3.Zero, LIGHT_ATTENUATION, fixedRangeCutOff > 0 ? fixedRangeCutOff : LIGHT_RANGE, LIGHT_ANGLES,
                Vector3.TransformNormal(Vector3.Forward, Orientation), enableShadow ? 5 : 0, true, fullShaftIntensity);
            children = new Entity[] { light };

            // Must follow creation of the light, because SetImageID writes light.Texture.
            SetImageID(imageID);
            if (initiallyOn)
            {
                State = ProjectorState.On;
                // Starts the running timer as reaching On in UpdateVisualization would, so an
                // initially-on projector without StayOn still switches itself off.
                runningTTL = RunningTime;
                ApplyFade(1f);
            }
            else
            {
                State = ProjectorState.Off;
                ApplyFade(0f);
            }
        }

        public override Entity[] GetChildrenEntities()
        {
            return children;
        }

        /// <summary>
        /// Shows image id (no image, and so no light, for a negative id).
        /// </summary>
        public void SetImageID(int id)
        {
            ImageID = id;
            // A negative id clears the texture, and ApplyFade then keeps the light at 0. A
            // non-negative id must be below IMAGE_COUNT to index ImageTable.
            light.Texture = id >= 0 ? GameManager.TextureManager.LoadNoAsync<Texture2D>(ImageTable[id]) : null;
        }

        /// <summary>
        /// Fades the projector on or off within time seconds, starting from its current brightness.
        /// The light's intensity at the moment it is switched on becomes its full intensity.
        /// </summary>
        public void Run(bool on, float time)
        {
            // Read before State changes, because CurrentFade depends on the state.
            float fade = CurrentFade;
            if (on)
            {
                // Only a settled, lit light shows its full brightness; a mid-fade intensity is
                // partial and would permanently lower the full level.
                if (light.Intensity > 0f && State != ProjectorState.TurningOn && State != ProjectorState.TurningOff)
                {
                    fullIntensity = light.Intensity;
                    fullShaftIntensity = light.ShaftIntensity;
                }
                State = ProjectorState.TurningOn;
                // The remaining time is scaled so the fade resumes at the current brightness. With
                // time 2 and a fade of 0.25 reached while turning off, 1.5 s remain, and
                // CurrentFade gives 1 − 1.5/2 = 0.25 at once.
                transitionTTL = time * (1f - fade);
            }
            else
            {
                // An Off projector ignores a switch-off, which leaves transitionTime unchanged.
                if (State == ProjectorState.Off) return;
                State = ProjectorState.TurningOff;
                // From On (fade 1) the full time is used; from fade 0.6 with time 2, 1.2 s remain.
                transitionTTL = time * fade;
            }
            transitionTime = time;
        }

        /// <summary> Brightness between 0 (off) and 1 (on) </summary>
        private float CurrentFade
        {
            get
            {
                switch (State)
                {
                    case ProjectorState.On: return 1f;
                    // A fade time of 0 counts as fully on immediately; the 0 case below counts as
                    // fully off.
                    case ProjectorState.TurningOn: return transitionTime > 0f ? 1f - transitionTTL / transitionTime : 1f;
                    case ProjectorState.TurningOff: return transitionTime > 0f ? transitionTTL / transitionTime : 0f;
                    default: return 0f;
                }
            }
        }

        private void ApplyFade(float fade)
        {
            // Without an image the light stays dark, whatever the fade.
            float f = ImageID >= 0 ? fade : 0f;
            light.Intensity = fullIntensity * f;
            light.ShaftIntensity = fullShaftIntensity * f;
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            // The absolute value keeps the timers counting down even for a negative delta.
            float dt = Math.Abs(deltaSec);

            switch (State)
            {
                case ProjectorState.TurningOn:
                    transitionTTL -= dt;
                    if (transitionTTL <= 0f)
                    {
                        State = ProjectorState.On;
                        runningTTL = RunningTime;
                    }
                    break;
                case ProjectorState.On:
                    if (!StayOn)
                    {
                        runningTTL -= dt;
                        if (runningTTL <= 0f)
                        {
                            // Fades out over the duration of the last fade, and this frame's
                            // ApplyFade already uses the TurningOff state.
                            Run(false, transitionTime);
                        }
                    }
                    break;
                case ProjectorState.TurningOff:
                    transitionTTL -= dt;
                    if (transitionTTL <= 0f)
                    {
                        State = ProjectorState.Off;
                    }
                    break;
            }
            // Runs in every state, so the light always matches State, even when it is settled.
            ApplyFade(CurrentFade);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            // Supplies no effect of its own; the image reaches the scene through the child light's
            // texture.
            return null;
        }
    }
}
