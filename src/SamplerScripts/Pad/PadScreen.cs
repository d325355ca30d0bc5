/*
 * Runs the main pad screen. Start takes its managers from the scene and application graphs,
 * subscribes to UI and manager events, and fits the pad grid, premium button and bottom bar to the
 * current sample pack and subscription. Clicks on the top bar, the toolbar handlers, the lesson
 * list and the catalogue go to the lesson, sample, store, reward and analytics managers. Manager
 * events then switch the adaptive toolbar, the click interceptor and the two tutorial overlays.
 * Start must run before any handler, because every private manager field is set there. The main
 * canvas is turned off while the lesson list or the catalogue is fully shown.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Rating;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Catalogue;
using SamplerScripts.Common;
using SamplerScripts.Deck;
using SamplerScripts.Event;
using SamplerScripts.FeatureDiscovery;
using SamplerScripts.InHouseAds;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Lesson;
using SamplerScripts.Lesson.ListScreen;
using SamplerScripts.Lesson.ResultScreen;
using SamplerScripts.PadScene;
using SamplerScripts.Rating.Dialog;
using SamplerScripts.Reward;
using SamplerScripts.Sample;
using SamplerScripts.Store;
using SamplerScripts.Tutorial;
using SamplerScripts.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
    public class PadScreen : MonoBehaviour
    {
        /// <summary>
        /// The pad's own canvas. Only its enabled flag is toggled, by
        /// SynchronizeInternalCanvasVisibility, so the pad's objects stay active while it is
        /// hidden.
        /// </summary>
        [SerializeField]
        private Canvas _canvas;

        /// <summary>
        /// When ticked in the inspector, Start shows the intro carousel even when the carousel
        /// manager says it should not be shown.
        /// </summary>
        [SerializeField]
        private bool _forceIntroCarousel;
        
        /// <summary>
        /// Hidden while the user is subscribed and shown otherwise, through
        /// SyncUiVisibilityWithSubscription.
        /// </summary>
        [SerializeField]
        private Button _premiumButton;
        
        
        /// <summary>
        /// Scene references set in the inspector. Start subscribes to several of them without null
        /// checks, so each must be assigned.
        /// </summary>
        public PadGridView InternalPadGridView;
        public TopBar InternalTopBarButtonHandler;
        public FreestyleButtonHandler InternalFreestyleButtonHandler;
        public LearningButtonHandler InternalLearningButtonHandler;
        public AdaptiveToolbar InternalAdaptiveToolbar;
        public CatalogueScreen InternalCatalogueScreen;
        public StoreScreen InternalStoreScreen;
        public LessonResultScreen InternalLessonResultScreen;
        public LessonListScreen InternalLessonListScreen;
        public LoadingScreen InternalLoadingScreen;
        /// <summary>
        /// Active only while a lesson runs in Auto mode. LessonStarted turns it on for Auto, and
        /// LessonFinished and a null current lesson turn it off.
        /// </summary>
        public GameObject InternalClickInterceptor;
        public PadTutorialScreen InternalPadTutorialScreen;
        public GameObject InternalDiscoverManualLesson;
        public RatingDialogScreenBehaviour InternalRatingPopup;
        /// <summary>
        /// The bottom bar's height becomes the grid's bottom offset, so the grid sits above the bar
        /// when the bar is visible.
        /// </summary>
        public RectTransform InternalBottomBarRectTransform;
        public RectTransform InternalPadGridRectTransform;

        /// <summary>
        /// Manager references stay null until Start runs, so handlers that use them assume Start
        /// has already run.
        /// </summary>
        private SampleManager _sampleManager;
        private EventManager _eventManager;
        private InAppManager _inappManager;
        private LessonManager _lessonManager;
        private InHouseAdsManager _inHouseAdsManager;
        private FeatureDiscoveryManager _featureDiscoveryManager;
        private DeckManager _deckManager;
        private Statistics _statistics;

        /// <summary>
        /// The managers are fetched first because the subscriptions and sync calls below use them.
        /// </summary>
        private void Start()
        {
            _sampleManager = PadSceneGraph.GetSampleManager();
            _eventManager = ApplicationGraph.GetEventManager();
            _inappManager = PadSceneGraph.GetInappManager();
            _lessonManager = PadSceneGraph.GetLessonManager();
            _inHouseAdsManager = PadSceneGraph.GetInHouseAdsManager();
            _featureDiscoveryManager = PadSceneGraph.GetFeatureDiscoveryManager();
            _deckManager = PadSceneGraph.GetDeckManager();
            _statistics = StatisticsImpl.Instance;
            
            // Removing the handler before adding it keeps at most one copy of this handler on the
            // event, however often this runs.
            InternalPadGridView.PadPressed -= OnPadPressed;
            InternalPadGridView.PadPressed += OnPadPressed;

            InternalTopBarButtonHandler.CatalogClickListener -= OnCatalogClicked;
            InternalTopBarButtonHandler.CatalogClickListener += OnCatalogClicked;
            InternalTopBarButtonHandler.LessonClickListener += OnTopBarLessonBtnClicked;
            InternalTopBarButtonHandler.StoreClickListener -= OnStoreClicked;
            InternalTopBarButtonHandler.StoreClickListener += OnStoreClicked;

            InternalFreestyleButtonHandler.LessonClickListener -= OnTryLessonButtonClicked;
            InternalFreestyleButtonHandler.LessonClickListener += OnTryLessonButtonClicked;

            InternalLearningButtonHandler.ClearLessonClickListener -= OnClearLessonButtonClicked;
            InternalLearningButtonHandler.ClearLessonClickListener += OnClearLessonButtonClicked;
            InternalLearningButtonHandler.ToggleAutoModeClickListener -= OnToggleAutoModeButtonClicked;
            InternalLearningButtonHandler.ToggleAutoModeClickListener += OnToggleAutoModeButtonClicked;
            InternalLearningButtonHandler.RetryLessonButtonClickListener -= OnRetryLessonButtonClicked;
            InternalLearningButtonHandler.RetryLessonButtonClickListener += OnRetryLessonButtonClicked;

            InternalLessonListScreen.PremiumButtonClickedEvent += LessonListScreenOnPremiumButtonClickedEvent;
            InternalLessonListScreen.CatalogueButtonClickedEvent += LessonListScreenOnCatalogueButtonClickedEvent;
            InternalLessonListScreen.LessonButtonClickedEvent += LessonListScreenOnLessonButtonClickedEvent;
            InternalLessonListScreen.StateChanged += InternalLessonListScreenOnStateChanged;

            InternalCatalogueScreen.BackButtonClickedEvent += CatalogueScreenOnBackButtonClickedEvent;
            InternalCatalogueScreen.VipButtonClickedEvent +=CatalogueScreenOnVipButtonClickedEvent;
            InternalCatalogueScreen.LessonButtonClickedEvent += CatalogueScreenOnLessonButtonClickedEvent;
            InternalCatalogueScreen.GetPremiumButtonClickedEvent += CatalogueScreenOnGetPremiumButtonClickedEvent;
            InternalCatalogueScreen.PlayButtonClickedEvent += CatalogueScreenOnPlayButtonClickedEvent;
            InternalCatalogueScreen.StateChanged += InternalCatalogueScreenOnStateChanged;

            _lessonManager.CurrentLessonChangedEvent += LessonManagerOnCurrentLessonChangedEvent;
            _lessonManager.LessonStartedEvent += LessonStarted;
            _lessonManager.LessonFinishedEvent += LessonFinished;

            _inappManager.OnInAppsUnlockedDelegate += InAppManagerOnSubscriptionUnlocked;
            _inappManager.OnInAppsLockedDelegate += InAppManagerOnSubscriptionLocked;

            // Runs after the in-app subscriptions, so later lock and unlock changes are caught and
            // the current state is applied now.
            SyncUiVisibilityWithSubscription();

            _sampleManager.CurrentSamplePackIdChangedEvent += CurrentSamplePackIdChanged;

            IntroCarouselManager introCarouselManager = PadSceneGraph.GetIntroCarouselManager();
            // The carousel appears when the manager asks for it or when the inspector flag forces
            // it.
            if (introCarouselManager.ShouldCarouselBeShown() || _forceIntroCarousel)
            {
                introCarouselManager.ShowCarousel();
            }

            // Fills the grid with the samples of the pack that is current at startup. Later pack
            // changes arrive through CurrentSamplePackIdChanged.
            SynchronizeWithCurrentSamplePack(_sampleManager.GetCurrentSamplePackId());

            // Both overlays start hidden. They are only re-evaluated on lesson, lesson-change or
            // feature-discovery events.
            InternalPadTutorialScreen.gameObject.SetActive(false);
            InternalDiscoverManualLesson.SetActive(false);

            _featureDiscoveryManager.DiscoveryStateChangeEvent += FeatureDiscoveryManagerOnDiscoveryStateChangeEvent;

            // Sets the canvas's starting state from the current states of the lesson list and
            // catalogue screens.
            SynchronizeInternalCanvasVisibility();
        }

        /// <summary>
        /// Detaches this component from the lesson list, the catalogue and the managers subscribed
        /// in Start, so they stop calling into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            InternalLessonListScreen.PremiumButtonClickedEvent -= LessonListScreenOnPremiumButtonClickedEvent;
            InternalLessonListScreen.CatalogueButtonClickedEvent -= LessonListScreenOnCatalogueButtonClickedEvent;
            InternalLessonListScreen.LessonButtonClickedEvent -= LessonListScreenOnLessonButtonClickedEvent;
            InternalLessonListScreen.StateChanged -= InternalLessonListScreenOnStateChanged;

            InternalCatalogueScreen.BackButtonClickedEvent -= CatalogueScreenOnBackButtonClickedEvent;
            InternalCatalogueScreen.VipButtonClickedEvent -=CatalogueScreenOnVipButtonClickedEvent;
            InternalCatalogueScreen.LessonButtonClickedEvent -= CatalogueScreenOnLessonButtonClickedEvent;
            InternalCatalogueScreen.GetPremiumButtonClickedEvent -= CatalogueScreenOnGetPremiumButtonClickedEvent;
            InternalCatalogueScreen.PlayButtonClickedEvent -= CatalogueScreenOnPlayButtonClickedEvent;
            InternalCatalogueScreen.StateChanged -= InternalCatalogueScreenOnStateChanged;
            
            _inappManager.OnInAppsUnlockedDelegate -= InAppManagerOnSubscriptionUnlocked;
            _inappManager.OnInAppsLockedDelegate -= InAppManagerOnSubscriptionLocked;

            _sampleManager.CurrentSamplePackIdChangedEvent -= CurrentSamplePackIdChanged;

            _lessonManager.CurrentLessonChangedEvent -= LessonManagerOnCurrentLessonChangedEvent;
            _lessonManager.LessonStartedEvent -= LessonStarted;
            _lessonManager.LessonFinishedEvent -= LessonFinished;
            
            _featureDiscoveryManager.DiscoveryStateChangeEvent -= FeatureDiscoveryManagerOnDiscoveryStateChangeEvent;
        }

        /// <summary>
        /// UsedImplicitly marks a method called only from inspector-bound UI, with no callers in
        /// code.
        /// </summary>
        [UsedImplicitly]
        private void OnBottomBarClicked()
        {
            // The first argument names where the store was opened from. Each entry point in this
            // class passes its own tag.
            InternalStoreScreen.Show("BOTTOM_PREMIUM_BAR", ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void OnPadPressed(Sample.Sample sample)
        {
            _sampleManager.PlaySample(sample);
        }

        private void OnCatalogClicked()
        {
            _eventManager.SendUiClickEvent("pad_btn_catalogue");
            InternalCatalogueScreen.Show(ScreenBehaviour.TransitionOrientation.Bottom);
            // The in-house ad uses the same transition direction as the catalogue it opens with.
            _inHouseAdsManager.ShowInHouseAdsIfAppropriate(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void OnTopBarLessonBtnClicked()
        {
            _eventManager.SendUiClickEvent("pad_btn_lesson_top_bar");
            InternalLessonListScreen.Show(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void OnStoreClicked()
        {
            InternalStoreScreen.Show("PAD_SCREEN", ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void OnTryLessonButtonClicked()
        {
            _eventManager.SendUiClickEvent("pad_btn_try_lesson");
            InternalLessonListScreen.Show(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        /// <summary>
        /// Stops playback before dropping the current lesson. The toolbar is switched back to
        /// freestyle directly here.
        /// </summary>
        private void OnClearLessonButtonClicked()
        {
            _eventManager.SendUiClickEvent("pad_btn_exit_lesson");
            _lessonManager.StopLesson();
            _lessonManager.ClearCurrentLesson();
            InternalAdaptiveToolbar.ShowFreestyleView();
        }

        /// <summary>
        /// A null lesson means none is selected: the toolbar goes back to freestyle and clicks
        /// reach the pads again. Either way, both tutorial overlays are re-evaluated against the
        /// new lesson.
        /// </summary>
        private void LessonManagerOnCurrentLessonChangedEvent(Lesson.Lesson lesson)
        {
            if (lesson == null)
            {
                InternalAdaptiveToolbar.ShowFreestyleView();
                InternalClickInterceptor.SetActive(false);
            }
            else
            {
                InternalAdaptiveToolbar.ShowLearningView();
            }

            InternalPadTutorialScreen.gameObject.SetActive(DisplayDiscoverStartAudioLesson());
            InternalDiscoverManualLesson.SetActive(DisplayManualLessonStep());
        }

        /// <summary>
        /// When an Auto run finishes, the same lesson is restarted in Manual mode with an empty
        /// source tag and pad clicks are unblocked. Only Manual runs send their score result to
        /// analytics.
        /// </summary>
        private void LessonFinished(LessonScoreResult lessonScoreResult, LessonMode lessonMode)
        {
            if (lessonMode == LessonMode.Auto)
            {
                InternalClickInterceptor.SetActive(false);
                _lessonManager.StartLesson(lessonScoreResult.GetLesson(),string .Empty, LessonMode.Manual);
            }
            else if (lessonMode == LessonMode.Manual)
            {
                _eventManager.SendLessonScoreResult(lessonScoreResult);
            }
        }

        /// <summary>
        /// An Auto run blocks pad clicks with the interceptor, and any other mode unblocks them.
        /// </summary>
        private void LessonStarted(Lesson.Lesson lesson, LessonMode lessonMode)
        {
            if (lessonMode == LessonMode.Auto)
            {
                InternalClickInterceptor.SetActive(true);
            }
            else
            {
                InternalClickInterceptor.SetActive(false);
            }

            InternalPadTutorialScreen.gameObject.SetActive(DisplayDiscoverStartAudioLesson());
            InternalDiscoverManualLesson.SetActive(DisplayManualLessonStep());
        }

        /// <summary>
        /// Discovery changes can make a hint due or done, so both overlays are recomputed. The
        /// feature and state arguments are not used.
        /// </summary>
        private void FeatureDiscoveryManagerOnDiscoveryStateChangeEvent(Feature feature, DiscoveryState state)
        {
            InternalPadTutorialScreen.gameObject.SetActive(DisplayDiscoverStartAudioLesson());
            InternalDiscoverManualLesson.SetActive(DisplayManualLessonStep());
        }

        /// <summary>
        /// True only when a lesson is current, the mode is not Auto, the lesson's pack is the first
        /// sample pack, and ManualLessonStep is still ToDiscover. For example, a Manual lesson on
        /// the first pack with the feature undiscovered gives true, while the same lesson in Auto
        /// gives false.
        /// </summary>
        private bool DisplayManualLessonStep()
        {
            Lesson.Lesson currentLesson = _lessonManager.GetCurrentLesson();
            if (currentLesson == null)
            {
                return false;
            }

            LessonMode lessonMode = _lessonManager.GetCurrentMode();
            if (lessonMode == LessonMode.Auto)
            {
                return false;
            }

            string samplePackId = currentLesson.GetSamplePackId();
            SamplePack samplePack = _sampleManager.GetSamplePack(samplePackId);
            if (samplePack.Id != SamplePack.FirstSamplePackId)
            {
                return false;
            }

            DiscoveryState discoveryState = _featureDiscoveryManager.GetDiscoveryState(Feature.ManualLessonStep);
            return discoveryState == DiscoveryState.ToDiscover;
        }

        /// <summary>
        /// True only when a lesson is current, its pack supports auto mode, and StartAutoLesson is
        /// still ToDiscover. The lesson mode is not checked here.
        /// </summary>
        private bool DisplayDiscoverStartAudioLesson()
        {
            Lesson.Lesson currentLesson = _lessonManager.GetCurrentLesson();
            if (currentLesson == null)
            {
                return false;
            }

            string samplePackId = currentLesson.GetSamplePackId();
            SamplePack samplePack = _sampleManager.GetSamplePack(samplePackId);
            if (!samplePack.IsAutoModeSupported())
            {
                return false;
            }

            DiscoveryState discoveryState = _featureDiscoveryManager.GetDiscoveryState(Feature.StartAutoLesson);
            return discoveryState == DiscoveryState.ToDiscover;
        }

        /// <summary>
        /// Stops the current lesson and restarts it in the opposite mode with the PAD_SCREEN
        /// source. Any mode other than Manual or Auto throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnToggleAutoModeButtonClicked()
        {
            Lesson.Lesson lesson = _lessonManager.GetCurrentLesson();

            switch (_lessonManager.GetCurrentMode())
            {
                case LessonMode.Manual:
                    _eventManager.SendUiClickEvent("pad_btn_auto_play_on_lesson");
                    _lessonManager.StopLesson();
                    _lessonManager.StartLesson(lesson, "PAD_SCREEN", LessonMode.Auto);
                    break;

                case LessonMode.Auto:
                    _eventManager.SendUiClickEvent("pad_btn_auto_play_off_lesson");
                    _lessonManager.StopLesson();
                    _lessonManager.StartLesson(lesson, "PAD_SCREEN", LessonMode.Manual);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnRetryLessonButtonClicked()
        {
            _eventManager.SendUiClickEvent("pad_btn_retry_lesson");

            // The lesson is read before ClearCurrentLesson so the same lesson can be restarted in
            // Manual mode.
            Lesson.Lesson lesson = _lessonManager.GetCurrentLesson();
            _lessonManager.ClearCurrentLesson();
            _lessonManager.StartLesson(lesson, "PAD_SCREEN", LessonMode.Manual);
        }

        private void LessonListScreenOnPremiumButtonClickedEvent()
        {
            InternalStoreScreen.Show("LESSON_LIST_SCREEN", ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void LessonListScreenOnCatalogueButtonClickedEvent()
        {
            _eventManager.SendUiClickEvent("lesson_list_btn_catalogue");
            // The list slides out to the right while the catalogue enters from the left, which
            // makes the two look like neighbouring pages.
            InternalLessonListScreen.Hide(ScreenBehaviour.TransitionOrientation.Right);
            InternalCatalogueScreen.Show(ScreenBehaviour.TransitionOrientation.Left);
            _inHouseAdsManager.ShowInHouseAdsIfAppropriate(ScreenBehaviour.TransitionOrientation.Left);
        }

        /// <summary>
        /// Stops and clears any running lesson, then switches the current pack to the lesson's pack
        /// before starting, so the grid holds that pack's samples. Both screens are hidden, since
        /// the list may have been opened over the catalogue.
        /// </summary>
        private void LessonListScreenOnLessonButtonClickedEvent(Lesson.Lesson lesson)
        {
            _eventManager.SendUiClickEvent("lesson_list_btn_item_play");

            _lessonManager.StopLesson();
            _lessonManager.ClearCurrentLesson();
            _sampleManager.SetCurrentSamplePackId(lesson.GetSamplePackId());

            _lessonManager.StartLesson(lesson, "LESSON_LIST_SCREEN", LessonMode.Manual);

            InternalLessonListScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
            InternalCatalogueScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void CatalogueScreenOnVipButtonClickedEvent()
        {
            InternalStoreScreen.Show("CATALOGUE_SCREEN", ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void CatalogueScreenOnBackButtonClickedEvent()
        {
            _eventManager.SendUiClickEvent("catalogue_btn_pad");
            InternalCatalogueScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        private void CatalogueScreenOnLessonButtonClickedEvent(SamplePack samplePack)
        {
            _eventManager.SendUiClickEvent("catalogue_btn_item_lesson");
            InternalCatalogueScreen.Hide(ScreenBehaviour.TransitionOrientation.Left);
            // Opens the lesson list for the chosen pack. The catalogue leaves to the left and the
            // list enters from the right, the reverse of the list-to-catalogue move.
            InternalLessonListScreen.Show(samplePack, ScreenBehaviour.TransitionOrientation.Right);
        }

        /// <summary>
        /// A loading screen covers the UI until the reward callback arrives and is hidden whatever
        /// the outcome. On success the lesson is cleared, the catalogue closes, the pack is
        /// unlocked temporarily, the load is counted, the pack becomes current and analytics are
        /// sent. On failure the catalogue stays open.
        /// </summary>
        private void CatalogueScreenOnGetPremiumButtonClickedEvent(SamplePack pack)
        {
            RewardManager rewardManager = PadSceneGraph.GetRewardManager();
            InternalLoadingScreen.Show(ScreenBehaviour.TransitionOrientation.Bottom);
            rewardManager.RequestReward(pack, delegate (SamplePack samplePack, bool success)
            {
                InternalLoadingScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
                if (success)
                {
                    _lessonManager.ClearCurrentLesson();
                    InternalCatalogueScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
                    _sampleManager.UnlockTemporarily(samplePack);
                    _statistics.IncrementNbSamplePackLoaded();
                    // The pack is unlocked before it becomes current, so the unlock is already in
                    // place when the pack switch is handled.
                    _sampleManager.SetCurrentSamplePackId(samplePack.Id);
                    _eventManager.SendCatalogueScreenPackLoad(samplePack);
                }
            });
        }
        
        /// <summary>
        /// Follows the same steps as a successful reward, but without the reward request, the
        /// unlock or the analytics event.
        /// </summary>
        private void CatalogueScreenOnPlayButtonClickedEvent(SamplePack samplePack)
        {
            _lessonManager.ClearCurrentLesson();
            _statistics.IncrementNbSamplePackLoaded();
            _sampleManager.SetCurrentSamplePackId(samplePack.Id);
            InternalCatalogueScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
        }

        /// <summary>
        /// Lock and unlock events are both handled by re-reading the subscription state, so the
        /// in-app id is not used.
        /// </summary>
        private void InAppManagerOnSubscriptionLocked(string inappId)
        {
            SyncUiVisibilityWithSubscription();
        }

        private void InAppManagerOnSubscriptionUnlocked(string inappId)
        {
            SyncUiVisibilityWithSubscription();
        }

        /// <summary>
        /// Subscribed users see neither the premium button nor the bottom bar. Unsubscribed users
        /// see both, and the grid is shrunk to make room for the bar.
        /// </summary>
        private void SyncUiVisibilityWithSubscription()
        {
            bool isSubscribed = _inappManager.IsSubscribe();
            _premiumButton.gameObject.SetActive(!isSubscribed);
            if (isSubscribed)
            {
                HideBottomBar();
            }
            else
            {
                ShowBottomBar();
            }
        }

        /// <summary>
        /// The bar is activated before its height is read. The grid's bottom offset is then set to
        /// that height and its x offset is kept; for example, a bar 120 units tall gives offsetMin
        /// (x, 120).
        /// </summary>
        private void ShowBottomBar()
        {
            InternalBottomBarRectTransform.gameObject.SetActive(true);
            float bottomBarHeight = InternalBottomBarRectTransform.rect.height;
            InternalPadGridRectTransform.offsetMin = new Vector2(InternalPadGridRectTransform.offsetMin.x,
                bottomBarHeight);
        }

        /// <summary>
        /// With the bar hidden, the grid's bottom offset is set to a fixed 40 units and its x
        /// offset is kept.
        /// </summary>
        private void HideBottomBar()
        {
            InternalBottomBarRectTransform.gameObject.SetActive(false);
            InternalPadGridRectTransform.offsetMin = new Vector2(InternalPadGridRectTransform.offsetMin.x, 40);
        }

        /// <summary>
        /// On each pack change, this checks whether a rating request is due, resets the deck to
        /// DeckA and refills the grid. The rating dialog is started on a coroutine, so the grid
        /// refresh happens first.
        /// </summary>
        private void CurrentSamplePackIdChanged(string samplePackId)
        {
            if (RatingRules.ShouldDisplayRatingRequest(
                StatisticsImpl.Instance,
                ApplicationGraph.GetConfigStorage(),
                PadSceneGraph.GetInappManager().IsSubscribe()))
            {
                StartCoroutine(DisplayRatingDialogWithDelay());
            }

            _deckManager.SetDeck(Deck.Deck.DeckA);

            SynchronizeWithCurrentSamplePack(samplePackId);
        }
        
        /// <summary>
        /// Waits one second of scaled game time before showing the rating popup from the bottom.
        /// </summary>
        private IEnumerator DisplayRatingDialogWithDelay()
        {
            yield return new WaitForSeconds(1.0f);
            InternalRatingPopup.Show(ScreenBehaviour.TransitionOrientation.Bottom);
        }
        /// <summary>
        /// Replaces the grid's samples with those of the given pack.
        /// </summary>
        private void SynchronizeWithCurrentSamplePack(string samplePackId)
        {
            SamplePack samplePack = _sampleManager.GetSamplePack(samplePackId);
            InternalPadGridView.SetSamples(samplePack.Samples);
        }

        /// <summary>
        /// Any state change of the lesson list re-evaluates whether the pad canvas should render.
        /// </summary>
        private void InternalLessonListScreenOnStateChanged(ScreenBehaviour.State newState)
        {
            SynchronizeInternalCanvasVisibility();
        }

        /// <summary>
        /// Any state change of the catalogue re-evaluates whether the pad canvas should render.
        /// </summary>
        private void InternalCatalogueScreenOnStateChanged(ScreenBehaviour.State newState)
        {
            SynchronizeInternalCanvasVisibility();
        }

        /// <summary>
        /// Turns the canvas off when at least one of the two screens is Shown and on in every other
        /// case, including while they are showing or hiding, so the pad stays visible behind
        /// transitions. For example, list Shown with catalogue Hiding gives off, and both Hiding
        /// gives on.
        /// </summary>
        private void SynchronizeInternalCanvasVisibility()
        {
            ScreenBehaviour.State lessonListScreenState = InternalLessonListScreen.GetCurrentState();
            ScreenBehaviour.State cataloguePopupState = InternalCatalogueScreen.GetCurrentState();

            if (lessonListScreenState == ScreenBehaviour.State.Shown || cataloguePopupState == ScreenBehaviour.State.Shown)
            {
                _canvas.enabled = false;
            }
            else if (lessonListScreenState == ScreenBehaviour.State.Shown &&
                     cataloguePopupState == ScreenBehaviour.State.Hiding)
            {
                _canvas.enabled = false;
            }
            else if (cataloguePopupState == ScreenBehaviour.State.Shown &&
                     lessonListScreenState == ScreenBehaviour.State.Hiding)
            {
                _canvas.enabled = false;
            }
            else
            {
                _canvas.enabled = true;
            }
        }
    }
}
