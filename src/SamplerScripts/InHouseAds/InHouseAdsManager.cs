/*
 * Shows an in-house ad when appropriate and returns a bool result. The transition comes from the
 * bottom by default.
 */
using SamplerScripts.Common;

namespace SamplerScripts.InHouseAds {
    public interface InHouseAdsManager {
        bool ShowInHouseAdsIfAppropriate(
            ScreenBehaviour.TransitionOrientation transitionOrientation = ScreenBehaviour.TransitionOrientation.Bottom);
    }

    public enum InHouseAdsPlacement {
        InvalidPlacement,
        ExternalInterstitialAd,
        InternalStoreAd
    }
}
