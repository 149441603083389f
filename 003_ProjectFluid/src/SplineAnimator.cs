using Microsoft.Xna.Framework;
using System;

namespace ProjectFluid
{
    /// <summary>
    /// Moves Current along a Hermite curve through the control points, with tangents from the
    /// neighbouring points, over a set duration.
    /// </summary>
    public class SplineAnimator
    {
        public Vector3 Current { get; private set; }
        Vector3[] points;
        float tightness;
        float duration;
        bool loop, ping_pong;
        bool finished;
        float time;

        /// <summary>
        /// Creates a new spline animator
        /// </summary>
        /// <param name="points">Control points to animate trough</param>
        /// <param name="duration">Time in seconds until animation is done.</param>
        /// <param name="loop">if true, animation starts over after its end (true overrides ping_pong off).</param>
        /// <param name="ping_pong">If true, animation will go backwards and forwards trough the control points.</param>
        /// <param name="tightness">Allows to sharpen or soften the turns</param>
        public SplineAnimator(Vector3[] points, float duration = 1f, bool loop = false, bool ping_pong = false, float tightness = 1f)
        {
            this.points = points;
            this.duration = duration;
            this.loop = loop;
            this.ping_pong = ping_pong;
            this.tightness = tightness;
            time = 0;
            finished = false;
        }

        public void Update(float dtime)
        {
            if (finished)
                return;

            time += dtime;
            var P = points;
            // With no points Current is never set and only loop mode ends the update. With one
            // point Current sticks to it.
            int N = P.Length;
            if (N == 0)
            {
                if (loop) finished=true;
            }
            else if (N == 1)
            {
                Current = P[0];
                if (time > 0)
                    if (loop) finished = true;
            }
            else
            {
                // Maps elapsed time to a segment index and fraction. Example: looping with N = 4, duration = 2,
                // time = 0.75 gives dt = 1.5, so segment 1 at t = 0.5.
                float dt = time * (loop ? N : N - 1) / duration;
                int index = (int)Math.Floor(dt);
                // Without loop, the animation ends once the index reaches the last point and snaps
                // to it.
                if (!loop && index >= N-1)
                {
                    Current = P[N - 1];
                    finished = true;
                    return;
                }
                // A ping-pong pass covers N-1 segments. Odd passes run backwards, so both the
                // fraction and the segment index are mirrored.
                bool odd = ping_pong && (int)Math.Floor((float)index / (N-1))%2!=0;//doesnt work with loop
                //Choose points to use
                double t = dt - Math.Floor(dt);
                if (odd) t = 1 - t;
                int p;
                if (odd) p = N - 2 - (index % (N-1));
                else p = ping_pong ? (index % (N - 1)) : (index % N);

                Vector3 x0 = P[Clamp(p - 1)];//Smooth loop(but causes some pulling at control point passing)?
                Vector3 x1 = P[Clamp(p)];
                Vector3 x2 = P[Clamp(p + 1)];
                Vector3 x3 = P[Clamp(p + 2)];
                //Hermite spline
                double h1 = 2 * t * t * t - 3 * t * t + 1;
                double h2 = -2 * t * t * t + 3 * t * t;
                double h3 = t * t * t - 2 * t * t + t;
                double h4 = t * t * t - t * t;
                Vector3 tan1 = tightness * (x2 - x0);
                Vector3 tan2 = tightness * (x3 - x1);
                //Calc. position
                Current = (x1 * (float)h1 + x2 * (float)h2 + tan1 * (float)h3 + tan2 * (float)h4);
            }
        }
        /// <summary>
        /// Wraps an index by one length in either direction. Example: with 4 points, -1 becomes 3
        /// and 5 becomes 1. Offsets are only ever in the range -1 to +2, so a single wrap is
        /// enough.
        /// </summary>
        int Clamp(int idx)
        {
            return idx < 0 ? points.Length + idx : (idx >= points.Length ? (idx - points.Length) : idx);
        }
    }
}
