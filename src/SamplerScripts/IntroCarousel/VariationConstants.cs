/*
 * Holds the A/B test key the web manager writes into saved variation containers.
 */
namespace SamplerScripts.IntroCarousel
{
    public static class VariationConstants
    {
        public static string AbTestKey = "carousel_0001";
    }
}
