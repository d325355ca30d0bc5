/*
 * Unlocks a sample pack in exchange for watching a rewarded video ad. RequestReward stores the
 * pack and the result callback, then asks the ads wrapper to load the placement; OnLoaded,
 * OnDisplayed and OnComplete then drive the request to a single outcome. Audio rendering is turned
 * off just before the ad is displayed. It is turned back on in CleanAfterCompletionOrFail, which
 * every final outcome calls after invoking the callback. Only one request is held at a time: a new
 * RequestReward overwrites the stored pack and callback of any pending one.
 */
using System;
using BRAROTIA.Ads;
using SamplerScripts.Ads;
using SamplerScripts.Audio;
using SamplerScripts.Sample;

namespace SamplerScripts.Reward
{
    public class RewardManagerAdsImpl : RewardManager
    {
        private const string PlacementName = "SamplerBrarotiaRewardVideoPlacement";

        private readonly ExternalAdsWrapper _externalAdsWrapper;
        private readonly AudioManager _audioManager;

        private SamplePack _samplePackToUnlock;
        private Action<SamplePack, bool> _requestAdResultAction;

        public RewardManagerAdsImpl(ExternalAdsWrapper externalAdsWrapper, AudioManager audioManager)
        {
            _externalAdsWrapper = externalAdsWrapper;
            _audioManager = audioManager;
        }

        public void RequestReward(SamplePack samplePack, Action<SamplePack, bool> result)
        {
            _samplePackToUnlock = samplePack;
            _requestAdResultAction = result;

            _externalAdsWrapper.LoadContent(PlacementType.RewardVideo, PlacementName, OnLoaded, false);
        }

        private void OnLoaded(PlacementLoadingState placementLoadingState)
        {
            // Loading is an intermediate state: nothing is reported, and the method waits for a
            // later call with a final state. Unknown values throw.
            switch (placementLoadingState)
            {
                case PlacementLoadingState.Loaded:
                    _audioManager.SetAudioRendering(false);

                    _externalAdsWrapper.DisplayContent(PlacementType.RewardVideo, PlacementName, OnDisplayed, OnComplete);
                    break;

                case PlacementLoadingState.NotLoaded:
                case PlacementLoadingState.Failure:
                case PlacementLoadingState.Expired:
                    // The callback runs before cleanup, which clears the stored pack and callback
                    // and re-enables audio, even though audio was never turned off on this path.
                    _requestAdResultAction(_samplePackToUnlock, false);

                    CleanAfterCompletionOrFail();
                    break;

                case PlacementLoadingState.Loading:
                    return;

                default:
                    throw new ArgumentOutOfRangeException("placementLoadingState", placementLoadingState, null);
            }
        }

        private void OnDisplayed(PlacementShowHideResult placementShowHideResult)
        {
            switch (placementShowHideResult)
            {
                case PlacementShowHideResult.ShowHideFailed:
                    _requestAdResultAction(_samplePackToUnlock, false);

                    CleanAfterCompletionOrFail();
                    break;

                // Success only means the ad is on screen; the outcome arrives later through
                // OnComplete.
                case PlacementShowHideResult.ShowHideSucceeded:
                    return;

                default:
                    throw new ArgumentOutOfRangeException("placementShowHideResult", placementShowHideResult, null);
            }
        }

        private void OnComplete(PlacementInteractionState placementInteractionState)
        {
            // Example: a Clicked notification keeps the request open; a following Rewarded reports
            // true, while None reports false.
            switch (placementInteractionState)
            {
                case PlacementInteractionState.None:
                    _requestAdResultAction(_samplePackToUnlock, false);

                    CleanAfterCompletionOrFail();
                    break;

                case PlacementInteractionState.Clicked:
                    return;

                case PlacementInteractionState.Rewarded:
                    _requestAdResultAction(_samplePackToUnlock, true);

                    CleanAfterCompletionOrFail();
                    break;

                default:
                    throw new ArgumentOutOfRangeException("placementInteractionState", placementInteractionState, null);
            }
        }

        private void CleanAfterCompletionOrFail()
        {
            _audioManager.SetAudioRendering(true);

            _requestAdResultAction = null;
            _samplePackToUnlock = null;
        }
    }
}
