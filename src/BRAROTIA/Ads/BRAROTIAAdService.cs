/*
 * Shared ad vocabulary: a banner callback that reports display state and height, a service name
 * constant, and enums for placement display, interaction, loading, show/hide result and type.
 */
namespace BRAROTIA.Ads
{
    public delegate void BannerDisplayStateDidChange(PlacementDisplayState newDisplayState, float bannerHeight);

    public static class BRAROTIAAdService
    {
        public const string AdServiceNameMopub = "mopub";
    }

    public enum PlacementDisplayState
    {
        NotDisplayed,
        Displayed
    }

    public enum PlacementInteractionState
    {
        None,
        Clicked,
        Rewarded
    }

    /// <summary>
    /// The declared order sets ordinals 0 to 4, running from NotLoaded through Loaded.
    /// </summary>
    public enum PlacementLoadingState
    {
        NotLoaded,
        Failure,
        Expired,
        Loading,
        Loaded
    }

    public enum PlacementShowHideResult
    {
        ShowHideFailed,
        ShowHideSucceeded
    }

    public enum PlacementType
    {
        Interstitial,
        RewardVideo,
        Banner
    }
}
