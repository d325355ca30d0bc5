/*
 * Display contract for one lesson list entry: title, lock and score visibility, score percentages,
 * stars, pad preview and play button clickability.
 */
using System.Collections.Generic;
using SamplerScripts.Pad;

namespace SamplerScripts.Lesson.ListScreen
{
    public interface LessonListItemView
    {
        void SetPlayButtonClickable(bool clickable);

        void SetTitle(string title);

        void SetLockVisibility(bool visible);

        void SetScoreVisibility(bool visible);

        void SetBestScorePrecentage(float bestScorePercentage);

        void SetLastScorePercentage(float lastScorePercentage);

        void SetNumberOfStars(float numberOfStars);

        /// <summary>
        /// Receives the pad preview states together with whether the lesson is unlocked.
        /// </summary>
        void SetPadPreview(List<PadPreviewState> padStates, bool isLessonUnlocked);
    }
}
