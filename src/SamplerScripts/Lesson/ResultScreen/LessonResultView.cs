/*
 * Display contract for the lesson result screen: show or hide it, set score percentages and stars,
 * toggle next-lesson controls, and open a rating dialog.
 */
namespace SamplerScripts.Lesson.ResultScreen
{
    public interface LessonResultView
    {
        void ShowView();
        void HideView();
        void SetBestScorePrecentage(float bestScorePercentage);
        void SetCurrentScorePercentage(float currentScorePercentage);
        void SetNumberOfStars(float numberOfStars);
        void SetNextButtonVisibility(bool visible);
        void SetNextLessonExplanationVisibility(bool visible);
        void ShowRatingDialog();
    }
}
