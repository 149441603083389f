/*
 * Blends timed effects into one value per EffectLayer each frame. The timed layer classes return a
 * per-frame contribution from Evaluate that ramps up, down or both over their lifetime. The
 * manager keeps a list of effects per layer: Update evaluates the live ones, drops dead ones, and
 * folds the results into values through Apply. It then sends the vibration layers to the gamepad
 * and writes the clamped time-warp layer to GameManager.TimeWarp. Update never clears values, so
 * Reset is what restarts the sums.
 */
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace ProjectFluid
{
    public class TimedPostEffectLayer : ITimedPostEffectLayer
    {
        protected float Strength;
        protected float Time;
        protected float OriginalTime;
        protected bool FadeIn;
        protected bool FadeOut;
        protected bool AddToUndoStack;

        public TimedPostEffectLayer(float _Strength, float _Time, bool _FadeIn = false, bool _FadeOut = true, bool _AddToUndoStack = true)
        {
            Strength = _Strength;
            Time = OriginalTime = _Time;
            FadeIn = _FadeIn;
            FadeOut = _FadeOut;
            AddToUndoStack = _AddToUndoStack;
        }

        /// <summary>
        /// Returns a TimedPostEffectLayer that is the reverse of this effect.
        /// For example a fade-in version if this is a fade out effect.
        /// </summary>
        public virtual TimedPostEffectLayer CloneReversed()
        {
            // The reversed effect swaps the fade flags and keeps the strength and full duration.
            // Undo recording is off, so the reversal does not record another reversal.
            return new TimedPostEffectLayer(Strength, OriginalTime, FadeOut, FadeIn, false);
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
                // On expiry, an undo action is recorded which, when run, adds the reversed effect
                // to the same layer again.
                if (AddToUndoStack)
                    GameManager.Scene.Undo.Record(() => GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(layer, CloneReversed()));
                return 0;
            }
            else if ((Time > OriginalTime * 0.5f && FadeIn) || !FadeOut)
            {
                return (Strength * (OriginalTime - Time) / (OriginalTime * (FadeOut ? 0.5f : 1)));
            }
            else if (FadeOut)
            {
                // Fades out linearly to 0, over the second half when FadeIn is set or over the
                // whole duration otherwise. With Strength 1, OriginalTime 2, FadeIn false and Time
                // 0.5, the result is 0.5 / 2 = 0.25.
                float t = (FadeIn ? 0.5f : 1);
                return Strength * (Time / (OriginalTime * t));
            }
            else
                return Strength;
        }

    }

    /// <summary>
    /// Variant of TimedPostEffectLayer that compensates for TimeWarp.
    /// </summary>
    public class WarpSafeTimedPostEffectLayer : TimedPostEffectLayer
    {
        public WarpSafeTimedPostEffectLayer(float _Strength, float _Time, bool _FadeIn = false, bool _FadeOut = true, bool _AddToUndoStack = true)
            : base(_Strength, _Time, _FadeIn, _FadeOut, _AddToUndoStack)
        {
        }

        public override TimedPostEffectLayer CloneReversed()
        {
            return new WarpSafeTimedPostEffectLayer(Strength, OriginalTime, FadeOut, FadeIn, false);
        }

        public override float Evaluate(EffectLayer layer, float delta)
        {
            // Dividing by TimeWarp stretches the step when time is slowed. At TimeWarp 0.5, a
            // 0.016 delta advances the timer by 0.032.
            return base.Evaluate(layer, delta / GameManager.TimeWarp);
        }
    }

    /// <summary>
    /// Variant of TimedPostEffectLayer that compensates for TimeWarp and uses geometric
    /// instead of linear progression
    /// </summary>
    public class WarpSafeTimedPostEffectLayerGeometricProgession : WarpSafeTimedPostEffectLayer
    {
        public WarpSafeTimedPostEffectLayerGeometricProgession(float _Strength, float _Time, bool _FadeIn = false, bool _FadeOut = true, bool _AddToUndoStack = true)
            : base(_Strength, _Time, _FadeIn, _FadeOut, _AddToUndoStack)
        {
        }

        public override TimedPostEffectLayer CloneReversed()
        {
            return new WarpSafeTimedPostEffectLayerGeometricProgession(Strength, Time, FadeOut, FadeIn, false);
        }

        public override float Evaluate(EffectLayer layer, float delta)
        {
            delta /= GameManager.TimeWarp;

            Time -= delta;
            if ((Time > OriginalTime * 0.5f && FadeIn) || !FadeOut)
            {
                // The result is Strength raised to the progress fraction. Exponent 0 gives 1,
                // which leaves a multiplied layer such as TimeWarp unchanged, and exponent 1 gives
                // Strength.
                return (float)Math.Pow(Strength, (OriginalTime - Time) / (OriginalTime * (FadeOut ? 0.5f : 1)));
            }
            else if (FadeOut)
            {
                float t = (FadeIn ? 0.5f : 1);
                // With FadeOut only, Strength 0.25, OriginalTime 2 and Time 1, the result is
                // 0.25^0.5 = 0.5. The effect moves from Strength back toward 1 as Time falls.
                return (float)Math.Pow(Strength, Time / (OriginalTime * t));
            }
            else
                return Strength;
        }
    }

    public class PostEffectLayerManager
    {
        /// <summary>
        /// One list per layer, indexed by the EffectLayer value.
        /// </summary>
        private List<ITimedPostEffectLayer>[] layers;
        private float[] values;

        public PostEffectLayerManager()
        {
            // _Max must stay last in EffectLayer so its value counts the layers.
            values = new float[(int)EffectLayer._Max];
            layers = new List<ITimedPostEffectLayer>[values.Length];
            for (int i = 0, e = values.Length; i < e; ++i)
            {
                layers[i] = new List<ITimedPostEffectLayer>();
            }
        }

        public float Get(EffectLayer layer)
        {
            return values[(int)layer];
        }

        public void Reset()
        {
            for (int i = 0, e = values.Length; i < e; ++i)
            {
                values[i] = 0;
            }

            // TimeWarp combines multiplicatively, so it starts at 1 while every other layer
            // starts at zero.
            values[(int)EffectLayer.TimeWarp] = 1.0f;
        }


        public void Update(float deltaSeconds)
        {
            // A negative delta is made positive so timers always count down.
            deltaSeconds = Math.Abs(deltaSeconds);

            for (int i = 0, e = values.Length; i < e;++i)
            {
                // After RemoveAt, stepping k and the cached count back keeps the loop on the
                // element that slides into slot k. An effect that dies inside Evaluate is removed
                // on the next Update.
                for (int k = 0, j = layers[i].Count; k< j;++k)
                {
                    if (layers[i][k].Alive())
                    {
                        Apply((EffectLayer)i, layers[i][k].Evaluate((EffectLayer)i, deltaSeconds));
                    }
                    else
                    {
                        layers[i].RemoveAt(k);
                        j--;
                        k--;
                    }
                }
            }


            // Vibration runs only in game and when not disabled; otherwise both motors are stopped
            // every frame. Each side is capped at 1.
            if (!GameManager.GameSettingsTbl.NoVibration && GameManager.CurrentGameState == GameState.INGAME)
            {
                float l = Get(EffectLayer.GamePadVibrationLeft);
                float r = Get(EffectLayer.GamePadVibrationRight);
                GamePad.SetVibration(GameManager.PlayerIndex, l < 1.0f ? l : 1.0f, r < 1.0f ? r: 1.0f);
            }
            else
                GamePad.SetVibration(GameManager.PlayerIndex, 0, 0);
            

            // clamp time warp to sensible values
            GameManager.TimeWarp = Math.Min(2.0f, Math.Max(.05f, Get(EffectLayer.TimeWarp)));
        }

        public void Apply(EffectLayer layer, float f)
        {
            switch (layer)
            {

                case EffectLayer.TimeWarp:
                    // TimeWarp contributions multiply. After Reset sets it to 1, effects returning
                    // 0.5 and 0.8 give 0.4.
                    values[(int)layer] = values[(int)layer] * f;
                    break;

                default:
                    // Other layers add and clamp to [0, 1] after each contribution, so order
                    // matters. Starting from 0, adding -0.5 clamps to 0, and a following +0.7
                    // gives 0.7 rather than 0.2.
                    values[(int)layer] = Math.Min(Math.Max(values[(int)layer] + f, 0.0f), 1.0f);
                    break;
            }
        }

        public void SetTimedLayer(EffectLayer layer, ITimedPostEffectLayer t)
        {
            // Adding the same kind of effect twice is allowed. Each one contributes on its own
            // until it is no longer alive.
            layers[(int)layer].Add(t);
        }
    }
}
