/*
 * Contract for extracting sampler and sampling-synth files. It builds a request from resource and
 * disk path lists, runs that request as a job, or prunes unused files for it.
 */
using System.Collections.Generic;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface Extractor
    {
        ExtractorRequest CreateRequestForSamplerFiles(List<string> resourcePaths, List<string> diskPaths);
        ExtractorRequest CreateRequestForSamplingSynthFiles(List<string> resourcePaths, List<string> diskPaths);

        ExtractorJob Extract(ExtractorRequest extractorRequest);

        void RemoveUnusedFiles(ExtractorRequest extractorRequest);
    }
}
