/*
 * Wraps an XACT audio engine: the constructor loads the engine, sound bank and wave bank from
 * content files, looks up the music, effect and theme categories, prepares a random music cue and
 * starts the theme cue. Update must run every frame to pump the engine and, once the menu flag is
 * cleared, replace a finished music cue with a different random song. MenuShown switches between
 * the theme and the music cue, and the volume properties clamp and push levels to the categories.
 * Dispose frees both cues, then the banks, then the engine.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Tree.Managers
{
    /// <summary>
    /// Manages the arborvitae sound, wave, and audio categories. Including the sound bank
    /// </summary>
    class Sound
    {
        #region Field declaration
        private AudioEngine engine;
        private SoundBank soundBank;
        private WaveBank waveBank;

        private AudioCategory musicCategory, soundEffectCategory, themeCategory;
        private Cue musicCue, themeCue;

        private float musicVolume, effectVolume;
        
        #endregion

        Random rand;
        int song;
        /// <summary>
        /// Starts true so Update does not rotate songs until MenuShown is set to false.
        /// </summary>
        private bool menu;

        public Sound()
        {
            menu = true;
            engine = new AudioEngine("Content\\Sounds\\Sound.xgs");
            soundBank = new SoundBank(engine, "Content\\Sounds\\soundBank.xsb");
            waveBank = new WaveBank(engine, "Content\\Sounds\\waveBank.xwb");

            musicCategory = engine.GetCategory("musicCategory");
            soundEffectCategory = engine.GetCategory("soundEffectCategory");
            themeCategory = engine.GetCategory("themeCategory");

            // Only the stored values start at zero; the categories keep their authored volume
            // until a volume setter runs.
            musicVolume = effectVolume = 0;

            rand = new Random();
            // The music cue is only fetched here, not played; MenuShown(false) starts it later
            // through its IsPrepared branch.
            NewSong();

            themeCue = soundBank.GetCue("theme");
            themeCue.Play();
        }

        public void Update() //if using the sound rolloff effect
        {
            engine.Update();
            // Only a stopped cue outside the menu triggers a new song, so pausing through the
            // music category never skips a track.
            if (musicCue.IsStopped && !menu)
            {
                NewSong();
                musicCue.Play();
            }
        }

        private void NewSong()
        {
            // song starts at its default 0, so the first pick is never case 0; e.g. with song 3
            // the loop rerolls rand.Next(8) until it gets anything but 3.
            int temp = song;
            while (temp == song)
                temp = rand.Next(8);
            song = temp;

            switch (song)
            {
                case 0: musicCue = soundBank.GetCue("DOY");
                    break;
                case 1: musicCue = soundBank.GetCue("dreamstate");
                    break;
                case 2: musicCue = soundBank.GetCue("Flying_Free");
                    break;
                case 3: musicCue = soundBank.GetCue("glow");
                    break;
                case 4: musicCue = soundBank.GetCue("Journey");
                    break;
                case 5: musicCue = soundBank.GetCue("Flash");
                    break;
                case 6: musicCue = soundBank.GetCue("Tomorrow");
                    break;
                case 7: musicCue = soundBank.GetCue("Forgotten");
                    break;
            }
        }

        /// <summary>
        /// Plays the specified sound from the sound bank
        /// </summary>
        public void Play(string sound)
        {
            // Fire-and-forget playback by cue name; no Cue is kept, so these sounds follow only
            // the category pause, stop and volume calls.
            soundBank.PlayCue(sound);
        }

        

        #region Pause methods
        public void PauseAll() //Pause all sounds
        {
            musicCategory.Pause();
            soundEffectCategory.Pause();
            themeCategory.Pause();
        }

        public void PauseMusic()
        {
            musicCategory.Pause();
        }

        public void PauseSounds()
        {
            soundEffectCategory.Pause();
        }

        public void PauseTheme()
        {
            themeCategory.Pause();
        }
        #endregion

        #region Resume methods
        public void ResumeAll()
        {
            musicCategory.Resume();
            soundEffectCategory.Resume();
            themeCategory.Resume();
        }

        public void ResumeMusic()
        {
            musicCategory.Resume();
        }

        public void ResumeSounds()
        {
            soundEffectCategory.Resume();
        }

        public void ResumeTheme()
        {
            themeCategory.Resume();
        }
        #endregion

        #region Stop methods
        public void StopAll()
        {
            musicCategory.Stop(AudioStopOptions.AsAuthored);
            soundEffectCategory.Stop(AudioStopOptions.AsAuthored);
            themeCategory.Stop(AudioStopOptions.AsAuthored);

            // After the categories stop as authored, both kept cues are also cut at once.
            musicCue.Stop(AudioStopOptions.Immediate);
            themeCue.Stop(AudioStopOptions.Immediate);
        }

        public void StopMusic()
        {
            musicCategory.Stop(AudioStopOptions.AsAuthored);
        }

        public void StopSounds()
        {
            soundEffectCategory.Stop(AudioStopOptions.AsAuthored);
        }

        public void StopTheme()
        {
            themeCategory.Stop(AudioStopOptions.AsAuthored);
        }
        #endregion

        /// <summary>
        /// Plays theme music if true. Stops menu music if false
        /// </summary>
        public bool MenuShown
        {
            set
            {
                if (value)
                {
                    // A stopped theme is replaced by a fresh cue rather than replayed; the music
                    // is paused by category so it can resume later.
                    if (themeCue.IsStopped)
                    {
                        themeCue = soundBank.GetCue("theme");
                        themeCue.Play();
                        musicCategory.Pause();
                    }
                    else if (themeCue.IsPaused)
                    {
                        themeCue.Resume();
                        musicCategory.Pause();
                    }
                }
                else if (themeCue.IsPlaying || !themeCue.IsPaused)
                {
                    themeCue.Stop(AudioStopOptions.AsAuthored);
                    // A prepared cue has never played (first leave of the menu), a stopped one has
                    // finished and gets a new song, and otherwise the cue is assumed paused and
                    // resumed.
                    if (musicCue.IsPrepared)
                        musicCue.Play();
                    else if (musicCue.IsStopped)
                    {
                        NewSong();
                        musicCue.Play();
                    }
                    else
                    {
                        musicCue.Resume();
                    }
                }
                // Stored last so Update sees the new menu state on its next call.
                this.menu = value;
            }
        }

        public float MusicVolume
        {
            get { return musicVolume; }
            set
            {
                // Values outside 0 to 1 are clamped, e.g. 1.5 becomes 1; music and theme share
                // this level.
                musicVolume = MathHelper.Clamp(value, 0, 1);
                musicCategory.SetVolume(musicVolume);
                themeCategory.SetVolume(musicVolume);
            }
        }

        public float SoundEffectVolume
        {
            get { return effectVolume; }
            set
            {
                effectVolume = MathHelper.Clamp(value, 0, 1);
                soundEffectCategory.SetVolume(effectVolume);
            }
        }

        public void Dispose()
        {
            themeCue.Dispose();
            musicCue.Dispose();
            soundBank.Dispose();
            waveBank.Dispose();
            engine.Dispose();
        }
    }
}
