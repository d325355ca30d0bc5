/*
 * SamplePack subtype with no extra state or behaviour; its constructor forwards every argument
 * unchanged to the SamplePack base constructor.
 */
using System.Collections.Generic;

namespace SamplerScripts.Sample
{
    public class ExternalSamplePack : SamplePack
    {
        public ExternalSamplePack(string id, SamplePackType type, string title, string genre, string previewPath, float previewDurationInSeconds,
            IEnumerable<Sample> samples)
            : base(id, type, title, genre, previewPath, previewDurationInSeconds, samples)
        {
        }
    }
}
