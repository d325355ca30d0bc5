/*
 * Pad sample states numbered from one, so default zero names no state.
 */
namespace SamplerScripts.Sample
{
    public enum SampleState
    {
        Activated = 1,
        Deactivated = 2,
        Highlight = 3,
    }
}
