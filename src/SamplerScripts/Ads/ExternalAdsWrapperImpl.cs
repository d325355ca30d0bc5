/*
 * Adapts the ads wrapper to the ExternalAdsWrapper interface by forwarding load and display
 * requests unchanged, with their placement type, name, flags and callbacks.
 */
using System;
using BRAROTIA.Ads;

namespace SamplerScripts.Ads
{
    public class ExternalAdsWrapperImpl : ExternalAdsWrapper
    {
        private readonly BRAROTIAMoPubWrapper _moPubWrapper;

        /// <summary>
        /// Every call below goes to this instance, so it must be set before LoadContent or
        /// DisplayContent runs.
        /// </summary>
        public ExternalAdsWrapperImpl(BRAROTIAMoPubWrapper moPubWrapper)
        {
            _moPubWrapper = moPubWrapper;
        }

        public void LoadContent(PlacementType type, string placementName,
            Action<PlacementLoadingState> loadingResult, bool displayWhenReady = false)
        {
            _moPubWrapper.LoadContent(type, placementName, loadingResult, displayWhenReady);
        }

        public void DisplayContent(PlacementType type, string placementName,
            Action<PlacementShowHideResult> displayCompletion,
            Action<PlacementInteractionState> closingCompletion = null)
        {
            _moPubWrapper.DisplayContent(type, placementName, displayCompletion, closingCompletion);
        }
    }
}
