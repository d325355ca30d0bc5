/*
 * Player manager that forwards each call unchanged to the audio manager it was given: loading a
 * sample pack's music with a continuation, then play, pause and stop. The audio manager passes
 * Precondition.CheckNotNull and is kept for the object's lifetime.
 */
using System;
using SamplerScripts.Audio;
using SamplerScripts.Common;
using SamplerScripts.Sample;

namespace SamplerScripts.Player
{
    public class PlayerManagerImplt : PlayerManager
    {
        private readonly AudioManager _audioManager;

        public PlayerManagerImplt(AudioManager audioManager)
        {
            Precondition.CheckNotNull(audioManager);
            _audioManager = audioManager;
        }

        public void LoadMusic(SamplePack samplePack, Action continuation)
        {
            _audioManager.LoadMusic(samplePack, continuation);
        }

        public void PlayMusic()
        {
            _audioManager.PlayMusic();
        }

        public void PauseMusic()
        {
            _audioManager.PauseMusic();
        }

        public void StopMusic()
        {
            _audioManager.StopMusic();
        }
    }
}
