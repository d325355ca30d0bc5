/*
 * Screen listing the lessons of one sample pack, with totals of unlocked lessons and earned stars,
 * and a premium button shown only to users without a subscription. One of the Show overloads
 * chooses the pack to display, OnScreenShown reads it back to populate the list, and
 * OnScreenHidden resets it to a placeholder id. Lesson clicks arrive from the item binder and,
 * like the catalogue and premium buttons, are raised again as events for whoever handles
 * navigation. The premium button follows subscription changes through in-app manager callbacks,
 * which Start registers and OnDestroy removes.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.Common;
using SamplerScripts.Event;
using SamplerScripts.Pad;
using SamplerScripts.Sample;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Lesson.ListScreen
{
    public class LessonListScreen : ScreenBehaviour
    {
        #region Editor Setup

        [SerializeField] private StaticListView _staticListView;

        [SerializeField] private LessonItemBinder _lessonItemBinder;
        [SerializeField] private Text _title;
        [SerializeField] private Text _totalStars;
        [SerializeField] private Text _totalLessons;

        [SerializeField] private Button _premiumButton;

        #endregion

        /// <summary>
        /// Id of the pack whose lessons are shown. Show sets it before the base transition so
        /// OnScreenShown can read it, and it holds the placeholder id while the screen is hidden.
        /// </summary>
        private string _displayedSamplePackId;

        private LessonManager _lessonManager;
        private SampleManager _sampleManager;
        private InAppManager _inappManager;

        public event Action PremiumButtonClickedEvent;
        public event Action CatalogueButtonClickedEvent;
        public event Action<Lesson> LessonButtonClickedEvent;

        private void Start()
        {
            _displayedSamplePackId = "invalid-sample-pack-id";
            _sampleManager = PadScene.PadSceneGraph.GetSampleManager();
            _lessonManager = PadScene.PadSceneGraph.GetLessonManager();
            _inappManager = PadScene.PadSceneGraph.GetInappManager();
            
            // The binder passes each clicked item's lesson to OnLessonClickedAction.
            _lessonItemBinder.SetOnLessonClickAction(OnLessonClickedAction);
            
            SyncUiVisibilityWithSubscription();

            _inappManager.OnInAppsLockedDelegate += InAppManagerOnSubscriptionLocked;
            _inappManager.OnInAppsUnlockedDelegate += InAppManagerOnSubscriptionUnlocked;
        }

        private void OnDestroy()
        {
            _inappManager.OnInAppsLockedDelegate -= InAppManagerOnSubscriptionLocked;
            _inappManager.OnInAppsUnlockedDelegate -= InAppManagerOnSubscriptionUnlocked;
        }

        public override void Show(
            TransitionOrientation orientation = TransitionOrientation.Bottom)
        {
            // Without a pack argument, the screen shows the sample manager's current pack.
            _displayedSamplePackId = _sampleManager.GetCurrentSamplePackId();
            base.Show(orientation);
        }

        public void Show(SamplePack samplePack,
            TransitionOrientation orientation = TransitionOrientation.Bottom)
        {
            _displayedSamplePackId = samplePack.Id;
            base.Show(orientation);
        }

        protected override void OnScreenShown()
        {
            base.OnScreenShown();

            var samplePack = _sampleManager.GetSamplePack(_displayedSamplePackId);
            _title.text = samplePack.Title + "\nLessons";

            var lessons = _lessonManager.GetLessons(samplePack);

            // Creates one LessonListItemViewBehaviour per lesson through the binder.
            _staticListView.Populate<LessonListItemViewBehaviour, Lesson>(_lessonItemBinder, lessons);
            SyncTotalDetails(lessons);
        }

        /// <summary>
        /// Counts unlocked lessons and adds up whole stars from each best score. With 4 lessons, 2
        /// of them unlocked and stars of 3, 1, 0 and 0, the labels read "2/4" and "4/" followed by
        /// 4 times the per-lesson maximum.
        /// </summary>
        private void SyncTotalDetails(List<Lesson> currentLessons)
        {
            var lessonManager = PadScene.PadSceneGraph.GetLessonManager();
            var numberOfLessons = currentLessons.Count;
            var numberOfUnlockedLesson = 0;
            var totalPossibleNumberOfStars = numberOfLessons * Lessons.NumberOfMaxStarsPerLesson;

            var totalNumberOfStars = 0;
            foreach (var lesson in currentLessons)
            {
                var bestScore = lessonManager.GetBestScore(lesson);
                var lessonNumberOfStar = Lessons.ConvertToNumberOfStars(bestScore);
                totalNumberOfStars += lessonNumberOfStar;

                if (lessonManager.IsLessonUnlocked(lesson))
                {
                    numberOfUnlockedLesson++;
                }
            }

            _totalLessons.text = numberOfUnlockedLesson + "/" + numberOfLessons;
            _totalStars.text = totalNumberOfStars + "/" + totalPossibleNumberOfStars;
        }

        protected override void OnScreenHidden()
        {
            base.OnScreenHidden();
            // Cleared so that no pack id from the last showing is kept while the screen is hidden.
            _displayedSamplePackId = "invalid-sample-pack-id";
        }

        [UsedImplicitly]
        public void OnCatalogueButtonClicked()
        {
            if (CatalogueButtonClickedEvent != null)
            {
                CatalogueButtonClickedEvent.Invoke();
            }
        }
        
        [UsedImplicitly]
        public void OnPremiumButtonClicked()
        {
            if (PremiumButtonClickedEvent != null)
            {
                PremiumButtonClickedEvent.Invoke();
            }
        }
        
        
        /// <summary>
        /// The in-app id is ignored; any lock or unlock makes the screen read the subscription
        /// state again.
        /// </summary>
        private void InAppManagerOnSubscriptionLocked(string inappid)
        {
            SyncUiVisibilityWithSubscription();
        }

        private void InAppManagerOnSubscriptionUnlocked(string inappid)
        {
            SyncUiVisibilityWithSubscription();
        }
        
        /// <summary>
        /// Hides the premium button for subscribers and shows it otherwise.
        /// </summary>
        private void SyncUiVisibilityWithSubscription()
        {
            var isSubscribe = _inappManager.IsSubscribe();
            _premiumButton.gameObject.SetActive(!isSubscribe);
        }

        private void OnLessonClickedAction(Lesson lesson)
        {
            // Raised only when a listener is attached.
            if (LessonButtonClickedEvent != null)
            {
                LessonButtonClickedEvent.Invoke(lesson);
            }
        }
    }
}
