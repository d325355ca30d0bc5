/*
 * Drives the intro carousel: page-view statistics, the purchase page, a free-trial popup and an
 * optional free premium slide. The constructor checks the config storage and, when the user has
 * won a subscription, switches the screen to the free premium version. Every way out goes through
 * HideScreen, which hides the screen, marks the carousel as completed so the manager no longer
 * asks for it, and sends the exit event for that mode. Purchases go through InAppManager.Buy; only
 * a successful result leaves the carousel, and a failure shows an error while the screen stays
 * open.
 */
using System;
using SamplerScripts.Common;
using SamplerScripts.Store;
using SamplerScripts.Event;
using Config;
using static Config.ConfigStorageContainer;

namespace SamplerScripts.IntroCarousel {
    public class IntroCarouselPresenter {
        private readonly IntroCarouselScreen _screen;
        private readonly InAppManager _inAppManager;
        private readonly IntroCarouselManager _introCarouselManager;
        private readonly EventManager _eventManager;

        /// <summary>
        /// Each flag makes its page statistic fire at most once per presenter, however often the
        /// user swipes back and forth.
        /// </summary>
        private bool _didSendSecondPageDisplayStat;
        private bool _didSendThirdPageDisplayStat;
        private bool _didSendForthPageDisplayStat;

        private bool _offeredPremiumVersion = false;

        private ConfigStorage _configStorage;

        public IntroCarouselPresenter(IntroCarouselScreen screen, InAppManager inAppManager, IntroCarouselManager introCarouselManager, EventManager eventManager, ConfigStorage configStorage) {
            Precondition.CheckNotNull(screen);
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(introCarouselManager);
            Precondition.CheckNotNull(eventManager);
            Precondition.CheckNotNull(configStorage);

            _screen = screen;
            _inAppManager = inAppManager;
            _introCarouselManager = introCarouselManager;
            _eventManager = eventManager;
            _configStorage = configStorage;

            // Runs inside the constructor, so the screen must already accept
            // SwitchToPremiumVersionForFree when the presenter is built.
            CheckDisplayFreePremiumSlide();
        }

        private void CheckDisplayFreePremiumSlide() {
            if (_configStorage.GetConfig().HasWonSubscriptionValue) {
                _offeredPremiumVersion = true;
                _screen.SwitchToPremiumVersionForFree();
            }
        }

        public bool IsPremiumVersionOffered() {
            return _offeredPremiumVersion;
        }
        
        public void OnButtonBuyClicked() {
            const string productId = InAppConst.WeeklyPremiumPassId;
            // Success exits with SubscriptionSucceeded; any other result keeps the carousel up and
            // shows an error.
            var data = _inAppManager.Buy(productId, (result) => {
                if (result.IsSuccess) {
                    HideScreen(IntroCarouselExitMode.SubscriptionSucceeded);
                }
                else {
                    _screen.ShowErrorMessage("Error", "Could not complete transaction.");
                }
            });

            if (data != null) {
                _eventManager.SendBuyClicked(SendBuyClickedEnum.OnBoarding,  data.ProductId, data.CurrencyCode, data.Price);
            }
        }

        /// <summary>
        /// Choosing the limited version does not exit yet; it opens the free-trial popup, whose two
        /// buttons decide the exit mode.
        /// </summary>
        public void OnButtonContinueWithLimitedVersionClicked() {
            _eventManager.SendOnBoardingFreeTrialPopupDisplay();
            _screen.ShowFreeTrialPopUp();
        }

        public void OnContinueWithFreePremiumVersionClicked() {
            HideScreen(IntroCarouselExitMode.FreePremiumVersion);
        }

        public void OnFreeTrialPopupNegativeButtonClicked() {
            _eventManager.SendOnBoardingFreeTrialPopupNegative();            
            HideScreen(IntroCarouselExitMode.FreeTrialPopupNegative);
        }

        public void OnFreeTrialPopupPositiveButtonClicked() {
            _eventManager.SendOnBoardingFreeTrialPopupPositive();

            const string productId = InAppConst.WeeklyPremiumPassId;
            // This purchase exits as FreeTrialPopupPositive rather than SubscriptionSucceeded, so
            // the dismiss event tells the two purchase paths apart.
            var data = _inAppManager.Buy(productId, (result) => {
                if (result.IsSuccess) {
                    HideScreen(IntroCarouselExitMode.FreeTrialPopupPositive);
                } else {
                    _screen.ShowErrorMessage("Error", "Could not complete transaction.");
                }
            });

            // Sent right after Buy returns, before the purchase callback has necessarily run; not
            // sent when Buy returns null.
            if (data != null) {
                _eventManager.SendBuyClicked(SendBuyClickedEnum.FreeTrialPopupPositive, data.ProductId, data.CurrencyCode, data.Price);
            }
        }

        public void OnButtonExitBeforePurchasePageClicked() {
            HideScreen(IntroCarouselExitMode.WithoutPurchasePage);
        }

        /// <summary>
        /// Page 0 and indexes above 3 send nothing; index 3 sends the store-display event.
        /// </summary>
        public void OnPageDisplayed(int pageIndex) {
            if (pageIndex == 1 && !_didSendSecondPageDisplayStat) {
                _didSendSecondPageDisplayStat = true;
                _eventManager.SendOnBoardingSecondSlideDisplayed();
            }
            else if (pageIndex == 2 && !_didSendThirdPageDisplayStat) {
                _didSendThirdPageDisplayStat = true;
                _eventManager.SendOnBoardingThirdSlideDisplayed();
            }
            else if (pageIndex == 3 && !_didSendForthPageDisplayStat) {
                _didSendForthPageDisplayStat = true;
                _eventManager.SendOnBoardingScreenDisplayStore();
            }
        }

        private void HideScreen(IntroCarouselExitMode exitMode) {
            _screen.Hide();
            // Completion is stored before the event is sent, so an exit mode with no case, which
            // throws below, still leaves the carousel hidden and marked done.
            _introCarouselManager.MarkCarouselAsCompleted();
            switch (exitMode) {
                case IntroCarouselExitMode.SubscriptionSucceeded:
                    _eventManager.SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum.BuyCompleted);
                    break;
                case IntroCarouselExitMode.FreeTrialPopupNegative:
                    _eventManager.SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum.FreeTrialPopupNegative);
                    break;
                case IntroCarouselExitMode.FreeTrialPopupPositive:
                    _eventManager.SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum.FreeTrialPopupPositive);
                    break;
                case IntroCarouselExitMode.WithoutPurchasePage:
                    _eventManager.SendOnBoardingScreenCloseWithoutStore();
                    break;
                case IntroCarouselExitMode.FreePremiumVersion:
                    _eventManager.SendOnBoardingScreenDismissStore(SendOnBoardingScreenDismissStoreEnum.FreePremiumSlideDismiss);
                    break;
                default:
                    throw new Exception("Missing IntroCarouselExitMode");
            }
        }
    }
}
