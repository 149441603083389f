/*
 * Plays one named cue from a sound bank as a positioned 3D sound. It pairs the cue with an
 * AudioEmitter that is applied against the sound manager's listener. The usual sequence is:
 * construct (or ReInitialize), Start, then each frame SetOrientation to move the emitter and
 * UpdateSound to push volume, pitch and 3D data to the cue, and finally Stop or Dispose. An
 * instance from GetEmptySound has no cue or bank; its playback methods do nothing and
 * CheckFinished returns true.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace ProjectFluid.Sounds
{
    public class SoundEmitter : System.IDisposable
    {
        private readonly SoundManager soundManager;
        /// <summary>
        /// Index comes from a counter shared by all instances. The counter wraps to 0 after
        /// int.MaxValue, so values are unique only until the wrap.
        /// </summary>
        public readonly int Index;
        private static int IndexCounter = 0;

        /// <summary>
        /// Set only by the private constructor. Every method checks it, so an empty emitter never
        /// touches its null cue, bank or AudioEmitter.
        /// </summary>
        private readonly bool isEmpty;

        private readonly string soundName;
        private readonly SoundBank soundBank;
        private Cue cue;
        private bool DisposeWhenFinished = false;
        private AudioEmitter emitter;
        private bool isStarted = false;

        /// <summary>
        /// returns if the sound is already started
        /// </summary>
        public bool IsStarted { get { return isStarted; } }

        public static SoundEmitter GetEmptySound()
        {
            return new SoundEmitter();
        }

        private SoundEmitter()
        {
            isEmpty = true;
        }

        /// <summary>
        /// Volume and Pitch are not sent when assigned. ResetCue or a later UpdateSound passes them
        /// to the cue as the "Volume" and "Pitch" variables.
        /// </summary>
        public float Volume = 1f;
        public float Pitch = 0f;
        public bool ForceUpdate = false;

        /// <summary>
        /// These hold the values last sent to the cue, so UpdateSound resends only settings that
        /// changed.
        /// </summary>
        private float lastVolume = 1f;
        private float lastPitch = 0f;

        public SoundEmitter(string soundName, SoundManager soundManager, SoundBank soundBank, Vector3 pos, Vector3 forward, Vector3 up, bool disposeWhenFinished)
        {
            isEmpty = false;
            this.soundName = soundName;
            this.DisposeWhenFinished = disposeWhenFinished;
            Index = IndexCounter;
            if (IndexCounter < int.MaxValue)
            {
                IndexCounter++;
            }
            else
            {
                IndexCounter = 0;
            }

            this.soundManager = soundManager;

            this.soundBank = soundBank;

            cue = this.soundBank.GetCue(soundName);

            emitter = new AudioEmitter();
            emitter.Velocity = Vector3.Zero;
            emitter.Position = pos;
            emitter.Forward = forward;
            emitter.Up = up;

            cue.Apply3D(this.soundManager.Listener, emitter);
        }

        public void ReInitialize(Vector3 pos, Vector3 forward, Vector3 up, bool disposeWhenFinished)
        {
            if (!isEmpty)
            {
                this.DisposeWhenFinished = disposeWhenFinished;
                

                // A fresh cue is taken from the bank; the previous cue is stopped and disposed first.
                if (cue != null)
                {
                    if (cue.IsPlaying)
                    {
                        cue.Stop(AudioStopOptions.Immediate);
                    }
                    cue.Dispose();
                }
                cue = this.soundBank.GetCue(soundName);

                emitter.Velocity = Vector3.Zero;
                emitter.Position = pos;
                emitter.Forward = forward;
                emitter.Up = up;

                cue.Apply3D(this.soundManager.Listener, emitter);
            }
        }

        public void Dispose()
        {
            if (!isEmpty)
            {
                this.DisposeWhenFinished = true;
                if (cue != null)
                {
                    if (cue.IsPlaying)
                    {
                        cue.Stop(AudioStopOptions.Immediate);
                    }
                    cue.Dispose();
                    cue = null;
                }
            }
        }

        /// <summary>
        /// A cue that is already playing is left alone. An unprepared cue, or a missing one, is
        /// replaced by a new cue from the bank before playing. If even the new cue is not prepared,
        /// nothing plays and IsStarted stays false. Exceptions are logged and not rethrown.
        /// </summary>
        public void Start()
        {
            if (!isEmpty)
            {
                try
                {
                    if (cue != null)
                    {
                        if (!cue.IsPlaying)
                        {
                            if (cue.IsPrepared)
                            {
                                ResetCue();
                                cue.Play();
                                isStarted = true;
                            }
                            else
                            {
                                cue = soundBank.GetCue(soundName);
                                if (cue.IsPrepared)
                                {
                                    ResetCue();
                                    cue.Play();
                                    isStarted = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        cue = soundBank.GetCue(soundName);
                        if (cue.IsPrepared)
                        {
                            ResetCue();
                            cue.Play();
                            isStarted = true;
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    GameManager.Logger.LogException("SoundEmitter", "Start()", ex);
                }
            }
        }

        /// <summary>
        /// IsStarted is cleared only when the cue was actually playing. The non-immediate option
        /// lets the cue stop as it was authored.
        /// </summary>
        public void Stop(bool stopImmediate)
        {
            if (!isEmpty)
            {
                if (cue != null)
                {
                    if (cue.IsPlaying)
                    {
                        cue.Stop(stopImmediate ? AudioStopOptions.Immediate : AudioStopOptions.AsAuthored);
                        isStarted = false;
                    }
                }
            }
        }

        public void SetOrientation(float deltaSecs, Vector3 pos, Vector3 forward, Vector3 up)
        {
            if (!isEmpty)
            {
                // Velocity is the position change divided by deltaSecs: moving from (0,0,0) to
                // (1,0,0) in 0.5 s gives (2,0,0). A zero or negative deltaSecs gives zero velocity
                // instead of a division. Nothing reaches the cue until UpdateSound or ResetCue
                // applies the emitter.
                if (deltaSecs > 0)
                {
                    emitter.Velocity = (pos - emitter.Position) / deltaSecs;
                }
                else
                {
                    emitter.Velocity = Vector3.Zero;
                }

                emitter.Position = pos;
                emitter.Forward = forward;
                emitter.Up = up;
            }
        }

        /// <summary>
        /// Pushes the current Volume, Pitch and 3D position to the cue before Play, and records
        /// what was sent.
        /// </summary>
        private void ResetCue()
        {
            if (!isEmpty)
            {
                if (cue != null)
                {
                    cue.SetVariable("Volume", Volume);
                    lastVolume = Volume;

                    cue.SetVariable("Pitch", Pitch);
                    lastPitch = Pitch;

                    cue.Apply3D(soundManager.Listener, emitter);
                }
            }
        }

        public void UpdateSound(float deltaSecs)
        {
            if (!isEmpty)
            {
                if (isStarted && cue != null)
                {
                    // dist is the squared distance to the camera. The thresholds 4, 40, 121, 484
                    // and 1600 therefore correspond to about 2, 6.3, 11, 22 and 40 units.
                    float dist = Vector3.DistanceSquared(emitter.Position, GameManager.Camera.Position);
                    double jitter = GameManager.rand.NextDouble();

                    // Updates are throttled by distance. Within 2 units the update runs every
                    // call, and within 6.3 every call when ForceUpdate is set. Within 11 units it
                    // runs on about half the calls, within 22 on about a fifth, and within 40 on
                    // about a seventh. A second independent draw adds roughly a one-in-ten update
                    // at any distance.
                    if ((ForceUpdate && dist < 40) || dist < 4 || (dist < 121 && jitter > 0.5) || (dist < 484 && jitter > 0.78f) || (dist < 1600 && jitter > 0.86f) || GameManager.rand.NextDouble() > 0.9f)
                    {
                        if (Volume != lastVolume && cue.IsPlaying)
                        {
                            cue.SetVariable("Volume", Volume);
                            lastVolume = Volume;
                        }
                        if (Pitch != lastPitch && cue.IsPlaying)
                        {
                            cue.SetVariable("Pitch", Pitch);
                            lastPitch = Pitch;
                        }

                        cue.Apply3D(soundManager.Listener, emitter);
                    }
                }
            }
        }

        /// <summary>
        /// An emitter counts as finished only once DisposeWhenFinished is set (by the constructor,
        /// ReInitialize or Dispose) and its cue is gone or silent. An empty emitter is always
        /// finished.
        /// </summary>
        public bool CheckFinished()
        {
            if (isEmpty)
                return true;

            return this.DisposeWhenFinished && (cue == null || !cue.IsPlaying);
        }

        public bool CheckCuePlaying()
        {
            return cue != null && cue.IsPlaying;
        }

        public override string ToString()
        {
            if (!isEmpty)
                return "SoundEmitter: " + (cue == null ? "null" : cue.Name);

            return "SoundEmitter: Empty";
        }
    }
}
