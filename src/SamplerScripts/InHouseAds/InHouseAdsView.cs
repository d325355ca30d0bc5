/*
 * View contract for the in-house ad screen: toggle store content and loading visibility, display
 * an interstitial, and hide the screen.
 */
namespace SamplerScripts.InHouseAds {
    public interface InHouseAdsView {
        void SetStoreContentVisibility(bool visibility);

        void SetLoadingVisibility(bool visibility);

        void DisplayInterstitial();

        void HideScreen();
    }
}
