// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Audio XACT types: AudioEngine, WaveBank, SoundBank, Cue, AudioCategory); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// The XACT engine. Its project files are not there and nothing is heard, so it reads no file.
    /// </summary>
    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile)
        {
        }

        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory();
        }

        public void SetGlobalVariable(string name, float value)
        {
        }

        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public struct AudioCategory
    {
        public void SetVolume(float volume)
        {
        }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }

        public void Dispose()
        {
        }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        /// <summary>
        /// A new, prepared cue of that name.
        /// </summary>
        public Cue GetCue(string name)
        {
            return new Cue(name);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A silent cue whose state follows the calls: prepared until played, then playing until stopped.
    /// </summary>
    public sealed class Cue : IDisposable
    {
        private bool played;
        private bool stopped;

        internal Cue(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsPrepared
        {
            get { return !played; }
        }

        public bool IsPlaying
        {
            get { return played && !stopped; }
        }

        public void Play()
        {
            played = true;
        }

        public void Stop(AudioStopOptions options)
        {
            stopped = true;
        }

        public void SetVariable(string name, float value)
        {
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }

        public void Dispose()
        {
        }
    }

    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }
}
