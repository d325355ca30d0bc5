/*
 * Analytics contract with one send method per event. The events cover app start, onboarding slides
 * and store, free-trial popup answers, in-house and regular store screens, buy clicks, pack loads,
 * in-app transactions and receipts, lesson scores, sync and download errors, and UI clicks.
 * Dismissal and buy-click methods take an enum that names the cause or source, so callers choose
 * from a closed set instead of free text.
 */
using SamplerScripts.Lesson;
using SamplerScripts.Sample;
using SamplerScripts.Store;

namespace SamplerScripts.Event {
    public interface EventManager {
        void SendApplicationStartEvent();

        void SendOnBoardingScreenOpen();

        void SendOnBoardingSecondSlideDisplayed();

        void SendOnBoardingThirdSlideDisplayed();

        void SendOnBoardingScreenCloseWithoutStore();

        void SendOnBoardingScreenDisplayStore();

        void SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum screenDismissStoreEnum);

        void SendOnBoardingFreeTrialPopupDisplay();

        void SendOnBoardingFreeTrialPopupNegative();

        void SendOnBoardingFreeTrialPopupPositive();

        void SendInHouseStoreScreenOpen();

        void SendInHouseStoreScreenDismiss(SendStoreScreenDismissEnum screenDismissEnum);

        /// <summary>
        /// origin is a free string, unlike the enum-typed dismissal and buy-click causes.
        /// </summary>
        void SendStoreScreenOpen(string origin);

        void SendStoreScreenDismiss(SendStoreScreenDismissEnum screenDismissEnum);

        void SendBuyClicked(SendBuyClickedEnum source, string productId, string currencyCode, float price);

        void SendCatalogueScreenPackLoad(SamplePack samplePack);

        void SendInappTransaction(string jsonTranstaction);

        void SendInappReceipt(ReceiptEvent receiptEvent);

        void SendLessonScoreResult(LessonScoreResult lessonScoreResult);

        void SendAdditionalContentSynchronizationError(string message);

        void SendSamplePackDownloaderError(string message);

        void SendUiClickEvent(string buttonIdentifier);
    }

    /// <summary>
    /// Causes for leaving the onboarding store slide.
    /// </summary>
    public enum SendOnBoardingScreenDismissStoreEnum {
        BuyCompleted,
        FreeTrialPopupNegative,
        FreeTrialPopupPositive,
        FreePremiumSlideDismiss
    }

    /// <summary>
    /// Ways a store screen closes, with purchases split into weekly and yearly.
    /// </summary>
    public enum SendStoreScreenDismissEnum {
        BuyCompletedWeek,
        BuyCompletedYear,
        CloseButton,
        RestoreSuccess
    }

    public enum SendBuyClickedEnum {
        OnBoarding,
        FreeTrialPopupPositive,
        Store,
        InHouseAdsStore
    }
}
