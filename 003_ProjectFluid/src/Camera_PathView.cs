/*
 * Plays back a recorded camera path. StartCamPath reads keyframes from a file and restarts a
 * stopwatch. Each UpdateCamera call then finds the two keyframes around the elapsed time and
 * blends position, target and up linearly between them. Before the first keyframe's time it holds
 * the first frame. At or after the last keyframe's time it stops the stopwatch, holds the last
 * frame and logs once. The stopwatch's running state serves as the "path not yet finished" flag,
 * so a finished path stays on its last view until StartCamPath is called again.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Linq;

using QUARAREN;

using Jitter.Dynamics;
using Jitter.LinearMath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectFluid;

using System.Windows.Forms;

using System.Diagnostics;
using System.IO;
using QUARAREN.IO;

#endregion

namespace ProjectFluid
{
    /// <summary>
    /// This class represents the CameraStrategy for viewing the Level from a path view
    /// </summary>
    class Camera_PathView : CameraStrategy
    {
        #region member variables

        #region structs

        private struct KeyFrame
        {
            public readonly TimeSpan Time;

            public readonly Vector3 Pos;

            public readonly Vector3 Targ;

            public readonly Vector3 Up;

            /// <summary>
            /// Reads a time followed by three floats each for position, target and up, so this
            /// order must match the file layout.
            /// </summary>
            public KeyFrame(StreamOperator stream)
            {
                Time = stream.ReadTimeSpan();
                Pos = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                Targ = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                Up = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            }
        }

        #endregion

        /// <summary>
        /// Null until StartCamPath runs; UpdateCamera treats null the same as an empty list.
        /// </summary>
        private List<KeyFrame> keyFrames = null;

        private readonly Stopwatch sWatch = new Stopwatch();

        #endregion

        #region override CameraStrategy

        /// <summary>
        /// The type of this CameraStrategy
        /// </summary>
        public override CameraManager.CameraStrategyType Type
        {
            get { return CameraManager.CameraStrategyType.PathView; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Camera_PathView()
        {
            // Until a path starts, the camera sits at the origin looking along +Z.
            SetViewMatrix(Vector3.Zero, Vector3.Backward, Vector3.Up);

            MouseState mState = Mouse.GetState();
        }

        /// <summary>
        /// Starts from the specified file path the cam-path sequence in the scene....
        /// </summary>
        /// <param name="pathFile">The path of the cam-path</param>
        public void StartCamPath(string pathFile)
        {
            StreamOperator stream = FileStreamOperator.GetLoadStream(pathFile, GameManager.Logger);
            // These header values must be read in this order to reach the keyframe count that
            // follows them.
            string name = stream.ReadString();
            DateTime dt = stream.ReadDateTime();
            TimeSpan dur = stream.ReadTimeSpan();

            keyFrames = new List<KeyFrame>();
            // An Int32 count precedes the keyframes, and a count of zero or less leaves the list
            // empty.
            for (int i = stream.ReadInt32(); i > 0; i--)
                keyFrames.Add(new KeyFrame(stream));

            stream.Close();
            // Reset before Start restarts timing from zero, even if a previous path was still
            // running.
            sWatch.Reset();
            sWatch.Start();
        }

        /// <summary>
        /// Updates the view and projection matrix of the graphic device using the this CameraStrategy
        /// </summary>
        /// <param name="elapsedTimeSinceUpdate">The elapsed time in seconds since the last update call</param>
        protected override void UpdateCamera(float elapsedTimeSinceUpdate)
        {
            GameManager.IsMouseVisible = true;

            if (keyFrames != null && keyFrames.Count > 0)
            {

                if (keyFrames.Count > 1)
                {

                    if (sWatch.Elapsed <= keyFrames[0].Time)
                    {
                        SetFrame(keyFrames[0]);
                        return;
                    }


                    if (sWatch.Elapsed >= keyFrames[keyFrames.Count - 1].Time)
                    {
                        // Only the first call past the end applies the last frame and logs,
                        // because later calls find the stopwatch stopped.
                        if (sWatch.IsRunning)
                        {
                            sWatch.Stop();
                            SetFrame(keyFrames[keyFrames.Count - 1]);
                            GameManager.Logger.LogInformation("Cam-Path finished");
                        }
                        return;
                    }

                    // Picks the first keyframe whose time is past the elapsed time, together with
                    // its predecessor; this relies on keyframe times being ascending.
                    KeyFrame kf1 = keyFrames[0], kf2 = keyFrames[1];
                    for (int i = 1; i < keyFrames.Count; i++)
                    {
                        if (keyFrames[i].Time > sWatch.Elapsed)
                        {
                            kf1 = keyFrames[i - 1];
                            kf2 = keyFrames[i];
                            break;
                        }
                    }

                    // Fraction of the way from kf1 to kf2: kf1 at 2 s, kf2 at 4 s and elapsed 3 s
                    // give d = 0.5, which is the halfway blend.
                    float d = (float)(((double)(sWatch.Elapsed.Ticks - kf1.Time.Ticks)) / (kf2.Time.Ticks - kf1.Time.Ticks));
                    SetViewMatrix(kf1.Pos * (1f - d) + kf2.Pos * d, kf1.Targ * (1f - d) + kf2.Targ * d, kf1.Up * (1f - d) + kf2.Up * d);
                }
                else
                {
                    // A single keyframe is applied once, and then playback counts as finished.
                    if (sWatch.IsRunning)
                    {
                        sWatch.Stop();
                        SetFrame(keyFrames[0]);
                        GameManager.Logger.LogInformation("Cam-Path finished - only one frame");
                    }
                }
            }
            else
            {
                // With no keyframes the view stays unchanged and the finish is logged once.
                if (sWatch.IsRunning)
                {
                    sWatch.Stop();
                    GameManager.Logger.LogInformation("Cam-Path finished - no frames");
                }
            }
        }

        private void SetFrame(KeyFrame frame)
        {
            SetViewMatrix(frame.Pos, frame.Targ, frame.Up);
        }

        #endregion
    }
}
