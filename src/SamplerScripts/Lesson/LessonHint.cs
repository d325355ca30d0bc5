/*
 * Holds a fixed time window, start and end, for one hint on a sample.
 */
using SamplerScripts.Common;

namespace SamplerScripts.Lesson {
    public class LessonHint {
        public readonly float StartTime;
        public readonly float EndTime;

        public LessonHint(float startTime, float endTime) {
            StartTime = startTime;
            EndTime = endTime;
        }
    }
}
