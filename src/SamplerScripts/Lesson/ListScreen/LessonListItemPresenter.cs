/*
 * Fills one row of the lesson list from a Lesson: its title, whether it can be played, its lock,
 * its scores and stars, and a preview of which pads of the lesson's sample pack it uses. The view
 * that owns this presenter calls SetModel, and the presenter pushes every value back through the
 * view interface. Unlock state and scores come from the lesson manager, and the pad layout comes
 * from the sample manager.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Common;
using SamplerScripts.Pad;
using SamplerScripts.Sample;

namespace SamplerScripts.Lesson.ListScreen
{
    public class LessonListItemPresenter
    {
        private readonly LessonManager _lessonManager;
        private readonly SampleManager _sampleManager;

        private readonly LessonListItemView _view;
        private Lesson _model;

        public LessonListItemPresenter(LessonListItemView view, LessonManager lessonManager, SampleManager sampleManager)
        {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(lessonManager);
            Precondition.CheckNotNull(sampleManager);

            _view = view;
            _lessonManager = lessonManager;
            _sampleManager = sampleManager;
        }

        /// <summary>
        /// Null until SetModel has been called.
        /// </summary>
        [CanBeNull]
        public Lesson GetModel()
        {
            return _model;
        }

        public void SetModel(Lesson lesson)
        {
            // Stored before anything else because ComputeListOfPadState reads the lesson from this
            // field.
            _model = lesson;

            _view.SetTitle(lesson.GetTitle());

            var isLessonUnlocked = _lessonManager.IsLessonUnlocked(lesson);
            if (isLessonUnlocked)
            {
                _view.SetPlayButtonClickable(true);
                _view.SetLockVisibility(false);
                _view.SetScoreVisibility(true);
                _view.SetPadPreview(ComputeListOfPadState(), isLessonUnlocked);

                var bestScore = _lessonManager.GetBestScore(lesson);
                var lastScore = _lessonManager.GetLastScore(lesson);
                // Scores are fractions, so multiplying by 100 turns e.g. 0.8734 into 87.34 for the
                // percentage labels.
                _view.SetBestScorePrecentage(bestScore * 100);
                _view.SetLastScorePercentage(lastScore * 100);

                // Stars come from the best score, not from the last one.
                var rating = Lessons.ConvertToNumberOfStarsFloat(bestScore);
                _view.SetNumberOfStars(rating);
            }
            else
            {
                _view.SetPlayButtonClickable(false);
                _view.SetPadPreview(ComputeListOfPadState(), isLessonUnlocked);
                _view.SetLockVisibility(true);
                _view.SetScoreVisibility(false);
                _view.SetNumberOfStars(0);
            }
        }

        /// <summary>
        /// Builds one entry per sample of the lesson's pack, in the pack's order, marked Enable
        /// when the lesson's active samples contain that sample and Disable otherwise. A pack of 12
        /// samples of which the lesson uses 3 gives 12 entries, 3 of them enabled.
        /// </summary>
        private List<PadPreviewState> ComputeListOfPadState()
        {
            var padStates = new List<PadPreviewState>();

            var samplePackId = _model.GetSamplePackId();
            var samplePack = _sampleManager.GetSamplePack(samplePackId);
            var activeSamples = _model.GetActiveSample();
            foreach (var sample in samplePack.Samples)
            {
                var isActive = activeSamples.Contains(sample);
                var padPreviewState = isActive ? PadPreviewState.Enable : PadPreviewState.Disable;
                padStates.Add(padPreviewState);
            }

            return padStates;
        }
    }
}
