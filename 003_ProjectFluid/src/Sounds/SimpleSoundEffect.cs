/*
 * Wraps a SoundEffectInstance loaded through the game's content manager, keeping a base volume
 * that is scaled by the SoundManager's SoundVolume. GetEmptySound returns an object with no sound
 * behind it, for which every member is a no-op or returns a neutral value: volume and pitch 0,
 * state Stopped, IsDisposed true. Later changes to the manager's volume take effect only when
 * UpdateVolume or the Volume setter runs.
 */
using Microsoft.Xna.Framework.Audio;

namespace ProjectFluid.Sounds
{
    public class SimpleSoundEffect
    {
        private readonly SoundManager soundMgr;
        /// <summary>
        /// True only for the GetEmptySound object; then sound and soundMgr stay null, and every
        /// member checks this flag before touching them.
        /// </summary>
        private readonly bool isEmpty;
        private SoundEffectInstance sound;
        /// <summary>
        /// Volume as set by the caller, before the manager's scale is applied.
        /// </summary>
        private float baseVolume;

        public SimpleSoundEffect(string soundName, SoundManager soundMgr, float volume = 1f, float pitch = 0f, bool isLooped = false)
        {
            this.soundMgr = soundMgr;
            isEmpty = false;

            sound = GameManager.GameContentManager.Load<SoundEffect>(soundName).CreateInstance();
            sound.Volume = baseVolume = volume;
            sound.Pitch = pitch;
            sound.IsLooped = isLooped;
        }

        public static SimpleSoundEffect GetEmptySound()
        {
            return new SimpleSoundEffect();
        }

        private SimpleSoundEffect()
        {
            isEmpty = true;
        }

        /// <summary>
        /// Empty sounds report disposed, and the short-circuit keeps the null sound from being
        /// read.
        /// </summary>
        public bool IsDisposed { get { return isEmpty || sound.IsDisposed; } }
        public void Dispose()
        {
            if (!IsDisposed)
            {
                sound.Dispose();
            }
        }

        public void UpdateVolume()
        {
            if (isEmpty)
            {
                return;
            }
            // For example, a base of 0.5 with a manager volume of 0.8 gives 0.4; the instance is
            // only written when the value changed.
            var multVol = baseVolume * soundMgr.SoundVolume;
            if (multVol != sound.Volume)
            {
                sound.Volume = multVol;
            }
        }

        public float Volume
        {
            get
            {
                if (!isEmpty)
                {
                    return baseVolume;
                }
                return 0;
            }
            set
            {
                if (!isEmpty)
                {
                    baseVolume = value;
                    // The setter applies the manager scale at once, while the getter returns the
                    // unscaled base value.
                    sound.Volume = baseVolume * soundMgr.SoundVolume;
                }
            }
        }

        public float Pitch
        {
            get
            {
                if (!isEmpty)
                {
                    return sound.Pitch;
                }
                return 0;
            }
            set
            {
                if (!isEmpty)
                {
                    sound.Pitch = value;
                }
            }
        }

        public SoundState State
        {
            get
            {
                if (!isEmpty)
                {
                    return sound.State;
                }
                return SoundState.Stopped;
            }
        }

        public void Play()
        {
            if (!isEmpty)
            {
                sound.Play();
            }
        }

        public void Pause()
        {
            if (!isEmpty)
            {
                sound.Pause();
            }
        }

        public void Stop()
        {
            if (!isEmpty)
            {
                sound.Stop();
            }
        }
    }
}
