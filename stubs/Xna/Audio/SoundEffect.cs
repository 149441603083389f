// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio SoundEffect, SoundEffectInstance, SoundState, AudioEmitter, AudioListener); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A silent sound (its sound file is not there).
    /// </summary>
    public sealed class SoundEffect
    {
        internal SoundEffect()
        {
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance();
        }
    }

    /// <summary>
    /// A silent instance whose State follows Play, Pause and Stop.
    /// </summary>
    public sealed class SoundEffectInstance : IDisposable
    {
        internal SoundEffectInstance()
        {
            State = SoundState.Stopped;
            Volume = 1f;
        }

        public SoundState State { get; private set; }

        public float Volume { get; set; }

        public float Pitch { get; set; }

        public bool IsLooped { get; set; }

        public bool IsDisposed { get; private set; }

        public void Play()
        {
            State = SoundState.Playing;
        }

        public void Pause()
        {
            if (State == SoundState.Playing)
                State = SoundState.Paused;
        }

        public void Stop()
        {
            State = SoundState.Stopped;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public enum SoundState
    {
        Playing,
        Paused,
        Stopped
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }

        public Vector3 Forward { get; set; }

        public Vector3 Up { get; set; }

        public Vector3 Velocity { get; set; }
    }

    public class AudioListener
    {
        public Vector3 Position { get; set; }

        public Vector3 Forward { get; set; }

        public Vector3 Up { get; set; }

        public Vector3 Velocity { get; set; }
    }
}
