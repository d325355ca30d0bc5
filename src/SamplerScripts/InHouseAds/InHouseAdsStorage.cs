/*
 * Persists the count of ads shown as an int.
 */
namespace SamplerScripts.InHouseAds {
    public interface InHouseAdsStorage {
        int ReadNumberOfAdsShown();

        void WriteNumberOfAdsShown(int numberOfAdsShown);
    }
}
