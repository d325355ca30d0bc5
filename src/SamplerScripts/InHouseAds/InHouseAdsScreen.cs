/*
 * Unity screen that hosts the in-house ad and implements InHouseAdsView for its presenter. Start
 * wires up the presenter and preloads an interstitial for non-subscribers. Each Show overload
 * hands the placement to the presenter before the base transition, so it is already set when
 * OnScreenShown asks the presenter to pick store content or the loader. On the interstitial path
 * the view loads the ad and displays it once it reports Loaded; closing it hides the screen, and
 * an ad interaction starts a fresh preload. The button handlers are bound from the scene and
 * forward to the presenter.
 */
using System;
using System.Collections;
using BRAROTIA.Ads;
using SamplerScripts.Ads;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Common;
using SamplerScripts.PadScene;
using SamplerScripts.Store;
using JetBrains.Annotations;
using UnityEngine;

namespace SamplerScripts.InHouseAds {
    public class InHouseAdsScreen : ScreenBehaviour, InHouseAdsView {
        [SerializeField] private GameObject _storeContent;
        [SerializeField] private GameObject _loadingContent;
        [SerializeField] private Animator _loaderAnimator;

        [UsedImplicitly] private ExternalAdsWrapper _externalAdsWrapper;
        private InHouseAdsPresenter _presenter;

        [UsedImplicitly] private const string PlacementId = "BrarotiaMopubHomeInterstitial";

        /// <summary>
        /// The presenter is created here, so Show must not be called before Start has run.
        /// </summary>
        private void Start() {
            _externalAdsWrapper = PadSceneGraph.GetExternalAdsWrapper();
            _presenter = new InHouseAdsPresenter(this, ApplicationGraph.GetEventManager(), PadSceneGraph.GetInappManager());
            
            var inappManager = PadSceneGraph.GetInappManager();
            if (!inappManager.IsSubscribe())
            {
                LoadInterstitial(false);
            }
        }

        /// <summary>
        /// Shows the store placement; the presenter runs first so its state is ready for
        /// OnScreenShown.
        /// </summary>
        public override void Show(TransitionOrientation orientation = TransitionOrientation.Bottom) {
            _presenter.Show();
            base.Show(orientation);
        }

        public void Show(InHouseAdsPlacement placement, TransitionOrientation orientation = TransitionOrientation.Bottom) {
            _presenter.Show(placement);
            base.Show(orientation);
        }

        protected override void OnScreenShown() {
            base.OnScreenShown();
            _presenter.OnScreenShown();
        }

        protected override void OnScreenHidden() {
            base.OnScreenHidden();
            // Stops the loader animation when the screen goes away, since SetLoadingVisibility may
            // have left it enabled.
            _loaderAnimator.enabled = false;
        }

        [UsedImplicitly]
        public void OnBackButtonClicked() {
            _presenter.OnBackButtonClicked();
        }

        [UsedImplicitly]
        public void OnStartFreeTrialButtonClicked() {
            _presenter.OnStartFreeTrialButtonClicked();
        }

        #region InHouseAdsView implementation

        public void SetStoreContentVisibility(bool visibility) {
            _storeContent.SetActive(visibility);
        }

        public void SetLoadingVisibility(bool visibility) {
            _loadingContent.SetActive(visibility);
            // The animator is switched together with the loader, so it plays only while the loader
            // is visible.
            _loaderAnimator.enabled = visibility;
        }

        public void DisplayInterstitial() {
            LoadInterstitial(true);
        }

        public void HideScreen() {
            Hide();
        }
        
        #endregion

        /// <summary>
        /// With launchOnceLoaded false this only preloads; with true the ad is displayed as soon as
        /// loading reports Loaded.
        /// </summary>
        private void LoadInterstitial(bool launchOnceLoaded) {
            _externalAdsWrapper.LoadContent(PlacementType.Interstitial, PlacementId, loadingState => {
                switch (loadingState) {
                    case PlacementLoadingState.NotLoaded:
                    case PlacementLoadingState.Failure:
                    case PlacementLoadingState.Expired:
                        // A failed load-and-show hides the screen rather than leaving the loader
                        // up; a failed preload leaves the screen as it is.
                        if (launchOnceLoaded) {
                            _presenter.OnAdsFailed();
                        }
                        break;
                    case PlacementLoadingState.Loading:
                        break;
                    case PlacementLoadingState.Loaded:
                        if (launchOnceLoaded) {
                            // The close callback hides the screen whatever the result; the
                            // interaction callback starts a new preload without display.
                            _externalAdsWrapper.DisplayContent(PlacementType.Interstitial, PlacementId, result => {
                                _presenter.OnAdsClosed();
                            }, interaction => {
                                LoadInterstitial(false);
                            });
                        }
                        break;
                    default:
                        // Any state outside the five handled ones throws.
                        throw new ArgumentOutOfRangeException(nameof(loadingState), loadingState, null);
                }
            }, false);
        }

        private IEnumerator FakeInterstitialJob() {
            yield return new WaitForSeconds(2f);
            Hide();
        }
    }
}
