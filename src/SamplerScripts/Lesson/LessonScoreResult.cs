/*
 * Immutable result of a finished lesson that carries the lesson, the score just obtained, the best
 * score so far and the navigation origin given when the lesson was started.
 */
using SamplerScripts.Common;

namespace SamplerScripts.Lesson
{
    public class LessonScoreResult
    {
        private readonly Lesson _lesson;
        private readonly float _currentScorePercent;
        private readonly float _bestScorePercent;
        private readonly string _navigationOrigin;

        public LessonScoreResult(Lesson lesson, float currentScorePercent, float bestScorePercent,
            string navigationOrigin = "")
        {
            Precondition.CheckNotNull(lesson);
            // navigationOrigin defaults to an empty string, but an explicit null is rejected.
            Precondition.CheckNotNull(navigationOrigin);

            _lesson = lesson;
            _currentScorePercent = currentScorePercent;
            _bestScorePercent = bestScorePercent;
            _navigationOrigin = navigationOrigin;
        }

        public Lesson GetLesson()
        {
            return _lesson;
        }

        public float GetCurrentScorePercent()
        {
            return _currentScorePercent;
        }

        public float GetBestScorePercent()
        {
            return _bestScorePercent;
        }

        public string GetNavigationOrigin()
        {
            return _navigationOrigin;
        }
    }
}
