/*
 * Persists the list of discovered features, read and written as a whole.
 */
using System.Collections.Generic;

namespace SamplerScripts.FeatureDiscovery {
    public interface FeatureDiscoveryStorage {
        List<Feature> ReadFeaturesDiscovered();
        void WriteFeaturesDiscovered(List<Feature> featuresDiscovered);
    }
}
