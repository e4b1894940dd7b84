using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace FarseerPhysics.HelloWorld.Models
{
    /// <summary>
    /// The game's sounds and music, loaded once when the game starts: one sound for each
    /// SoundEffectType, named after it, and two looped songs.
    /// </summary>
    public static class Media
    {
        private static readonly Dictionary<SoundEffectType, SoundEffect> soundEffects = new Dictionary<SoundEffectType, SoundEffect>();
        private static Song introMenuMusic;
        private static Song gameMusic;

        public static void Load(string contentDirectory)
        {
            string directory = Path.Combine(AppContext.BaseDirectory, contentDirectory);
            foreach (SoundEffectType type in Enum.GetValues(typeof(SoundEffectType)))
            {
                soundEffects[type] = SoundEffect.FromFile(Path.Combine(directory, type + ".wav"));
            }

            introMenuMusic = Song.FromUri("IntroMenuMusic", new Uri(Path.Combine(directory, "IntroMenuMusic.ogg")));
            gameMusic = Song.FromUri("GameMusic", new Uri(Path.Combine(directory, "GameMusic.ogg")));
            MediaPlayer.IsRepeating = true;
        }

        public static void PlaySoundEffect(SoundEffectType type)
        {
            soundEffects[type].Play();
        }

        /// <summary>
        /// Plays the intro and menu song, unless it is already playing.
        /// </summary>
        public static void PlayIntroMenuMusic()
        {
            if (MediaPlayer.State != MediaState.Playing || MediaPlayer.Queue.ActiveSong != introMenuMusic)
                MediaPlayer.Play(introMenuMusic);
        }

        public static void PlayGameMusic()
        {
            MediaPlayer.Play(gameMusic);
        }

        public static void StopMusic()
        {
            MediaPlayer.Stop();
        }
    }
}
