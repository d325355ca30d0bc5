/*
 * Holds the patch loading screen's dependencies and forwards its requests: whether an onboarding
 * variation is already stored, fetching a variation, and fetching the weekly featured track, each
 * answered through a callback. While the presenter is alive, it relays the external sample pack
 * downloader's info messages to the screen's status text. The constructor subscribes to that
 * event, and Destroy must be called to unsubscribe, or the downloader keeps references to this
 * presenter and its screen.
 */
using SamplerScripts.AdditionalContent;
using SamplerScripts.Async;
using SamplerScripts.Common;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;
using UnityEngine;

namespace SamplerScripts.Patch
{
    public class PatchLoadingPresenter
    {
        private readonly PatchLoadingScreen _screen;
        private readonly OnBoardingVariationManager _onboardingVariationManager;
        private readonly OnBoardingVariationStorage _onboardingStorage;
        private readonly Config.WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;
        private readonly ExternalSamplePackDownloader _externalSamplePackDownloader;

        /// <summary>
        /// Each argument goes through Precondition.CheckNotNull before any field is set or the
        /// event is subscribed.
        /// </summary>
        public PatchLoadingPresenter(PatchLoadingScreen screen, OnBoardingVariationManager onboardingVariationManager, OnBoardingVariationStorage onboardingStorage, Config.WeeklyFeaturedTrackManager weeklyFeaturedTrackManager, ExternalSamplePackDownloader externalSamplePackDownloader)
        {
            Precondition.CheckNotNull(screen);
            Precondition.CheckNotNull(onboardingVariationManager);
            Precondition.CheckNotNull(onboardingStorage);
            Precondition.CheckNotNull(weeklyFeaturedTrackManager);
            Precondition.CheckNotNull(externalSamplePackDownloader);

            _screen = screen;
            _onboardingVariationManager = onboardingVariationManager;
            _onboardingStorage = onboardingStorage;
            _weeklyFeaturedTrackManager = weeklyFeaturedTrackManager;
            _externalSamplePackDownloader = externalSamplePackDownloader;

            _externalSamplePackDownloader.InfoMessageChanged += ExternalSamplePackDownloaderOnInfoMessageChanged;
        }

        private void ExternalSamplePackDownloaderOnInfoMessageChanged(string infoMessage)
        {
            _screen.SetStatusMessage(infoMessage);
        }

        public void Destroy()
        {
            _externalSamplePackDownloader.InfoMessageChanged -= ExternalSamplePackDownloaderOnInfoMessageChanged;
        }

        /// <summary>
        /// True when the storage returns any non-null variation; the value itself is not inspected.
        /// </summary>
        public bool HasOnboardingVariation()
        {
            return _onboardingStorage.GetVariation() != null;
        }

        public void RequestVariation(System.Action<VariationsValue> callback)
        {
            _onboardingVariationManager.RequestVariation(callback);
        }

        public void RequestWeeklyFeaturedTrack(System.Action<Config.WeeklyFeaturedTrack> callback)
        {
            _weeklyFeaturedTrackManager.RequestWeeklyFeaturedTrack(callback);
        }
    }
}
