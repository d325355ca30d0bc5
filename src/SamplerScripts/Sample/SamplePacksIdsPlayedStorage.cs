/*
 * Stores the played sample pack ids as one HashSet, read and written whole.
 */
using System.Collections.Generic;

namespace SamplerScripts.Sample
{
    public interface SamplePacksIdsPlayedStorage
    {
        HashSet<string> ReadSamplePacksIdsPlayed();

        void WriteSamplePacksIdsPlayed(HashSet<string> samplePacksIdsPlayedHashSet);
    }
}
