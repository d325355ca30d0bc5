/*
 * Turns app actions into analytics events, each sent as one Sender.SendEvent call carrying an
 * EventType and a string value. Some values are passed through as given, such as origins, pack
 * ids, error messages and button identifiers. Others are fixed labels chosen from an enum, and the
 * rest are JSON that JsonUtility produces from the small serializable classes nested here. Every
 * onboarding event goes through SendOnBoardingEvent, which attaches the onboarding variation
 * currently held in storage, so its JSON has both a value and a variation field.
 */
using System;
using BRAROTIA.GameEvent;
using SamplerScripts.Common;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Lesson;
using SamplerScripts.Sample;
using SamplerScripts.Store;

namespace SamplerScripts.Event
{
    public class EventManagerImpl : EventManager
    {
        private readonly Sender _sender;
        private readonly OnBoardingVariationStorage _onBoardingVariationStorage;

        public EventManagerImpl(Sender sender, OnBoardingVariationStorage onBoardingVariationStorage)
        {
            // Both dependencies are checked up front, so every send path can use them without null
            // checks.
            Precondition.CheckNotNull(sender);
            Precondition.CheckNotNull(onBoardingVariationStorage);
            _sender = sender;
            _onBoardingVariationStorage = onBoardingVariationStorage;
        }

        public void SendApplicationStartEvent()
        {
            // No value is given, so the Sender's default empty string is sent.
            _sender.SendEvent(EventType.ApplicationStart);
        }

        public void SendOnBoardingScreenOpen()
        {
            SendOnBoardingEvent(EventType.OnBoardingOpen);
        }

        public void SendOnBoardingSecondSlideDisplayed()
        {
            SendOnBoardingEvent(EventType.OnBoardingSecondSlideDisplayed);
        }

        public void SendOnBoardingThirdSlideDisplayed()
        {
            SendOnBoardingEvent(EventType.OnBoardingThirdSlideDisplayed);
        }

        public void SendOnBoardingScreenCloseWithoutStore()
        {
            SendOnBoardingEvent(EventType.OnBoardingCloseToMainInterface);
        }

        public void SendOnBoardingScreenDisplayStore()
        {
            SendOnBoardingEvent(EventType.OnBoardingSubscriptionSlideAppLaunchDisplay);
        }

        public void SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum screenDismissStoreEnum)
        {
            // Each dismiss reason becomes a label in the event's JSON value field. An enum value
            // not listed here throws instead of sending.
            switch (screenDismissStoreEnum)
            {
                case SendOnBoardingScreenDismissStoreEnum.BuyCompleted:
                    SendOnBoardingEvent(EventType.OnBoardingSubscriptionSlideAppLaunchDismiss, "BUY_COMPLETED");
                    break;
                case SendOnBoardingScreenDismissStoreEnum.FreeTrialPopupNegative:
                    SendOnBoardingEvent(EventType.OnBoardingSubscriptionSlideAppLaunchDismiss, "FREE_TRIAL_POPUP_NEGATIVE");
                    break;
                case SendOnBoardingScreenDismissStoreEnum.FreeTrialPopupPositive:
                    SendOnBoardingEvent(EventType.OnBoardingSubscriptionSlideAppLaunchDismiss, "FREE_TRIAL_POPUP_POSITIVE");
                    break;
                case SendOnBoardingScreenDismissStoreEnum.FreePremiumSlideDismiss:
                    // FreePremiumSlideDismiss is reported with the same CLOSE_BUTTON label that
                    // the store screens use.
                    SendOnBoardingEvent(EventType.OnBoardingSubscriptionSlideAppLaunchDismiss, "CLOSE_BUTTON");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(screenDismissStoreEnum), screenDismissStoreEnum, null);
            }
        }

        public void SendOnBoardingFreeTrialPopupDisplay()
        {
            SendOnBoardingEvent(EventType.OnBoardingFreeTrialPopupDisplay);
        }
        
        public void SendOnBoardingFreeTrialPopupNegative()
        {
            SendOnBoardingEvent(EventType.OnBoardingFreeTrialPopupNegative);
        }
        
        public void SendOnBoardingFreeTrialPopupPositive()
        {
            SendOnBoardingEvent(EventType.OnBoardingFreeTrialPopupPositive);
        }

        private void SendOnBoardingEvent(EventType eventType, string value="")
        {
            // The variation is read at send time rather than cached, so a variation stored after
            // construction appears in later events. With no stored container the variation is
            // null.
            VariationStorageContainer currentVariation = _onBoardingVariationStorage.GetVariation();
            string variation = currentVariation?.SelectedVariation;
            // For a BuyCompleted dismiss with variation "B", this builds
            // {"value":"BUY_COMPLETED","variation":"B"}.
            OnBoardingEvent onBoardingEvent = new OnBoardingEvent(value, variation);
            _sender.SendEvent(eventType, onBoardingEvent.ToJsonString());
        }

        public void SendInHouseStoreScreenOpen()
        {
            _sender.SendEvent(EventType.StoreSplashOpen);
        }

        public void SendInHouseStoreScreenDismiss(SendStoreScreenDismissEnum screenDismissEnum)
        {
            // Shares its label mapping with SendStoreScreenDismiss, so both store screens report
            // dismiss reasons with the same strings.
            string dismissValue = ConvertSendStoreScreenDismissEnumToStringValue(screenDismissEnum);
            _sender.SendEvent(EventType.StoreSplashClose, dismissValue);
        }
        
        public void SendStoreScreenOpen(string origin)
        {
            // The origin string is sent as is, without JSON wrapping.
            _sender.SendEvent(EventType.StoreOpen, origin);
        }

        public void SendStoreScreenDismiss(SendStoreScreenDismissEnum screenDismissEnum)
        {
            string dismissValue = ConvertSendStoreScreenDismissEnumToStringValue(screenDismissEnum);
            _sender.SendEvent(EventType.StoreClose, dismissValue);
        }

        public void SendBuyClicked(SendBuyClickedEnum source, string productId, string currencyCode, float price)
        {
            string sourceName;
            // The source enum becomes an upper-case label. OnBoarding is reported as
            // INTRO_CAROUSEL and InHouseAdsStore as STORE_SPLASH.
            switch (source)
            {
                case SendBuyClickedEnum.OnBoarding:
                    sourceName = "INTRO_CAROUSEL";
                    break;

                case SendBuyClickedEnum.Store:
                    sourceName = "STORE";
                    break;

                case SendBuyClickedEnum.InHouseAdsStore:
                    sourceName = "STORE_SPLASH";
                    break;
                
                case SendBuyClickedEnum.FreeTrialPopupPositive:
                    sourceName = "FREE_TRIAL_POPUP_POSITIVE";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }

            // Example: a Store click on product "weekly" in USD sends JSON whose source is
            // "STORE", productId "weekly", currencyCode "USD", with price as a number.
            ClickBuyEvent clickBuyEvent = new ClickBuyEvent(sourceName, productId, currencyCode, price);
            _sender.SendEvent(EventType.BuyClicked, clickBuyEvent.ToJsonString());
        }

        public void SendCatalogueScreenPackLoad(SamplePack samplePack)
        {
            // Only the pack's Id is sent, not its other data.
            _sender.SendEvent(EventType.SamplePackLoad, samplePack.Id);
        }

        public void SendLessonScoreResult(LessonScoreResult lessonScoreResult)
        {
            // The report combines the navigation origin and score percent from the result with the
            // lesson's pack id and lesson id.
            Lesson.Lesson lesson = lessonScoreResult.GetLesson();
            // The pack id is already a string; ToString() throws on a lesson without one.
            LessonReport lessonReport = new LessonReport(
                lessonScoreResult.GetNavigationOrigin(),
                lesson.GetSamplePackId().ToString(),
                lesson.GetId(),
                lessonScoreResult.GetCurrentScorePercent());

            // The LessonReport fields are snake_case, so the JSON keys are start_origin,
            // sample_pack_id, lesson_id and score.
            _sender.SendEvent(EventType.LessonReport, lessonReport.ToJsonString());
        }

        public void SendAdditionalContentSynchronizationError(string message)
        {
            _sender.SendEvent(EventType.AdditionalContentSynchronizationError, message);
        }

        public void SendSamplePackDownloaderError(string message)
        {
            _sender.SendEvent(EventType.SamplePackDownloaderError, message);
        }

        public void SendUiClickEvent(string buttonIdentifier)
        {
            _sender.SendEvent(EventType.UiClickEvent, buttonIdentifier);
        }

        public void SendInappTransaction(string jsonTransaction)
        {
            // The transaction string is forwarded unchanged.
            _sender.SendEvent(EventType.InAppTransaction, jsonTransaction);
        }

        public void SendInappReceipt(ReceiptEvent receiptEvent)
        {
            _sender.SendEvent(EventType.InAppReceipt, receiptEvent.ToJSONString());
        }

        /// <summary>
        /// Any enum value without a case throws ArgumentOutOfRangeException, so a new dismiss
        /// reason needs a new case here.
        /// </summary>
        private static string ConvertSendStoreScreenDismissEnumToStringValue(SendStoreScreenDismissEnum screenDismissEnum)
        {
            switch (screenDismissEnum)
            {
                case SendStoreScreenDismissEnum.BuyCompletedWeek:
                    return "BUY_COMPLETED_WEEK";
                case SendStoreScreenDismissEnum.BuyCompletedYear:
                    return "BUY_COMPLETED_YEAR";
                case SendStoreScreenDismissEnum.CloseButton:
                    return "CLOSE_BUTTON";
                case SendStoreScreenDismissEnum.RestoreSuccess:
                    return "RESTORE_SUCCESS";
                default:
                    throw new ArgumentOutOfRangeException(nameof(screenDismissEnum), screenDismissEnum, null);
            }
        }

        /// <summary>
        /// JsonUtility writes the public fields of a [Serializable] class, so each field name
        /// becomes a JSON key; renaming a field changes the event payload.
        /// </summary>
        [Serializable]
        private class ClickBuyEvent
        {
            public string source;
            public string productId;
            public string currencyCode;
            public float price;

            public ClickBuyEvent(string source, string productId, string currencyCode, float price)
            {
                this.source = source;
                this.productId = productId;
                this.currencyCode = currencyCode;
                this.price = price;
            }

            public string ToJsonString()
            {
                return UnityEngine.JsonUtility.ToJson(this);
            }
        }

        /// <summary>
        /// Follows the same pattern as ClickBuyEvent; score is the percentage taken from the lesson
        /// result.
        /// </summary>
        [Serializable]
        private class LessonReport
        {
            public string start_origin;
            public string sample_pack_id;
            public string lesson_id;
            public float score;

            public LessonReport(string startOrigin, string samplePackId, string lessonId, float score)
            {
                start_origin = startOrigin;
                sample_pack_id = samplePackId;
                lesson_id = lessonId;
                this.score = score;
            }

            public string ToJsonString()
            {
                return UnityEngine.JsonUtility.ToJson(this);
            }
        }

        /// <summary>
        /// Shared payload for all onboarding events. value is empty unless a dismiss reason is
        /// given, and variation may be null.
        /// </summary>
        [Serializable]
        private class OnBoardingEvent
        {
            public string value;
            public string variation;

            public OnBoardingEvent(string value, string variation)
            {
                this.value = value;
                this.variation = variation;
            }

            public string ToJsonString()
            {
                return UnityEngine.JsonUtility.ToJson(this);
            }
        }

        /// <summary>
        /// Transport boundary for every event in this class. value defaults to an empty string for
        /// events that carry no data.
        /// </summary>
        public interface Sender
        {
            void SendEvent(EventType eventType, string value = "");
        }
    }
}
