/*
 * Holds the display logic for the in-house ad screen behind the InHouseAdsView interface. Show
 * records which placement is being presented, and OnScreenShown later reads it to switch the view
 * between the store content and a loader that leads into an interstitial. Analytics open and
 * dismiss events are sent only for the internal store placement. The interstitial path just hides
 * the screen when the ad fails or closes, and buying from the store hides it only after a
 * successful purchase result.
 */
using System;
using SamplerScripts.Common;
using SamplerScripts.Event;
using SamplerScripts.Store;

namespace SamplerScripts.InHouseAds {
    public class InHouseAdsPresenter {
        private readonly InHouseAdsView _view;
        private readonly EventManager _eventManager;
        private readonly InAppManager _inAppManager;

        private InHouseAdsPlacement _placement;

        public InHouseAdsPresenter(InHouseAdsView view, EventManager eventManager, InAppManager inAppManager) {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(eventManager);
            Precondition.CheckNotNull(inAppManager);

            _view = view;
            _eventManager = eventManager;
            _inAppManager = inAppManager;
        }

        /// <summary>
        /// The parameterless overload always presents the store, so it always sends the open event.
        /// </summary>
        public void Show() {
            _placement = InHouseAdsPlacement.InternalStoreAd;
            _eventManager.SendInHouseStoreScreenOpen();
        }

        public void Show(InHouseAdsPlacement placement) {
            _placement = placement;
            if (_placement == InHouseAdsPlacement.InternalStoreAd) {
                _eventManager.SendInHouseStoreScreenOpen();
            }
        }

        /// <summary>
        /// Relies on an earlier Show call to have set _placement; any value other than the two
        /// handled placements throws.
        /// </summary>
        public void OnScreenShown() {
            switch (_placement) {
                case InHouseAdsPlacement.ExternalInterstitialAd:
                    _view.SetStoreContentVisibility(false);
                    _view.SetLoadingVisibility(true);
                    _view.DisplayInterstitial();
                    break;
                case InHouseAdsPlacement.InternalStoreAd:
                    _view.SetStoreContentVisibility(true);
                    _view.SetLoadingVisibility(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void OnBackButtonClicked() {
            if (_placement == InHouseAdsPlacement.InternalStoreAd) {
                _eventManager.SendInHouseStoreScreenDismiss(SendStoreScreenDismissEnum.CloseButton);
            }

            _view.HideScreen();
        }

        public void OnStartFreeTrialButtonClicked() {
            const string sku = InAppConst.WeeklyPremiumPassId;

            // The callback hides the screen and logs the dismiss only on success; a failed
            // purchase leaves the store open with no message.
            InAppData data = _inAppManager.Buy(sku, (result) => {
                if (result.IsSuccess) {
                    _eventManager.SendInHouseStoreScreenDismiss(SendStoreScreenDismissEnum.BuyCompletedWeek);
                    _view.HideScreen();
                }
            });

            // Buy may return null, and then no buy-click event is sent.
            if (data != null)
            {
                _eventManager.SendBuyClicked(SendBuyClickedEnum.InHouseAdsStore, data.ProductId,
                    data.CurrencyCode, data.Price);
            }
        }

        public void OnAdsFailed() {
            _view.HideScreen();
        }

        public void OnAdsClosed() {
            _view.HideScreen();
        }
    }
}
