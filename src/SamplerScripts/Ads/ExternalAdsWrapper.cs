/*
 * Ad placement contract. Loading by type and name reports a loading state and can display the ad
 * once it is ready. Displaying reports a show/hide result and, optionally, the interaction on
 * close.
 */
using System;
using BRAROTIA.Ads;

namespace SamplerScripts.Ads {
    public interface ExternalAdsWrapper {
        void LoadContent(PlacementType type, string placementName, Action<PlacementLoadingState> loadingResult,
            bool displayWhenReady = false);

        void DisplayContent(PlacementType type, string placementName, Action<PlacementShowHideResult> displayCompletion,
            Action<PlacementInteractionState> closingCompletion = null);
    }
}
