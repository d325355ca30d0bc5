/*
 * Drives the result screen shown after a lesson. It displays best and current score as
 * percentages, stars for the current attempt, and either a button to the next lesson or an
 * explanation that the next lesson is still locked. SetModel fills the view and shows it, then may
 * ask for a rating based on usage statistics, configuration and whether the user is subscribed.
 * The exit, restart and next handlers hide the view and either clear the current lesson or start a
 * lesson in manual mode; restart and next also log a click event.
 */
using System;
using JetBrains.Annotations;
using BRAROTIA.Labs;
using SamplerScripts.Common;
using static Config.ConfigStorageContainer;
using SamplerScripts.Event;
using SamplerScripts.Sample;
using SamplerScripts.Store;
using Rating;

namespace SamplerScripts.Lesson.ResultScreen
{
    public class LessonResultPresenter
    {
        private readonly LessonResultView _view;
        private readonly LessonManager _lessonManager;
        private readonly SampleManager _sampleManager;
        private readonly EventManager _eventManager;
        private readonly ConfigStorage _configStorage;
        private readonly InAppManager _inAppManager;

        /// <summary>
        /// Set by SetModel and read by the click handlers and GetNextLesson, so SetModel must be
        /// called first.
        /// </summary>
        private LessonScoreResult _model;

        public LessonResultPresenter(LessonResultView view, LessonManager lessonManager, SampleManager sampleManager, EventManager eventManager, InAppManager inAppManager, ConfigStorage configStorage)
        {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(lessonManager);
            Precondition.CheckNotNull(sampleManager);
            Precondition.CheckNotNull(eventManager);
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(configStorage);

            _view = view;
            _lessonManager = lessonManager;
            _sampleManager = sampleManager;
            _eventManager = eventManager;
            _inAppManager = inAppManager;
            _configStorage = configStorage;
        }

        public void SetModel(LessonScoreResult lessonScoreResult)
        {
            // Stored first because the next-lesson checks below call GetNextLesson, which reads
            // this field.
            _model = lessonScoreResult;

            var bestScorePercent = lessonScoreResult.GetBestScorePercent();
            var currentScorePercent = lessonScoreResult.GetCurrentScorePercent();
            _view.SetBestScorePrecentage(bestScorePercent * 100);
            _view.SetCurrentScorePercentage(currentScorePercent * 100);

            // Stars follow the current attempt, whereas the lesson list row uses the best score.
            var numberOfStars = Lessons.ConvertToNumberOfStarsFloat(currentScorePercent);
            _view.SetNumberOfStars(numberOfStars);

            // The button and the explanation are never both shown. When a next lesson exists,
            // exactly one of them appears depending on its unlock state, and after the last lesson
            // of the pack neither appears.
            var shouldNextButtonBeVisible = ShouldNextButtonBeVisible(lessonScoreResult);
            _view.SetNextButtonVisibility(shouldNextButtonBeVisible);
            
            var shouldNextLessonExplanationBeVisible = ShouldNextLessonExplanationBeVisible(lessonScoreResult);
            _view.SetNextLessonExplanationVisibility(shouldNextLessonExplanationBeVisible);
            
            _view.ShowView();

            if (RatingRules.ShouldDisplayRatingRequest(StatisticsImpl.Instance, _configStorage, _inAppManager.IsSubscribe()))
            {
                _view.ShowRatingDialog();
            }
        }

        public void OnExitClicked()
        {
            // Clears the lesson manager's current lesson before closing, with no click event
            // logged.
            _lessonManager.ClearCurrentLesson();
            _view.HideView();
        }

        public void OnRestartClicked()
        {
            _eventManager.SendUiClickEvent("lesson_result_btn_retry");
            _view.HideView();
            _lessonManager.StartLesson(_model.GetLesson(), "LESSON_RESULT_SCREEN_RESTART_BUTTON", LessonMode.Manual);
        }

        public void OnNextClicked()
        {
            _eventManager.SendUiClickEvent("lesson_result_btn_next");
            _view.HideView();
            var currentLesson = _model.GetLesson();
            var nextLesson = GetNextLesson(currentLesson);
            if (nextLesson == null)
            {
                // Reaching this point means the next button was shown with no lesson after the
                // current one, which ShouldNextButtonBeVisible rules out.
                throw new Exception("There is no next lesson as the lesson was the last one. The next buttn should not be visible. Current LessonId: " + currentLesson.GetId());
            }
            _lessonManager.StartLesson(nextLesson, "LESSON_RESULT_SCREEN_NEXT_BUTTON", LessonMode.Manual);
        }

        private bool ShouldNextButtonBeVisible(LessonScoreResult lessonScoreResult)
        {
            var currentLesson = lessonScoreResult.GetLesson();
            var nextLesson = GetNextLesson(currentLesson);
            if (nextLesson == null)
            {
                return false;
            }
            
            var isNextLessonUnlocked = _lessonManager.IsLessonUnlocked(nextLesson);

            return isNextLessonUnlocked;
        }

        private bool ShouldNextLessonExplanationBeVisible(LessonScoreResult lessonScoreResult)
        {
            var currentLesson = lessonScoreResult.GetLesson();
            var nextLesson = GetNextLesson(currentLesson);
            if (nextLesson == null)
            {
                return false;
            }

            var isNextLessonLocked = !_lessonManager.IsLessonUnlocked(nextLesson);
            return isNextLessonLocked;
        }

        [CanBeNull]
        private Lesson GetNextLesson(Lesson lesson)
        {
            // The pack comes from the stored model, not from the argument. Every caller passes the
            // model's own lesson, so the two agree.
            var samplePackId = _model.GetLesson().GetSamplePackId();
            var samplePack = _sampleManager.GetSamplePack(samplePackId);
            var allLessonInSamplePack = _lessonManager.GetLessons(samplePack);

            return Lessons.GetNextLesson(allLessonInSamplePack, lesson.GetId());
        }
    }
}
