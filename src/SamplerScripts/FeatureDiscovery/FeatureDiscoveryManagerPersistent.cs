/*
 * Tracks which features the user has already discovered. It keeps a persisted list of discovered
 * features and, derived from it, a discovery state per feature. The constructor loads the list
 * from storage and computes states for LoadSamplePack, StartAutoLesson and ManualLessonStep.
 * MarkFeatureAsDiscovered updates the list, rewrites storage and raises DiscoveryStateChangeEvent.
 * ManualLessonStep is held at NotToDiscover until StartAutoLesson has been discovered.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;

namespace SamplerScripts.FeatureDiscovery
{
    public class FeatureDiscoveryManagerPersistent : FeatureDiscoveryManager
    {
        private readonly FeatureDiscoveryStorage _storage;
        private readonly List<Feature> _featuresDiscovered;
        /// <summary>
        /// Only the three features set up in the constructor have entries, along with any feature
        /// later passed to MarkFeatureAsDiscovered.
        /// </summary>
        private readonly Dictionary<Feature, DiscoveryState> _discoveryStates;

        public FeatureDiscoveryManagerPersistent(FeatureDiscoveryStorage storage)
        {
            Precondition.CheckNotNull(storage);
            _storage = storage;
            _featuresDiscovered = new List<Feature>(_storage.ReadFeaturesDiscovered());
            _discoveryStates = new Dictionary<Feature, DiscoveryState>();

            if (_featuresDiscovered.Contains(Feature.LoadSamplePack))
            {
                _discoveryStates[Feature.LoadSamplePack] = DiscoveryState.Discovered;
            }
            else
            {
                _discoveryStates[Feature.LoadSamplePack] = DiscoveryState.ToDiscover;
            }

            if (_featuresDiscovered.Contains(Feature.StartAutoLesson))
            {
                _discoveryStates[Feature.StartAutoLesson] = DiscoveryState.Discovered;
            }
            else
            {
                _discoveryStates[Feature.StartAutoLesson] = DiscoveryState.ToDiscover;
            }
            // Example: a stored list holding only StartAutoLesson gives LoadSamplePack ToDiscover,
            // StartAutoLesson Discovered and ManualLessonStep ToDiscover. An empty list leaves
            // ManualLessonStep at NotToDiscover.
            if (_featuresDiscovered.Contains(Feature.ManualLessonStep))
            {
                _discoveryStates[Feature.ManualLessonStep] = DiscoveryState.Discovered;
            }
            else if (_featuresDiscovered.Contains(Feature.StartAutoLesson))
            {
                _discoveryStates[Feature.ManualLessonStep] = DiscoveryState.ToDiscover;
            }
            else
            {
                _discoveryStates[Feature.ManualLessonStep] = DiscoveryState.NotToDiscover;
            }
        }

        public event Action<Feature, DiscoveryState> DiscoveryStateChangeEvent;

        public DiscoveryState GetDiscoveryState(Feature feature)
        {
            // Uses the dictionary indexer, so asking about a feature without an entry throws
            // KeyNotFoundException.
            return _discoveryStates[feature];
        }

        public void MarkFeatureAsDiscovered(Feature feature)
        {
            // Repeated calls for the same feature return here, so storage is rewritten and events
            // are raised only on the first discovery.
            if (_featuresDiscovered.Contains(feature))
            {
                return;
            }

            _featuresDiscovered.Add(feature);

            _discoveryStates[feature] = DiscoveryState.Discovered;

            // The whole list is written before listeners are notified, so a handler that reads
            // storage already sees the new feature.
            _storage.WriteFeaturesDiscovered(_featuresDiscovered);
            SendDiscoveryStateChangeEvent(feature, DiscoveryState.Discovered);

            // Discovering StartAutoLesson unlocks a ManualLessonStep hint not yet discovered at
            // runtime, the same rule the constructor applies on load.
            if (feature == Feature.StartAutoLesson && !_featuresDiscovered.Contains(Feature.ManualLessonStep))
            {
                _discoveryStates[Feature.ManualLessonStep] = DiscoveryState.ToDiscover;
                SendDiscoveryStateChangeEvent(Feature.ManualLessonStep, DiscoveryState.ToDiscover);
            }
        }

        private void SendDiscoveryStateChangeEvent(Feature feature, DiscoveryState state)
        {
            DiscoveryStateChangeEvent?.Invoke(feature, state);
        }
    }
}
