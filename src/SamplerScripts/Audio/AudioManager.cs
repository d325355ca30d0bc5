/*
 * Audio contract: load and trigger samples, with start and stop events. Load a pack's music with a
 * continuation, then play, pause or stop it. Rendering can be toggled and the manager torn down.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Sample;

namespace SamplerScripts.Audio {
    public interface AudioManager {
        event OnSampleStopped SampleStoppedEvent;

        event OnSampleStarted SampleStartedEvent;

        void LoadSamplesPack(List<Sample.Sample> samples);

        void PlaySample(Sample.Sample sample);

        void StopSample(Sample.Sample sample);

        void LoadMusic(SamplePack samplePack, Action continuation);

        void PlayMusic();

        void PauseMusic();

        void StopMusic();

        void SetAudioRendering(bool enable);

        void Destroy();
    }

    /// <summary>
    /// Handler shapes for the start and stop events, each given the affected sample.
    /// </summary>
    public delegate void OnSampleStarted(Sample.Sample sample);

    public delegate void OnSampleStopped(Sample.Sample sample);
}
