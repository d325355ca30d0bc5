/*
 * Fronts one audio engine created from the factory: its sampler unit plays individual samples, and
 * player 0 of its multi-player unit plays a pack's preview music. LoadSamplesPack builds a sampler
 * configuration and shows the loading screen. Once the engine reports loading done, it registers
 * the samples by Id and hides the screen. The sampler's start and stop notifications arrive as
 * sample Ids and are turned back into Sample objects through that registry before being raised as
 * events.
 */
using System.Collections.Generic;
using BRAROTIA.Audio;
using SamplerScripts.Common;
using SamplerScripts.Sample;

namespace SamplerScripts.Audio
{
    public class AudioManagerImpl : AudioManager
    {
        private readonly Dictionary<string, Sample.Sample> _loadedSamples;
        private readonly MusicGamingAudioEngine _musicGamingAudioEngine;
        private readonly LoadingScreen _loadingScreen;

        public AudioManagerImpl(AudioEngineFactory audioEngineFactory, LoadingScreen loadingScreen)
        {
            _loadingScreen = loadingScreen;
            _loadedSamples = new Dictionary<string, Sample.Sample>();
            _musicGamingAudioEngine = audioEngineFactory.CreateForApp(1, 30, -1);
            _musicGamingAudioEngine.GetSamplerUnit().SampleStopped += OnSampleStopped;
            _musicGamingAudioEngine.GetSamplerUnit().SampleStarted += OnSampleStarted;
        }

        public event OnSampleStopped SampleStoppedEvent;

        public event OnSampleStarted SampleStartedEvent;

        public void LoadSamplesPack(List<Sample.Sample> samples)
        {
            SetAudioRendering(true);
            // The registry is emptied at once but refilled only in the load callback, so start and
            // stop notifications during loading are dropped by the handlers below.
            _loadedSamples.Clear();
            var configuration = new SamplerConfiguration();
            for (int i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                // This is an exact runtime type check: only ExternalSample instances take the
                // external branch, where FilePath is the absolute .opus path set when the pack was
                // extracted.
                if (typeof(ExternalSample) == sample.GetType())
                {
                    configuration.AddExternal(sample.Id, sample.FilePath);
                }
                else
                {
                    // Internal paths are lowercased to match the resource names under
                    // SamplesBRAROTIA/.
                    configuration.AddInternal(sample.Id, "SamplesBRAROTIA/" + sample.FilePath.ToLowerInvariant());
                }
            }
            
            _loadingScreen.Show(ScreenBehaviour.TransitionOrientation.Top);

            // The callback ignores result: the samples are registered and the loading screen
            // hidden whenever the engine calls back.
            _musicGamingAudioEngine.GetSamplerUnit().Load(
                configuration, 
                result =>
                {
                    for (int i = 0; i < samples.Count; i++)
                    {
                        var sample = samples[i];
                        _loadedSamples.Add(sample.Id, sample);
                    }

                    _loadingScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
                }
            );
        }

        public void PlaySample(Sample.Sample sample)
        {
            _musicGamingAudioEngine.GetSamplerUnit().Start(sample.Id);
        }

        public void StopSample(Sample.Sample sample)
        {
            _musicGamingAudioEngine.GetSamplerUnit().Stop(sample.Id);
        }

        public void LoadMusic(SamplePack samplePack, System.Action continuation)
        {
            SetAudioRendering(true);
            // External packs carry an absolute preview file path set by the downloader, while
            // bundled ones resolve under "AllMusic/", e.g. PreviewPath "x" becomes "AllMusic/x".
            // The continuation runs whenever loading calls back, whatever the result.
            if (typeof(ExternalSamplePack) == samplePack.GetType())
            {
                _musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0)
                    .LoadExternal(samplePack.PreviewPath, result => { continuation.Invoke();});

            }
            else
            {
                _musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0)
                    .LoadInternal("AllMusic/"+samplePack.PreviewPath, result => { continuation.Invoke(); });
            }
        }

        /// <summary>
        /// All music controls act on player 0 only, the same player that LoadMusic fills.
        /// </summary>
        public void PlayMusic()
        {
            _musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0).Play();
        }

        public void PauseMusic()
        {
            _musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0).Pause();
        }

        public void StopMusic()
        {
            _musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0).Stop();
        }

        /// <summary>
        /// Both load methods turn rendering on first, so audio resumes if a caller had disabled it.
        /// </summary>
        public void SetAudioRendering(bool enable)
        {
            _musicGamingAudioEngine.SetAudioRendering(enable);
        }

        public void Destroy()
        {
            _musicGamingAudioEngine.Destroy();
        }

        /// <summary>
        /// Ids not in the registry, e.g. ones from a previous pack or notifications during loading,
        /// are ignored.
        /// </summary>
        private void OnSampleStopped(string sampleId)
        {
            if (!_loadedSamples.ContainsKey(sampleId))
            {
                return;
            }

            var sample = _loadedSamples[sampleId];
            SampleStoppedEvent?.Invoke(sample);
        }

        private void OnSampleStarted(string sampleId)
        {
            if (!_loadedSamples.ContainsKey(sampleId))
            {
                return;
            }

            var sample = _loadedSamples[sampleId];
            SampleStartedEvent?.Invoke(sample);
        }
    }
}
