/*
 * Music playback contract: load a sample pack with a continuation, then play, pause or stop.
 */
using System;
using SamplerScripts.Sample;

namespace SamplerScripts.Player
{
    public interface PlayerManager
    {
        void LoadMusic(SamplePack samplePack, Action continuation);

        void PlayMusic();

        void PauseMusic();

        void StopMusic();
    }
}
