/*
 * Runs an intro carousel screen: swipe gestures and button clicks move a scroll-snap component,
 * and user choices are forwarded to an IntroCarouselPresenter that is built in Start with this
 * screen as its view. When a page change starts, the buttons are disabled and a coroutine fades
 * from the current description canvas group to the one indexed by the new page. When the change
 * ends, a purchase slide may be appended once, the presenter is told which page is shown, slide
 * appear and disappear hooks are called, and only the current page and its neighbours stay active.
 * Both fade routines and the end callback rely on _didAppendLastSlide and
 * _currentlyDisplayedDescriptionCanvasGroup.
 */
using System.Collections;
using System.Collections.Generic;
using SamplerScripts.Common;
using Config;
using JetBrains.Annotations;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.PadScene;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.IntroCarousel
{
    /// <summary>
    /// The presenter receives this object as its view, so it can hide the screen, show errors or
    /// the free-trial popup, and switch the last description.
    /// </summary>
    public class IntroCarouselScreenBehaviour : MonoBehaviour, IntroCarouselScreen
    {
        public IntroCarouselScrollSnap ScrollSnap;
        public IntroCarouselSwipeRecognizer SwipeRecognizer;
        public IntroCarouselPager Pager;
        public GameObject FreeTrialPopUp;

        private ConfigStorageContainer.ConfigStorage _configStorage;

        /// <summary>
        /// Set once, when LastSlide is added to the carousel; until then the final page is not
        /// treated as the purchase page.
        /// </summary>
        private bool _didAppendLastSlide;
        public IntroCarouselVideoSlide LastSlide;

        public Button NextButton;
        public Button PurchaseButton;
        public Button AccessPremiumButton;
        public Button ContinueButton;

        /// <summary>
        /// Indexed by page index in both fade routines, so it needs an entry for every page that
        /// can be reached; entry 0 is shown first.
        /// </summary>
        public CanvasGroup[] DescriptionContainers;

        /// <summary>
        /// Target of the next fade-out; each transition routine replaces it with the page it faded
        /// in.
        /// </summary>
        private CanvasGroup _currentlyDisplayedDescriptionCanvasGroup;

        public CanvasGroup PrivacyPoliciesContainerIos;
        public CanvasGroup PrivacyPoliciesContainerAndroid;
        private CanvasGroup _privacyPoliciesContainer;

        [SerializeField] private CanvasGroup _freePremiumDescriptionCanvasGroup;

        [SerializeField] private Canvas _internalCamera;

        /// <summary>
        /// Uses PreviousPageIndex, so during a transition it is true when the page being left is
        /// the appended purchase page, and the privacy and continue elements fade out with it.
        /// </summary>
        private bool IsDisplayingPurchasePage => _didAppendLastSlide && IsLastSlide(ScrollSnap.PreviousPageIndex);

        private IntroCarouselPresenter _presenter;

        private void Awake()
        {
            _didAppendLastSlide = false;
            _currentlyDisplayedDescriptionCanvasGroup = DescriptionContainers[0];

            // On iPad the carousel is narrowed to the middle 76% of its parent (anchors 0.12 to
            // 0.88) while its vertical anchors are kept.
            if (DeviceUtils.IsIpad())
            {
                var carouselRect = ScrollSnap.gameObject.GetComponent<RectTransform>();
                carouselRect.anchorMin = new Vector2(0.12f, carouselRect.anchorMin.y);
                carouselRect.anchorMax = new Vector2(0.88f, carouselRect.anchorMax.y);
            }
            
            // OnDestroy stops the coroutine and removes this handler again.
            SwipeRecognizer.StartInputCoroutine();
            SwipeRecognizer.SwipeDetected += OnSwipeDetected;

            _privacyPoliciesContainer = PrivacyPoliciesContainerAndroid;
            _configStorage = ApplicationGraph.GetConfigStorage();
        }

        private void OnDestroy()
        {   
            SwipeRecognizer.StopInputCoroutine();
            SwipeRecognizer.SwipeDetected -= OnSwipeDetected;
        }

        private void Start()
        {
            PurchaseButton.onClick.AddListener(OnIntroCarouselPurchaseButtonClicked);
            ContinueButton.onClick.AddListener(OnIntroCarouselContinueWithLimitedVersionClicked);
            NextButton.onClick.AddListener(OnIntroCarouselNextButtonClicked);
            AccessPremiumButton.onClick.AddListener(OnIntroCarouselAccessPremiumButtonClicked);

            // The initial page gets OnSlideWillAppear here, because the other call happens in
            // OnCarouselPageChangeEnd and only when the page index changed.
            ScrollSnap.GetChildObjectAtIndex(0).GetComponent<IntroCarouselVideoSlide>().OnSlideWillAppear();

            _presenter = new IntroCarouselPresenter(this, PadSceneGraph.GetInappManager(),
                PadSceneGraph.GetIntroCarouselManager(),
                ApplicationGraph.GetEventManager(), ApplicationGraph.GetConfigStorage());
            // Makes this canvas render through the scene's main camera.
            _internalCamera.worldCamera = PadSceneGraph.GetMainCamera();
        }

        public void Hide()
        {
            // Destroying the GameObject triggers OnDestroy, which stops swipe input and
            // unsubscribes.
            Destroy(gameObject);
        }

        public void ShowErrorMessage(string title, string message)
        {
            var mnPopup = new MNPopup(title, message);
            // The single OK action has an empty body, so it only closes the popup.
            mnPopup.AddAction("OK", () => { });
            mnPopup.Show();
        }

      
        public void ShowFreeTrialPopUp()
        {
            // Stopping input keeps swipes from moving the carousel behind the popup.
            SwipeRecognizer.StopInputCoroutine();
            FreeTrialPopUp.SetActive(true);
        }

        #region Animation control  methods

        /// <summary>
        ///     Is called right before the scroll snap starts the animation to the next page.
        /// </summary>
        [UsedImplicitly]
        public void OnCarouselPageChangeStart()
        {
            // Both buttons stay disabled for the whole animation and are re-enabled at the end of
            // OnCarouselPageChangeEnd.
            NextButton.interactable = false;
            PurchaseButton.interactable = false;

            // If the index did not change, no pager or description update happens.
            if (ScrollSnap.PreviousPageIndex != ScrollSnap.CurrentPageIndex)
            {
                Pager.gameObject.SetActive(!IsLastSlide(ScrollSnap.CurrentPageIndex));

                if (_presenter.IsPremiumVersionOffered())
                {
                    StartCoroutine(FreePremiumDescriptionTransitionRoutine(ScrollSnap.CurrentPageIndex));
                }
                else
                {
                    StartCoroutine(DescriptionTransitionRoutine(ScrollSnap.CurrentPageIndex));
                }
            }
        }

        /// <summary>
        ///     Is called when scroll snap has completed the page change animation and there's
        ///     a brand new page on the screen.
        /// </summary>
        [UsedImplicitly]
        public void OnCarouselPageChangeEnd()
        {
            // The purchase slide is added the first time page 1 finishes showing, and only when
            // the app reports it is deployed and the config does not disable the fourth slide. For
            // example, with three pages (0 to 2) it becomes page 3, and page 2 stops being the
            // last slide.
            if (ScrollSnap.CurrentPageIndex == 1 && !_didAppendLastSlide &&
                PadSceneGraph.GetApplicationStatusHolder().IsDeployed() && !_configStorage.GetConfig().FourthSlideDisabledValue)
            {
                _didAppendLastSlide = true;
                ScrollSnap.AddChild(LastSlide.gameObject, true);
            }

            // The presenter is notified on every end callback, even when the page index did not
            // change.
            _presenter.OnPageDisplayed(ScrollSnap.CurrentPageIndex);

            if (ScrollSnap.PreviousPageIndex != ScrollSnap.CurrentPageIndex)
            {
                // Every slide is first told it will disappear, and then only the current one is
                // told it will appear.
                OnNewSlideWillAppear();
                var currentPageIndex = ScrollSnap.CurrentPageIndex;
                ScrollSnap.GetChildObjectAtIndex(currentPageIndex).GetComponent<IntroCarouselVideoSlide>()
                    .OnSlideWillAppear();
                Pager.OnPageIndexChanged(currentPageIndex);
                UpdateSlideActiveStateForPageIndex(currentPageIndex);
            }

            NextButton.interactable = true;
            PurchaseButton.interactable = true;
        }

        [UsedImplicitly]
        public void OnFreeTrialPopupNegativeButtonClicked()
        {
            _presenter.OnFreeTrialPopupNegativeButtonClicked();
        }

        [UsedImplicitly]
        public void OnFreeTrialPopupPositiveButtonClicked()
        {
            _presenter.OnFreeTrialPopupPositiveButtonClicked();
        }

        public void SwitchToPremiumVersionForFree()
        {
            // The fade routines read this array when they start, so this must run before the
            // transition to the last page to show the free-premium text.
            DescriptionContainers[DescriptionContainers.Length - 1] = _freePremiumDescriptionCanvasGroup;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A left swipe moves forward to the next page, and a right swipe moves back.
        /// </summary>
        private void OnSwipeDetected(bool leftDirection)
        {
            // If the animation in progress, the swipe gesture is not allowed
            if (ScrollSnap.IsAnimating())
            {
                return;
            }

            // Cancel drag to force the page switch from the swipe
            ScrollSnap.CancelDrag();

            if (leftDirection)
            {
                ScrollSnap.TransitionToNextScreen();
            }
            else
            {
                ScrollSnap.TransitionToPreviousScreen();
            }
        }

        /// <summary>
        ///     Coroutine to fade in the new page's description block and fade out the previous page's description block
        /// </summary>
        /// <param name="newPageIndex">New description container's index.</param>
        /// <returns></returns>
        private IEnumerator DescriptionTransitionRoutine(int newPageIndex)
        {
            // Each fade half lasts 0.1 s, about 0.2 s in total. At a frame time of 0.016 s, the
            // fade-out reaches 0 after about seven frames.
            var duration = 0.1f;
            var time = 0f;
            var fadeInValue = 0f;
            var fadeOutValue = 1f;
            var newDescriptionCanvasGroup = DescriptionContainers[newPageIndex];

            // The last page only counts as the purchase page after the extra slide was appended.
            var isGoingToPurchaseSlide = _didAppendLastSlide && IsLastSlide(newPageIndex);

            if (isGoingToPurchaseSlide)
            {
                Pager.gameObject.SetActive(false);
                _privacyPoliciesContainer.gameObject.SetActive(true);
                PurchaseButton.gameObject.SetActive(true);
                ContinueButton.gameObject.SetActive(true);
                NextButton.gameObject.SetActive(false);
            }
            else
            {
                Pager.gameObject.SetActive(true);
                PurchaseButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(true);
                NextButton.GetComponentInChildren<Text>().text = GetNextButtonTextForPageIndex(newPageIndex);
            }

            // Lerp clamps its t to 1 once time passes duration, so the loop always writes alpha 0
            // on its final frame.
            while (fadeOutValue > 0)
            {
                fadeOutValue = Mathf.Max(Mathf.Lerp(1, 0, time / duration), 0);
                _currentlyDisplayedDescriptionCanvasGroup.alpha = fadeOutValue;

                if (IsDisplayingPurchasePage)
                {
                    _privacyPoliciesContainer.alpha = fadeOutValue;
                    ContinueButton.gameObject.GetComponent<CanvasGroup>().alpha = fadeOutValue;
                }

                time += Time.deltaTime;
                yield return null;
            }

            // Time is reset so the fade-in starts from alpha 0.
            time = 0f;

            while (fadeInValue < 1)
            {
                fadeInValue = Mathf.Min(Mathf.Lerp(0, 1, time / duration), 1);
                newDescriptionCanvasGroup.alpha = fadeInValue;

                if (isGoingToPurchaseSlide)
                {
                    _privacyPoliciesContainer.alpha = fadeInValue;
                    ContinueButton.gameObject.GetComponent<CanvasGroup>().alpha = fadeInValue;
                }

                time += Time.deltaTime;
                yield return null;
            }

            // The privacy and continue elements are deactivated only after both fades finish, so
            // leaving the purchase page still shows them fading out.
            if (!isGoingToPurchaseSlide)
            {
                _privacyPoliciesContainer.gameObject.SetActive(false);
                ContinueButton.gameObject.SetActive(false);
            }

            _currentlyDisplayedDescriptionCanvasGroup = newDescriptionCanvasGroup;
        }

        /// <summary>
        /// Uses the same two 0.1 s fades as DescriptionTransitionRoutine, but on the purchase page
        /// it swaps the Next button for the access-premium button and leaves the pager, privacy,
        /// purchase and continue elements untouched.
        /// </summary>
        private IEnumerator FreePremiumDescriptionTransitionRoutine(int newPageIndex)
        {
            var duration = 0.1f;
            var time = 0f;
            var fadeOutValue = 1f;
            var fadeInValue = 0f;
            var newDescriptionCanvasGroup = DescriptionContainers[newPageIndex];

            var isGoingToPurchaseSlide = _didAppendLastSlide && IsLastSlide(newPageIndex);

            if (isGoingToPurchaseSlide)
            {
                NextButton.gameObject.SetActive(false);
                AccessPremiumButton.gameObject.SetActive(true);
            }
            else
            {
                NextButton.gameObject.SetActive(true);
                NextButton.GetComponentInChildren<Text>().text = GetNextButtonTextForPageIndex(newPageIndex);
                AccessPremiumButton.gameObject.SetActive(false);
            }

            while (fadeOutValue > 0)
            {
                fadeOutValue = Mathf.Max(Mathf.Lerp(1, 0, time / duration), 0);
                _currentlyDisplayedDescriptionCanvasGroup.alpha = fadeOutValue;

                time += Time.deltaTime;
                yield return null;
            }

            time = 0f;

            while (fadeInValue < 1)
            {
                fadeInValue = Mathf.Min(Mathf.Lerp(0, 1, time / duration), 1);
                newDescriptionCanvasGroup.alpha = fadeInValue;

                time += Time.deltaTime;
                yield return null;
            }

            // Becomes the fade-out target of the next transition.
            _currentlyDisplayedDescriptionCanvasGroup = newDescriptionCanvasGroup;
        }

        private void OnNewSlideWillAppear()
        {
            // Calls OnSlideWillDisappear on every child, including the one that appears next; the
            // caller then calls OnSlideWillAppear on that one.
            for (var i = 0; i < ScrollSnap.ChildObjects.Length; i++)
            {
                ScrollSnap.GetChildObjectAtIndex(i).GetComponent<IntroCarouselVideoSlide>()
                    .OnSlideWillDisappear();
            }
        }

        private bool IsLastSlide(int pageIndex)
        {
            // Depends on the current child count, so the result changes after the purchase slide
            // is appended.
            return pageIndex == ScrollSnap.ChildObjects.Length - 1;
        }

        private static string GetNextButtonTextForPageIndex(int pageIndex)
        {
            // Only pages 0 to 2 have labels; any other index clears the button text.
            switch (pageIndex)
            {
                case 0:
                    return "NEXT";
                case 1:
                    return "OK";
                case 2:
                    return "GOT IT";
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region UI event handlers

        private void OnIntroCarouselNextButtonClicked()
        {
            // Without an appended purchase slide, pressing Next on the final page leaves the
            // carousel instead of moving forward.
            if (ShouldExitOnNextButtonClick())
            {
                _presenter.OnButtonExitBeforePurchasePageClicked();
            }
            else
            {
                ScrollSnap.TransitionToNextScreen();
            }
        }

        private void OnIntroCarouselAccessPremiumButtonClicked()
        {
            _presenter.OnContinueWithFreePremiumVersionClicked();
        }

        private void OnIntroCarouselContinueWithLimitedVersionClicked()
        {
            _presenter.OnButtonContinueWithLimitedVersionClicked();
        }

        private void OnIntroCarouselPurchaseButtonClicked()
        {
            _presenter.OnButtonBuyClicked();
        }

        private bool ShouldExitOnNextButtonClick()
        {
            // True when the carousel is on its final page and no purchase slide was added, for
            // example when not deployed or when the config disables the fourth slide.
            return IsLastSlide(ScrollSnap.CurrentPageIndex) && !_didAppendLastSlide;
        }

        private void UpdateSlideActiveStateForPageIndex(int currentPageIndex)
        {
            // The indices are clamped to the range of child indices. With five pages and current
            // page 0, prev is 0 and next is 1, so only pages 0 and 1 stay active; with current
            // page 4, only pages 3 and 4 stay active.
            int prevPageIndex = Mathf.Max(0, currentPageIndex - 1);
            int nextPageIndex = Mathf.Min(currentPageIndex + 1, ScrollSnap.ChildObjects.Length - 1);
            
            for (int i = 0; i < ScrollSnap.ChildObjects.Length; i++)
            {
                if (i == currentPageIndex || i == prevPageIndex || i == nextPageIndex)
                {
                    ScrollSnap.GetChildObjectAtIndex(i).SetActive(true);
                }
                else
                {
                    ScrollSnap.GetChildObjectAtIndex(i).SetActive(false);
                }
            }
        }

        #endregion
    }
}
