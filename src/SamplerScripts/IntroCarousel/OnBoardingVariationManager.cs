/*
 * Delivers an onboarding variation through a callback.
 */
using System;

namespace SamplerScripts.IntroCarousel {
    public interface OnBoardingVariationManager {
        void RequestVariation(Action<VariationsValue> callback);
    }

    /// <summary>
    /// Values start at 1, so a default VariationsValue of 0 matches no member.
    /// </summary>
    public enum VariationsValue {
        VariationVideoIos = 1,
        VariationImageIos = 2,
        VariationImageAndroid = 3,
        VariationImage001Android = 4,
        VariationImage002Android = 5
    }
}
