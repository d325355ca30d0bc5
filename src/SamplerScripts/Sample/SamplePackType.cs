/*
 * Pack tiers Free, Premium and Vip, with Free as the default zero value.
 */
namespace SamplerScripts.Sample
{
    public enum SamplePackType
    {
        Free,
        Premium,
        Vip,
    }
}
