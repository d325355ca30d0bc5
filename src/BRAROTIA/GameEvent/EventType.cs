/*
 * Kinds of game events sent through IGameEventSender. They cover app start, ads, purchases,
 * onboarding slides and the free-trial popup, store screens, the rating popup, sample packs,
 * lessons, content errors and UI clicks.
 */
namespace BRAROTIA.GameEvent
{
    /// <summary>
    /// Members take implicit ordinals from 0 in declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum EventType
    {
        ApplicationStart,
        AdvertisingId,
        InappPurchased,
        AdRequested,
        AdDisplayed,
        GameReport,
        OnBoardingOpen,
        OnBoardingSecondSlideDisplayed,
        OnBoardingThirdSlideDisplayed,
        OnBoardingCloseToMainInterface,
        OnBoardingSubscriptionSlideAppLaunchDisplay,
        OnBoardingSubscriptionSlideAppLaunchDismiss,
        OnBoardingFreeTrialPopupDisplay,
        OnBoardingFreeTrialPopupNegative,
        OnBoardingFreeTrialPopupPositive,
        StoreOpen,
        StoreClose,
        StoreSplashOpen,
        StoreSplashClose,
        BuyClicked,
        CustomRatingPopupDisplayed,
        CustomRatingPopupClickOk,
        CustomRatingPopupClickNoThanks,
        SamplePackLoad,
        LessonReport,
        InAppTransaction,
        InAppReceipt,
        AdditionalContentSynchronizationError,
        SamplePackDownloaderError,
        UiClickEvent

    }
}
