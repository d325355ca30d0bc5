/*
 * Persists the sample-pack order and the new-pack id lists as read/write pairs, and can clear the
 * storage.
 */
using System.Collections.Generic;

namespace SamplerScripts.AdditionalContent {
    public interface AdditionalContentProviderStorage {
        List<string> ReadSamplePackOrder();
        void WriteSamplePackOrder(List<string> samplePacksIds);
        List<string> ReadNewSamplePacks();
        void WriteNewSamplePacks(List<string> newSamplePacksIds);
        void CleanStorage();
    }
}
