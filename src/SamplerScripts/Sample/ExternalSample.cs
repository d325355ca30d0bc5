/*
 * Adds nothing to Sample; its constructor forwards every argument, including the stop-others
 * default of true, to the base class.
 */
namespace SamplerScripts.Sample
{
    public class ExternalSample : Sample
    {
        public ExternalSample(string id, SampleGroup group, string filepath, int position, float duration, bool shouldStopOtherSampleWithinSameGroup = true)
            : base(id, group, filepath, position, duration, shouldStopOtherSampleWithinSameGroup)
        {
        }
    }
}
