/*
 * Tracks, for each feature, whether it is not to be discovered, still to discover, or discovered.
 * It offers a change event and a call that marks a feature as discovered.
 */
using System;

namespace SamplerScripts.FeatureDiscovery {
    public enum Feature {
        LoadSamplePack,
        StartAutoLesson,
        ManualLessonStep
    }

    public enum DiscoveryState {
        NotToDiscover,
        ToDiscover,
        Discovered
    }

    public interface FeatureDiscoveryManager {
        event Action<Feature, DiscoveryState> DiscoveryStateChangeEvent;

        DiscoveryState GetDiscoveryState(Feature feature);

        void MarkFeatureAsDiscovered(Feature feature);
    }
}
