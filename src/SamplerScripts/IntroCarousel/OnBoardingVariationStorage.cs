/*
 * Saves and reads the chosen onboarding variation in a container.
 */
namespace SamplerScripts.IntroCarousel {
    public interface OnBoardingVariationStorage {
        void SaveVariation(VariationStorageContainer variation);

        VariationStorageContainer GetVariation();
    }
}
