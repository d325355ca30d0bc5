/*
 * Maps each event type to the fixed name string written into a payload's event_type field. The
 * mapping is written out by hand rather than derived from enum names, so several strings differ
 * from their enum members. The string, not the enum value, is what leaves the device. An enum
 * member without a case falls to the default and throws, and this only shows up when that event is
 * sent.
 */
using System;

namespace BRAROTIA.GameEvent
{
    public static class EventTypeExtensions
    {
        /// <summary>
        /// Called for every public SendEvent. Persisted payloads already hold the resulting string,
        /// so changing a mapping affects only events created afterwards and leaves queued offline
        /// events under their old name.
        /// </summary>
        public static string StringValue(this EventType type)
        {
            switch (type)
            {
                case EventType.AdvertisingId:
                    return "advertising_id";
                case EventType.InappPurchased:
                    return "inapp_purchased";
                case EventType.AdRequested:
                    return "ad_requested";
                case EventType.AdDisplayed:
                    return "ad_displayed";
                case EventType.GameReport:
                    return "game_report";
                case EventType.ApplicationStart:
                    return "application_start";
                // Onboarding events are reported under carousel and slide names, for example
                // OnBoardingOpen becomes intro_carousel_display rather than anything containing
                // "onboarding".
                case EventType.OnBoardingOpen:
                    return "intro_carousel_display";
                case EventType.OnBoardingSecondSlideDisplayed:
                    return "intro_carousel_display_second_slide";
                case EventType.OnBoardingThirdSlideDisplayed:
                    return "intro_carousel_display_third_slide";
                case EventType.OnBoardingCloseToMainInterface:
                    return "last_carousel_slide_close_to_main_interface";
                case EventType.OnBoardingSubscriptionSlideAppLaunchDisplay:
                    return "subscription_slide_app_launch_display";
                case EventType.OnBoardingSubscriptionSlideAppLaunchDismiss:
                    return "subscription_slide_app_launch_dismiss";
                case EventType.OnBoardingFreeTrialPopupDisplay:
                    return "intro_carousel_free_trial_popup_display";
                case EventType.OnBoardingFreeTrialPopupNegative:
                    return "intro_carousel_free_trial_popup_negative";
                case EventType.OnBoardingFreeTrialPopupPositive:
                    return "intro_carousel_free_trial_popup_positive";
                // Store open and close are reported with display and dismiss wording, and the
                // splash variants add a subscription_splash prefix.
                case EventType.StoreOpen:
                    return "store_display";
                case EventType.StoreClose:
                    return "store_dismiss";
                case EventType.StoreSplashOpen:
                    return "subscription_splash_open_store_display";
                case EventType.StoreSplashClose:
                    return "subscription_splash_open_store_dismiss";
                case EventType.BuyClicked:
                    return "user_click_buy";
                case EventType.CustomRatingPopupDisplayed:
                    return "custom_rating_popup_displayed";
                case EventType.CustomRatingPopupClickOk:
                    return "custom_rating_popup_click_ok";
                case EventType.CustomRatingPopupClickNoThanks:
                    return "custom_rating_popup_click_no_thanks";
                case EventType.LessonReport:
                    return "lesson_report";
                case EventType.SamplePackLoad:
                    return "load_sample_pack_on_pad_screen";
                case EventType.InAppTransaction:
                    return "inapp_transaction";
                case EventType.InAppReceipt:
                    return "inapp_receipt";
                case EventType.AdditionalContentSynchronizationError:
                    return "additional_content_sync_error";
                case EventType.SamplePackDownloaderError:
                    return "sample_pack_downloader_error";
                case EventType.UiClickEvent:
                    return "ui_click";
                    
                // Reached by any enum value that has no case above. The exception propagates out
                // of SendEvent before a payload is created, so nothing is queued or persisted for
                // it.
                default:
                    throw new Exception("Unknown EventType");
            }
        }
    }
}
