/*
 * Five ways the intro carousel can end, some tied to purchase and some not.
 */
namespace SamplerScripts.IntroCarousel {
    public enum IntroCarouselExitMode {
        SubscriptionSucceeded,
        FreeTrialPopupPositive,
        FreeTrialPopupNegative,
        WithoutPurchasePage,
        FreePremiumVersion
    }
}
