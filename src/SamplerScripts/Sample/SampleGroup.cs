/*
 * Fourteen sample groups numbered one through fourteen, so the default zero value names no group.
 */
namespace SamplerScripts.Sample
{
    public enum SampleGroup
    {
        SampleGroup1 = 1,
        SampleGroup2 = 2,
        SampleGroup3 = 3,
        SampleGroup4 = 4,
        Bass = 5,
        Lead = 6,
        Drums = 7,
        Fx = 8,
        Fx1 = 9,
        Fx2 = 10,
        Fx3 = 11,
        Fx4 = 12,
        Fx5 = 13,
        Fx6 = 14,
    }
}
