/*
 * Persistence contract for best and last lesson scores, each read and written as a whole
 * dictionary keyed by string.
 */
using System.Collections.Generic;

namespace SamplerScripts.Lesson.ScoreStorage
{
    public interface LessonScoreStorage
    {
        Dictionary<string, float> ReadBestScores();

        void WriteBestScores(Dictionary<string, float> scores);

        Dictionary<string, float> ReadLastScores();

        void WriteLastScores(Dictionary<string, float> scores);
    }
}
