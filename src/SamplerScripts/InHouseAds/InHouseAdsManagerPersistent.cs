/*
 * Decides whether to show an in-house ad at a screen transition, and which kind. No ad is shown to
 * subscribers, when the device has no network, or until 30 seconds have passed since the last
 * shown ad or since construction. The count of shown ads is read from storage once at construction
 * and written back after every successful show, so it carries across sessions. That count picks
 * the placement: the first five go to the internal store screen when the app status holder reports
 * deployed, and later ones go to an external interstitial.
 */
using System;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Common;
using SamplerScripts.Store;
using UnityEngine;
using TransitionOrientation = SamplerScripts.Common.ScreenBehaviour.TransitionOrientation;

namespace SamplerScripts.InHouseAds {
    public class InHouseAdsManagerPersistent : InHouseAdsManager {
        public const float MinimumTimeBetweenTwoInHouseAds = 30f;

        private readonly InHouseAdsStorage _storage;
        private readonly Func<InHouseAdsPlacement, TransitionOrientation, bool> _showInHouseScreenFunction;
        private readonly Func<float> _getCurrentTimeFunction;
        private readonly InAppManager _inappManager;
        private readonly ApplicationStatusHolder _applicationStatusHolder;

        private int _numberOfAdsShown;
        private float _lastShowTime;

        public InHouseAdsManagerPersistent(InHouseAdsStorage inHouseStorage, Func<InHouseAdsPlacement, TransitionOrientation, bool> showInHouseScreenFunction,
            Func<float> getCurrentTimeFunction, InAppManager inappManager, ApplicationStatusHolder applicationStatusHolder) {
            Precondition.CheckNotNull(inHouseStorage);
            Precondition.CheckNotNull(showInHouseScreenFunction);
            Precondition.CheckNotNull(getCurrentTimeFunction);
            Precondition.CheckNotNull(inappManager);
            Precondition.CheckNotNull(applicationStatusHolder);

            _storage = inHouseStorage;
            _showInHouseScreenFunction = showInHouseScreenFunction;
            _getCurrentTimeFunction = getCurrentTimeFunction;
            _inappManager = inappManager;
            _applicationStatusHolder = applicationStatusHolder;

            // Starting the clock here means no ad appears in the first 30 seconds: built at t=10,
            // a call at t=35 gives 25 and returns false, while one at t=40 gives 30 and passes.
            _lastShowTime = _getCurrentTimeFunction.Invoke();
            _numberOfAdsShown = _storage.ReadNumberOfAdsShown();
        }

        public bool ShowInHouseAdsIfAppropriate(TransitionOrientation transitionOrientation = TransitionOrientation.Left) {
            if (_inappManager.IsSubscribe()) {
                return false;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable) {
                return false;
            }
            
            var currentTime = _getCurrentTimeFunction.Invoke();
            var elapsedTimeBetweenTwoInHouseAds = currentTime - _lastShowTime;
            var isConvenientTimeToShowAdInHouse = elapsedTimeBetweenTwoInHouseAds >= MinimumTimeBetweenTwoInHouseAds;

            var placement = GetNextPlacement();

            // The count and the time advance only when the show function reports success; a
            // refused show leaves both unchanged, so the next call can try again at once.
            if (isConvenientTimeToShowAdInHouse && _showInHouseScreenFunction.Invoke(placement, transitionOrientation)) {
                _numberOfAdsShown++;
                _storage.WriteNumberOfAdsShown(_numberOfAdsShown);
                _lastShowTime = currentTime;
                return true;
            }

            return false;
        }

        private InHouseAdsPlacement GetNextPlacement() {
            const int maxNumberOfInternalAds = 5;
            // A count of 0 to 4 yields the store ad; at 5 or more, or when not deployed, the
            // interstitial is chosen.
            if (_numberOfAdsShown < maxNumberOfInternalAds && _applicationStatusHolder.IsDeployed()) {
                return InHouseAdsPlacement.InternalStoreAd;
            }

            return InHouseAdsPlacement.ExternalInterstitialAd;
        }
    }
}
