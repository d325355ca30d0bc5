/*
 * Source contract for all sample packs and for a pack's cover looked up by id.
 */
using System.Collections.Generic;
using SamplerScripts.Sample;

namespace SamplerScripts.SampleRepository
{
    public interface SampleRepository
    {
        List<SamplePack> GetAllSamplePacks();

        SamplePackCover GetCover(string samplePackId);
    }
}
