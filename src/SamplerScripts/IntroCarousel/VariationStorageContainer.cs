/*
 * Record of one variation choice: the test key, the variation string, and whether it came from a
 * local fallback rather than the service. It is stored as JSON and can render itself as a
 * one-entry JSON array.
 */
using System;

namespace SamplerScripts.IntroCarousel
{
    [Serializable]
    public class VariationStorageContainer
    {
        public string AbTestKey;
        public string SelectedVariation;
        public bool IsLocal;

        public VariationStorageContainer(string abTestKey, string selectedVariation, bool isLocal)
        {
            AbTestKey = abTestKey;
            SelectedVariation = selectedVariation;
            IsLocal = isLocal;
        }

        public string GetVariationAsJsonString()
        {
            if ((AbTestKey == null) || (SelectedVariation == null))
            {
                return null;
            }

            // carousel_0001 and control give [{"abtest_key":"carousel_0001",
            // "variation":"control"}]; IsLocal is left out.
            return "[{\"abtest_key\":\"" +
                   AbTestKey +
                   "\", \"variation\":\"" +
                   SelectedVariation + "\"}]";
        }
    }
}
