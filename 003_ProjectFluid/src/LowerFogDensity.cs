/*
 * Moves the scene's volumetric fog density and fog colour linearly, over a set duration, from
 * their values at construction to given targets. It writes the scene directly from Evaluate, and
 * the value it returns is -1 on every call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class LowerFogDensity : ITimedPostEffectLayer
    {
        protected float StartDensity;
        protected float TargetDensity;
        protected float Time;
        protected float OriginalTime;
        
        protected Vector3 StartColor;
        protected Vector3 TargetColor;

        public LowerFogDensity(float _TargetDensity, Vector3 _TargetColor, float _Time)
        {
            // The start values are captured when the object is built, not when it first runs, so
            // any fog change made in between is overwritten by the interpolation.
            StartDensity = GameManager.Scene.VolumetricFogDensity;
            StartColor = GameManager.Scene.FogColor;
            TargetDensity = _TargetDensity;
            TargetColor = _TargetColor;
            Time = OriginalTime = _Time;
        }

        public void Cancel()
        {
            Time = -1;
        }

        public bool Alive()
        {
            return Time > 0;
        }

        public virtual float Evaluate(EffectLayer layer, float delta)
        {
            Time -= delta;
            if (Time <= 0)
            {
                return -1;
            }
            else
            {
                // lerp is the elapsed fraction. With OriginalTime 2 and Time 1.5 after the
                // decrement, lerp = 0.25. On the step where Time reaches zero the method returns
                // before writing, so the last value written is just short of the target.
                float lerp = (OriginalTime - Time) / OriginalTime;

                GameManager.Scene.VolumetricFogDensity = StartDensity + (TargetDensity - StartDensity) * lerp;
                GameManager.Scene.FogColor = StartColor + (TargetColor - StartColor) * lerp;

                return -1;
            }
        }
    }
}
